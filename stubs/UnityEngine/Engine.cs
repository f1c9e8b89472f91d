// Stand-in-only class, not part of Unity's API: it does the engine's part for a host or a test.
// It registers scene builders, runs frames (fixed steps with physics, Update, Invoke, LateUpdate,
// then a pending scene load), presses keys for one frame and sets the accelerometer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Tuple<MonoBehaviour, string, float>> invokes = new List<Tuple<MonoBehaviour, string, float>>();
		internal static HashSet<string> keysDown = new HashSet<string>();
		internal static bool inFixedStep;
		internal static string pendingScene;

		internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static Dictionary<Tuple<Type, string>, MethodInfo> methods = new Dictionary<Tuple<Type, string>, MethodInfo>();
		static HashSet<string> pressedKeys = new HashSet<string>();
		static bool building;
		static float fixedTimeLeft;

		/// <summary>Registers the builder that creates the objects of a scene when it is loaded by name.</summary>
		public static void AddScene(string sceneName, Action builder) { scenes[sceneName] = builder; }

		/// <summary>Runs a builder; its objects wake only after it returns, in creation order.</summary>
		public static void Build(Action builder)
		{
			building = true;
			try { builder(); }
			finally { building = false; }
			Refresh();
		}

		public static void PressKey(string key) { pressedKeys.Add(key.ToLowerInvariant()); }

		public static void Tilt(float x) { Input.acceleration = new Vector3(x, Input.acceleration.y, Input.acceleration.z); }

		public static SystemLanguage language { set { Application.systemLanguage = value; } }

		/// <summary>Destroys every object, kept ones too, and drops pending calls, keys and loads.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) Object.Destroy(go);
			invokes.Clear();
			pressedKeys.Clear();
			pendingScene = null;
		}

		public static void Run(float seconds)
		{
			for (float t = 0; t < seconds - 1e-4f; t += Time.unscaledDeltaTime) Frame();
		}

		public static void Frame()
		{
			float frame = Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 60;
			keysDown = pressedKeys;
			pressedKeys = new HashSet<string>();
			Time.unscaledDeltaTime = Time.frameDeltaTime = frame;
			Time.time += frame;
			Time.timeSinceLevelLoad += frame;

			for (fixedTimeLeft += frame; fixedTimeLeft >= Time.fixedDeltaTime - 1e-5f; fixedTimeLeft -= Time.fixedDeltaTime)
			{
				SendToAll("Start");
				inFixedStep = true;
				SendToAll("FixedUpdate");
				Physics.Step();
				inFixedStep = false;
			}
			SendToAll("Start");
			SendToAll("Update");
			foreach (var call in invokes.Where(c => c.Item3 <= Time.time + 1e-4f).ToArray())
			{
				invokes.Remove(call);
				if (call.Item1) Call(call.Item1, call.Item2);
			}
			SendToAll("LateUpdate");
			keysDown.Clear();

			if (pendingScene != null) LoadScene();
		}

		static void LoadScene()
		{
			string sceneName = pendingScene;
			pendingScene = null;
			foreach (GameObject go in objects.Where(g => g.transform.parent == null && !g.kept).ToArray()) Object.Destroy(go);
			Time.timeSinceLevelLoad = 0;
			Application.loadedLevelName = sceneName;
			Build(scenes[sceneName]);
		}

		/// <summary>Wakes what became active (Awake, OnEnable) and sends OnDisable to what stopped being so.</summary>
		internal static void Refresh()
		{
			if (building) return;
			foreach (GameObject go in objects.ToArray())
			{
				foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().ToArray())
				{
					if (behaviour.destroyed) continue;
					if (!behaviour.awoken && go.activeInHierarchy)
					{
						behaviour.awoken = true;
						Call(behaviour, "Awake");
					}
					bool live = behaviour.awoken && behaviour.enabled && go.activeInHierarchy;
					if (live != behaviour.live)
					{
						behaviour.live = live;
						Call(behaviour, live ? "OnEnable" : "OnDisable");
					}
				}
			}
		}

		static void SendToAll(string message)
		{
			foreach (GameObject go in objects.ToArray())
			{
				foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().ToArray())
				{
					if (!behaviour.live || behaviour.destroyed || !go.activeInHierarchy) continue;
					if (message == "Start")
					{
						if (behaviour.started) continue;
						behaviour.started = true;
					}
					Call(behaviour, message);
				}
			}
		}

		/// <summary>Calls a message method by name, private and inherited ones included; false when there is none.</summary>
		internal static bool Call(MonoBehaviour behaviour, string methodName, params object[] args)
		{
			Tuple<Type, string> key = Tuple.Create(behaviour.GetType(), methodName);
			MethodInfo method;
			if (!methods.TryGetValue(key, out method))
			{
				for (Type t = key.Item1; t != null && method == null; t = t.BaseType)
				{
					method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
				}
				methods[key] = method;
			}
			if (method == null) return false;
			try
			{
				method.Invoke(behaviour, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.Log("Exception in " + key.Item1.Name + "." + methodName + ": " + e.InnerException);
			}
			return true;
		}
	}
}
