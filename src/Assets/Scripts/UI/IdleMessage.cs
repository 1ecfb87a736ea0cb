/*
 * Shows a floating prompt in front of the player when the pet in the hub needs attention after a
 * stretch of inactivity, then a short feedback message if the player answers with the matching
 * action. Update runs a timer-driven state machine, and SetState resets the timer and sets
 * visibility, text and sound for the state it enters. LateUpdate places the panel in front of the
 * headset while it can be seen. The event handlers either restart the idle countdown on player
 * activity or, while a prompt is active, jump to feedback when the action fits the status chosen
 * by CheckStatus. Start must bind the container, canvas group and text before SetState uses them.
 */
using UnityEngine;
using UnityEngine.UI;

public class IdleMessage : MonoBehaviour
{
    /// <summary>
    /// Declaration order matters: (int)State indexes STATE_DURATION.
    /// </summary>
    private enum State
    {
        DISABLED = 0,
        IDLE,
        PROMPT_APPEARING,
        PROMPT_SHOWING,
        PROMPT_DISAPPEARING,
        WAITING_FOR_ACTION,
        FEEDBACK_APPEARING,
        FEEDBACK_SHOWING,
        FEEDBACK_DISAPPEARING
    };
    
    /// <summary>
    /// (int)Status indexes PROMPT_STRING_IDS. NONE maps to the empty entry, which is never shown
    /// because the prompt only starts when CheckStatus returns something other than NONE.
    /// </summary>
    private enum Status
    {
        NONE = 0,
        BATTLE_READY,
        HUNGRY,
        SAD,
        TIRED,
        UNHEALTHY
    };
    
    private static readonly string[] PROMPT_STRING_IDS =
    {
        string.Empty,
        "IDLE_MESSAGE_BATTLE_READY",
        "IDLE_MESSAGE_HUNGRY",
        "IDLE_MESSAGE_SAD",
        "IDLE_MESSAGE_TIRED",
        "IDLE_MESSAGE_UNHEALTHY"
    };
    
    /// <summary>
    /// Each feedback message picks one of these at random.
    /// </summary>
    private static readonly string[] FEEDBACK_STRING_IDS =
    {
        "IDLE_MESSAGE_FEEDBACK_0",
        "IDLE_MESSAGE_FEEDBACK_1",
        "IDLE_MESSAGE_FEEDBACK_2"
    };
    
    /// <summary>
    /// Seconds spent in each State, in enum order. DISABLED, IDLE and WAITING_FOR_ACTION hold 0
    /// because their timing comes from config or they have none. A prompt fades in over 0.35 s,
    /// holds for 3 s and fades out over 0.35 s.
    /// </summary>
    private static readonly float[] STATE_DURATION =
    {
        0.0f,
        0.0f,
        0.35f,
        3.0f,
        0.35f,
        0.0f,
        0.35f,
        1.5f,
        0.35f
    };
    
    private State m_state;
    private float m_timer;
    /// <summary>
    /// Set by CheckStatus when a prompt starts. The event handlers read it later to decide whether
    /// an action answers the current prompt.
    /// </summary>
    private Status m_status;
    
    private GameObject m_container;
    private CanvasGroup m_canvasGroup;
    private Text m_text;
    
    private const string APPEAR_SOUND_EFFECT_ID = "time-machine-appear";
    /// <summary>
    /// Metres in front of the headset, measured along its yaw.
    /// </summary>
    private const float CONTAINER_DISTANCE = 0.9f;
    /// <summary>
    /// Fixed world height of the panel, whatever the player's head height.
    /// </summary>
    private const float CONTAINER_Y = 1.75f;

    private void Start()
    {
        // The container must be bound first because the text is looked up under its transform.
        Utils.BindGameObject(ref m_container, "Container", transform);
        Utils.BindComponent(ref m_canvasGroup, "Container", transform);
        Utils.BindComponent(ref m_text, "Text", m_container.transform);
        
        // Stays hidden until OnRoomLoaded enables it in a hub room.
        SetState(State.DISABLED);
    }

