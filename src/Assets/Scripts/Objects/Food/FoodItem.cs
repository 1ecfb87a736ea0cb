/*
 * Holds the properties of one served food. Consume adds its energy, happiness, health, hunger and
 * weight to the pet's profile, raises OnConsumed and destroys the object. Init must run before
 * Consume.
 */
using UnityEngine;

// A food served in the bowl; eating it gives the pet the food's stats.
public class FoodItem : MonoBehaviour
{
	public delegate void ConsumedEventHandler(FoodItem foodItem);

	public static event ConsumedEventHandler OnConsumed;

	private FoodItemProperties m_properties;

	public FoodItemProperties properties
	{
		get
		{
			return m_properties;
		}
	}

	public void Init(FoodItemProperties props)
	{
		m_properties = props;
	}

	public void Consume()
	{
		ProfilePet p = Profile.instance.pet;

		p.energy += m_properties.energy;
		p.happiness += m_properties.happiness;
		p.health += m_properties.health;
		p.hunger += m_properties.hunger;
		p.weight += m_properties.weight;

		Debug.LogFormat("FoodItem: '{0}' eaten", m_properties.id);

		if (OnConsumed != null)
		{
			// Listeners are called before Destroy, so they can still compare this reference and
			// read its properties.
			OnConsumed(this);
		}

		Destroy(gameObject);
	}
}
