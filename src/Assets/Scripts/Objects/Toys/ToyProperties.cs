/*
 * Holds one toy definition, read from an XML element's attributes; missing strings become empty
 * and missing happiness values become 0. Both happiness attributes are read as percentages and
 * divided by 100, so playHappiness="25" is stored as 0.25.
 */
using UnityEngine;
using System.Xml;

public class ToyProperties
{
	public ToyProperties(XmlNode xml)
	{
		id			  = XMLHelper.GetAttributeString(xml, "id", "");
		model		  = XMLHelper.GetAttributeString(xml, "model", "");
		name		  = XMLHelper.GetAttributeString(xml, "name", "");
		description	  = XMLHelper.GetAttributeString(xml, "description", "");
		playHappiness = XMLHelper.GetAttributeFloat(xml, "playHappiness", 0f) / 100f;
		throwHappiness = XMLHelper.GetAttributeFloat(xml, "throwHappiness", 0f) / 100f;
		impactSoundID = XMLHelper.GetAttributeString(xml, "impactSoundID", "");
	}

	public string id { get; private set; }
	public string model { get; private set; }
	public string name { get; private set; }
	public string description { get; private set; }
	public float playHappiness { get; private set; }
	public float throwHappiness { get; private set; }
	public string impactSoundID { get; private set; }
}
