// Stand-in for Unity's core services (Unity is not rebuilt): Time, Input, coroutines, attributes,
// Debug, Application, PlayerPrefs (kept in a file under persistentDataPath), Resources (blank
// placeholders) and JsonUtility (handed on to System.Text.Json).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		/// <summary>The host's clock: frames run at a fixed step and the work within a frame takes no
		/// time, so it reads as `time` (nothing here changes the time scale).</summary>
		public static float realtimeSinceStartup { get { return time; } }
		public static int frameCount { get; internal set; }
	}

	public static class Input
	{
		static bool touched;
		static Vector3 touchPosition;

		public static Vector3 mousePosition
		{
			get { return touchPosition; }
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && touched;
		}

		internal static void SetTouch(Vector2 screenPoint)
		{
			touched = true;
			touchPosition = screenPoint;
		}

		internal static void Clear()
		{
			touched = false;
		}
	}

	public class YieldInstruction
	{
	}

	public class Coroutine : YieldInstruction
	{
		internal readonly IEnumerator routine;
		internal float resumeAt;
		internal int frame;

		internal Coroutine(IEnumerator routine)
		{
			this.routine = routine;
		}

		/// <summary>Not in the frame it yielded in, and its wait is over.</summary>
		internal bool Ready
		{
			get { return Time.frameCount > frame && Time.time >= resumeAt - 1e-4f; }
		}
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public class SerializeField : Attribute
	{
	}

	public class HideInInspector : Attribute
	{
	}

	public static class Debug
	{
		public static void Log(object message)
		{
		}
	}

	public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	/// <summary>
	/// Runs as an Android player. OpenURL keeps the addresses; the advertising id request is kept
	/// with the device calls and answers through the callback with advertisingId and
	/// trackingEnabled, which a test may change.
	/// </summary>
	public static class Application
	{
		public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "snowball-data");
		public static string advertisingId = "00000000-0000-4000-8000-000000000001";
		public static bool trackingEnabled = true;
		public static readonly List<string> openedUrls = new List<string>();

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.Android; }
		}

		public static void OpenURL(string url)
		{
			openedUrls.Add(url);
		}

		public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
		{
			AndroidJavaObject.calls.Add("Application.RequestAdvertisingIdentifierAsync()");
			delegateMethod(advertisingId, trackingEnabled, string.Empty);
			return true;
		}
	}

	/// <summary>
	/// Keys in memory and in one JSON file under Application.persistentDataPath, written on every
	/// change and read again when the path changes.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values;
		static string loadedPath;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); }
		}

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (values == null || loadedPath != FilePath)
				{
					loadedPath = FilePath;
					values = File.Exists(loadedPath)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(loadedPath))
						: new Dictionary<string, JsonElement>();
				}
				return values;
			}
		}

		static void Set(string key, object value)
		{
			Values[key] = JsonSerializer.SerializeToElement(value);
			Save();
		}

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			JsonElement value;
			return Values.TryGetValue(key, out value) && value.ValueKind == JsonValueKind.Number ? value.GetInt32() : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			JsonElement value;
			return Values.TryGetValue(key, out value) && value.ValueKind == JsonValueKind.Number ? value.GetSingle() : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			JsonElement value;
			return Values.TryGetValue(key, out value) && value.ValueKind == JsonValueKind.String ? value.GetString() : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value);
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, value);
		}

		public static void SetString(string key, string value)
		{
			Set(key, value);
		}
	}

	/// <summary>Every asked resource is a blank placeholder of the asked type.</summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object
		{
			Object value;
			string key = typeof(T).Name + ":" + path;
			if (!loaded.TryGetValue(key, out value))
			{
				value = (Object)Activator.CreateInstance(typeof(T), true);
				value.name = path;
				loaded[key] = value;
			}
			return (T)value;
		}
	}

	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		public static T FromJson<T>(string json)
		{
			return JsonSerializer.Deserialize<T>(json, options);
		}
	}
}
