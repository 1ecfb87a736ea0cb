/*
 * Loads attachment definitions from an XML resource once in Init, keeping them as an ordered array
 * and as a lookup by ID. Awake registers the first instance as the static instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

public class AttachmentManager : ManagerBase
{
	private const string XML_PATH = "XML/Attachments.xml";
	
	private static AttachmentManager m_instance = null;
	
	private AttachmentProperties[] m_attachments;
	private Dictionary<string, AttachmentProperties> m_attachmentsByID;
	
    public static AttachmentManager instance
    {
        get
        {
            return m_instance;
        }
    }
	
    public void Awake()
    {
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
			// On a load failure Init returns with m_initialized unset and both collections null,
			// so attachments is null and GetProperties returns null.
			document = XMLHelper.LoadResource(XML_PATH);
		}
		catch (Exception)
		{
			return;
		}

		List<AttachmentProperties> attachments = new List<AttachmentProperties>();
		m_attachmentsByID = new Dictionary<string, AttachmentProperties>();

		foreach(XmlNode node in document.SelectNodes("Attachments/Attachment"))
		{
			AttachmentProperties attachment = new AttachmentProperties(node);

			// With duplicate IDs the first element wins, and later ones are left out of both the
			// array and the dictionary.
			if(!m_attachmentsByID.ContainsKey(attachment.id))
			{
				attachments.Add(attachment);
				m_attachmentsByID.Add(attachment.id, attachment);
			}
		}

		m_attachments = attachments.ToArray();
		m_initialized = true;
	}

	// Properties.
	public AttachmentProperties[] attachments
	{
		get{ return m_attachments; }
	}

	// Methods.
	public AttachmentProperties GetProperties(string id)
	{
		// A null, empty or unknown ID, or a call before a successful Init, returns null.
		if(!string.IsNullOrEmpty(id) && m_attachmentsByID != null && m_attachmentsByID.ContainsKey(id))
		{
			return m_attachmentsByID[id];
		}

		return null;
	}
}
