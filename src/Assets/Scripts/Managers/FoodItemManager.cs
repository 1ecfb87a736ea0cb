/*
 * Loads food item definitions from an XML resource into an ordered array and an id lookup, and
 * remembers the first item flagged as default. Awake registers the static instance. Init fills the
 * collections; until it succeeds, foodItems and defaultFoodItem return null and GetProperties
 * returns null for every id.
 */
#region Using Directives

using System.Collections.Generic;
using System.Xml;

using UnityEngine;

#endregion // Using Directives

public class FoodItemManager : ManagerBase
{
	#region Fields

	private FoodItemProperties[] m_foodItems;
	private Dictionary<string, FoodItemProperties> m_foodItemsByID;
	private FoodItemProperties m_defaultFoodItem;

	private static FoodItemManager m_instance = null;	

	private const string XML_PATH = "XML/FoodItems.xml";
	#endregion // Fields

	public static FoodItemManager instance
	{
		get
		{
			return m_instance;
		}
	}		

	#region Methods

	public void Awake()
	{
		// Only the first Awake claims the singleton. Later instances leave m_instance pointing at
		// the first one.
		if (m_instance == null) {
			m_instance = this;
		}
	}

	#region ManagerBase

	public override void Init()
	{	
		XmlDocument xml;
		try
		{
			// If loading throws, Init returns before m_initialized is set, so the collections stay
			// null.
			xml = XMLHelper.LoadResource(XML_PATH);
		}
		catch (System.Exception)
		{
			// Assume file is missing or malformed.
			return;
		}		

		List<FoodItemProperties> fip = new List<FoodItemProperties>();
		m_foodItemsByID = new Dictionary<string, FoodItemProperties>();

		XmlNodeList fiNodes = xml.SelectNodes("FoodItems/FoodItem");

		foreach (XmlNode node in fiNodes)
		{
			FoodItemProperties foodItemProperties = new FoodItemProperties(node);
			// When ids repeat, the first node wins. Later nodes with the same id are dropped
			// entirely, including any default flag they carry.
			if (!m_foodItemsByID.ContainsKey(foodItemProperties.id))
			{
				fip.Add(foodItemProperties);
				m_foodItemsByID.Add(foodItemProperties.id, foodItemProperties);

				// If several unique items are marked default, only the earliest in document order
				// is kept.
				if (foodItemProperties.isDefault && m_defaultFoodItem == null)
				{
					m_defaultFoodItem = foodItemProperties;
				}
			}
		}

		m_foodItems = fip.ToArray();
		m_initialized = true;
	}

	#endregion // ManagerBase

	public FoodItemProperties[] foodItems
	{
		get
		{
			return m_foodItems;
		}
	}

	public FoodItemProperties GetProperties(string id)
	{
		// Returns null for a null or empty id, before a successful Init, or for an unknown id.
		if (!string.IsNullOrEmpty(id) && m_foodItemsByID != null && m_foodItemsByID.ContainsKey(id))
		{
			return m_foodItemsByID[id];
		}
		return null;
	}

	public FoodItemProperties defaultFoodItem
	{
		get
		{
			return m_defaultFoodItem;
		}
	}

	#endregion // Methods
}
