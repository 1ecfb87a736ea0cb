/*
 * A gaze-selectable pet for the hub. Init adds visual and animation components built from the
 * profile's evolution level, then creates a state machine that Update advances by the frame delta,
 * but only after Init and before Destroy. In RESET mode it first applies the time elapsed since
 * the profile was last modified to five profile pet stats, using configured percent-per-hour
 * rates, and starts the machine in "sleeping"; every other mode starts it in "roaming". A gaze
 * submit raises the static OnSelected event while the pet is initialized.
 */
using UnityEngine;
using UnityEngine.Events;

public class HubPet : GazeTarget
{
    public delegate void SelectedEventHandler(HubPet pet);

    public enum InitMode
    {
        NORMAL,
        RESET,
        BATTLE_VICTORY,
        BATTLE_DEFEAT
    }

    private UnityEngine.AI.NavMeshAgent m_navMeshAgent = null;
    private PetVisual m_visual = null;
    private HubPetStateMachine m_stateMachine = null;
    private PetAnimation m_animation = null;
    private bool m_initialized = false;

    /// <summary>
    /// Turns a percent-per-hour config rate into units per second. The stat limits are divided by
    /// 100, so stats are fractions: a 1% per hour rate gives 0.01 / 3600 ≈ 2.78e-6 per second.
    /// </summary>
    private const float PERCENT_PER_HOUR_TO_UNITS_PER_SECOND = 0.01f / 3600.0f;

    public static event SelectedEventHandler OnSelected;

    public void OnEnable()
    {
    }

    public void OnDisable()
    {
    }

    public void Init(InitMode mode)
    {
        interactable = true;

        // Cached here; the navMeshAgent getter also fetches it lazily if it is read before Init.
        m_navMeshAgent = gameObject.GetComponent<UnityEngine.AI.NavMeshAgent>();

        // Added rather than looked up, so Init creates these components itself.
        m_visual = gameObject.AddComponent<PetVisual>();
        m_visual.Init(Side.PLAYER, Profile.instance.pet.evolutionLevel);

        m_animation = gameObject.AddComponent<PetAnimation>();
        m_animation.Init(Profile.instance.pet.evolutionLevel);

        switch(mode)
        {
            case InitMode.RESET:
            {
                // Runs before the state machine is built, so the machine starts from the caught-up
                // stats; other modes skip the offline catch-up.
                UpdateOfflineStats();

                m_stateMachine = new HubPetStateMachine(this, "sleeping", true); 
            }
            break;
            default:
            {
                m_stateMachine = new HubPetStateMachine(this, "roaming", null); 
            }
            break;
        }

        m_initialized = true;
    }

    public void Destroy()
    {
        // Cleared before disposal so Update and OnGazeSubmit stop using the machine once it is
        // gone.
        m_initialized = false;

        m_stateMachine.Dispose();
        m_stateMachine = null;
    }

    public UnityEngine.AI.NavMeshAgent navMeshAgent
    {
        get
        {
            if (m_navMeshAgent == null)
            {
                m_navMeshAgent = this.GetComponent<UnityEngine.AI.NavMeshAgent>();
            }

            return m_navMeshAgent;
        }
    }

    public PetVisual visual
    {
        get
        {
            return m_visual;
        }
    }

    public PetAnimation petAnimation
    {
        get
        {
            return m_animation;
        }
    }

    public void Update()
    {
        // Without this guard, Update would dereference a null state machine before Init or after
        // Destroy.
        if (!m_initialized) { return; }

        m_stateMachine.Update(Time.deltaTime);
    }

    protected override void OnGazeEnter()
    {
    }

    protected override void OnGazeExit()
    {
    }

    protected override void OnGazeSubmit()
    {
        // Raised only while initialized and only if something has subscribed.
        if (OnSelected != null && m_initialized)
        {
            OnSelected(this);
        }
    }

    protected override void OnGazeSelectionProgress(float progress)
    {
    }

    //-----------------------------------------------------------------------------------------------------

