/*
 * Pools visual effect instances by effect ID, using definitions read from an XML resource. Init
 * parses each child of the VisualEffects element, keeps the first definition for each ID and
 * creates cacheSize instances under this object ahead of time. Play reuses the first ready
 * instance for an ID. When none is ready and create is true, it grows the pool by one through
 * Cache. Stop halts every pooled effect, and ClearCache destroys them all and empties the pool.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

public sealed class VisualEffectManager : ManagerBase
{
	private Dictionary<string, VisualEffectProperties> m_properties;
	private Dictionary<string, List<VisualEffect>> m_effects;

	public static VisualEffectManager instance
	{
		get { return m_instance; }
	}

	public void Awake()
	{
		m_instance = this;
	}

	public void Start()
	{
	}

	public override void Init()
	{
		XmlDocument data = null;

		try
		{
			data = XMLHelper.LoadResource(PATH);
		}
		catch (Exception e)
		{
			Debug.LogWarningFormat("Failed to load visual effects definitions from '{0}' ({1})", PATH, e.Message);

			return;
		}
		
		// Both tables are created only after a successful load; if the load fails they stay null,
		// and Play, Stop and Cache return early.
		m_properties = new Dictionary<string, VisualEffectProperties>();
		int total = 0;
		
		m_effects = new Dictionary<string, List<VisualEffect>>();
		
		XmlNodeList nodes = data.SelectSingleNode("VisualEffects").ChildNodes;
		
		foreach (XmlNode node in nodes)
		{
			VisualEffectProperties props = new VisualEffectProperties(node);
			
			// Later duplicates are logged and skipped, so the first definition of an ID wins.
			if (m_properties.ContainsKey(props.id))
			{
				Debug.LogWarningFormat("Multiple definitions found for visual effect ID '{0}'", props.id);
			}
			else
			{
				m_properties.Add(props.id, props);
				
				// cacheSize defaults to 1 when the attribute is missing, so each definition gets
				// one instance ahead of time unless it sets 0.
				if (props.cacheSize > 0)
				{
					Cache(props.id, props.cacheSize);
					
					total += props.cacheSize;
				}
			}
		}
		
		m_initialized = true;
	}

	public void ClearCache()
	{
		foreach (List<VisualEffect> list in m_effects.Values)
		{
			for (int i = 0; i < list.Count; i++)
			{
				DestroyImmediate(list[i].gameObject);
				list[i] = null;
			}
			
			list.Clear();
		}
		
		m_effects.Clear();
	}

	public void Stop()
	{
		if (!m_initialized || m_effects == null)
		{
			return;
		}

		foreach (List<VisualEffect> list in m_effects.Values)
		{
			foreach (VisualEffect effect in list)
			{
				effect.Stop();
			}
		}
	}

	public VisualEffect Play(string id, Vector3 pos, Quaternion rotation=default(Quaternion), Vector3 scale=default(Vector3), Transform attach=null, VisualEffect.OnFinished callback=null, bool create=true)
	{
		if (!m_initialized || m_effects == null || string.IsNullOrEmpty(id) || !m_properties.ContainsKey(id))
		{
			return null;
		}

		VisualEffect effect = null;

		// With no pool yet for this ID, Cache(id, 1) creates both the list and the single instance
		// it returns.
		if (!m_effects.ContainsKey(id))
		{
			if (create)
			{
				effect = Cache(id, 1);
			}
			else
			{
				return null;
			}
		}
		else
		{
			// Linear scan; the first instance in the READY state is reused.
			foreach (VisualEffect item in m_effects[id])
			{
				if (item.ready)
				{
					effect = item;
					break;
				}
			}
		}

		// all available instances are busy, cache a new one
		if (effect == null)
		{
			if (create)
			{
				// Each busy miss adds one instance, and Cache's max defaults to int.MaxValue, so
				// the pool for an ID grows with the number of effects playing at once.
				effect = Cache(id, 1);
			}
			else
			{
				return null;
			}
		}

		effect.Play(pos, rotation, scale, attach, callback);

		return effect;
	}

	/// <summary>
	/// Adds up to count new instances for id and stops once the list holds max. It returns the last
	/// one created, or null if none were made. For example, with 3 cached, count 5 and max 4, one
	/// instance is created and returned; with 4 cached and max 4 it returns null.
	/// </summary>
	public VisualEffect Cache(string id, int count, bool loadToGPU=false, int max=int.MaxValue)
	{
		if (count <= 0 || m_properties == null || m_effects == null || string.IsNullOrEmpty(id) || !m_properties.ContainsKey(id))
		{
			return null;
		}

		if (!m_effects.ContainsKey(id))
		{
			m_effects.Add(id, new List<VisualEffect>());
		}
		else if (m_effects[id] == null)
		{
			m_effects[id] = new List<VisualEffect>();
		}

		VisualEffect result = null;

		for (int i = 0; i < count; i++)
		{
			if (m_effects[id].Count >= max)
			{
				break;
			}

			// put into the 'VisualEffectManager' in case the game object manager is busy destroying things
			GameObject go = new GameObject();
			
			// Instances live under the manager's own transform, so they stay grouped in the
			// hierarchy.
			go.transform.parent = transform;
			go.transform.localPosition = Vector3.zero;

			VisualEffect effect = go.AddComponent<VisualEffect>();

			effect.Init(m_properties[id].path);

			m_effects[id].Add(effect);

			result = effect;
		}

		return result;
	}

	/// <summary>
	/// Total of pooled instances across all IDs, busy or ready.
	/// </summary>
	public int count
	{
		get 
		{ 
			int result = 0;

			foreach (List<VisualEffect> list in m_effects.Values)
			{
				result += list.Count;
			}

			return result;
		}
	}

	// private ///
	private static VisualEffectManager m_instance;
	private const string PATH = "XML/VisualEffects.xml";
}
