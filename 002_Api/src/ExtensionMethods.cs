using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public static class ExtensionMethods
{
	#region JsonData
	/// <summary>
	/// Null reads as 0 and a boolean as 1 or 0. Other types go through invariant-culture parsing of
	/// their text, so "1.5" parses in any locale and a non-numeric string throws FormatException.
	/// </summary>
	static double ToDouble(JsonData data)
	{
		if (data == null)
		{
			return 0;
		}
		switch (data.GetJsonType())
		{
		case JsonType.Int:
			return (int)data;
		case JsonType.Long:
			return (long)data;
		case JsonType.Double:
			return (double)data;
		case JsonType.Boolean:
			return (bool)data ? 1 : 0;
		}
		return double.Parse(data.ToString(), CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The cast truncates toward zero, so 2.9 gives 2 and -2.9 gives -2.
	/// </summary>
	public static int ToInt(this JsonData data)
	{
		return (int)ToDouble(data);
	}

	public static long ToLong(this JsonData data)
	{
		// A stored long is returned directly, skipping double, which cannot hold every long above
		// 2^53 exactly.
		if (data != null && data.IsLong)
		{
			return (long)data;
		}
		return (long)ToDouble(data);
	}

	public static float ToFloat(this JsonData data)
	{
		return (float)ToDouble(data);
	}

	public static bool ToBool(this JsonData data)
	{
		if (data == null)
		{
			return false;
		}
		if (data.IsBoolean)
		{
			return (bool)data;
		}
		// Strings go through bool.Parse, so "true" or "False" work but "1" throws; numbers are
		// true when nonzero.
		if (data.IsString)
		{
			return bool.Parse((string)data);
		}
		return ToDouble(data) != 0;
	}

	public static string GetKeyByIndex(this JsonData data, int index)
	{
		int i = 0;
		// Walks the object's keys in enumeration order, counting until the index is reached;
		// indexes past the last key throw.
		foreach (string key in ((IDictionary)data).Keys)
		{
			if (i == index)
			{
				return key;
			}
			i++;
		}
		throw new ArgumentOutOfRangeException("index", index, "JsonData has " + data.Count + " keys");
	}

	public static int GetIndexByKey(this JsonData data, string key)
	{
		int i = 0;
		foreach (string k in ((IDictionary)data).Keys)
		{
			if (k == key)
			{
				return i;
			}
			i++;
		}
		// -1 when the key is absent; otherwise the position GetKeyByIndex would take.
		return -1;
	}

	public static bool ContainsString(this JsonData array, string value)
	{
		for (int i = 0; i < array.Count; i++)
		{
			// Compares text forms, so a numeric element 5 matches "5".
			if (array[i].ToString() == value)
			{
				return true;
			}
		}
		return false;
	}

	public static void AddOrSetInt(this JsonData data, string key, int amount)
	{
		if (data.ContainsKey(key))
		{
			// The stored value is read with ToInt, so a stored 2.5 plus 1 becomes 3.
			data[key] = data[key].ToInt() + amount;
		}
		else
		{
			data[key] = amount;
		}
	}

	public static JsonData CloneData(this JsonData data)
	{
		if (data == null)
		{
			return null;
		}
		JsonData copy;
		switch (data.GetJsonType())
		{
		case JsonType.Object:
			copy = new JsonData();
			copy.SetJsonType(JsonType.Object);
			// Objects and arrays are copied recursively and each leaf gets a new JsonData, so
			// editing the copy leaves the source untouched.
			foreach (DictionaryEntry entry in (IDictionary)data)
			{
				copy[(string)entry.Key] = ((JsonData)entry.Value).CloneData();
			}
			return copy;
		case JsonType.Array:
			copy = new JsonData();
			copy.SetJsonType(JsonType.Array);
			for (int i = 0; i < data.Count; i++)
			{
				copy.Add(data[i].CloneData());
			}
			return copy;
		case JsonType.String:
			return new JsonData((string)data);
		case JsonType.Int:
			return new JsonData((int)data);
		case JsonType.Long:
			return new JsonData((long)data);
		case JsonType.Double:
			return new JsonData((double)data);
		case JsonType.Boolean:
			return new JsonData((bool)data);
		}
		return new JsonData();
	}

	public static string ToFormatedJson(this JsonData data)
	{
		StringBuilder sb = new StringBuilder();
		JsonWriter writer = new JsonWriter(sb);
		writer.PrettyPrint = true;
		data.ToJson(writer);
		return sb.ToString();
	}

	public static void RemoveAt(this JsonData array, int index)
	{
		((IList)array).RemoveAt(index);
	}

	public static float[] ToArrayFloat(this JsonData array)
	{
		float[] res = new float[array.Count];
		for (int i = 0; i < res.Length; i++)
		{
			res[i] = array[i].ToFloat();
		}
		return res;
	}

	public static string[] ToArrayString(this JsonData array)
	{
		string[] res = new string[array.Count];
		for (int i = 0; i < res.Length; i++)
		{
			res[i] = array[i].ToString();
		}
		return res;
	}
	#endregion

	#region string, number, collections
	public static bool In(this string s, params string[] values)
	{
		return Array.IndexOf(values, s) >= 0;
	}

	/// <summary>
	/// Replaces every character outside the given regex character set (e.g. "0-9a-zA-Z_").
	/// </summary>
	public static string ReplaceSpecialChars(this string s, string allowedChars, string replacement)
	{
		// allowedChars is inserted unescaped into the character class, so "]" or "\" in it change
		// the pattern. Each other character is replaced on its own: "a b!" with "0-9a-zA-Z" and
		// "_" gives "a_b_".
		return Regex.Replace(s, "[^" + allowedChars + "]", replacement);
	}

	public static string ToUpperFirstLetter(this string s)
	{
		if (string.IsNullOrEmpty(s))
		{
			return s;
		}
		return char.ToUpper(s[0]) + s.Substring(1);
	}

	/// <summary>
	/// Finds the tag "&lt;name=value&gt;" in the text; [0] is the whole tag, [1] its value.
	/// </summary>
	public static string[] ReplaceRichTextVar(this string s, string name)
	{
		string open = "<" + name + "=";
		// For "Deal <dmg=50> now" and "dmg" this gives "<dmg=50>" and "50". Without the tag start
		// is -1 and IndexOf throws ArgumentOutOfRangeException.
		int start = s.IndexOf(open);
		int end = s.IndexOf('>', start);
		return new string[] { s.Substring(start, end - start + 1), s.Substring(start + open.Length, end - start - open.Length) };
	}

	public static T GetRandomELement<T>(this T[] array)
	{
		// The int overload excludes the upper bound, so every index can be picked; an empty array
		// gives index 0 and throws.
		return array[UnityEngine.Random.Range(0, array.Length)];
	}

	public static string ToRoman(this int number)
	{
		int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
		string[] numerals = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < values.Length; i++)
		{
			// Greedy from the largest value: 1994 gives M, CM, XC, IV, which is "MCMXCIV". Zero or
			// negative gives an empty string.
			while (number >= values[i])
			{
				sb.Append(numerals[i]);
				number -= values[i];
			}
		}
		return sb.ToString();
	}

	public static string ToStringHHMMSS(this TimeSpan time)
	{
		// Hours are total hours, not wrapped at 24, so 26h 5m 9s prints "26:05:09".
		return ((int)time.TotalHours).ToString("D2") + ":" + time.Minutes.ToString("D2") + ":" + time.Seconds.ToString("D2");
	}

	public static void AddOrSet<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key, TValue value)
	{
		dict[key] = value;
	}
	#endregion

	#region Unity
	public static void SetAlpha(this Graphic graphic, float alpha)
	{
		// Color is a struct, so it is copied, changed and assigned back.
		Color c = graphic.color;
		c.a = alpha;
		graphic.color = c;
	}

	public static void ZeroToParent(this Transform t, bool position = true, bool rotation = true, bool scale = true)
	{
		if (position)
		{
			t.localPosition = Vector3.zero;
		}
		if (rotation)
		{
			t.localRotation = Quaternion.identity;
		}
		if (scale)
		{
			t.localScale = Vector3.one;
		}
	}

	public static T GetOrAddComponent<T>(this GameObject go, bool inChildren = false) where T : Component
	{
		// The children search also checks the object itself; a new component is always added to
		// the object itself.
		T comp = inChildren ? go.GetComponentInChildren<T>() : go.GetComponent<T>();
		if (comp == null)
		{
			comp = go.AddComponent<T>();
		}
		return comp;
	}

	public static bool HasComponent<T>(this GameObject go) where T : Component
	{
		return go.GetComponent<T>() != null;
	}

	public static RectTransform rectTransform(this Component comp)
	{
		return comp.transform as RectTransform;
	}

	/// <summary>
	/// Insets of a stretched RectTransform from its anchors, as in the inspector.
	/// </summary>
	public static void SetLeftRightTopBottom(this RectTransform rt, float left, float right, float top, float bottom)
	{
		rt.offsetMin = new Vector2(left, bottom);
		// offsetMax points outward, so right and top are negated: right 20 becomes offsetMax.x
		// -20.
		rt.offsetMax = new Vector2(-right, -top);
	}

	/// <summary>
	/// Tints the particles of the system and of its child systems (the particle shaders' _TintColor).
	/// </summary>
	public static void TintColor(this ParticleSystem ps, Color color)
	{
		foreach (ParticleSystemRenderer psr in ps.GetComponentsInChildren<ParticleSystemRenderer>(true))
		{
			// Reading material gives each renderer its own material instance, so shared materials
			// keep their tint.
			psr.material.SetColor("_TintColor", color);
		}
	}

	/// <summary>
	/// Turns the curve into an ease-in from (0, 0) to (1, 1): flat at the start, steep at the end.
	/// </summary>
	public static void EaseIn(this AnimationCurve curve)
	{
		// With tangents 0 and 2 the curve evaluates to t squared, so 0.5 gives 0.25.
		curve.keys = new Keyframe[] { new Keyframe(0f, 0f, 0f, 0f), new Keyframe(1f, 1f, 2f, 2f) };
	}
	#endregion
}
