/*
 * Loads sound effect definitions from an XML resource and plays them through a pool of SoundEffect
 * children. Init first reads every tag into a table keyed by id, then builds each effect's
 * properties against that table, and finally creates POOL_SIZE pooled sources. Each Play overload
 * ends in the positional one, which looks up the id and reuses a stopped source. Init must run
 * before Play; if the resource fails to load, Init returns early with m_properties null, so every
 * Play returns null.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;

// Plays sound effects by ID from a pool of sources.
public class SoundEffectManager : ManagerBase
{
	// Constants.
	private const string PATH = "XML/SoundEffects.xml";
	private const int POOL_SIZE = 8;

	private static SoundEffectManager m_instance = null;

	// Cached variables.
	private Dictionary<string, SoundEffectProperties> m_properties;
	private List<SoundEffect> m_effects;

	// Properties.
	public static SoundEffectManager instance
	{
		get
		{
			return m_instance;
		}
	}

	public void Awake()
	{
		// Only the first manager to wake becomes the instance; later ones leave it unchanged.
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
			document = XMLHelper.LoadResource(PATH);
		}
		catch (Exception)
		{
			return;
		}

		Dictionary<string, SoundEffectTag> tags = new Dictionary<string, SoundEffectTag>();
		foreach(XmlNode node in document.SelectNodes("SoundEffects/Tags/Tag"))
		{
			SoundEffectTag tag = new SoundEffectTag(node);
			// A later tag with the same id replaces the earlier one in the table.
			tags[tag.id] = tag;
		}

		m_properties = new Dictionary<string, SoundEffectProperties>();
		foreach(XmlNode node in document.SelectNodes("SoundEffects/SoundEffect"))
		{
			SoundEffectProperties props = new SoundEffectProperties(node, tags);
			// Duplicate effect ids work the same way: the last node read wins.
			m_properties[props.id] = props;
		}

		m_effects = new List<SoundEffect>();
		for(int i = 0; i < POOL_SIZE; ++i)
		{
			Create();
		}

		m_initialized = true;
	}

	// Public methods.
	public SoundEffect Play(string id)
	{
		return Play(id, Vector3.zero);
	}

	// The sound follows the transform. The sounds of a pet ask to be added to the distortion listeners;
	// the project has no distortion effect, so that changes nothing.
	public SoundEffect Play(string id, Transform attach, bool loop = false, bool addToDistortionListeners = false)
	{
		return Play(id, attach.position, attach, loop);
	}

	public SoundEffect Play(string id, Vector3 pos, Transform attach = null, bool loop = false, bool is3DSound = false, float volume = 1.0f, float pitch = 1.0f, SoundEffect.OnFinished callback = null)
	{
		SoundEffectProperties props;
		if(string.IsNullOrEmpty(id) || m_properties == null || !m_properties.TryGetValue(id, out props))
		{
			return null;
		}

		// When all pooled sources are busy, Create adds another, so the pool can grow beyond
		// POOL_SIZE and never shrinks.
		SoundEffect effect = m_effects.Find(x => x.state == SoundEffect.State.STOPPED) ?? Create();
		// If the source refuses to play, null is returned, but the source stays in the pool.
		return effect.Play(props, pos, attach, loop, is3DSound, volume, pitch, callback) ? effect : null;
	}

	public void Stop()
	{
		foreach(SoundEffect effect in m_effects)
		{
			effect.Stop();
		}
	}

	// Private methods.
	private SoundEffect Create()
	{
		GameObject obj = new GameObject("SoundEffect");
		obj.transform.parent = transform;
		obj.AddComponent<AudioSource>().playOnAwake = false;

		SoundEffect effect = obj.AddComponent<SoundEffect>();
		effect.Init();
		m_effects.Add(effect);

		return effect;
	}
}
