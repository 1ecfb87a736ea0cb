/*
 * Holds one effect definition read from XML attributes: an ID, a Resources prefab path, and a pool
 * size that defaults to 1 when missing.
 */
using UnityEngine;
using System.Xml;

public class VisualEffectProperties
{
	public VisualEffectProperties(XmlNode xml)
	{
		id		  = XMLHelper.GetAttributeString(xml, "id", "");
		path	= XMLHelper.GetAttributeString(xml, "path", "");
		cacheSize = XMLHelper.GetAttributeInt(xml, "cacheSize", 1);
	}
	
	public string id { get; private set; }
	public string path { get; private set; }
	public int cacheSize { get; private set; }
}
