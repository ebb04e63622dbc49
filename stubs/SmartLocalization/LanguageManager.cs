// Replacement for SmartLocalization's LanguageManager (outside code that no registry serves).
// It reads the language files that ship with the game in Resources/Languages/, one JSON object of
// key -> text per language, named by the language code (en.json, ru.json), and looks keys up in the
// active one. Only the members the game calls are here.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace SmartLocalization
{
	public class LanguageManager
	{
		static LanguageManager instance;

		public static LanguageManager Instance
		{
			get
			{
				if (instance == null)
					instance = new LanguageManager();
				return instance;
			}
		}

		static string Folder
		{
			get { return Path.Combine(System.AppContext.BaseDirectory, "Resources", "Languages"); }
		}

		Dictionary<string, string> texts = new Dictionary<string, string>();

		public string CurrentLanguage { get; private set; }

		LanguageManager()
		{
			List<string> languages = GetSupportedLanguages();
			if (languages.Count > 0)
				ChangeLanguage(languages.Contains("en") ? "en" : languages[0]);
		}

		/// <summary>
		/// The codes of the language files that ship, in alphabetical order.
		/// </summary>
		public List<string> GetSupportedLanguages()
		{
			if (!Directory.Exists(Folder))
				return new List<string>();
			return Directory.GetFiles(Folder, "*.json")
				.Select(Path.GetFileNameWithoutExtension)
				.OrderBy(code => code, System.StringComparer.Ordinal)
				.ToList();
		}

		public void ChangeLanguage(string languageCode)
		{
			string json = File.ReadAllText(Path.Combine(Folder, languageCode + ".json"));
			texts = JsonSerializer.Deserialize<Dictionary<string, string>>(json);
			CurrentLanguage = languageCode;
		}

		public bool HasKey(string key)
		{
			return key != null && texts.ContainsKey(key);
		}

		/// <summary>
		/// The text of the key in the active language, or null when the file does not hold it.
		/// </summary>
		public string GetTextValue(string key)
		{
			string value;
			return key != null && texts.TryGetValue(key, out value) ? value : null;
		}
	}
}
