// Stand-in for the Unity 4 player's frame loop, the one part with no Unity counterpart: the host calls
// Step once a frame and sets sceneLoader, which Application.LoadLevel calls to lay out a scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal class Invocation
		{
			public MonoBehaviour target;
			public string method;
			public float time;
		}

		internal class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator routine;
			public float resumeAt;
		}

		public static Action<string> sceneLoader;
		// The GUI buttons drawn in the last frame, for the host's listing.
		public static readonly List<KeyValuePair<Rect, string>> guiButtons = new List<KeyValuePair<Rect, string>>();

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<Routine> routines = new List<Routine>();
		static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
		static bool s_inFrame;
		static string s_pendingLevel;

		// One frame: Start, Update, due Invokes and coroutines, LateUpdate, OnGUI; then the destroyed objects go.
		public static void Step(float deltaTime)
		{
			s_inFrame = true;
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Input.NextFrame();
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			foreach (GameObject go in objects)
			{
				if (go.activeInHierarchy)
				{
					behaviours.AddRange(go.m_components.OfType<MonoBehaviour>());
				}
			}
			foreach (MonoBehaviour b in behaviours)
			{
				if (Runs(b) && !b.m_started)
				{
					b.m_started = true;
					Send(b, "Start");
				}
			}
			SendAll(behaviours, "Update");
			foreach (Invocation i in invokes.FindAll(i => i.time <= Time.time))
			{
				invokes.Remove(i);
				if (i.target)
				{
					Send(i.target, i.method);
				}
			}
			foreach (Routine r in routines.ToArray())
			{
				if (!r.owner || !r.owner.gameObject.activeInHierarchy || r.resumeAt <= Time.time && !Resume(r))
				{
					routines.Remove(r);
				}
			}
			SendAll(behaviours, "LateUpdate");
			guiButtons.Clear();
			SendAll(behaviours, "OnGUI");
			s_inFrame = false;
			FlushDestroyed();
			if (s_pendingLevel != null)
			{
				string level = s_pendingLevel;
				s_pendingLevel = null;
				LoadLevel(level);
			}
		}

		// Destroys every root object not kept with DontDestroyOnLoad, then lays out the scene (at the end of the frame when in one).
		internal static void LoadLevel(string name)
		{
			if (s_inFrame)
			{
				s_pendingLevel = name;
				return;
			}
			FlushDestroyed();
			foreach (GameObject go in objects.ToArray())
			{
				if (go.transform.parent == null && !go.m_dontDestroyOnLoad)
				{
					DestroyNow(go);
				}
			}
			sceneLoader(name);
		}

		internal static bool Resume(Routine r)
		{
			if (!r.routine.MoveNext())
			{
				return false;
			}
			WaitForSeconds wait = r.routine.Current as WaitForSeconds;
			r.resumeAt = wait != null ? Time.time + wait.m_seconds : 0;
			return true;
		}

		// Awake, on the components of an object (and those below it) that become active for the first time.
		internal static void Awaken(GameObject go)
		{
			if (!go.m_activeSelf)
			{
				return;
			}
			foreach (Component c in go.m_components.ToArray())
			{
				if (!c.m_awoken)
				{
					c.m_awoken = true;
					Send(c, "Awake");
				}
			}
			foreach (Transform child in go.transform.m_children.ToArray())
			{
				Awaken(child.gameObject);
			}
		}

		static bool Runs(Behaviour b)
		{
			return b && b.enabled && b.gameObject.activeInHierarchy;
		}

		static void SendAll(List<MonoBehaviour> behaviours, string message)
		{
			foreach (MonoBehaviour b in behaviours)
			{
				if (Runs(b))
				{
					Send(b, message);
				}
			}
		}

		// Calls the method of that name (private too) with no arguments, as Unity's messages do.
		static void Send(Component target, string message)
		{
			string key = target.GetType().FullName + "." + message;
			MethodInfo method;
			if (!s_methods.TryGetValue(key, out method))
			{
				for (Type t = target.GetType(); method == null && t != typeof(Component); t = t.BaseType)
				{
					method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				s_methods[key] = method;
			}
			if (method == null)
			{
				return;
			}
			try
			{
				method.Invoke(target, null);
			}
			catch (TargetInvocationException e)
			{
				Console.WriteLine("Exception in " + key + ": " + e.InnerException);
			}
		}

		static void FlushDestroyed()
		{
			foreach (Object obj in destroyQueue.ToArray())
			{
				if (obj is GameObject)
				{
					DestroyNow((GameObject)obj);
				}
				else if (obj is Component)
				{
					((Component)obj).gameObject.m_components.Remove((Component)obj);
					obj.m_destroyed = true;
				}
			}
			destroyQueue.Clear();
		}

		static void DestroyNow(GameObject go)
		{
			foreach (Transform child in go.transform.m_children.ToArray())
			{
				DestroyNow(child.gameObject);
			}
			go.transform.SetParent(null);
			objects.Remove(go);
			go.m_destroyed = true;
			foreach (Component c in go.m_components)
			{
				c.m_destroyed = true;
			}
		}
	}
}
