// Stand-in for the JSONObject library: a JSON parser and printer with the members the game calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	public List<JSONObject> list;
	public List<string> keys;
	public string str;
	public double n;
	public bool useInt;
	public long i;
	public bool b;

	public float f { get { return (float)n; } }
	public int Count { get { return list == null ? -1 : list.Count; } }

	public static JSONObject nullJO { get { return Create(Type.NULL); } }
	public static JSONObject obj { get { return Create(Type.OBJECT); } }
	public static JSONObject arr { get { return Create(Type.ARRAY); } }

	public JSONObject() { }
	public JSONObject(Type t) { SetType(t); }
	/// <summary>
	/// The maxDepth, storeExcessLevels and strict arguments are ignored here. Text is parsed
	/// however deeply it nests, while the library limits nesting with maxDepth.
	/// </summary>
	public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false) { Parse(str); }

	public static JSONObject Create(Type t) { return new JSONObject(t); }
	public static JSONObject Create(bool val) { return new JSONObject { type = Type.BOOL, b = val }; }
	public static JSONObject Create(double val) { return new JSONObject { type = Type.NUMBER, n = val, i = (long)val }; }
	public static JSONObject Create(int val) { return Create((long)val); }
	public static JSONObject Create(long val) { return new JSONObject { type = Type.NUMBER, n = val, i = val, useInt = true }; }
	public static JSONObject CreateStringObject(string val) { return new JSONObject { type = Type.STRING, str = val }; }
	public static JSONObject Create(string val, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false) { return new JSONObject(val, maxDepth, storeExcessLevels, strict); }

	void SetType(Type t)
	{
		type = t;
		if (t == Type.OBJECT) { list = list ?? new List<JSONObject>(); keys = keys ?? new List<string>(); }
		if (t == Type.ARRAY) { list = list ?? new List<JSONObject>(); keys = null; }
	}

	public void Add(JSONObject obj)
	{
		if (type != Type.ARRAY) SetType(Type.ARRAY);
		list.Add(obj ?? nullJO);
	}

	public void AddField(string name, bool val) { AddField(name, Create(val)); }
	public void AddField(string name, int val) { AddField(name, Create(val)); }
	public void AddField(string name, long val) { AddField(name, Create(val)); }
	public void AddField(string name, string val) { AddField(name, CreateStringObject(val)); }
	public void AddField(string name, JSONObject obj)
	{
		if (type != Type.OBJECT) SetType(Type.OBJECT);
		keys.Add(name);
		list.Add(obj ?? nullJO);
	}

	public void SetField(string name, string val) { SetField(name, CreateStringObject(val)); }
	public void SetField(string name, int val) { SetField(name, Create(val)); }
	public void SetField(string name, long val) { SetField(name, Create(val)); }
	public void SetField(string name, JSONObject obj)
	{
		int idx = keys == null ? -1 : keys.IndexOf(name);
		if (idx >= 0) list[idx] = obj ?? nullJO; else AddField(name, obj);
	}

	public JSONObject GetField(string name)
	{
		int idx = type == Type.OBJECT && keys != null ? keys.IndexOf(name) : -1;
		return idx >= 0 ? list[idx] : null;
	}

	public JSONObject this[int index]
	{
		get { return list != null && index >= 0 && index < list.Count ? list[index] : null; }
		set { if (list != null && index >= 0 && index < list.Count) list[index] = value; }
	}
	public JSONObject this[string index]
	{
		get { return GetField(index); }
		set { SetField(index, value); }
	}

	public void Clear() { type = Type.NULL; list = null; keys = null; str = null; n = 0; i = 0; b = false; useInt = false; }

	public override string ToString()
	{
		var sb = new StringBuilder();
		Print(sb);
		return sb.ToString();
	}

	void Print(StringBuilder sb)
	{
		switch (type)
		{
			case Type.STRING: Quote(sb, str); break;
			case Type.BOOL: sb.Append(b ? "true" : "false"); break;
			case Type.NULL: sb.Append("null"); break;
			case Type.NUMBER:
				// Here NaN and infinities print as null. The library writes them as quoted strings
				// that it can read back.
				if (useInt) sb.Append(i.ToString(CultureInfo.InvariantCulture));
				else if (double.IsNaN(n) || double.IsInfinity(n)) sb.Append("null");
				else sb.Append(n.ToString("R", CultureInfo.InvariantCulture));
				break;
			case Type.OBJECT:
			case Type.ARRAY:
				bool isObj = type == Type.OBJECT;
				sb.Append(isObj ? '{' : '[');
				for (int k = 0; k < list.Count; k++)
				{
					if (k > 0) sb.Append(',');
					if (isObj) { Quote(sb, keys[k]); sb.Append(':'); }
					(list[k] ?? nullJO).Print(sb);
				}
				sb.Append(isObj ? '}' : ']');
				break;
		}
	}

	static void Quote(StringBuilder sb, string s)
	{
		sb.Append('"');
		foreach (char c in s ?? "")
		{
			switch (c)
			{
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				case '\b': sb.Append("\\b"); break;
				case '\f': sb.Append("\\f"); break;
				default:
					if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c);
					break;
			}
		}
		sb.Append('"');
	}

	void Parse(string text)
	{
		if (string.IsNullOrEmpty(text)) return;
		int p = 0;
		try
		{
			var v = ParseValue(text, ref p);
			SkipWs(text, ref p);
			if (p != text.Length) throw new FormatException("trailing characters");
			CopyFrom(v);
		}
		catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is OverflowException || e is ArgumentOutOfRangeException)
		{
			Clear();
		}
	}

	void CopyFrom(JSONObject v) { type = v.type; list = v.list; keys = v.keys; str = v.str; n = v.n; i = v.i; b = v.b; useInt = v.useInt; }

	static void SkipWs(string s, ref int p) { while (p < s.Length && char.IsWhiteSpace(s[p])) p++; }

	static JSONObject ParseValue(string s, ref int p)
	{
		SkipWs(s, ref p);
		char c = s[p];
		if (c == '{')
		{
			var o = Create(Type.OBJECT);
			p++; SkipWs(s, ref p);
			if (s[p] == '}') { p++; return o; }
			while (true)
			{
				SkipWs(s, ref p);
				if (s[p] != '"') throw new FormatException("key expected");
				string key = ParseString(s, ref p);
				SkipWs(s, ref p);
				if (s[p++] != ':') throw new FormatException(": expected");
				o.keys.Add(key);
				o.list.Add(ParseValue(s, ref p));
				SkipWs(s, ref p);
				if (s[p] == ',') { p++; continue; }
				if (s[p++] == '}') return o;
				throw new FormatException(", or } expected");
			}
		}
		if (c == '[')
		{
			var a = Create(Type.ARRAY);
			p++; SkipWs(s, ref p);
			if (s[p] == ']') { p++; return a; }
			while (true)
			{
				a.list.Add(ParseValue(s, ref p));
				SkipWs(s, ref p);
				if (s[p] == ',') { p++; continue; }
				if (s[p++] == ']') return a;
				throw new FormatException(", or ] expected");
			}
		}
		if (c == '"') return CreateStringObject(ParseString(s, ref p));
		if (string.CompareOrdinal(s, p, "true", 0, 4) == 0) { p += 4; return Create(true); }
		if (string.CompareOrdinal(s, p, "false", 0, 5) == 0) { p += 5; return Create(false); }
		if (string.CompareOrdinal(s, p, "null", 0, 4) == 0) { p += 4; return nullJO; }
		int start = p;
		while (p < s.Length && "+-0123456789.eE".IndexOf(s[p]) >= 0) p++;
		string num = s.Substring(start, p - start);
		long l;
		if (long.TryParse(num, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l)) return Create(l);
		return Create(double.Parse(num, NumberStyles.Float, CultureInfo.InvariantCulture));
	}

	static string ParseString(string s, ref int p)
	{
		var sb = new StringBuilder();
		p++;
		while (true)
		{
			char c = s[p++];
			if (c == '"') return sb.ToString();
			if (c != '\\') { sb.Append(c); continue; }
			char e = s[p++];
			switch (e)
			{
				case 'n': sb.Append('\n'); break;
				case 'r': sb.Append('\r'); break;
				case 't': sb.Append('\t'); break;
				case 'b': sb.Append('\b'); break;
				case 'f': sb.Append('\f'); break;
				case 'u': sb.Append((char)int.Parse(s.Substring(p, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture)); p += 4; break;
				default: sb.Append(e); break;
			}
		}
	}
}
