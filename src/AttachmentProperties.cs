/*
 * Holds one attachment's ID, name, description and visuals read from an XML element, with missing
 * attributes becoming empty strings.
 */
using UnityEngine;
using System.Xml;

public class AttachmentProperties
{
    public class Visual
    {
        public Visual(string _model, string _locator)
        {
            model = _model;
            locator = _locator;
        }

        public string model
        {
            get; private set;
        }

        public string locator
        {
            get; private set;
        }
    }

	// Constructor.
	public AttachmentProperties(XmlNode xml)
	{
		id = XMLHelper.GetAttributeString(xml, "id", string.Empty);
		name = XMLHelper.GetAttributeString(xml, "name", string.Empty);
		description = XMLHelper.GetAttributeString(xml, "description", string.Empty);

        // Creates one Visual per child node, in document order, from its model and locator
        // attributes; an element with no children leaves visuals null.
        if(xml.ChildNodes.Count > 0)
        {
            visuals = new Visual[xml.ChildNodes.Count];

            for(int i = 0; i < xml.ChildNodes.Count; ++i)
            {
                visuals[i] = new Visual(XMLHelper.GetAttributeString(xml.ChildNodes[i], "model", string.Empty), XMLHelper.GetAttributeString(xml.ChildNodes[i], "locator", string.Empty));
            }
        }
	}

	// Properties
	public string id
	{
		get; private set;
	}

	public string name
	{
		get; private set;
	}
	
	public string description
	{
		get; private set;
	}

    public Visual[] visuals
    {
        get; private set;
    }
}
