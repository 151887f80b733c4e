// Stands in for the Unity engine, which can't run here: the scene's objects and components, the messages the
// engine sends them, and the player loop that runs their frames. Only the members the game's code calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
#pragma warning disable CS0660, CS0661
	public class Object
	{
		public string name;
		internal bool destruido;

		static bool Vivo (Object o) => !ReferenceEquals (o, null) && !o.destruido;

		// As in the engine, a destroyed object compares equal to null.
		public static bool operator == (Object a, Object b) => ReferenceEquals (a, null) || ReferenceEquals (b, null) ? !Vivo (a) && !Vivo (b) : ReferenceEquals (a, b);
		public static bool operator != (Object a, Object b) => !(a == b);

		// The object goes at the end of the frame.
		public static void Destroy (Object o)
		{
			if (o != null)
				PlayerLoop.aDestruir.Add (o);
		}

		public static T FindObjectOfType<T> () where T : Component => FindObjectsOfType<T> ().FirstOrDefault ();
		public static T[] FindObjectsOfType<T> () where T : Component => PlayerLoop.cena.Where (g => g.activeSelf).SelectMany (g => g.componentes.OfType<T> ()).ToArray ();
	}
#pragma warning restore CS0660, CS0661

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public Transform transform;
		public bool activeSelf { get; private set; } = true;
		internal List<Component> componentes = new List<Component> ();

		public GameObject (string name)
		{
			this.name = name;
			PlayerLoop.cena.Add (this);
			transform = AddComponent<Transform> ();
		}

		public void SetActive (bool valor) => activeSelf = valor;

		// Awake runs as the component is added.
		public T AddComponent<T> () where T : Component, new ()
		{
			T componente = new T { gameObject = this };
			componentes.Add (componente);
			componente.Chamar ("Awake");
			return componente;
		}

		public T GetComponent<T> () => componentes.OfType<T> ().FirstOrDefault ();
		// The stand-in's objects have no children: this looks at the object itself, where the engine looks first.
		public T GetComponentInChildren<T> () => GetComponent<T> ();

		public void SendMessage (string metodo)
		{
			foreach (Component componente in componentes.ToArray ())
				componente.Chamar (metodo);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;

		public T GetComponent<T> () => gameObject.GetComponent<T> ();
		public T GetComponentInChildren<T> () => gameObject.GetComponentInChildren<T> ();

		internal object Chamar (string metodo) => GetType ().GetMethod (metodo, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (this, null);
	}

	public class MonoBehaviour : Component
	{
		internal bool iniciado;

		// Runs at once to the first yield; the player loop goes on with it.
		public void StartCoroutine (string metodo) => PlayerLoop.Continuar (new PlayerLoop.Rotina { dono = this, metodo = metodo, passos = (IEnumerator) Chamar (metodo) });
		public void StartCoroutine (IEnumerator passos) => PlayerLoop.Continuar (new PlayerLoop.Rotina { dono = this, passos = passos });
		public void StopCoroutine (string metodo) => PlayerLoop.rotinas.RemoveAll (r => r.dono == this && r.metodo == metodo);
		public void Invoke (string metodo, float segundos) => PlayerLoop.invocacoes.Add ((this, metodo, Time.time + segundos));
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = new Vector3 (1, 1, 1);

		public Vector3 eulerAngles => rotation.eulerAngles;

		// In local space.
		public void Rotate (float x, float y, float z) => rotation = rotation * Quaternion.Euler (x, y, z);
	}

	public class WaitForSeconds
	{
		internal float segundos;

		public WaitForSeconds (float segundos) => this.segundos = segundos;
	}

	public class Animator : Component
	{
		Dictionary<string, int> valores = new Dictionary<string, int> ();

		public void SetInteger (string nome, int valor) => valores [nome] = valor;
		public int GetInteger (string nome) => valores.GetValueOrDefault (nome);
	}

	// Draws nothing: it keeps the settings and whether it plays.
	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
		public float startLifetime = 5;
		public bool isPlaying { get; private set; }

		public void Play () => isPlaying = true;
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public class AudioClip : Object
	{
	}

	// The speaker's stand-in: it writes the clip's name on the console.
	public class AudioSource : Component
	{
		public void PlayOneShot (AudioClip clip) => Console.WriteLine ("sound: " + clip.name);
	}

	public static class Resources
	{
		// From the Resources folder beside the build, the file's extension left out of the path.
		public static T Load<T> (string caminho) where T : Object
		{
			string pasta = Path.Combine (AppContext.BaseDirectory, "Resources", Path.GetDirectoryName (caminho));
			string ficheiro = Directory.Exists (pasta) ? Directory.GetFiles (pasta, Path.GetFileName (caminho) + ".*").FirstOrDefault () : null;
			if (ficheiro == null)
				return null;
			Object recurso = typeof (T) == typeof (TextAsset) ? new TextAsset { text = File.ReadAllText (ficheiro) } : new AudioClip ();
			recurso.name = Path.GetFileName (caminho);
			return (T) recurso;
		}
	}

	// One screen unit is one world unit, offset by the camera's position.
	public class Camera : Component
	{
		public static Camera main => FindObjectsOfType<Camera> ().FirstOrDefault (c => c.gameObject.tag == "MainCamera");

		public Vector3 ScreenToWorldPoint (Vector3 ponto) => ponto + transform.position;
	}

	public static class Input
	{
		// Set by whoever plays the host.
		public static Vector3 mousePosition;
	}

	// What Unity would run: frames at a fixed deltaTime over the scene's objects.
	public static class PlayerLoop
	{
		internal class Rotina
		{
			internal MonoBehaviour dono;
			internal string metodo;
			internal IEnumerator passos;
			internal int frame;
			internal float ate;
		}

		internal static List<GameObject> cena = new List<GameObject> ();
		internal static List<Object> aDestruir = new List<Object> ();
		internal static List<(MonoBehaviour dono, string metodo, float quando)> invocacoes = new List<(MonoBehaviour, string, float)> ();
		internal static List<Rotina> rotinas = new List<Rotina> ();
		static int frames;

		// An empty scene but for the main camera that every new scene has.
		public static void NewScene ()
		{
			cena.Clear ();
			aDestruir.Clear ();
			invocacoes.Clear ();
			rotinas.Clear ();
			frames = 0;
			Time.time = 0;
			GameObject camara = new GameObject ("Main Camera") { tag = "MainCamera" };
			camara.transform.position = new Vector3 (0, 0, -10);
			camara.AddComponent<Camera> ();
		}

		internal static void Continuar (Rotina rotina)
		{
			if (rotina.passos.MoveNext ()) {
				rotina.frame = frames;
				rotina.ate = Time.time + (rotina.passos.Current is WaitForSeconds espera ? espera.segundos : 0);
				rotinas.Add (rotina);
			}
		}

		// A time is due within half a frame of it.
		static bool Chegou (float quando) => quando <= Time.time + Time.deltaTime / 2;

		// Each frame: Start before a behaviour's first Update, Update on every active behaviour, then the
		// coroutines and Invokes that are due; what was destroyed goes last, with its coroutines and Invokes.
		public static void Run (float segundos)
		{
			for (int n = (int) Math.Round (segundos / Time.deltaTime); n > 0; n--) {
				Time.time = ++frames * Time.deltaTime;
				MonoBehaviour[] ativos = Object.FindObjectsOfType<MonoBehaviour> ();
				foreach (MonoBehaviour m in ativos.Where (m => !m.iniciado)) {
					m.iniciado = true;
					m.Chamar ("Start");
				}
				foreach (MonoBehaviour m in ativos)
					m.Chamar ("Update");
				foreach (Rotina rotina in rotinas.ToArray ())
					if (rotina.frame < frames && Chegou (rotina.ate) && rotinas.Remove (rotina))
						Continuar (rotina);
				foreach (var invocacao in invocacoes.ToArray ())
					if (Chegou (invocacao.quando) && invocacoes.Remove (invocacao))
						invocacao.dono.Chamar (invocacao.metodo);
				foreach (Object o in aDestruir) {
					o.destruido = true;
					if (o is GameObject objeto) {
						cena.Remove (objeto);
						objeto.componentes.ForEach (c => c.destruido = true);
					}
				}
				aDestruir.Clear ();
				rotinas.RemoveAll (r => r.dono == null);
				invocacoes.RemoveAll (i => i.dono == null);
			}
		}
	}
}

namespace UnityEngine.UI
{
	public class Image : MonoBehaviour
	{
		public float fillAmount = 1;
	}
}
