// Replacement for the SimpleJSON library (its old API: JSONNode, JSONClass, JSONData): parses and
// writes JSON objects whose values are kept as text. Only the members the sources call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public abstract class JSONNode
	{
		public virtual JSONNode this[string key]
		{
			get { return null; }
			set { }
		}

		public virtual string Value
		{
			get { return string.Empty; }
			set { }
		}

		public int AsInt
		{
			get
			{
				int result;
				return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
			}
		}

		public float AsFloat
		{
			get
			{
				float result;
				return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0.0f;
			}
		}

		public bool AsBool
		{
			get
			{
				bool result;
				// A value of "0" gives false here, while SimpleJSON's AsBool gives true for any
				// non-empty text that isn't a boolean.
				return bool.TryParse(Value, out result) ? result : !string.IsNullOrEmpty(Value) && Value != "0";
			}
		}

		public static implicit operator string(JSONNode node)
		{
			return node == null ? null : node.Value;
		}

		/// <summary>
		/// Unlike SimpleJSON, this parser has no arrays: a '[' throws a FormatException instead of
		/// giving a JSONArray.
		/// </summary>
		public static JSONNode Parse(string text)
		{
			int index = 0;
			JSONNode node = ParseValue(text, ref index);
			SkipWhitespace(text, ref index);
			if (index != text.Length)
			{
				throw new FormatException("JSON: unexpected text at " + index);
			}
			return node;
		}

		private static JSONNode ParseValue(string text, ref int index)
		{
			SkipWhitespace(text, ref index);
			if (index >= text.Length)
			{
				throw new FormatException("JSON: unexpected end");
			}
			if (text[index] == '{')
			{
				JSONClass result = new JSONClass();
				index++;
				SkipWhitespace(text, ref index);
				if (index < text.Length && text[index] == '}')
				{
					index++;
					return result;
				}
				while (true)
				{
					SkipWhitespace(text, ref index);
					string key = ParseString(text, ref index);
					SkipWhitespace(text, ref index);
					Expect(text, ref index, ':');
					result.Add(key, ParseValue(text, ref index));
					SkipWhitespace(text, ref index);
					if (index < text.Length && text[index] == ',')
					{
						index++;
						continue;
					}
					Expect(text, ref index, '}');
					return result;
				}
			}
			if (text[index] == '"')
			{
				return new JSONData(ParseString(text, ref index));
			}
			int start = index;
			while (index < text.Length && (char.IsLetterOrDigit(text[index]) || "+-.".IndexOf(text[index]) >= 0))
			{
				index++;
			}
			if (start == index)
			{
				throw new FormatException("JSON: unexpected '" + text[index] + "' at " + index);
			}
			return new JSONData(text.Substring(start, index - start));
		}

		private static string ParseString(string text, ref int index)
		{
			Expect(text, ref index, '"');
			StringBuilder sb = new StringBuilder();
			while (index < text.Length && text[index] != '"')
			{
				char c = text[index++];
				if (c == '\\' && index < text.Length)
				{
					c = text[index++];
					switch (c)
					{
						case 'n': sb.Append('\n'); break;
						case 't': sb.Append('\t'); break;
						case 'r': sb.Append('\r'); break;
						case 'b': sb.Append('\b'); break;
						case 'f': sb.Append('\f'); break;
						case 'u':
							sb.Append((char)int.Parse(text.Substring(index, 4), NumberStyles.HexNumber));
							index += 4;
							break;
						default: sb.Append(c); break;
					}
				}
				else
				{
					sb.Append(c);
				}
			}
			Expect(text, ref index, '"');
			return sb.ToString();
		}

		private static void Expect(string text, ref int index, char c)
		{
			if (index >= text.Length || text[index] != c)
			{
				throw new FormatException("JSON: expected '" + c + "' at " + index);
			}
			index++;
		}

		private static void SkipWhitespace(string text, ref int index)
		{
			while (index < text.Length && char.IsWhiteSpace(text[index]))
			{
				index++;
			}
		}

		internal static string Escape(string s)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default:
						if (c < ' ')
						{
							sb.AppendFormat("\\u{0:x4}", (int)c);
						}
						else
						{
							sb.Append(c);
						}
						break;
				}
			}
			return sb.ToString();
		}
	}

	public class JSONClass : JSONNode, IEnumerable
	{
		private readonly List<KeyValuePair<string, JSONNode>> m_items = new List<KeyValuePair<string, JSONNode>>();

		public override JSONNode this[string key]
		{
			get
			{
				// A missing key gives null here, whereas SimpleJSON's JSONClass gives a
				// placeholder node, so reading .Value or AsInt on it throws here instead of giving
				// an empty value.
				int i = IndexOf(key);
				return i < 0 ? null : m_items[i].Value;
			}
			set
			{
				Add(key, value);
			}
		}

		public void Add(string key, JSONNode item)
		{
			int i = IndexOf(key);
			if (i < 0)
			{
				m_items.Add(new KeyValuePair<string, JSONNode>(key, item));
			}
			else
			{
				m_items[i] = new KeyValuePair<string, JSONNode>(key, item);
			}
		}

		private int IndexOf(string key)
		{
			return m_items.FindIndex(kvp => kvp.Key == key);
		}

		public IEnumerator GetEnumerator()
		{
			return m_items.GetEnumerator();
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder("{");
			for (int i = 0; i < m_items.Count; i++)
			{
				sb.Append(i > 0 ? "," : string.Empty).Append('"').Append(Escape(m_items[i].Key)).Append("\":").Append(m_items[i].Value.ToString());
			}
			return sb.Append('}').ToString();
		}
	}

	public class JSONData : JSONNode
	{
		private string m_data;

		public JSONData(string data)
		{
			m_data = data;
		}

		public JSONData(int data) : this(data.ToString(CultureInfo.InvariantCulture))
		{
		}

		public JSONData(float data) : this(data.ToString("R", CultureInfo.InvariantCulture))
		{
		}

		public JSONData(bool data) : this(data ? "true" : "false")
		{
		}

		public override string Value
		{
			get { return m_data; }
			set { m_data = value; }
		}

		public override string ToString()
		{
			return "\"" + Escape(m_data ?? string.Empty) + "\"";
		}
	}
}
