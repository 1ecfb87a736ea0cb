/*
 * Holds the attributes of one Room XML element, read only; each missing attribute becomes an empty
 * string. RoomManager keys its table by name and loads the scene named here.
 */
using UnityEngine;
using System.Xml;

public class RoomProperties
{
	public RoomProperties(XmlNode xml)
	{
		name   		= XMLHelper.GetAttributeString(xml, "name", "");
		scene  		= XMLHelper.GetAttributeString(xml, "scene", "");
		initialTeleporter = XMLHelper.GetAttributeString(xml, "initialTeleporter", "");
		musicTrackID  	  = XMLHelper.GetAttributeString(xml, "musicTrackID", "");
		ambientTrackID 	  = XMLHelper.GetAttributeString(xml, "ambientTrackID", "");
	}

	public string name { get; private set; }
	public string scene { get; private set; }
	public string initialTeleporter { get; private set; }
	public string musicTrackID { get; private set; }
	public string ambientTrackID { get; private set; }
}
