/*
 * Every playSfx method hands a fixed clip name to tocar, which plays it over the one AudioSource
 * that Awake adds. Awake also sets the static instance, so callers reach these sounds through
 * SoundManager.instance only after this object has woken, and a SoundManager that wakes later
 * takes that place.
 */
using UnityEngine;

namespace SaveTheDragon
{
	/// <summary>
	/// Plays each of the game's sounds once through the AudioSource on its object, the clips loaded by
	/// name from Resources/Sounds.
	/// </summary>
	public class SoundManager : MonoBehaviour
	{
		public static SoundManager instance;

		private AudioSource audioSource;

		void Awake ()
		{
			instance = this;
			audioSource = gameObject.AddComponent<AudioSource> ();
		}

		/// <summary>
		/// Each call loads the clip again by its path under Resources/Sounds, so every name passed
		/// here has to match a file in that folder.
		/// </summary>
		private void tocar (string nome)
		{
			audioSource.PlayOneShot (Resources.Load<AudioClip> ("Sounds/" + nome));
		}

		public void playSfxGetReady ()
		{
			tocar ("GetReady");
		}

		public void playSfxOnMyWay ()
		{
			tocar ("OnMyWay");
		}

		public void playSfxSpawn ()
		{
			tocar ("Spawn");
		}

		public void playSfxBonus ()
		{
			tocar ("Bonus");
		}

		public void playSfxBomb ()
		{
			tocar ("Bomb");
		}

		public void playSfxGrowDragon ()
		{
			tocar ("GrowDragon");
		}

		public void playSfxShrinkDragon ()
		{
			tocar ("ShrinkDragon");
		}

		public void playSfxCameraSinCos ()
		{
			tocar ("CameraSinCos");
		}

		public void playSfxRotateTile ()
		{
			tocar ("RotateTile");
		}

		public void playSfxTorre ()
		{
			tocar ("Torre");
		}

		public void playSfxChave ()
		{
			tocar ("Chave");
		}

		public void playSfxTeleport ()
		{
			tocar ("Teleport");
		}

		public void playSfxLevelCompleted ()
		{
			tocar ("LevelCompleted");
		}

		public void playSfxLose ()
		{
			tocar ("Lose");
		}

		public void playSfxGo ()
		{
			tocar ("Go");
		}

		public void playSfxStandingBy ()
		{
			tocar ("StandingBy");
		}
	}
}
