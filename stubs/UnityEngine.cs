// Stand-in for the Unity engine: only the types and members that the game's scripts call, each doing
// what Unity does with it in the plainest form, and Application.addScene and Application.frame, with
// which the host registers the scenes and runs the frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		
		/// <summary>
		/// In this stub the copy is a new empty GameObject with only a Transform, no components,
		/// children or position of the original, unlike Unity, which clones the whole object.
		/// </summary>
		public static Object Instantiate(Object original)
		{
			return new GameObject(original.name + "(Clone)");
		}
		
		public static void Destroy(Object obj)
		{
			Application.doomed.Add(obj);
		}
		
		public static void DestroyImmediate(Object obj)
		{
			foreach (GameObject gone in GameObject.all.Where(o => o.line().Any(p => p == obj)).ToList())
			{
				gone.destroyed = true;
				GameObject.all.Remove(gone);
			}
		}
		
		public static void DontDestroyOnLoad(Object target)
		{
			((GameObject) target).kept = true;
		}
		
		public static T[] FindObjectsOfType<T>() where T : Component
		{
			return GameObject.all.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();
		}
	}
	
	////////////////////////////////////////
	
	public class GameObject : Object
	{
		internal static List<GameObject> all = new List<GameObject>();
		
		internal List<Component> components = new List<Component>();
		internal bool activeSelf = true;
		internal bool kept = false;
		internal bool destroyed = false;
		
		public Transform transform;
		
		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			all.Add(this);
		}
		
		public T AddComponent<T>() where T : Component, new()
		{
			T added = new T();
			added.gameObject = this;
			components.Add(added);
			Application.wake();
			return added;
		}
		
		public T GetComponent<T>() where T : Component
		{
			return components.OfType<T>().FirstOrDefault();
		}
		
		public void SetActive(bool value)
		{
			activeSelf = value;
			Application.wake();
		}
		
		public bool activeInHierarchy
		{
			get { return !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		
		// The object and its parents, up to the root.
		internal IEnumerable<GameObject> line()
		{
			for (Transform step = transform; step != null; step = step.parent)
			{
				yield return step.gameObject;
			}
		}
		
		public static GameObject Find(string name)
		{
			return all.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		}
	}
	
	public class Component : Object
	{
		public GameObject gameObject;
		
		public Transform transform
		{
			get { return gameObject.transform; }
		}
		
		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}
	}
	
	public class MonoBehaviour : Component
	{
		internal bool awoken = false;
		internal bool started = false;
	}
	
	public class Transform : Component
	{
		public Vector3 localPosition;
		public Transform parent;
	}
	
	////////////////////////////////////////
	
	public class GUITexture : Component
	{
		public Texture texture;
		public Rect pixelInset;
		
		// localPosition is in fractions of the screen; pixelInset offsets it in pixels.
		public Rect GetScreenRect()
		{
			return new Rect(transform.localPosition.x * Screen.width + pixelInset.x, transform.localPosition.y * Screen.height + pixelInset.y, pixelInset.width, pixelInset.height);
		}
		
		public bool HitTest(Vector3 screenPosition)
		{
			return GetScreenRect().Contains(screenPosition);
		}
	}
	
	public class GUIText : Component
	{
		public string text;
	}
	
	public class MeshRenderer : Component
	{
		public bool enabled = true;
	}
	
	// With no 3D here, a collider is the screen rectangle that its object covers.
	public class Collider : Component
	{
		public Rect rect;
	}
	
	public class Camera : Component
	{
		public static Camera main
		{
			get { return FindObjectsOfType<Camera>().FirstOrDefault(); }
		}
		
		/// <summary>
		/// The ray's origin is the screen point itself, and Raycast hits the first active collider
		/// whose screen rect holds it, unlike Unity, which casts into the 3D scene.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray { origin = position };
		}
	}
	
	public struct Ray
	{
		public Vector3 origin;
	}
	
	public struct RaycastHit
	{
		public Collider collider;
	}
	
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit { collider = Object.FindObjectsOfType<Collider>().FirstOrDefault(c => c.rect.Contains(ray.origin)) };
			return hitInfo.collider != null;
		}
	}
	
	////////////////////////////////////////
	
	public class Texture : Object
	{
	}
	
	public class Texture2D : Texture
	{
		// The image file's bytes, as LoadImageIntoTexture put them.
		public byte[] data;
		
		/// <summary>
		/// The size, format and mipmap arguments are ignored in this stub, unlike Unity, which
		/// creates a texture of that size and format.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
		}
	}
	
	public enum TextureFormat
	{
		RGB24
	}
	
	// A real HTTP GET in the background. WWW_HOST (host:port), when set, replaces the host of every address.
	public class WWW
	{
		static HttpClient client = new HttpClient();
		
		Task<byte[]> download;
		CancellationTokenSource cancel = new CancellationTokenSource();
		
		public WWW(string url)
		{
			string host = Environment.GetEnvironmentVariable("WWW_HOST");
			Uri address = new Uri(url);
			download = client.GetByteArrayAsync(host == null ? url : address.Scheme + "://" + host + address.PathAndQuery, cancel.Token);
		}
		
		// Stops the download if it is still going.
		public void Dispose()
		{
			cancel.Cancel();
		}
		
		public float progress
		{
			// Progress here is only 0 or 1, unlike Unity, which reports fractions as the download
			// goes.
			get { return download.IsCompleted ? 1 : 0; }
		}
		
		byte[] bytes
		{
			get { return download.IsCompletedSuccessfully ? download.Result : new byte[0]; }
		}
		
		public string text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}
		
		public void LoadImageIntoTexture(Texture2D texture)
		{
			texture.data = bytes;
		}
	}
	
	////////////////////////////////////////
	
	public static class Time
	{
		internal static int frames = 0;
		
		public static float time
		{
			// In this stub time is the frame count over 60, so it moves 1/60 second a frame
			// however fast frames run, unlike Unity, which follows elapsed time.
			get { return frames / 60f; }
		}
	}
	
	public static class Random
	{
		static System.Random numbers = new System.Random();
		
		public static int Range(int min, int max)
		{
			return numbers.Next(min, max);
		}
	}
	
	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}
	
	// Keeps its ints in a small text file, a "key value" line each, so they outlive a restart.
	public static class PlayerPrefs
	{
		public static string file = "PlayerPrefs.txt";
		
		static Dictionary<string, int> values;
		
		public static int GetInt(string key, int defaultValue = 0)
		{
			if (values == null)
			{
				values = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split(' ')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();
			}
			return values.TryGetValue(key, out int value) ? value : defaultValue;
		}
		
		public static void SetInt(string key, int value)
		{
			GetInt(key);
			values[key] = value;
			File.WriteAllLines(file, values.Select(p => p.Key + " " + p.Value));
		}
	}
	
	public static class QualitySettings
	{
		public static void SetQualityLevel(int index)
		{
			Console.WriteLine("QualitySettings.SetQualityLevel: " + index);
		}
	}
	
	// Every asset is a blank placeholder named after it.
	public static class Resources
	{
		public static Object Load(string path, Type systemTypeInstance)
		{
			// The type is ignored and an unknown path still gives an object, unlike Unity, which
			// gives null when there is no such asset.
			return new Object { name = path };
		}
	}
	
	////////////////////////////////////////
	
	public enum RuntimePlatform
	{
		LinuxPlayer, Android, IPhonePlayer
	}
	
	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		
		// Set by Quit; the host stops on it.
		public static bool quit = false;
		
		internal static List<Object> doomed = new List<Object>();
		
		static List<Action> scenes = new List<Action>();
		static int levelToLoad = -1;
		static bool building = false;
		static Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		
		public static void LoadLevel(int index)
		{
			levelToLoad = index;
		}
		
		public static void OpenURL(string url)
		{
			// The address is only printed, unlike Unity, which opens it.
			Console.WriteLine("Application.OpenURL: " + url);
		}
		
		public static void Quit()
		{
			Console.WriteLine("Application.Quit");
			quit = true;
		}
		
		// For the host: the scene that builds its objects, as LoadLevel(scenes so far) loads it.
		public static void addScene(Action build)
		{
			scenes.Add(build);
		}
		
		// For the host: one frame, with the input that it set before.
		public static void frame()
		{
			MonoBehaviour[] live = Object.FindObjectsOfType<MonoBehaviour>();
			foreach (MonoBehaviour behaviour in live)
			{
				if (!behaviour.started && behaviour.gameObject.activeInHierarchy)
				{
					behaviour.started = true;
					send(behaviour, "Start");
				}
			}
			foreach (string message in new string[] { "FixedUpdate", "Update", "LateUpdate" })
			{
				foreach (MonoBehaviour behaviour in live)
				{
					if (behaviour.started && behaviour.gameObject.activeInHierarchy) send(behaviour, message);
				}
			}
			
			Input.buttonsDown.Clear();
			Input.buttonsUp.Clear();
			Input.keysDown.Clear();
			Input.keysUp.Clear();
			Time.frames++;
			
			doomed.ForEach(Object.DestroyImmediate);
			doomed.Clear();
			
			if (levelToLoad > -1)
			{
				foreach (GameObject gone in GameObject.all.Where(o => !o.line().Any(p => p.kept)).ToList())
				{
					Object.DestroyImmediate(gone);
				}
				building = true;
				scenes[levelToLoad]();
				building = false;
				levelToLoad = -1;
				wake();
			}
		}
		
		// Awake runs once, when a behaviour is first active in the hierarchy, and not while a scene is built.
		internal static void wake()
		{
			if (building) return;
			foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
			{
				if (!behaviour.awoken)
				{
					behaviour.awoken = true;
					send(behaviour, "Awake");
				}
			}
		}
		
		// An exception in a message is printed, and the frame goes on.
		static void send(MonoBehaviour behaviour, string message)
		{
			(Type, string) key = (behaviour.GetType(), message);
			if (!messages.TryGetValue(key, out MethodInfo method))
			{
				messages[key] = method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			}
			try
			{
				method?.Invoke(behaviour, null);
			}
			catch (TargetInvocationException e)
			{
				Console.WriteLine(e.InnerException);
			}
		}
	}
	
	////////////////////////////////////////
	
	public enum KeyCode
	{
		Return, Space, R, Escape, F6
	}
	
	public enum TouchPhase
	{
		Began
	}
	
	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}
	
	// The host sets the input before a frame; what goes down or up lasts that one frame.
	public static class Input
	{
		public static Vector3 mousePosition;
		public static Touch[] touches = new Touch[0];
		
		public static HashSet<int> buttonsDown = new HashSet<int>();
		public static HashSet<int> buttonsUp = new HashSet<int>();
		public static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		public static HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		
		public static bool GetMouseButtonDown(int button)
		{
			return buttonsDown.Contains(button);
		}
		
		public static bool GetMouseButtonUp(int button)
		{
			return buttonsUp.Contains(button);
		}
		
		public static bool GetKeyDown(KeyCode key)
		{
			return keysDown.Contains(key);
		}
		
		public static bool GetKeyUp(KeyCode key)
		{
			return keysUp.Contains(key);
		}
	}
	
	public static class Screen
	{
		public static int width = 800;
		public static int height = 480;
	}
	
	////////////////////////////////////////
	
	public struct Vector2
	{
		public float x, y;
		
		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
		
		public static implicit operator Vector3(Vector2 v)
		{
			return new Vector3(v.x, v.y, 0);
		}
	}
	
	public struct Vector3
	{
		public float x, y, z;
		
		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}
	
	public struct Rect
	{
		public float x, y, width, height;
		
		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
		
		public bool Contains(Vector3 point)
		{
			return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
		}
	}
}
