using UnityEngine;

/// <summary>
/// Gaze-collectable reward item. A submit consumes it, which fires OnConsumed and destroys the
/// object.
/// </summary>
public class Prize : GazeTarget
{
    // EVENTS

    public delegate void ConsumedEventHandler(Prize item);
    /// <summary>
    /// Static, so it fires for every Prize. Listeners must compare the instance they receive.
    /// </summary>
    public static event ConsumedEventHandler OnConsumed;

    // STATIC METHODS

    public static Prize Create(ConcreteReward reward, Transform parent)
    {
        // Check for nulls.
        if (reward == null || reward.elements == null || reward.elements.Length <= 0)
        {
            return null;
        }

        // For now, we only support 1 object with a count of 1.
        RewardElement element = reward.elements[0];
        // Only a single TOY or FOOD_ITEM with a count of at most 1 is accepted. Anything else
        // returns null before anything is instantiated.
        if (element == null || (element.type != RewardElement.Type.TOY && element.type != RewardElement.Type.FOOD_ITEM) || element.count > 1)
        {
            return null;
        }

        // Start with the base prefab, then add the desired model.
        GameObject prefab = Instantiate(Resources.Load(PREFAB_PATH) as GameObject);
        // For example, FOOD_ITEM becomes "Prize (food item, <id>)".
        prefab.name = string.Format("Prize ({0}, {1})", element.type.ToString().ToLower().Replace('_', ' '), element.id);

        GameObject model = null;
        switch (reward.elements[0].type)
        {
            case RewardElement.Type.TOY:
                {
                    // Grab the toy's properties from the `ToyManager`.
                    ToyProperties props = ToyManager.instance.GetProperties(element.id);

                    // Load the toy's model resource.
                    model = Instantiate(Resources.Load(props.model)) as GameObject;
                }
                break;

            case RewardElement.Type.FOOD_ITEM:
                {
                    // Grab the food item's properties from the `FoodItemManager`.
                    FoodItemProperties props = FoodItemManager.instance.GetProperties(element.id);

                    // Load the food item's model resource.
                    model = Instantiate(Resources.Load(props.model)) as GameObject;
                }
                break;
        }

        // Remove any lasting components. They were probably included for a reason and may mess with our object.
        foreach (Component o in model.GetComponents<Component>())
        {
            // Only the model root's own components are removed; children keep theirs. Destroy
            // takes effect at the end of the frame.
            if (o.GetType() != typeof(Transform))
            {
                Destroy(o);
            }
        }
        
        // Reparent the model, configure transform.
        model.transform.SetParent(prefab.transform);
        model.transform.localPosition = Vector3.zero;
        model.transform.localRotation = Quaternion.identity;
        model.transform.localScale = Vector3.one;


        // Return the prize instance.
        Prize prize = prefab.GetComponent<Prize>();
        prize.transform.SetParent(parent);
        prize.transform.localPosition = Vector3.zero;
        prize.transform.localRotation = Quaternion.identity;
        prize.transform.localScale = Vector3.one;
        // Init enters INITIAL, which turns interaction off. The first Update then moves the prize
        // to IDLE.
        prize.Init(reward);
        return prize;
    }

    // CONSTANTS

    const float FLYING_DURATION = 5f;
    /// <summary>
    /// The prize climbs for 3.5 s of the 5 s flight, peaking 2.5 units above its start height. It
    /// then drops to the end height over the remaining 1.5 s.
    /// </summary>
    const float FLYING_APEX_TIME = 3.5f;
    const float FLYING_APEX_HEIGHT = 2.5f;
    const float FLYING_ROTATION_SPEED = 360f;

    const string PREFAB_PATH = "Prefabs/General/Prize";

    // ENUMERATIONS

    enum State
    {
        INITIAL,
        IDLE,
        FLYING,
        CONSUMED
    }

    // INSTANCE FIELDS

    State m_state = State.INITIAL;
    float m_timer;

    ConcreteReward m_reward;
    Vector3 m_flyingStartPosition;
    Vector3 m_flyingEndPosition;

    // METHODS

    public void Update()
    {
        // Update timer.
        m_timer += Time.deltaTime;

        switch (m_state)
        {
            case State.INITIAL:
                // INITIAL lasts exactly one frame.
                SetState(State.IDLE);
                break;

            case State.IDLE:
                break;

            case State.FLYING:
                // Calculate position based on current time.
                Vector3 flightVector = Easing.Apply(m_flyingStartPosition, m_flyingEndPosition, m_timer, FLYING_DURATION, EasingType.IN_CUBIC);

                // Use a separate easing function for flight height, to make the movement more natural.
                if (m_timer < FLYING_APEX_TIME)
                {
                    flightVector.y = m_flyingStartPosition.y + Easing.Apply(0f, FLYING_APEX_HEIGHT, m_timer, FLYING_APEX_TIME, EasingType.IN_OUT_QUADRATIC);
                }
                else
                {
                    // The descent starts from the apex height, so the two curves meet at the 3.5 s
                    // mark.
                    flightVector.y = Easing.Apply(m_flyingStartPosition.y + FLYING_APEX_HEIGHT, m_flyingEndPosition.y, m_timer - FLYING_APEX_TIME, FLYING_DURATION - FLYING_APEX_TIME, EasingType.IN_QUADRATIC);
                }

                // Update position.
                transform.position = flightVector;


                // Rotate 360 degrees per second.
                transform.Rotate(0f, FLYING_ROTATION_SPEED * Time.deltaTime, 0f);


                if (m_timer >= FLYING_DURATION)
                {
                    // Reached after 5 s, which at 360 degrees per second is five full turns.
                    SetState(State.CONSUMED);
                }
                break;

            case State.CONSUMED:
                break;
        }
    }

    void Init(ConcreteReward reward)
    {
        m_reward = reward;

        SetState(State.INITIAL);
    }

    override protected void OnGazeSubmit()
    {
        // Only IDLE accepts a submit, so repeated submits during flight are ignored.
        if (m_state == State.IDLE)
        {
            SoundEffectManager.instance.Play("collect-prize");

            if (m_reward.elements[0].type == RewardElement.Type.TOY)
            {
                // Create inside of the machine for the bubble effect.
                Toy toy = ToyManager.instance.Create(m_reward.elements[0].id, transform.position, transform.rotation);
                
                // Submit immediately.
                toy.Submit();
                
                SetState(State.CONSUMED);
            }
            else
            {
                m_flyingStartPosition = transform.position;
                // This requires a FoodBowl in the scene.
                m_flyingEndPosition = FindObjectOfType<FoodBowl>().animationStartLocator.transform.position;

                SetState(State.FLYING);
            }
        }
    }

    private void SetState(State state)
    {
        m_state = state;
        
        // Reset the timer.
        m_timer = 0f;


        switch (m_state)
        {
            case State.INITIAL:
                {
                    interactable = false;

                    break;
                }

            case State.IDLE:
                {
                    break;
                }

            case State.FLYING:
                {
                    break;
                }

            case State.CONSUMED:
                {
                    interactable = false;

                    // The reward is consumed and the profile saved before listeners are told.
                    m_reward.Consume();

                    Profile.instance.Save();

                    if (OnConsumed != null)
                    {
                        OnConsumed(this);
                    }

                    // Destroy is deferred until the end of the frame, so the OnConsumed handlers
                    // above still see a live object.
                    Destroy(gameObject);
                    
                    break;
                }
        }
    }
}
