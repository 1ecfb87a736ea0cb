using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

// The text the game shows, by string ID.
public class StringManager : ManagerBase
{
	public static StringManager instance
	{
		get { return m_instance; }
	}

	public void Awake()
	{
		if (m_instance == null)
		{
			m_instance = this;
		}
	}

	public override void Init()
	{
		XmlDocument data = null;

		try
		{
			data = XMLHelper.LoadResource(XML_PATH);
		}
		catch (Exception)
		{
			return;
		}

		m_strings = new Dictionary<string, string>();

		foreach (XmlNode node in data.SelectNodes("Strings/String"))
		{
			m_strings[XMLHelper.GetAttributeString(node, "id", string.Empty)] = node.InnerText;
		}

		m_initialized = true;
	}

	// The string, or null where there is none with that ID.
	public string GetString(string id)
	{
		string value;
		return (m_strings != null && id != null && m_strings.TryGetValue(id, out value)) ? value : null;
	}

	// private ///
	private static StringManager m_instance = null;

	private Dictionary<string, string> m_strings;

	private const string XML_PATH = "XML/Strings.xml";
}
