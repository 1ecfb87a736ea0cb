/*
 * Init reads the audio events from the XML resource into a dictionary keyed by id, and
 * GetProperties looks them up. If the load throws, Init returns before m_initialized is set and
 * every lookup gives null.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

// The sounds a pet makes for each of its audio events, one sound effect ID per evolution level.
public class PetAudioManager : ManagerBase {

	private static PetAudioManager m_instance = null;
	private const string XML_PATH = "XML/PetAudio.xml";

	private Dictionary<string, PetAudioEventProperties> m_propertiesByID;

	public static PetAudioManager instance
	{
		get
		{
			return m_instance;
		}
	}

	public void Awake ()
	{
		// The first instance is kept; later ones don't replace it.
		if (m_instance == null)
		{
			m_instance = this;
		}
	}

	public override void Init () {
		XmlDocument doc;
		try
		{
			doc = XMLHelper.LoadResource(XML_PATH);
		}
		catch(Exception)
		{
			return;
		}

		m_propertiesByID = new Dictionary<string, PetAudioEventProperties>();

		foreach (XmlNode node in doc.SelectNodes("PetAudio/Event"))
		{
			var props = new PetAudioEventProperties(node);

			// When an id repeats, the first event wins.
			if (!m_propertiesByID.ContainsKey(props.id))
			{
				m_propertiesByID.Add(props.id, props);
			}
		}

		m_initialized = true;
	}

	public PetAudioEventProperties GetProperties(string id)
	{
		if (string.IsNullOrEmpty(id) || m_propertiesByID == null || !m_propertiesByID.ContainsKey(id))
		{
			return null;
		}
		return m_propertiesByID[id];
	}
}

public class PetAudioEventProperties
{
	public string id
	{
		get;
		private set;
	}

	public string[] sounds
	{
		get;
		private set;
	}

	public PetAudioEventProperties(XmlNode xml)
	{
		id = XMLHelper.GetAttributeString(xml, "id", string.Empty);

		// There is one entry per child node, in document order, so sounds[i] is the id attribute
		// of the i-th child, with string.Empty passed as the default.
		sounds = new string[xml.ChildNodes.Count];
		for(int i = 0; i < xml.ChildNodes.Count; ++i)
		{
			sounds[i] = XMLHelper.GetAttributeString(xml.ChildNodes[i], "id", string.Empty);
		}
	}
}
