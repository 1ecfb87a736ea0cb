/*
 * Shows the food served to the pet. Fill loads the food's model from Resources, parents it to the
 * bowl, takes one from the profile stock unless the food is a default, and raises OnActivated.
 * Update drops the model from the start locator into the bowl over half a second. The bowl also
 * listens for FoodItem.OnConsumed and forgets its food once it is eaten.
 */
using UnityEngine;

// The pet's bowl: the food selection machine fills it, and the pet eats from it.
public class FoodBowl : MonoBehaviour
{
	public delegate void ActivatedEventHandler(FoodBowl foodBowl);

	// Raised when the bowl is filled.
	public static event ActivatedEventHandler OnActivated;

	private const float DROPPING_DURATION = 0.5f;

	private Transform m_interactionLocator;
	private Transform m_animationStartLocator;

	private FoodItem m_foodItem;
	private float m_timer;

	public FoodItem foodItem
	{
		get
		{
			return m_foodItem;
		}
	}

	// Where the pet stands to eat.
	public Transform interactionLocator
	{
		get
		{
			return m_interactionLocator;
		}
	}

	// Where a food starts to drop into the bowl.
	public Transform animationStartLocator
	{
		get
		{
			return m_animationStartLocator;
		}
	}

	public void Awake()
	{
		Utils.BindTransform(ref m_interactionLocator, "InteractionLocator", transform);
		Utils.BindTransform(ref m_animationStartLocator, "AnimationStartLocator", transform);
	}

	public void OnEnable()
	{
		// The subscription only lasts while the bowl is enabled, so a disabled or destroyed bowl
		// is no longer called by the static event.
		FoodItem.OnConsumed += OnFoodItemConsumed;
	}

	public void OnDisable()
	{
		FoodItem.OnConsumed -= OnFoodItemConsumed;
	}

	public void Update()
	{
		// Nothing to move once the drop has finished or the bowl is empty. Fill without animation
		// sets the timer straight to the full duration, so no drop plays.
		if (m_foodItem == null || m_timer >= DROPPING_DURATION)
		{
			return;
		}

		m_timer += Time.deltaTime;
		// IN_CUBIC starts slowly and speeds up, like a fall. At about 60 frames a second, the drop
		// takes around 30 frames.
		m_foodItem.transform.position = Easing.Apply(m_animationStartLocator.position, transform.position, m_timer, DROPPING_DURATION, EasingType.IN_CUBIC);
	}

	public void Fill(string foodItemID, bool animate)
	{
		FoodItemProperties props = FoodItemManager.instance.GetProperties(foodItemID);

		GameObject model = Instantiate<GameObject>(Resources.Load(props.model) as GameObject);
		model.transform.SetParent(transform, false);
		model.transform.position = animate ? m_animationStartLocator.position : transform.position;

		m_foodItem = model.GetComponent<FoodItem>();
		m_foodItem.Init(props);
		m_timer = animate ? 0.0f : DROPPING_DURATION;

		// Default foods are free; any other food costs one unit from the profile's stock.
		if (!props.isDefault)
		{
			Profile.instance.foodItems.Consume(foodItemID, 1);
		}

		Debug.LogFormat("FoodBowl: filled with '{0}'", foodItemID);

		if (OnActivated != null)
		{
			OnActivated(this);
		}
	}

	private void OnFoodItemConsumed(FoodItem foodItem)
	{
		// FoodItem raises OnConsumed before destroying itself, so the reference is still valid for
		// this comparison. Clearing it stops Update from moving a destroyed object.
		if (foodItem == m_foodItem)
		{
			m_foodItem = null;
		}
	}
}
