// Stand-in for the Unity engine's player loop, the part the host drives: Awake, Start, FixedUpdate
// and Update on the components of active objects, coroutines, InvokeRepeating, messages sent from
// the phone's side, and Destroy at the end of the frame. An exception is printed as Unity's console
// prints it and the frames go on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator steps;
		}

		class Repeat
		{
			public MonoBehaviour owner;
			public string method;
			public double next;
			public float rate;
		}

		const double FixedStep = 0.02;
		public static TextWriter Out = Console.Out;
		public static List<GameObject> Roots = new List<GameObject>();
		public static Dictionary<string, Object> Prefabs = new Dictionary<string, Object>();
		static List<Routine> _Routines = new List<Routine>();
		static List<Repeat> _Repeats = new List<Repeat>();
		static List<GameObject> _Destroyed = new List<GameObject>();
		static Queue<Action> _Messages = new Queue<Action>();
		static HashSet<MonoBehaviour> _Awoken = new HashSet<MonoBehaviour>();
		static HashSet<MonoBehaviour> _Started = new HashSet<MonoBehaviour>();
		static Stopwatch _Clock = Stopwatch.StartNew();
		static double _FixedTime;

		public static double time
		{
			get { return _Clock.Elapsed.TotalSeconds; }
		}

		/// <summary>
		/// True while a coroutine waits on a request or a message waits for the next frame.
		/// </summary>
		public static bool Busy
		{
			get { return _Messages.Count > 0 || _Routines.Exists(r => r.steps.Current is WWW); }
		}

		public static void Reset()
		{
			Roots.Clear();
			Prefabs.Clear();
			_Routines.Clear();
			_Repeats.Clear();
			_Destroyed.Clear();
			_Messages.Clear();
			_Awoken.Clear();
			_Started.Clear();
			_Clock.Restart();
			_FixedTime = 0;
			PlayerPrefs.Reload();
		}

		public static void Print(string line)
		{
			Out.WriteLine(line);
		}

		public static void Report(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null)
			{
				e = e.InnerException;
			}
			Print(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		/// <summary>
		/// Calls a component's method by name, private or public, as Unity does for its messages.
		/// </summary>
		public static void Call(Component target, string method, params object[] args)
		{
			Type[] types = Array.ConvertAll(args, a => a.GetType());
			MethodInfo info = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, types, null);
			if (info == null)
			{
				return;
			}
			try
			{
				info.Invoke(target, args);
			}
			catch (Exception e)
			{
				Report(e);
			}
		}

		/// <summary>
		/// Delivers a message on a later frame to the components of the object with that name, as
		/// UnitySendMessage does.
		/// </summary>
		public static void SendMessage(string objectName, string method, string message)
		{
			_Messages.Enqueue(() =>
			{
				GameObject go = GameObject.Find(objectName);
				if (go != null)
				{
					foreach (Component c in go._Components.ToArray())
					{
						Call(c, method, message);
					}
				}
			});
		}

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator steps)
		{
			Routine routine = new Routine { owner = owner, steps = steps };
			_Routines.Add(routine);
			Step(routine);
		}

		internal static void InvokeRepeating(MonoBehaviour owner, string method, float delay, float rate)
		{
			_Repeats.Add(new Repeat { owner = owner, method = method, next = time + delay, rate = rate });
		}

		internal static void Destroy(GameObject go)
		{
			_Destroyed.Add(go);
		}

		static void Step(Routine routine)
		{
			try
			{
				if (!routine.steps.MoveNext())
				{
					_Routines.Remove(routine);
				}
			}
			catch (Exception e)
			{
				_Routines.Remove(routine);
				Report(e);
			}
		}

		static void Collect(GameObject go, List<MonoBehaviour> list)
		{
			if (!go.activeSelf)
			{
				return;
			}
			foreach (Component c in go._Components)
			{
				if (c is MonoBehaviour)
				{
					list.Add((MonoBehaviour)c);
				}
			}
			foreach (Transform child in go.transform._Children.ToArray())
			{
				Collect(child.gameObject, list);
			}
		}

		public static void Frame()
		{
			int iMessages = _Messages.Count;
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			foreach (GameObject root in Roots.ToArray())
			{
				Collect(root, behaviours);
			}
			foreach (MonoBehaviour b in behaviours)
			{
				if (_Awoken.Add(b))
				{
					Call(b, "Awake");
				}
			}
			foreach (MonoBehaviour b in behaviours)
			{
				if (b.enabled && _Started.Add(b))
				{
					Call(b, "Start");
				}
			}
			// At most five fixed steps run in a frame, and the next line drops any further
			// backlog; Unity's default Maximum Allowed Timestep of a third of a second allows
			// about sixteen steps of 0.02 before it holds back.
			for (int i = 0; i < 5 && _FixedTime + FixedStep <= time; i++)
			{
				_FixedTime += FixedStep;
				foreach (MonoBehaviour b in behaviours)
				{
					if (b.enabled)
					{
						Call(b, "FixedUpdate");
					}
				}
			}
			_FixedTime = Math.Max(_FixedTime, time - FixedStep);
			foreach (MonoBehaviour b in behaviours)
			{
				if (b.enabled)
				{
					Call(b, "Update");
				}
			}
			for (int i = iMessages; i > 0; i--)
			{
				_Messages.Dequeue()();
			}
			// A coroutine stops here only when its object is destroyed, so one on an inactive
			// object keeps running, unlike Unity, which stops the coroutines of a deactivated
			// GameObject.
			foreach (Routine routine in _Routines.ToArray())
			{
				WWW w = routine.steps.Current as WWW;
				if (routine.owner.gameObject.bolDestroyed)
				{
					_Routines.Remove(routine);
				}
				else if (w == null || w.isDone)
				{
					Step(routine);
				}
			}
			foreach (Repeat repeat in _Repeats.ToArray())
			{
				if (!repeat.owner.gameObject.bolDestroyed && time >= repeat.next)
				{
					repeat.next += repeat.rate;
					Call(repeat.owner, repeat.method);
				}
			}
			foreach (GameObject go in _Destroyed.ToArray())
			{
				if (!go.bolDestroyed)
				{
					go.transform.parent = null;
					Roots.Remove(go);
					Dispose(go);
				}
			}
			_Destroyed.Clear();
		}

		static void Dispose(GameObject go)
		{
			go.bolDestroyed = true;
			// OnDestroy goes to every component, including ones that never got Awake, whereas
			// Unity calls it only on objects that were once active.
			foreach (Component c in go._Components)
			{
				Call(c, "OnDestroy");
			}
			foreach (Transform child in go.transform._Children)
			{
				Dispose(child.gameObject);
			}
		}
	}
}
