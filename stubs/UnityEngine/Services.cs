// Stand-in for Unity's engine services (UnityEngine): time, scenes, input, screen, saved
// preferences, resources, web requests, logging and audio. No sound is made.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;

namespace UnityEngine
{
	public static class Time
	{
		internal static float frameDeltaTime;

		/// <summary>The frame's time, or the fixed step inside FixedUpdate and physics messages.</summary>
		public static float deltaTime { get { return Engine.inFixedStep ? fixedDeltaTime : frameDeltaTime; } }
		public static float fixedDeltaTime = 0.02f;
		public static float unscaledDeltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
	}

	public enum SystemLanguage { English, German, French, Italian, Spanish, Portuguese, Russian }

	public static class Application
	{
		public static int targetFrameRate = -1;
		public static string loadedLevelName { get; internal set; }
		public static SystemLanguage systemLanguage { get; internal set; }
		/// <summary>Set by Quit; the host reads it.</summary>
		public static bool isQuitting { get; internal set; }

		/// <summary>Loads the scene at the end of the frame; an unknown name is an error.</summary>
		public static void LoadLevel(string name)
		{
			// Throws here, where Unity only logs an error and loads nothing.
			if (!Engine.scenes.ContainsKey(name)) throw new ArgumentException("No scene " + name);
			Engine.pendingScene = name;
		}

		/// <summary>
		/// Returns nothing and loads just as LoadLevel does. Unity's call returns an AsyncOperation
		/// and loads in the background.
		/// </summary>
		public static void LoadLevelAsync(string name) { LoadLevel(name); }

		public static void Quit() { isQuitting = true; }
	}

	public enum KeyCode { Escape, Q, Z }

	public static class Input
	{
		public static Vector3 acceleration { get; internal set; }

		/// <summary>True in the one frame after the key was pressed.</summary>
		public static bool GetKeyDown(string name) { return Engine.keysDown.Contains(name.ToLowerInvariant()); }
		public static bool GetKeyDown(KeyCode key) { return GetKeyDown(key.ToString()); }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static int sleepTimeout;

		/// <summary>
		/// The fullscreen argument is ignored.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}

	public static class QualitySettings
	{
		static int level;

		public static void SetQualityLevel(int index) { level = index; }
		public static int GetQualityLevel() { return level; }
	}

	/// <summary>Saved to PlayerPrefs.txt in the working folder, so values outlive the program.</summary>
	public static class PlayerPrefs
	{
		const string file = "PlayerPrefs.txt";
		static Dictionary<string, string> values;

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					if (File.Exists(file))
					{
						foreach (string[] pair in File.ReadAllLines(file).Select(l => l.Split('\t')).Where(p => p.Length == 2)) values[pair[0]] = pair[1];
					}
				}
				return values;
			}
		}

		static string Get(string key) { string value; return Values.TryGetValue(key, out value) ? value : null; }

		static void Set(string key, string value)
		{
			Values[key] = value;
			File.WriteAllLines(file, values.Select(p => p.Key + "\t" + p.Value));
		}

		public static float GetFloat(string key, float defaultValue)
		{
			string value = Get("f:" + key);
			return value == null ? defaultValue : float.Parse(value, CultureInfo.InvariantCulture);
		}

		public static int GetInt(string key, int defaultValue)
		{
			string value = Get("i:" + key);
			return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
		}

		public static void SetFloat(string key, float value) { Set("f:" + key, value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetInt(string key, int value) { Set("i:" + key, value.ToString(CultureInfo.InvariantCulture)); }

		public static void DeleteAll()
		{
			Values.Clear();
			File.Delete(file);
		}
	}

	public class TextAsset : Object
	{
		public byte[] bytes;
	}

	public static class Resources
	{
		/// <summary>Reads Resources/name.* in the program's folder; null when there is none.</summary>
		public static Object Load(string name)
		{
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
			string path = Directory.Exists(folder) ? Directory.GetFiles(folder, name + ".*").FirstOrDefault() : null;
			// Every file found becomes a TextAsset holding its raw bytes, whatever its kind. Unity
			// loads the asset type the file was imported as.
			return path == null ? null : new TextAsset { name = name, bytes = File.ReadAllBytes(path) };
		}
	}

	/// <summary>A real HTTP GET, finished when the constructor returns.</summary>
	public class WWW
	{
		public bool isDone;
		public string error;
		public byte[] bytes;

		public WWW(string url)
		{
			try
			{
				using (HttpClient client = new HttpClient()) bytes = client.GetByteArrayAsync(url).Result;
			}
			catch (Exception e)
			{
				error = e.GetBaseException().Message;
			}
			isDone = true;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class AudioListener
	{
		public static bool pause;
		public static float volume = 1;
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		float sourceVolume = 1;

		public AudioClip clip;
		public float pitch = 1;
		public bool ignoreListenerVolume;
		public bool isPlaying { get; private set; }

		/// <summary>Clamped to 0..1 as in Unity.</summary>
		public float volume { get { return sourceVolume; } set { sourceVolume = Mathf.Clamp(value, 0, 1); } }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}
}
