// Small working replacement for the anti-cheat toolkit's ObscuredPrefs (not the toolkit itself):
// typed values kept in a file under Application.persistentDataPath, each stored encoded with a
// check value. A value changed outside the program calls onAlterationDetected when it is read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public static class ObscuredPrefs
	{
		const string FILE_NAME = "ObscuredPrefs.txt";

		struct Entry
		{
			public string type;
			public string encoded;
			public string check;
		}

		static readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>();
		static string loadedFrom;

		public static Action onAlterationDetected;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, FILE_NAME); } }

		static Dictionary<string, Entry> Entries
		{
			get
			{
				if (loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					entries.Clear();
					if (File.Exists(loadedFrom))
					{
						foreach (string line in File.ReadAllLines(loadedFrom))
						{
							string[] parts = line.Split('\t');
							if (parts.Length == 4) entries[parts[0]] = new Entry { type = parts[1], encoded = parts[2], check = parts[3] };
						}
					}
				}
				return entries;
			}
		}

		public static bool HasKey(string key) { return Entries.ContainsKey(key); }

		public static void DeleteKey(string key) { if (Entries.Remove(key)) Save(); }

		public static void DeleteAll() { Entries.Clear(); Save(); }

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FilePath, Entries.Select(e => e.Key + "\t" + e.Value.type + "\t" + e.Value.encoded + "\t" + e.Value.check));
		}

		static void Set(string key, string type, string value)
		{
			string encoded = Encode(key, value);
			Entries[key] = new Entry { type = type, encoded = encoded, check = Check(key, type, encoded) };
			// Every set rewrites the whole file at once. The toolkit's ObscuredPrefs writes
			// through PlayerPrefs, which leaves writing to disk to Save or application quit.
			Save();
		}

		/// <summary>The stored text of the key when it holds that type; null otherwise.</summary>
		static string Get(string key, string type)
		{
			Entry entry;
			if (!Entries.TryGetValue(key, out entry) || entry.type != type) return null;
			if (entry.check != Check(key, entry.type, entry.encoded) && onAlterationDetected != null) onAlterationDetected();
			try { return Decode(key, entry.encoded); }
			catch (FormatException) { return null; }
		}

		static byte[] Pad(string key, int length)
		{
			byte[] pad = new byte[length];
			uint state = Hash(key) | 1;
			for (int i = 0; i < length; i++)
			{
				state ^= state << 13; state ^= state >> 17; state ^= state << 5;
				pad[i] = (byte)state;
			}
			return pad;
		}

		static string Encode(string key, string value)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(value);
			byte[] pad = Pad(key, bytes.Length);
			for (int i = 0; i < bytes.Length; i++) bytes[i] ^= pad[i];
			return Convert.ToBase64String(bytes);
		}

		static string Decode(string key, string encoded)
		{
			byte[] bytes = Convert.FromBase64String(encoded);
			byte[] pad = Pad(key, bytes.Length);
			for (int i = 0; i < bytes.Length; i++) bytes[i] ^= pad[i];
			return Encoding.UTF8.GetString(bytes);
		}

		static uint Hash(string text)
		{
			uint hash = 2166136261;
			foreach (char c in text) hash = (hash ^ c) * 16777619;
			return hash;
		}

		static string Check(string key, string type, string encoded)
		{
			return Hash(key + "|" + type + "|" + encoded + "|check").ToString("x8");
		}

		static string Text(float value) { return value.ToString("R", CultureInfo.InvariantCulture); }

		static float[] Floats(string text, int count)
		{
			float[] values = new float[count];
			string[] parts = text == null ? new string[0] : text.Split(';');
			for (int i = 0; i < count && i < parts.Length; i++) float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]);
			return values;
		}

		public static void SetString(string key, string value) { Set(key, "string", value ?? string.Empty); }
		public static string GetString(string key) { return Get(key, "string") ?? string.Empty; }

		public static void SetInt(string key, int value) { Set(key, "int", value.ToString(CultureInfo.InvariantCulture)); }
		public static int GetInt(string key)
		{
			int value;
			int.TryParse(Get(key, "int"), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
			return value;
		}

		public static void SetLong(string key, long value) { Set(key, "long", value.ToString(CultureInfo.InvariantCulture)); }
		public static long GetLong(string key)
		{
			long value;
			long.TryParse(Get(key, "long"), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
			return value;
		}

		public static void SetFloat(string key, float value) { Set(key, "float", Text(value)); }
		public static float GetFloat(string key) { return Floats(Get(key, "float"), 1)[0]; }

		public static void SetDouble(string key, double value) { Set(key, "double", value.ToString("R", CultureInfo.InvariantCulture)); }

		public static void SetBool(string key, bool value) { Set(key, "bool", value ? "1" : "0"); }
		public static bool GetBool(string key) { return Get(key, "bool") == "1"; }

		public static void SetColor(string key, Color value) { Set(key, "Color", Text(value.r) + ";" + Text(value.g) + ";" + Text(value.b) + ";" + Text(value.a)); }
		public static Color GetColor(string key)
		{
			float[] c = Floats(Get(key, "Color"), 4);
			return new Color(c[0], c[1], c[2], c[3]);
		}

		public static void SetVector2(string key, Vector2 value) { Set(key, "Vector2", Text(value.x) + ";" + Text(value.y)); }
		public static Vector2 GetVector2(string key)
		{
			float[] v = Floats(Get(key, "Vector2"), 2);
			return new Vector2(v[0], v[1]);
		}

		public static void SetVector3(string key, Vector3 value) { Set(key, "Vector3", Text(value.x) + ";" + Text(value.y) + ";" + Text(value.z)); }
	}
}