    private void OnEnable()
    {
        Room.OnLoaded += OnRoomLoaded;
        Teleporter.OnActivated += OnTeleporterActivated;
        Machine.OnMachineButtonClicked += OnMachineButtonClicked;
        HubPet.OnSelected += OnPetSelected;
        Toy.OnSelected += OnToySelected;
        FoodBowl.OnActivated += OnFoodBowlActivated;
        FoodItem.OnConsumed += OnFoodItemConsumed;
        HubPetState.OnEntered += OnPetStateEntered;
    }
    
    private void OnDisable()
    {
        Room.OnLoaded -= OnRoomLoaded;
        Teleporter.OnActivated -= OnTeleporterActivated;
        Machine.OnMachineButtonClicked -= OnMachineButtonClicked;
        HubPet.OnSelected -= OnPetSelected;
        Toy.OnSelected -= OnToySelected;
        FoodBowl.OnActivated -= OnFoodBowlActivated;
        FoodItem.OnConsumed -= OnFoodItemConsumed;
        HubPetState.OnEntered -= OnPetStateEntered;
    }

    private void Update()
    {
        // The timer runs in every state, and SetState zeroes it on each transition.
        m_timer += Time.deltaTime;

        switch (m_state)
        {
            case State.DISABLED:
                break;

            case State.IDLE:
                // If no status is found, the timer is reset so the check repeats once per
                // threshold interval rather than every frame.
                if (m_timer > Config.instance.GetValue<float>("IdleMessage.IdleThreshold"))
                {
                    if (CheckStatus() != Status.NONE)
                    {
                        SetState(State.PROMPT_APPEARING);
                    }
                    else
                    {
                        m_timer = 0;
                    }
                }
                break;

            case State.PROMPT_APPEARING:
                // Fades the panel in from 0 to 1 over the state's duration with cubic easing.
                m_canvasGroup.alpha = Easing.Apply(
                    0.0f,
                    1.0f, 
                    m_timer,
                    STATE_DURATION[(int)m_state],
                    EasingType.OUT_CUBIC,
                    1.0f);
                    
                // Once the duration has passed, SetState snaps alpha to exactly 1.
                if (m_timer >= STATE_DURATION[(int)m_state])
                {
                    SetState(State.PROMPT_SHOWING);
                }
                break;

            case State.PROMPT_SHOWING:
                if (m_timer >= STATE_DURATION[(int)m_state])
                {
                    SetState(State.PROMPT_DISAPPEARING);
                }
                break;

            // Starts from the alpha of 1 left by PROMPT_SHOWING, because SetState leaves alpha
            // unchanged on entering this state.
            case State.PROMPT_DISAPPEARING:
                m_canvasGroup.alpha = Easing.Apply(
                    1.0f,
                    0.0f,
                    m_timer,
                    STATE_DURATION[(int)m_state],
                    EasingType.OUT_CUBIC,
                    1.0f);
                    
                if (m_timer >= STATE_DURATION[(int)m_state])
                {
                    SetState(State.WAITING_FOR_ACTION);
                }
                break;

            // With the prompt hidden, a matching action can still give feedback until this
            // timeout. After that the state returns to IDLE and the threshold countdown restarts.
            case State.WAITING_FOR_ACTION:
                if (m_timer >= Config.instance.GetValue<float>("IdleMessage.WaitingForActionTimeout"))
                {
                    SetState(State.IDLE);
                }
                break;

            // The feedback path mirrors the prompt path but holds for 1.5 s and ends in IDLE.
            case State.FEEDBACK_APPEARING:
                m_canvasGroup.alpha = Easing.Apply(
                    0.0f,
                    1.0f,
                    m_timer,
                    STATE_DURATION[(int)m_state],
                    EasingType.OUT_CUBIC,
                    1.0f);
                    
                if (m_timer >= STATE_DURATION[(int)m_state])
                {
                    SetState(State.FEEDBACK_SHOWING);
                }
                break;

            case State.FEEDBACK_SHOWING:
                if (m_timer >= STATE_DURATION[(int)m_state])
                {
                    SetState(State.FEEDBACK_DISAPPEARING);
                }
                break;

            case State.FEEDBACK_DISAPPEARING:
                m_canvasGroup.alpha = Easing.Apply(
                    1.0f,
                    0.0f,
                    m_timer,
                    STATE_DURATION[(int)m_state],
                    EasingType.OUT_CUBIC,
                    1.0f);
                    
                if (m_timer >= STATE_DURATION[(int)m_state])
                {
                    SetState(State.IDLE);
                }
                break;
        }
    }
    
