/*
 * Init reads the decorations once from the XML resource into an array, kept in file order, and
 * into a lookup by ID. If the load throws, Init returns before m_initialized is set, both stay
 * null, and decorations and GetProperties then give null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

// The decorations a player can win for the hub, read from their data file.
public class DecorationManager : ManagerBase
{
	private const string XML_PATH = "XML/Decorations.xml";

	private static DecorationManager m_instance = null;

	private DecorationProperties[] m_decorations;
	private Dictionary<string, DecorationProperties> m_decorationsByID;

	public static DecorationManager instance
	{
		get
		{
			return m_instance;
		}
	}

	public void Awake()
	{
		// Only the first instance registers; any later one leaves it in place.
		if(m_instance == null)
		{
			m_instance = this;
		}
	}

	public override void Init()
	{
		XmlDocument document;

		try
		{
			document = XMLHelper.LoadResource(XML_PATH);
		}
		catch (Exception)
		{
			return;
		}

		List<DecorationProperties> decorations = new List<DecorationProperties>();
		m_decorationsByID = new Dictionary<string, DecorationProperties>();

		foreach(XmlNode node in document.SelectNodes("Decorations/Decoration"))
		{
			DecorationProperties decoration = new DecorationProperties(node);

			// When an id repeats, the first decoration is kept and later ones are dropped from
			// both collections, so the two stay in step.
			if(!m_decorationsByID.ContainsKey(decoration.id))
			{
				decorations.Add(decoration);
				m_decorationsByID.Add(decoration.id, decoration);
			}
		}

		m_decorations = decorations.ToArray();
		m_initialized = true;
	}

	public DecorationProperties[] decorations
	{
		get{ return m_decorations; }
	}

	public DecorationProperties GetProperties(string id)
	{
		if(!string.IsNullOrEmpty(id) && m_decorationsByID != null && m_decorationsByID.ContainsKey(id))
		{
			return m_decorationsByID[id];
		}

		return null;
	}
}
