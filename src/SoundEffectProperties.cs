/*
 * A tag counts how many sounds of its kind are playing, while callers pair Add with Remove.
 * SoundEffectProperties reads one SoundEffect node: its id, its clip loaded from Resources by
 * path, and its tags taken from a comma-separated list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

// How many sounds of a kind may play at once.
public class SoundEffectTag
{
	public SoundEffectTag(XmlNode xml)
	{
		id = XMLHelper.GetAttributeString(xml, "id", string.Empty);
		// If the attribute is missing, the limit is -1, which means no limit.
		limit = XMLHelper.GetAttributeInt(xml, "limit", -1);
	}

	public string id { get; private set; }

	// A negative limit is no limit.
	public int limit { get; private set; }

	public int count { get; private set; }

	public void Add()
	{
		++count;
	}

	public void Remove()
	{
		// Extra Remove calls leave the count at zero instead of going negative.
		count = Mathf.Max(0, count - 1);
	}
}

public class SoundEffectProperties
{
	public SoundEffectProperties(XmlNode xml, Dictionary<string, SoundEffectTag> tagsByID)
	{
		id = XMLHelper.GetAttributeString(xml, "id", string.Empty);
		clip = Resources.Load<AudioClip>(XMLHelper.GetAttributeString(xml, "path", string.Empty));

		tags = new List<SoundEffectTag>();
		// For example, "ui, pet" gives "ui" and "pet" after Trim; ids that are not among the
		// parsed tags are dropped without notice.
		foreach(string tagID in XMLHelper.GetAttributeString(xml, "tags", string.Empty).Split(','))
		{
			SoundEffectTag tag;
			if(tagsByID.TryGetValue(tagID.Trim(), out tag))
			{
				tags.Add(tag);
			}
		}
	}

	public string id { get; private set; }

	public AudioClip clip { get; private set; }

	public List<SoundEffectTag> tags { get; private set; }
}