    public void LateUpdate()
    {
        // The panel is hidden in these states, so it does not follow the headset.
        if (m_state == State.DISABLED || m_state == State.IDLE || m_state == State.WAITING_FOR_ACTION)
        {
            return;
        }
        
        // Only the headset's yaw is copied, so the panel stays upright when the player tilts their
        // head.
        transform.rotation = Quaternion.Euler(0.0f, VRInputController.instance.transform.rotation.eulerAngles.y, 0.0f);
        // Uses the forward vector set on the previous line, so these two steps must stay in this
        // order.
        transform.position = VRInputController.instance.transform.position + CONTAINER_DISTANCE * transform.forward;
        transform.position = new Vector3(transform.position.x, CONTAINER_Y, transform.position.z);
    }

    private Status CheckStatus()
    {
        // Cleared first so a status from an earlier check cannot carry over.
        m_status = Status.NONE;
        
        // Pet stats are fractions while the config thresholds are percentages, hence the divide by
        // 100. For example, a threshold of 30 compares against 0.3.
        bool isFed = Profile.instance.pet.hunger > Config.instance.GetValue<float>("Stats.Hunger.IgnoreFoodBowlThreshold") / 100.0f &&
                     Profile.instance.pet.weight > Config.instance.GetValue<float>("Stats.Weight.UnderweightThreshold") / 100.0f;

        float lowestStat = Profile.instance.pet.energy;
        lowestStat = Mathf.Min(lowestStat, Profile.instance.pet.happiness);
        
        // Hunger and health only compete for the lowest stat when the pet is not fed. Otherwise
        // only energy and happiness count.
        if (!isFed)
        {
            lowestStat = Mathf.Min(lowestStat, Profile.instance.pet.hunger);
            lowestStat = Mathf.Min(lowestStat, Profile.instance.pet.health);
        }

        // A due battle wins over every stat-based status.
        if (System.DateTime.UtcNow >= Profile.instance.battle.date)
        {
            m_status = Status.BATTLE_READY;
        }
        else if (Profile.instance.pet.energy <= lowestStat && Profile.instance.pet.energy <= Config.instance.GetValue<float>("IdleMessage.EnergyThreshold") / 100.0f) 
        {
            // Chosen when energy is the lowest considered stat and at or below its threshold. For
            // example, energy 0.2, happiness 0.5, pet fed, threshold 25: lowestStat is 0.2, and
            // 0.2 <= 0.25 gives TIRED. On a tie, energy wins because it is checked first.
            m_status = Status.TIRED;
        }
        else if (Profile.instance.pet.happiness <= lowestStat && Profile.instance.pet.happiness <= Config.instance.GetValue<float>("IdleMessage.HappinessThreshold") / 100.0f)
        {
            m_status = Status.SAD;
        }
        else if (Profile.instance.pet.hunger <= lowestStat && !isFed && Profile.instance.pet.hunger <= Config.instance.GetValue<float>("IdleMessage.HungerThreshold") / 100.0f)
        {
            // Requires the pet to be unfed as well. When fed, hunger was left out of lowestStat
            // and this branch cannot apply.
            m_status = Status.HUNGRY;
        }
        else if (Profile.instance.pet.health <= lowestStat && !isFed && Profile.instance.pet.health <= Config.instance.GetValue<float>("IdleMessage.HealthThreshold") / 100.0f)
        {
            m_status = Status.UNHEALTHY;
        }
        
        return m_status;
    }

    private void OnRoomLoaded(Room room)
    {
        // Any room whose name lacks "Hub" disables and hides the panel, cutting off any prompt in
        // progress.
        SetState(room.properties.name.Contains("Hub") ? State.IDLE : State.DISABLED);
    }

    /// <summary>
    /// Player activity only restarts the idle countdown while in IDLE and is ignored in every other
    /// state.
    /// </summary>
    private void OnTeleporterActivated(Teleporter teleporter)
    {
        if (m_state == State.IDLE)
        {
            m_timer = 0;
        }
    }
    
    private void OnMachineButtonClicked(Machine machine, string buttonName)
    {
        if (m_state == State.IDLE)
        {
            m_timer = 0;
        }
    }

    private void OnPetSelected(HubPet pet)
    {
        if (m_state == State.IDLE)
        {
            m_timer = 0;
        }
    }

