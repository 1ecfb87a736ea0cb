/*
 * Holds one food item's values, read once from the attributes of an XML node and fixed after
 * construction by the private setters. Any missing attribute falls back to an empty string, false
 * or zero. The stat attributes are stored as percentages divided by 100.
 */
#region Using Directives

using System.Xml;

using UnityEngine;

#endregion // Using Directives

public class FoodItemProperties
{
	#region Constructors

	public FoodItemProperties(XmlNode xml)
	{
		// The manager uses this id as its dictionary key, so it decides which duplicate nodes are
		// dropped.
		id = XMLHelper.GetAttributeString(xml, "id", string.Empty);
		isDefault = XMLHelper.GetAttributeBool(xml, "default", false);

		model = XMLHelper.GetAttributeString(xml, "model", string.Empty);
		name = XMLHelper.GetAttributeString(xml, "name", string.Empty);
		description = XMLHelper.GetAttributeString(xml, "description", string.Empty);
		icon = XMLHelper.GetAttributeString(xml, "icon", string.Empty);

		// The attribute is read as a percentage. For example, energy="25" is stored as 0.25, and a
		// missing attribute gives 0.
		energy = XMLHelper.GetAttributeFloat(xml, "energy", 0.0f) / 100.0f;
		happiness = XMLHelper.GetAttributeFloat(xml, "happiness", 0.0f) / 100.0f;
		health = XMLHelper.GetAttributeFloat(xml, "health", 0.0f) / 100.0f;
		hunger = XMLHelper.GetAttributeFloat(xml, "hunger", 0.0f) / 100.0f;
		weight = XMLHelper.GetAttributeFloat(xml, "weight", 0.0f) / 100.0f; 
	}
	#endregion // Constructors

	public string id
	{
		get;
		private set;
	}

	public bool isDefault
	{
		get;
		private set;
	}

	public string model
	{
		get;
		private set;
	}

	public string name
	{
		get;
		private set;
	}

	public string description
	{
		get;
		private set;
	}

	public string icon
	{
		get;
		private set;
	}

	public float energy
	{
		get;
		private set;
	}

	public float happiness
	{
		get;
		private set;
	}

	public float health
	{
		get;
		private set;
	}

	public float hunger
	{
		get;
		private set;
	}

	public float weight
	{
		get;
		private set;
	}
}
