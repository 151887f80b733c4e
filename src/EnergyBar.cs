using UnityEngine;
using UnityEngine.UI;

namespace SaveTheDragon
{
	/// <summary>
	/// The hero's energy, which DragonScript counts down; the bar's image is filled to valueCurrent / valueMax.
	/// </summary>
	public class EnergyBar : MonoBehaviour
	{
		public int valueCurrent;
		public int valueMax = 100;
		public Image image;

		void Awake ()
		{
			image = gameObject.AddComponent<Image> ();
		}

		void Update ()
		{
			image.fillAmount = (float) valueCurrent / valueMax;
		}
	}
}