    private void OnToySelected(Toy toy)
    {
        if (m_state == State.IDLE)
        {
            m_timer = 0;
        }
    }

    /// <summary>
    /// Using the food bowl answers only HUNGRY or UNHEALTHY, and only while the prompt is fading
    /// in, showing or fading out, or in the waiting window after it.
    /// </summary>
    private void OnFoodBowlActivated(FoodBowl foodBowl)
    {
        if (m_state == State.WAITING_FOR_ACTION || m_state == State.PROMPT_APPEARING || m_state == State.PROMPT_SHOWING || m_state == State.PROMPT_DISAPPEARING)
        {
            if (m_status == Status.HUNGRY || m_status == Status.UNHEALTHY)
            {
                SetState(State.FEEDBACK_APPEARING);
            }
        }
    }
    
    private void OnFoodItemConsumed(FoodItem foodItem)
    {
        if (m_state == State.WAITING_FOR_ACTION || m_state == State.PROMPT_APPEARING || m_state == State.PROMPT_SHOWING || m_state == State.PROMPT_DISAPPEARING)
        {
            if (m_status == Status.HUNGRY || m_status == Status.UNHEALTHY)
            {
                SetState(State.FEEDBACK_APPEARING);
            }
        }
    }
    
    /// <summary>
    /// If the first check moves to FEEDBACK_APPEARING, the second check's state test fails, so
    /// feedback starts at most once per call.
    /// </summary>
    private void OnPetStateEntered(HubPetState state)
    {
        if (m_state == State.WAITING_FOR_ACTION || m_state == State.PROMPT_APPEARING || m_state == State.PROMPT_SHOWING || m_state == State.PROMPT_DISAPPEARING)
        {
            if (m_status == Status.SAD && state.id == "petting")
            {
                SetState(State.FEEDBACK_APPEARING);
            }
        }
        
        if (m_state == State.WAITING_FOR_ACTION || m_state == State.PROMPT_APPEARING || m_state == State.PROMPT_SHOWING || m_state == State.PROMPT_DISAPPEARING)
        {
            if (m_status == Status.TIRED && state.id == "sleeping")
            {
                SetState(State.FEEDBACK_APPEARING);
            }
        }
    }

    /// <summary>
    /// Zeroing the timer makes each state's duration count from the moment the state is entered.
    /// </summary>
    private void SetState(State state)
    {
        m_state = state;
        m_timer = 0;
        
        switch (m_state)
        {
            case State.DISABLED:
                // Unlike IDLE and WAITING_FOR_ACTION, this branch does not reset alpha and only
                // deactivates the container.
                m_container.SetActive(false);
                break;

            case State.IDLE:
                m_canvasGroup.alpha = 0.0f;
                m_container.SetActive(false);
                break;

            case State.PROMPT_APPEARING:
                m_canvasGroup.alpha = 0.0f;
                // The text comes from the m_status that CheckStatus set just before this
                // transition.
                m_text.text = StringManager.instance.GetString(PROMPT_STRING_IDS[(int)m_status]);
                m_container.SetActive(true);
                
                SoundEffectManager.instance.Play(APPEAR_SOUND_EFFECT_ID, transform);
                break;

            case State.PROMPT_SHOWING:
                m_canvasGroup.alpha = 1.0f;
                break;

            // Alpha stays at 1 from the showing state, and Update fades it out from there.
            case State.PROMPT_DISAPPEARING:
                break;

            case State.WAITING_FOR_ACTION:
                m_canvasGroup.alpha = 0.0f;
                m_container.SetActive(false);
                break;

            case State.FEEDBACK_APPEARING:
                m_canvasGroup.alpha = 0.0f;
                // A random feedback string is picked on each entry, so consecutive responses can
                // repeat or differ.
                m_text.text = StringManager.instance.GetString(Utils.GetRandomElement(FEEDBACK_STRING_IDS));
                m_container.SetActive(true);
                
                SoundEffectManager.instance.Play(APPEAR_SOUND_EFFECT_ID, transform);
                break;

            case State.FEEDBACK_SHOWING:
                m_canvasGroup.alpha = 1.0f;
                break;

            case State.FEEDBACK_DISAPPEARING:
                break;
        }
    }
}
