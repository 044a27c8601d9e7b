// Stand-in for the PreviewLabs.PlayerPrefs plugin: a typed key/value store (string, int, float, bool)
// kept in memory and written by Flush to "PlayerPrefs.txt" under Application.persistentDataPath.
// The file is read on first access, so a later run reads it back. File format: one entry per line,
// "<type>\t<key>\t<value>" with type s/i/f/b and key and value escaped (\\ \t \n \r), invariant culture.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace PreviewLabs
{
	public static class PlayerPrefs
	{
		private const string FILE_NAME = "PlayerPrefs.txt";

		private static Dictionary<string, object> _values;
		private static string _loadedFrom;

		/// <summary>Test/host hook: drops the in-memory values, so the next access reads the file again (a restart).</summary>
		public static void Reload()
		{
			_values = null;
			_loadedFrom = null;
		}

		public static void Flush()
		{
			Dictionary<string, object> values = Values();
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in values)
			{
				object v = pair.Value;
				string type = v is int ? "i" : v is float ? "f" : v is bool ? "b" : "s";
				string text = v is float ? ((float)v).ToString("R", CultureInfo.InvariantCulture) : v is bool ? ((bool)v ? "1" : "0") : Convert.ToString(v, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(text)).Append('\n');
			}
			string path = FilePath();
			string dir = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(dir))
			{
				Directory.CreateDirectory(dir);
			}
			string temp = path + ".tmp";
			File.WriteAllText(temp, sb.ToString(), new UTF8Encoding(false));
			File.Move(temp, path, true);
		}

		public static string GetString(string key, string defaultValue = "")
		{
			object v;
			return Values().TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			object v;
			return Values().TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			object v;
			return Values().TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static bool GetBool(string key, bool defaultValue = false)
		{
			object v;
			return Values().TryGetValue(key, out v) && v is bool ? (bool)v : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Values()[key] = value ?? string.Empty;
		}

		public static void SetInt(string key, int value)
		{
			Values()[key] = value;
		}

		public static void SetFloat(string key, float value)
		{
			Values()[key] = value;
		}

		public static void SetBool(string key, bool value)
		{
			Values()[key] = value;
		}

		private static string FilePath()
		{
			return Path.Combine(UnityEngine.Application.persistentDataPath ?? string.Empty, FILE_NAME);
		}

		// Reads the file lazily; a changed data folder counts as another device, so it is read too.
		private static Dictionary<string, object> Values()
		{
			string path = FilePath();
			if (_values != null && _loadedFrom == path)
			{
				return _values;
			}
			_values = new Dictionary<string, object>();
			_loadedFrom = path;
			if (!File.Exists(path))
			{
				return _values;
			}
			foreach (string line in File.ReadAllText(path, Encoding.UTF8).Split('\n'))
			{
				string[] parts = line.TrimEnd('\r').Split('\t');
				if (parts.Length != 3)
				{
					continue;
				}
				string key = Unescape(parts[1]);
				string text = Unescape(parts[2]);
				int i;
				float f;
				switch (parts[0])
				{
				case "s":
					_values[key] = text;
					break;
				case "i":
					if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
					{
						_values[key] = i;
					}
					break;
				case "f":
					if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
					{
						_values[key] = f;
					}
					break;
				case "b":
					_values[key] = text == "1";
					break;
				}
			}
			return _values;
		}

		private static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		private static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}
	}
}