    private void UpdateOfflineStats()
    {
        // Clamped to zero so a modified timestamp later than the current UTC time cannot push
        // stats backwards; two hours offline gives dt = 7200.
        float dt = Mathf.Max(0.0f, (float)(System.DateTime.UtcNow - Profile.instance.meta.modifiedTimestamp).TotalSeconds);

        UpdateOfflineEnergy(dt);
        UpdateOfflineHappiness(dt);
        UpdateOfflineHealth(dt);
        UpdateOfflineHunger(dt);
        UpdateOfflineWeight(dt);
    }

    private void UpdateOfflineEnergy(float dt)
    {
        float increment = 0.0f;

        ProfilePet p = Profile.instance.pet;

        increment = Config.instance.GetValue<float>("Stats.Energy.IncreaseRateBaseOffline", 0.0f) * PERCENT_PER_HOUR_TO_UNITS_PER_SECOND;

        // Energy has no cap here. A rate of 10 over dt = 7200 adds 10 × 2.78e-6 × 7200 = 0.2.
        p.energy += increment * dt;
    }

    private void UpdateOfflineHappiness(float dt)
    {
        float increment = 0.0f;

        ProfilePet p = Profile.instance.pet;

        // Raised only while below the offline maximum and clamped to it; a stat already at or
        // above the maximum is left as is. If the key is missing, the maximum defaults to 0, which
        // blocks any non-negative stat from rising.
        if(p.happiness < Config.instance.GetValue<float>("Stats.Happiness.IncreaseOfflineMaximum", 0.0f) / 100.0f)
        {
            increment = Config.instance.GetValue<float>("Stats.Happiness.IncreaseRateBaseOffline", 0.0f) * PERCENT_PER_HOUR_TO_UNITS_PER_SECOND;

            p.happiness = Mathf.Min(p.happiness + increment * dt, Config.instance.GetValue<float>("Stats.Happiness.IncreaseOfflineMaximum", 0.0f) / 100.0f);
        }
    }

    private void UpdateOfflineHealth(float dt)
    {
        float increment = 0.0f;

        ProfilePet p = Profile.instance.pet;

        if (p.health < Config.instance.GetValue<float>("Stats.Health.IncreaseOfflineMaximum", 0.0f) / 100.0f)
        {
            increment += Config.instance.GetValue<float>("Stats.Health.IncreaseRateOffline", 0.0f) * PERCENT_PER_HOUR_TO_UNITS_PER_SECOND;

            p.health = Mathf.Min(p.health + increment * dt, Config.instance.GetValue<float>("Stats.Health.IncreaseOfflineMaximum", 0.0f) / 100.0f);
        }
    }

    private void UpdateOfflineHunger(float dt)
    {
        float increment = 0.0f;

        ProfilePet p = Profile.instance.pet;

        // Mirrors the caps above by falling toward a floor. For example, hunger 0.5 with a minimum
        // of 20 and a rate of 5 over 10 hours drops by 0.5, giving 0.0, which is then clamped to
        // 0.2.
        if (p.hunger > Config.instance.GetValue<float>("Stats.Hunger.DecreaseOfflineMinimum", 0.0f) / 100.0f)
        {
            increment = -Config.instance.GetValue<float>("Stats.Hunger.DecreaseRateBaseOffline", 0.0f) * PERCENT_PER_HOUR_TO_UNITS_PER_SECOND;

            p.hunger = Mathf.Max(p.hunger + increment * dt, Config.instance.GetValue<float>("Stats.Hunger.DecreaseOfflineMinimum", 0.0f) / 100.0f);
        }
    }

    private void UpdateOfflineWeight(float dt)
    {
        float increment = 0.0f;

        ProfilePet p = Profile.instance.pet;

        // Same floor-clamped decrease as hunger, using the weight keys.
        if (p.weight > Config.instance.GetValue<float>("Stats.Weight.DecreaseOfflineMinimum", 0.0f) / 100.0f)
        {
            increment = -Config.instance.GetValue<float>("Stats.Weight.DecreaseRateBaseOffline", 0.0f) * PERCENT_PER_HOUR_TO_UNITS_PER_SECOND;

            p.weight = Mathf.Max(p.weight + increment * dt, Config.instance.GetValue<float>("Stats.Weight.DecreaseOfflineMinimum", 0.0f) / 100.0f);
        }
    }
}
