/*
 * Reads toy definitions from an XML resource once in Init, keyed by id, then spawns Toy objects
 * from them and tracks every spawned toy so they can be removed together. The parameterless Create
 * rebuilds toys from the saved profile at their stored poses and reattaches rack toys. Init must
 * run before either Create, because both read the id dictionary.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;

public class ToyManager : ManagerBase
{
	// global ///
	public static ToyManager instance
	{
		get { return m_instance; }
	}

	public void Awake()
	{
		// The first instance to wake is kept; later copies leave the static reference unchanged.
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
		catch (Exception e)
		{
			Debug.LogWarningFormat("Failed to load toy definitions from '{0}' ({1})", XML_PATH, e.Message);

			// On failure every field stays unset and m_initialized stays false.
			return;
		}

		List<ToyProperties> list = new List<ToyProperties>();
		
		m_propertiesByID = new Dictionary<string, ToyProperties>();
		
		foreach (XmlNode node in data.SelectNodes("Toys/Toy"))
		{
			ToyProperties props = new ToyProperties(node);
			
			// Duplicate ids keep only the first entry, so the array holds unique ids in XML order.
			if (!m_propertiesByID.ContainsKey(props.id))
			{
				list.Add(props);
				
				m_propertiesByID.Add(props.id, props);
			}
		}
		
		m_properties = list.ToArray();

		m_toys = new List<Toy>();
	
		m_initialized = true;
	}

	public Toy Create(string id, Vector3 position, Quaternion rotation)
	{
		if (m_propertiesByID.ContainsKey(id))
		{
			Toy toy = Toy.Create(m_propertiesByID[id], transform, position, rotation);
			
			if (toy != null)
			{
				m_toys.Add(toy);
			}
			
			return toy;
		}
		
		return null;
	}

	public void Create()
	{
		// Clearing first stops repeated calls from stacking duplicate toys.
		Destroy();

		ToyRack rack = FindObjectOfType<ToyRack>();

		foreach (KeyValuePair<string, ProfileToys.Entry> kvp in Profile.instance.toys.toys)
		{
			if (m_propertiesByID.ContainsKey(kvp.Key))
			{
				Toy toy = Toy.Create(m_propertiesByID[kvp.Key], transform, kvp.Value.position, kvp.Value.rotation);

				if (toy == null)
				{
					continue;
				}

				m_toys.Add(toy);

				// A negative slot marks a toy that sits outside the rack.
				if (kvp.Value.rackSlot >= 0)
				{
					rack.Attach(toy, kvp.Value.rackSlot, true);
				}
			}
		}
	}

	public void Destroy()
	{
		// The list is null until Init runs, so an earlier call does nothing.
		if (m_toys == null)
		{
			return;
		}

		foreach (Toy toy in m_toys)
		{
			Destroy(toy.gameObject);
		}

		m_toys.Clear();
	}
	
	public ToyProperties[] properties
	{
		get { return m_properties; }
	}

	public List<Toy> toys
	{
		get { return m_toys; }
	}

	public ToyProperties GetProperties(string id)
	{
		// Returns null for an empty id, before Init, or for an unknown id.
		if (!string.IsNullOrEmpty(id) && m_propertiesByID != null && m_propertiesByID.ContainsKey(id))
		{
			return m_propertiesByID[id];
		}

		return null;
	}

	// private ///
	private static ToyManager m_instance = null;

	private ToyProperties[] m_properties;
	private Dictionary<string, ToyProperties> m_propertiesByID;
	private List<Toy> m_toys;

	private const string XML_PATH = "XML/Toys.xml";
}
