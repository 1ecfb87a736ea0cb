/*
 * Turns XML text into an XmlDocument and reads typed values out of it. Documents come from a file
 * path, from a Unity Resources path or from a TextAsset the caller already holds, and every loader
 * skips comments and insignificant whitespace. The getters read either an attribute of a node or
 * the inner text of the first child matched by an XPath. They parse that text with the invariant
 * culture, so "1.5" is read with a dot. They return the caller's default when the node, attribute
 * or child is absent, or when a comma list has the wrong count; text that is present but malformed
 * makes the numeric and bool parsers throw.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Globalization;
using System.IO;

public class XMLHelper
{
	/// <summary>
	/// Opens the path through XmlReader.Create, and the using block disposes the reader once the
	/// document is built. Missing files and malformed XML raise their exceptions to the caller.
	/// </summary>
	public static XmlDocument Load(string filename)
	{
		var doc = new XmlDocument();

		var settings = new XmlReaderSettings();
		// Dropping comments and whitespace-only text keeps ChildNodes down to the meaningful
		// nodes.
		settings.IgnoreComments = true;
		settings.IgnoreWhitespace = true;
		using (var reader = XmlReader.Create(filename, settings))
		{
			doc.Load(reader);
		}

		return doc;
	}

	/// <summary>
	/// Turns a file path into the key that Resources.Load expects: a path under the Resources
	/// folder, with no extension. For example, dataPath + "/Resources/Config/items.xml" becomes
	/// "Config/items". Returns null if no TextAsset is found under that key.
	/// </summary>
	public static XmlDocument LoadResource(string filename)
	{
		var doc = new XmlDocument();

		if (filename.Contains("/Resources/"))
		{
			// Cutting by the length of dataPath plus "/Resources/" assumes the path begins with
			// dataPath.
			filename = filename.Substring((UnityEngine.Application.dataPath + "/Resources/").Length);
		}
		// The name must contain a dot, because LastIndexOf returns -1 otherwise and Substring(0,
		// -1) throws.
		filename = filename.Substring(0, filename.LastIndexOf('.'));

		var txt = UnityEngine.Resources.Load(filename) as UnityEngine.TextAsset;

		if (null != txt)
		{
			var settings = new XmlReaderSettings();
			settings.IgnoreComments = true;
			settings.IgnoreWhitespace = true;
			var reader = XmlReader.Create(new StringReader(txt.text), settings);
			doc.Load(reader);

			// The parsed document holds its own nodes, so the text asset can be released right
			// after loading.
			UnityEngine.Resources.UnloadAsset(txt);
			return doc;
		}

		return null;
	}

	/// <summary>
	/// Unlike LoadResource, this does no path handling and does not unload the asset, because the
	/// caller owns it. A null asset gives null.
	/// </summary>
	public static XmlDocument LoadFromTextAsset(UnityEngine.TextAsset txt)
	{
		var doc = new XmlDocument();

		if (null != txt)
		{
			var settings = new XmlReaderSettings();
			settings.IgnoreComments = true;
			settings.IgnoreWhitespace = true;
			var reader = XmlReader.Create(new StringReader(txt.text), settings);
			doc.Load(reader);

			return doc;
		}

		return null;
	}

	/// <summary>
	/// The attribute getters share one pattern: a null node or a missing attribute gives
	/// defaultValue, and a present value that will not parse throws instead of falling back.
	/// </summary>
	public static int GetAttributeInt(XmlNode node, string name, int defaultValue = 0)
	{
		if (null != node && null != node.Attributes[name])
		{
			return int.Parse(node.Attributes[name].Value, CultureInfo.InvariantCulture);
		}
		return defaultValue;
	}

	public static float GetAttributeFloat(XmlNode node, string name, float defaultValue = 0.0f)
	{
		if (null != node && null != node.Attributes[name])
		{
			return float.Parse(node.Attributes[name].Value, CultureInfo.InvariantCulture);
		}
		return defaultValue;
	}

	/// <summary>
	/// Only the string version also accepts a null or empty name and a node with no attribute
	/// collection, returning defaultValue in those cases. An attribute that exists but is empty
	/// returns "".
	/// </summary>
	public static string GetAttributeString(XmlNode node, string name, string defaultValue = "")
	{
		if (null != node && !string.IsNullOrEmpty(name) && null != node.Attributes && null != node.Attributes[name])
		{
			return node.Attributes[name].Value;
		}
		return defaultValue;
	}

	public static bool GetAttributeBool(XmlNode node, string name, bool defaultValue = false)
	{
		if (null != node && null != node.Attributes[name])
		{
			// bool.Parse accepts "true" or "false" in any letter case, and anything else, such as
			// "1", throws.
			return bool.Parse(node.Attributes[name].Value);
		}
		return defaultValue;
	}

	/// <summary>
	/// Expects "x,y", for example "1.5,-2" gives (1.5, -2). One value or three values return
	/// defaultValue; spaces around the numbers are allowed by float.Parse.
	/// </summary>
	public static UnityEngine.Vector2 GetAttributeVector2(XmlNode node, string name, UnityEngine.Vector2 defaultValue = new UnityEngine.Vector2())
	{
		if (null != node && null != node.Attributes[name])
		{
			var values = node.Attributes[name].Value.Split(new[] { ',' });
			if (values.Length == 2)
			{
				return new UnityEngine.Vector2(
					float.Parse(values[0], CultureInfo.InvariantCulture),
					float.Parse(values[1], CultureInfo.InvariantCulture));
			}
			return defaultValue;
		}
		return defaultValue;
	}

	public static UnityEngine.Vector3 GetAttributeVector3(XmlNode node, string name, UnityEngine.Vector3 defaultValue = new UnityEngine.Vector3())
	{
		if (null != node && null != node.Attributes[name])
		{
			var values = node.Attributes[name].Value.Split(new[] { ',' });
			if (values.Length == 3)
			{
				return new UnityEngine.Vector3(
					float.Parse(values[0], CultureInfo.InvariantCulture),
					float.Parse(values[1], CultureInfo.InvariantCulture),
					float.Parse(values[2], CultureInfo.InvariantCulture));
			}
			return defaultValue;
		}
		return defaultValue;
	}

	/// <summary>
	/// Four values are passed in the order of Rect's constructor: x, y, width, height.
	/// </summary>
	public static UnityEngine.Rect GetAttributeRect(XmlNode node, string name, UnityEngine.Rect defaultValue = new UnityEngine.Rect())
	{
		if (null != node && null != node.Attributes[name])
		{
			var values = node.Attributes[name].Value.Split(new[] { ',' });
			if (values.Length == 4)
			{
				return new UnityEngine.Rect(
					float.Parse(values[0], CultureInfo.InvariantCulture),
					float.Parse(values[1], CultureInfo.InvariantCulture),
					float.Parse(values[2], CultureInfo.InvariantCulture),
					float.Parse(values[3], CultureInfo.InvariantCulture));
			}
			return defaultValue;
		}
		return defaultValue;
	}

	/// <summary>
	/// Components are integers from 0 to 255 scaled into 0..1. For example, "255,128,0" gives
	/// roughly (1, 0.502, 0), with alpha 1 from the three-argument Color constructor. A fourth
	/// value sets alpha, and any other count returns defaultValue, which is transparent black
	/// unless the caller passes one.
	/// </summary>
	public static UnityEngine.Color GetAttributeColor(XmlNode node, string name, UnityEngine.Color defaultValue = new UnityEngine.Color())
	{
		if (null != node && null != node.Attributes[name])
		{
			var values = node.Attributes[name].Value.Split(new[] { ',' });
			if (values.Length == 3)
			{
				return new UnityEngine.Color(
					int.Parse(values[0], CultureInfo.InvariantCulture) / 255f,
					int.Parse(values[1], CultureInfo.InvariantCulture) / 255f,
					int.Parse(values[2], CultureInfo.InvariantCulture) / 255f);
			}
			else if (values.Length == 4)
			{
				return new UnityEngine.Color(
					int.Parse(values[0], CultureInfo.InvariantCulture) / 255f,
					int.Parse(values[1], CultureInfo.InvariantCulture) / 255f,
					int.Parse(values[2], CultureInfo.InvariantCulture) / 255f,
					int.Parse(values[3], CultureInfo.InvariantCulture) / 255f);
			}
			return defaultValue;
		}
		return defaultValue;
	}

	public static DateTime GetAttributeDateTime(XmlNode node, string name, DateTime defaultValue = new DateTime())
	{
		if (null != node && null != node.Attributes[name])
		{
			DateTime dt = defaultValue;

			// TryParse uses the current culture and does not throw, so text it cannot read gives
			// defaultValue.
			if (!DateTime.TryParse(node.Attributes[name].Value, out dt))
			{
				return defaultValue;
			}
			// SpecifyKind only relabels the value: "2020-01-01 12:00" stays 12:00 and is marked
			// UTC, with no time-zone conversion.
			dt = DateTime.SpecifyKind(dt, DateTimeKind.Utc);

			return dt;
		}
		return defaultValue;
	}

	/// <summary>
	/// The child getters treat name as an XPath relative to node and use only the first match. They
	/// read InnerText, which joins the text of all descendants.
	/// </summary>
	public static int GetChildInt(XmlNode node, string name, int defaultValue = 0)
	{
		XmlNode child = null;
		if (null != node)
		{
			if (null != (child = node.SelectSingleNode(name)))
			{
				return int.Parse(child.InnerText, CultureInfo.InvariantCulture);
			}
		}
		return defaultValue;
	}

	public static float GetChildFloat(XmlNode node, string name, float defaultValue = 0.0f)
	{
		XmlNode child = null;
		if (null != node)
		{
			if (null != (child = node.SelectSingleNode(name)))
			{
				return float.Parse(child.InnerText, CultureInfo.InvariantCulture);
			}
		}
		return defaultValue;
	}

	/// <summary>
	/// An element that is present but empty returns "", not defaultValue.
	/// </summary>
	public static string GetChildString(XmlNode node, string name, string defaultValue = "")
	{
		XmlNode child = null;
		if (null != node)
		{
			if (null != (child = node.SelectSingleNode(name)))
			{
				return child.InnerText;
			}
		}
		return defaultValue;
	}

	public static bool GetChildBool(XmlNode node, string name, bool defaultValue = false)
	{
		XmlNode child = null;
		if (null != node)
		{
			if (null != (child = node.SelectSingleNode(name)))
			{
				return bool.Parse(child.InnerText);
			}
		}
		return defaultValue;
	}

	/// <summary>
	/// Child vectors, rects and colors follow the same comma-list counts as their attribute
	/// versions.
	/// </summary>
	public static UnityEngine.Vector2 GetChildVector2(XmlNode node, string name, UnityEngine.Vector2 defaultValue = new UnityEngine.Vector2())
	{
		XmlNode child = null;
		if (null != node)
		{
			if (null != (child = node.SelectSingleNode(name)))
			{
				var values = child.InnerText.Split(new[] { ',' });
				if (values.Length == 2)
				{
					return new UnityEngine.Vector2(
						float.Parse(values[0], CultureInfo.InvariantCulture),
						float.Parse(values[1], CultureInfo.InvariantCulture));
				}
				return defaultValue;
			}
		}
		return defaultValue;
	}

	public static UnityEngine.Vector3 GetChildVector3(XmlNode node, string name, UnityEngine.Vector3 defaultValue = new UnityEngine.Vector3())
	{
		XmlNode child = null;
		if (null != node)
		{
			if (null != (child = node.SelectSingleNode(name)))
			{
				var values = child.InnerText.Split(new[] { ',' });
				if (values.Length == 3)
				{
					return new UnityEngine.Vector3(
						float.Parse(values[0], CultureInfo.InvariantCulture),
						float.Parse(values[1], CultureInfo.InvariantCulture),
						float.Parse(values[2], CultureInfo.InvariantCulture));
				}
				return defaultValue;
			}
		}
		return defaultValue;
	}

	public static UnityEngine.Rect GetChildRect(XmlNode node, string name, UnityEngine.Rect defaultValue = new UnityEngine.Rect())
	{
		XmlNode child = null;
		if (null != node)
		{
			if (null != (child = node.SelectSingleNode(name)))
			{
				var values = child.InnerText.Split(new[] { ',' });
				if (values.Length == 4)
				{
					return new UnityEngine.Rect(
						float.Parse(values[0], CultureInfo.InvariantCulture),
						float.Parse(values[1], CultureInfo.InvariantCulture),
						float.Parse(values[2], CultureInfo.InvariantCulture),
						float.Parse(values[3], CultureInfo.InvariantCulture));
				}
				return defaultValue;
			}
		}
		return defaultValue;
	}

	public static UnityEngine.Color GetChildColor(XmlNode node, string name, UnityEngine.Color defaultValue = new UnityEngine.Color())
	{
		XmlNode child = null;
		if (null != node)
		{
			if (null != (child = node.SelectSingleNode(name)))
			{
				var values = child.InnerText.Split(new[] { ',' });
				if (values.Length == 3)
				{
					return new UnityEngine.Color(
						int.Parse(values[0], CultureInfo.InvariantCulture) / 255f,
						int.Parse(values[1], CultureInfo.InvariantCulture) / 255f,
						int.Parse(values[2], CultureInfo.InvariantCulture) / 255f);
				}
				else if (values.Length == 4)
				{
					return new UnityEngine.Color(
						int.Parse(values[0], CultureInfo.InvariantCulture) / 255f,
						int.Parse(values[1], CultureInfo.InvariantCulture) / 255f,
						int.Parse(values[2], CultureInfo.InvariantCulture) / 255f,
						int.Parse(values[3], CultureInfo.InvariantCulture) / 255f);
				}
				return defaultValue;
			}
		}
		return defaultValue;
	}

	/// <summary>
	/// Unlike GetAttributeDateTime, the Kind is left as TryParse sets it and is not forced to UTC.
	/// </summary>
	public static DateTime GetChildDateTime(XmlNode node, string name, DateTime defaultValue = new DateTime())
	{
		XmlNode child = null;
		if (null != node)
		{
			if (null != (child = node.SelectSingleNode(name)))
			{
				DateTime dt = defaultValue;

				if (!DateTime.TryParse(child.InnerText, out dt))
				{
					return defaultValue;
				}

				return dt;
			}
		}
		return defaultValue;
	}
}
