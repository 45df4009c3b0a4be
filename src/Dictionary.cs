/*
 * Holds configuration values under string keys as boxed objects, each keeping its own type.
 * Setters overwrite, and each typed getter succeeds only when the stored object is of exactly that
 * type. TryParse reads JSON whose entries are objects with one type-name member, and merges into
 * the store only after the whole text has been read. ToString writes the same shape back, with
 * vectors and colours as number arrays, so its text can be read again by TryParse.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Typed key-value store for the configuration files. Each value keeps its type through the JSON
/// of ToString and TryParse: {"KEY":{"int":5},"COLOR":{"Color":[1,0,0,1]}}.
/// </summary>
public class Dictionary
{
	/// <summary>
	/// Uses the default, case-sensitive key comparison. A later set or parse of the same key
	/// replaces the value.
	/// </summary>
	private Dictionary<string, object> values = new Dictionary<string, object>();

	/// <summary>
	/// These names are the only type tags TryParse accepts, and the ones ToString writes.
	/// </summary>
	private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>
	{
		{ "bool", typeof(bool) }, { "byte", typeof(byte) }, { "int", typeof(int) }, { "float", typeof(float) },
		{ "double", typeof(double) }, { "string", typeof(string) }, { "Vector2", typeof(Vector2) },
		{ "Vector3", typeof(Vector3) }, { "Color", typeof(Color) }, { "Color32", typeof(Color32) }
	};

	public int Count { get { return values.Count; } }

	public IEnumerable<string> Keys { get { return values.Keys; } }

	public void DeleteAll()
	{
		values.Clear();
	}

	public void SetBool(string key, bool value) { values[key] = value; }
	public void SetInt(string key, int value) { values[key] = value; }
	public void SetFloat(string key, float value) { values[key] = value; }
	public void SetString(string key, string value) { values[key] = value; }
	public void SetColor(string key, Color value) { values[key] = value; }
	public void SetVector2(string key, Vector2 value) { values[key] = value; }

	public bool TryGetType(string key, out Type type)
	{
		object value;
		// A key that holds null, as after SetString(key, null), reports false here, the same as a
		// missing key.
		type = values.TryGetValue(key, out value) && value != null ? value.GetType() : null;
		return type != null;
	}

	private bool TryGet<T>(string key, out T value)
	{
		object stored;
		// The "is" test needs the exact boxed type. An int stored with SetInt is not returned by
		// TryGetFloat, which gives false and 0.
		if(values.TryGetValue(key, out stored) && stored is T)
		{
			value = (T)stored;
			return true;
		}

		value = default(T);
		return false;
	}

	public bool TryGetBool(string key, out bool value) { return TryGet(key, out value); }
	public bool TryGetByte(string key, out byte value) { return TryGet(key, out value); }
	public bool TryGetInt(string key, out int value) { return TryGet(key, out value); }
	public bool TryGetFloat(string key, out float value) { return TryGet(key, out value); }
	public bool TryGetDouble(string key, out double value) { return TryGet(key, out value); }
	public bool TryGetString(string key, out string value) { return TryGet(key, out value); }
	public bool TryGetVector2(string key, out Vector2 value) { return TryGet(key, out value); }
	public bool TryGetVector3(string key, out Vector3 value) { return TryGet(key, out value); }
	public bool TryGetColor(string key, out Color value) { return TryGet(key, out value); }
	public bool TryGetColor32(string key, out Color32 value) { return TryGet(key, out value); }

	/// <summary>
	/// Adds the entries of the JSON to this dictionary. Text that is not such JSON answers false and
	/// changes nothing.
	/// </summary>
	public bool TryParse(string json)
	{
		// Results collect in a separate map, so any failure part-way through leaves the existing
		// values untouched.
		Dictionary<string, object> parsed = new Dictionary<string, object>();

		try
		{
			using(JsonDocument document = JsonDocument.Parse(json))
			{
				foreach(JsonProperty entry in document.RootElement.EnumerateObject())
				{
					Type type = null;
					// Each entry must be an object with exactly one member named in types. A
					// second member or an empty object returns false. A non-object value throws in
					// EnumerateObject and ends in the catch.
					foreach(JsonProperty typed in entry.Value.EnumerateObject())
					{
						if(type != null || !types.TryGetValue(typed.Name, out type))
						{
							return false;
						}

						// ReadValue throws when the value does not match its tag, for example
						// {"int":"5"} or {"byte":300}. The catch turns that into false.
						parsed[entry.Name] = ReadValue(type, typed.Value);
					}

					if(type == null)
					{
						return false;
					}
				}
			}
		}
		catch(Exception)
		{
			return false;
		}

		foreach(KeyValuePair<string, object> entry in parsed)
		{
			values[entry.Key] = entry.Value;
		}

		return true;
	}

	private static object ReadValue(Type type, JsonElement element)
	{
		if(type == typeof(bool)) return element.GetBoolean();
		if(type == typeof(byte)) return element.GetByte();
		if(type == typeof(int)) return element.GetInt32();
		if(type == typeof(float)) return element.GetSingle();
		if(type == typeof(double)) return element.GetDouble();
		if(type == typeof(string)) return element.GetString();

		// An array shorter than the type needs throws when indexed, and extra elements are
		// ignored. Color32 components are cast from float, which truncates: 12.7 becomes 12.
		float[] v = new float[element.GetArrayLength()];
		for(int i = 0; i < v.Length; i++)
		{
			v[i] = element[i].GetSingle();
		}

		if(type == typeof(Vector2)) return new Vector2(v[0], v[1]);
		if(type == typeof(Vector3)) return new Vector3(v[0], v[1], v[2]);
		if(type == typeof(Color)) return new Color(v[0], v[1], v[2], v[3]);
		return new Color32((byte)v[0], (byte)v[1], (byte)v[2], (byte)v[3]);
	}

	public override string ToString()
	{
		StringBuilder json = new StringBuilder("{");

		foreach(KeyValuePair<string, object> entry in values)
		{
			// A comma goes before every entry except the first. The test is Length > 1 because the
			// builder starts with "{".
			if(json.Length > 1)
			{
				json.Append(',');
			}

			// A null value keeps the "string" tag and is written as {"string":null}. TryParse
			// reads it back as a null string.
			string typeName = "string";
			foreach(KeyValuePair<string, Type> type in types)
			{
				if(entry.Value != null && type.Value == entry.Value.GetType())
				{
					typeName = type.Key;
				}
			}

			// The key goes through the serializer so that quotes and control characters in it are
			// escaped.
			json.Append(JsonSerializer.Serialize(entry.Key)).Append(":{\"").Append(typeName).Append("\":").Append(WriteValue(entry.Value)).Append('}');
		}

		return json.Append('}').ToString();
	}

	private static string WriteValue(object value)
	{
		if(value is Vector2) { Vector2 v = (Vector2)value; return Numbers(v.x, v.y); }
		if(value is Vector3) { Vector3 v = (Vector3)value; return Numbers(v.x, v.y, v.z); }
		if(value is Color) { Color c = (Color)value; return Numbers(c.r, c.g, c.b, c.a); }
		if(value is Color32) { Color32 c = (Color32)value; return Numbers(c.r, c.g, c.b, c.a); }
		return JsonSerializer.Serialize(value);
	}

	private static string Numbers(params float[] numbers)
	{
		string[] texts = new string[numbers.Length];
		for(int i = 0; i < numbers.Length; i++)
		{
			// The round-trip format and invariant culture keep a dot as the decimal point whatever
			// the locale. Color(1, 0, 0, 1) is written as [1,0,0,1].
			texts[i] = numbers[i].ToString("R", CultureInfo.InvariantCulture);
		}

		return "[" + string.Join(",", texts) + "]";
	}
}
