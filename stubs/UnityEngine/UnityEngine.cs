// Stand-in for the Unity engine: the objects, components, life cycle, coroutines, web requests and
// PlayerPrefs that the app's MonoBehaviours use. The host drives it frame by frame (Engine.Frame);
// the renderer, physics and the device are not rebuilt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using StbImageSharp;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }

		public static Object Instantiate(Object original)
		{
			// Only a GameObject can be copied in this stub; any other Object throws
			// InvalidCastException, where Unity copies any Object.
			GameObject go = ((GameObject)original).Clone();
			go.name += "(Clone)";
			return go;
		}

		public static void Destroy(Object obj)
		{
			// Only a GameObject can be destroyed in this stub; passing a component throws
			// InvalidCastException, where Unity removes just that component.
			Engine.Destroy((GameObject)obj);
		}
	}

	public class GameObject : Object
	{
		public Transform transform;
		public bool activeSelf = true;
		internal bool bolDestroyed;
		/// <summary>
		/// The Transform is not in this list, so GetComponent&lt;Transform&gt;() gives null here,
		/// unlike Unity, where every GameObject's Transform is one of its components.
		/// </summary>
		internal List<Component> _Components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			Engine.Roots.Add(this);
		}

		public bool activeInHierarchy
		{
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			// Only the flag changes; Unity runs OnEnable, OnDisable and, on first activation,
			// Awake inside SetActive, while here Awake waits for the next Engine.Frame and the
			// other two are never called.
			activeSelf = value;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			_Components.Add(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in _Components)
			{
				if (c is T)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public T GetComponentInChildren<T>()
		{
			if (activeInHierarchy)
			{
				T own = GetComponent<T>();
				if (own != null)
				{
					return own;
				}
			}
			foreach (Transform child in transform._Children)
			{
				T found = child.gameObject.GetComponentInChildren<T>();
				if (found != null)
				{
					return found;
				}
			}
			return default(T);
		}

		public static GameObject Find(string name)
		{
			// A name without a slash matches only a root object here, while Unity finds an active
			// object of that name at any depth.
			string[] parts = name.Split('/');
			foreach (GameObject root in Engine.Roots.ToArray())
			{
				GameObject found = Walk(root, parts, 0);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		static GameObject Walk(GameObject go, string[] parts, int i)
		{
			if (go.name != parts[i] || !go.activeInHierarchy)
			{
				return null;
			}
			if (i == parts.Length - 1)
			{
				return go;
			}
			foreach (Transform child in go.transform._Children)
			{
				GameObject found = Walk(child.gameObject, parts, i + 1);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		internal GameObject Clone()
		{
			GameObject go = new GameObject(name);
			go.activeSelf = activeSelf;
			go.transform.localPosition = transform.localPosition;
			go.transform.localScale = transform.localScale;
			foreach (Component c in _Components)
			{
				go._Components.Add(c.CloneFor(go));
			}
			foreach (Transform child in transform._Children)
			{
				child.gameObject.Clone().transform.parent = go.transform;
			}
			return go;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return gameObject.GetComponentInChildren<T>();
		}

		internal virtual Component CloneFor(GameObject go)
		{
			Component c = (Component)MemberwiseClone();
			c.gameObject = go;
			return c;
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal List<Transform> _Children = new List<Transform>();
		Transform _Parent;
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);

		public Transform parent
		{
			get { return _Parent; }
			set
			{
				if (_Parent != null)
				{
					_Parent._Children.Remove(this);
				}
				else
				{
					Engine.Roots.Remove(gameObject);
				}
				_Parent = value;
				if (value != null)
				{
					value._Children.Add(this);
				}
				else
				{
					Engine.Roots.Add(gameObject);
				}
			}
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Transform>(_Children).GetEnumerator();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		public void StartCoroutine(IEnumerator routine)
		{
			Engine.StartCoroutine(this, routine);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.InvokeRepeating(this, methodName, time, repeatRate);
		}
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y) : this(x, y, 0f)
		{
		}

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public struct LayerMask
	{
		public int value;
	}

	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			// A null message throws NullReferenceException here; Unity logs it as Null.
			Engine.Print(message.ToString());
		}
	}

	public static class Application
	{
		public static void OpenURL(string url)
		{
			Engine.Print("open " + url);
		}
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get { return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant(); }
		}
	}

	public static class Resources
	{
		public static Object Load(string path)
		{
			// A path with no registered prefab throws KeyNotFoundException, unlike Unity's
			// Resources.Load, which returns null.
			return Engine.Prefabs[path];
		}

		public static void UnloadUnusedAssets()
		{
		}
	}

	/// <summary>
	/// Kept in the file that the setting PlayerPrefsFile names (player.prefs.json by default).
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> _Prefs;

		static string FileName
		{
			get { return Environment.GetEnvironmentVariable("PlayerPrefsFile") ?? "player.prefs.json"; }
		}

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (_Prefs == null)
				{
					_Prefs = File.Exists(FileName) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FileName)) : new Dictionary<string, object>();
				}
				return _Prefs;
			}
		}

		internal static void Reload()
		{
			_Prefs = null;
		}

		public static string GetString(string key)
		{
			object value;
			return Prefs.TryGetValue(key, out value) && value is string ? (string)value : string.Empty;
		}

		public static void SetString(string key, string value)
		{
			Prefs[key] = value;
			Save();
		}

		public static void SetInt(string key, int value)
		{
			Prefs[key] = value;
			Save();
		}

		public static void DeleteAll()
		{
			Prefs.Clear();
			Save();
		}

		static void Save()
		{
			File.WriteAllText(FileName, JsonConvert.SerializeObject(Prefs));
		}
	}

	public class WWWForm
	{
		internal List<KeyValuePair<string, string>> _Fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			_Fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}
	}

	/// <summary>
	/// GET for an address alone, form-encoded POST with a WWWForm; a coroutine that yields it resumes
	/// once the request has finished.
	/// </summary>
	public class WWW
	{
		public string url;
		Networking.Request _Request;
		Texture2D _Texture;

		public WWW(string url) : this(url, null)
		{
		}

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			_Request = new Networking.Request(url, form == null ? null : form._Fields);
		}

		public bool isDone
		{
			get { return _Request.task.IsCompleted; }
		}

		public string error
		{
			get { return _Request.task.Result; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(_Request.bytes ?? new byte[0]); }
		}

		public Texture2D texture
		{
			get
			{
				if (_Texture == null && _Request.bytes != null)
				{
					ImageResult image = ImageResult.FromMemory(_Request.bytes, ColorComponents.RedGreenBlueAlpha);
					_Texture = new Texture2D(image.Width, image.Height);
					_Texture.name = url;
				}
				return _Texture;
			}
		}
	}

	public class AndroidJavaClass
	{
		string _ClassName;

		public AndroidJavaClass(string className)
		{
			_ClassName = className;
		}

		public void CallStatic(string methodName, params object[] args)
		{
			AndroidJava.CallStatic(_ClassName, methodName, args);
		}
	}
}

namespace UnityEngine.Networking
{
	/// <summary>
	/// The HTTP request behind WWW; its task ends with null or the error text.
	/// </summary>
	internal class Request
	{
		static readonly HttpClient _Client = new HttpClient();
		public byte[] bytes;
		public Task<string> task;

		public Request(string url, List<KeyValuePair<string, string>> fields)
		{
			task = Task.Run(async () =>
			{
				try
				{
					HttpResponseMessage response = fields == null ? await _Client.GetAsync(url) : await _Client.PostAsync(url, new FormUrlEncodedContent(fields));
					bytes = await response.Content.ReadAsByteArrayAsync();
					return response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
				}
				catch (Exception e)
				{
					return e.Message;
				}
			});
		}
	}
}
