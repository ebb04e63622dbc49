// Stand-in for Unity's scene manager and Android bridge (Unity and the device are not rebuilt).
// LoadScene takes effect at the end of the frame: every object not kept by DontDestroyOnLoad is
// destroyed and the host builds the scene. AndroidJavaClass / AndroidJavaObject stand for a phone
// with a vibrator: they keep each call in `calls` and answer the answer a test put in `answers` for
// that method, else true for hasVibrator, else the default of the asked type (a stand-in object
// for AndroidJavaObject). Permission requests are kept in `calls` too.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(int sceneBuildIndex)
		{
			Engine.RequestScene(sceneBuildIndex);
		}
	}
}

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		public static readonly List<string> calls = new List<string>();
		public static readonly Dictionary<string, object> answers = new Dictionary<string, object>();

		readonly string className;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
			if (!(this is AndroidJavaClass) && args != null)
				Keep("new", args);
		}

		public void Call(string methodName, params object[] args)
		{
			Keep(methodName, args);
		}

		public T Call<T>(string methodName, params object[] args)
		{
			Keep(methodName, args);
			return Answer<T>(methodName);
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Keep(methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			Keep(methodName, args);
			return Answer<T>(methodName);
		}

		public T GetStatic<T>(string fieldName)
		{
			Keep(fieldName, new object[0]);
			return Answer<T>(fieldName);
		}

		void Keep(string member, object[] args)
		{
			calls.Add(className + "." + member + "(" + string.Join(", ", args.Select(a => a == null ? "null" : a.ToString())) + ")");
		}

		T Answer<T>(string member)
		{
			object answer;
			if (answers.TryGetValue(member, out answer))
				return (T)answer;
			if (member == "hasVibrator")
				return (T)(object)true;
			if (typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject(className + "." + member + "()", null);
			return default(T);
		}

		public override string ToString()
		{
			return className;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}

namespace UnityEngine.Android
{
	public static class Permission
	{
		public static void RequestUserPermission(string permission)
		{
			AndroidJavaObject.calls.Add("Permission.RequestUserPermission(" + permission + ")");
		}
	}
}

namespace UnityEngine.Serialization
{
	/// <summary>Holds the namespace that the scripts' usings name; nothing in it is used.</summary>
	internal static class Placeholder
	{
	}
}
