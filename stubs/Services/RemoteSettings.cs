// Stand-in for Unity Remote Settings (a remote-config server is not rebuilt): every key answers
// the default the caller passes, unless a test has put a value for it in `values`.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class RemoteSettings
	{
		/// <summary>Values a test sets; the server's answers.</summary>
		public static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static int GetInt(string key, int defaultValue = 0)
		{
			object value;
			return values.TryGetValue(key, out value) ? Convert.ToInt32(value) : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			object value;
			return values.TryGetValue(key, out value) ? Convert.ToSingle(value) : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			object value;
			return values.TryGetValue(key, out value) ? Convert.ToString(value) : defaultValue;
		}
	}
}
