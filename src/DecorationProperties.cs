using System.Xml;

// A hub decoration, as its data file describes it.
public class DecorationProperties
{
	public DecorationProperties(XmlNode xml)
	{
		id = XMLHelper.GetAttributeString(xml, "id", string.Empty);
	}

	public string id
	{
		get; private set;
	}
}
