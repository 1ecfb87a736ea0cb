/*
 * Base behaviour for the hub pet's states. It hooks each state into the state machine's lifecycle,
 * drains and recomputes the pet's saved stats every frame, and gives subclasses helpers for
 * movement, sound and decisions. Subclasses must supply OnUpdate and may override OnInit, OnEnter,
 * OnExit and OnAnimationEvent. The public Init, Enter, Exit and Update methods wrap those hooks
 * with static notifications and the animation-event subscription. Stats live on
 * Profile.instance.pet as fractions. Thresholds read from Config as percentages are divided by
 * 100, and stat rates are configured in percent per hour.
 */
using UnityEngine;

public abstract class HubPetState : State<HubPet>
{
    public delegate void EnterEventHandler(HubPetState state);
    public delegate void ExitEventHandler(HubPetState state);

    /// <summary>
    /// Converts a rate in percent per hour into stat units per second. For example, 36 %/h becomes
    /// 36 * 0.01 / 3600 = 0.0001 per second, which adds up to 0.36 of the stat over 3600 seconds.
    /// </summary>
    protected const float PERCENT_PER_HOUR_TO_UNITS_PER_SECOND = 0.01f / 3600.0f;

    /// <summary>
    /// These events are static, so one subscription hears the enter and exit of every HubPetState
    /// instance.
    /// </summary>
    public static event EnterEventHandler OnEntered;
    public static event ExitEventHandler OnExited;

    public override void Init(StateMachine<HubPet> stateMachine, HubPet pet)
    {
        base.Init(stateMachine, pet);

        OnInit();
    }

    public override void Enter(object param)
    {
        OnEnter(param);

        if (OnEntered != null)
        {
            OnEntered(this);
        }
    
        // Enter subscribes after OnEnter and Exit unsubscribes before OnExit, so events only
        // arrive while the state is active. Enter and Exit must be called in pairs, or the handler
        // would be added twice.
        PetAnimation.OnEvent += OnAnimationEvent;
    }

    public override void Exit()
    {
        PetAnimation.OnEvent -= OnAnimationEvent;

        OnExit();

        if (OnExited != null)
        {
            OnExited(this);
        }
    }

    public override void Update(float dt)
    {
        // The time scale factor only speeds up stat changes; OnUpdate still gets the raw dt. With
        // a factor of 60, one real second applies a minute's worth of drain.
        UpdateStats(dt * Config.instance.GetValue<float>("Stats.TimeScaleFactor", 1.0f));

        OnUpdate(dt);
    }

    //------------------------------------------------------------------------------------------------------------------------

    protected virtual void OnInit()
    {
    }

    protected virtual void OnEnter(object param)
    {
    }

    protected virtual void OnExit()
    {
    }

    protected abstract void OnUpdate(float dt);

    //------------------------------------------------------------------------------------------------------------------------

    protected virtual void UpdateStats(float dt)
    {
        // Order matters. Health reads the energy and happiness already changed this frame.
        // Happiness reads hunger and weight from the previous frame. Weight reads this frame's
        // hunger, and power uses all of the updated values.
        UpdateEnergy(dt);
        UpdateHappiness(dt);
        UpdateHealth(dt);
        UpdateHunger(dt);
        UpdateWeight(dt);
        UpdatePower(dt);
    }

    protected virtual void UpdateEnergy(float dt)
    {
        float increment = 0.0f;

        ProfilePet p = Profile.instance.pet;

        // The base rate is negated, because this method only ever drains energy.
        increment = -Config.instance.GetValue<float>("Stats.Energy.DecreaseRateBase", 0.0f) * PERCENT_PER_HOUR_TO_UNITS_PER_SECOND;

        // The underweight and overweight factors blend each multiplier from 1 toward the
        // configured modifier. For example, with a modifier of 2 and an underweight factor of 0.5,
        // Lerp gives 1.5, so a 10 %/h drain becomes 15 %/h.
        increment *= Mathf.Lerp(1.0f, Config.instance.GetValue<float>("Stats.Energy.DecreaseWeightModifierUnderweight", 0.0f), GetUnderweightFactor());
        increment *= Mathf.Lerp(1.0f, Config.instance.GetValue<float>("Stats.Energy.DecreaseWeightModifierOverweight", 0.0f), GetOverweightFactor());

        p.energy += increment * dt;
    }

    protected virtual void UpdateHappiness(float dt)
    {
        float delta = 0.0f;

        ProfilePet p = Profile.instance.pet;

        // The penalty grows linearly the further hunger falls below the threshold. With a
        // threshold of 30 (0.3) and hunger at 0.15, value is 1 - 0.5 = 0.5, so half the configured
        // rate applies.
        if (p.hunger < Config.instance.GetValue<float>("Stats.Happiness.DecreaseByHungerThreshold", 0.0f) / 100.0f)
        {
            float value = 1.0f - p.hunger / (Config.instance.GetValue<float>("Stats.Happiness.DecreaseByHungerThreshold", 0.0f) / 100.0f);

            delta -= value * Config.instance.GetValue<float>("Stats.Happiness.DecreaseByHungerRate", 0.0f) * PERCENT_PER_HOUR_TO_UNITS_PER_SECOND;
        }

        if (p.weight < Config.instance.GetValue<float>("Stats.Happiness.DecreaseByWeightThreshold", 0.0f) / 100.0f)
        {
            float value = 1.0f - p.weight / (Config.instance.GetValue<float>("Stats.Happiness.DecreaseByWeightThreshold", 0.0f) / 100.0f);

            delta -= value * Config.instance.GetValue<float>("Stats.Happiness.DecreaseByWeightRate", 0.0f) * PERCENT_PER_HOUR_TO_UNITS_PER_SECOND;
        }

        // lastInteraction is refreshed by states such as eating and fetching. Once the gap exceeds
        // the threshold in seconds, a flat drain applies that doesn't grow with time.
        if ((System.DateTime.UtcNow - p.lastInteraction).TotalSeconds > Config.instance.GetValue<float>("Stats.Happiness.IgnoredByPlayerTimeThreshold", 0.0f))
        {
            delta -= Config.instance.GetValue<float>("Stats.Happiness.DecreaseByIgnoringRate", 0.0f) * PERCENT_PER_HOUR_TO_UNITS_PER_SECOND;
        }

        p.happiness += delta * dt;
    }

    protected virtual void UpdateHealth(float dt)
    {
        float delta = 0.0f;

        ProfilePet p = Profile.instance.pet;

        if (p.hunger < Config.instance.GetValue<float>("Stats.Health.DecreaseByHungerThreshold", 0.0f) / 100.0f)
        {
            float value = 1.0f - p.hunger / (Config.instance.GetValue<float>("Stats.Health.DecreaseByHungerThreshold", 0.0f) / 100.0f);

            delta -= value * Config.instance.GetValue<float>("Stats.Health.DecreaseByHungerRate", 0.0f) * PERCENT_PER_HOUR_TO_UNITS_PER_SECOND;
        }

        if (p.happiness < Config.instance.GetValue<float>("Stats.Health.DecreaseByHappinessThreshold", 0.0f) / 100.0f)
        {
            float value = 1.0f - p.happiness / (Config.instance.GetValue<float>("Stats.Health.DecreaseByHappinessThreshold", 0.0f) / 100.0f);

            delta -= value * Config.instance.GetValue<float>("Stats.Health.DecreaseByHappinessRate", 0.0f) * PERCENT_PER_HOUR_TO_UNITS_PER_SECOND;
        }

        if (p.energy < Config.instance.GetValue<float>("Stats.Health.DecreaseByEnergyThreshold", 0.0f) / 100.0f)
        {
            float value = 1.0f - p.energy / (Config.instance.GetValue<float>("Stats.Health.DecreaseByEnergyThreshold", 0.0f) / 100.0f);

            delta -= value * Config.instance.GetValue<float>("Stats.Health.DecreaseByEnergyRate", 0.0f) * PERCENT_PER_HOUR_TO_UNITS_PER_SECOND;
        }

        if (p.weight < Config.instance.GetValue<float>("Stats.Health.DecreaseByWeightThreshold", 0.0f) / 100.0f)
        {
            float value = 1.0f - p.weight / (Config.instance.GetValue<float>("Stats.Health.DecreaseByWeightThreshold", 0.0f) / 100.0f);

            delta -= value * Config.instance.GetValue<float>("Stats.Health.DecreaseByWeightRate", 0.0f) * PERCENT_PER_HOUR_TO_UNITS_PER_SECOND;
        }

        // delta only ever decreases above, so regeneration is added only on frames where no
        // penalty term took anything away.
        if (delta >= 0.0f)
        {
            delta += Config.instance.GetValue<float>("Stats.Health.IncreaseRate", 0.0f) * PERCENT_PER_HOUR_TO_UNITS_PER_SECOND;
        }

        p.health += delta * dt;
    }

    protected virtual void UpdateHunger(float dt)
    {
        float delta = 0.0f;

        ProfilePet p = Profile.instance.pet;

        delta = -Config.instance.GetValue<float>("Stats.Hunger.DecreaseRateBase", 0.0f) * PERCENT_PER_HOUR_TO_UNITS_PER_SECOND;

        delta *= Mathf.Lerp(1.0f, Config.instance.GetValue<float>("Stats.Hunger.DecreaseWeightModifierUnderweight", 0.0f), GetUnderweightFactor());
        delta *= Mathf.Lerp(1.0f, Config.instance.GetValue<float>("Stats.Hunger.DecreaseWeightModifierOverweight", 0.0f), GetOverweightFactor());

        p.hunger += delta * dt;
    }

    protected virtual void UpdateWeight(float dt)
    {
        float delta = 0.0f;

        ProfilePet p = Profile.instance.pet;

        delta = -Config.instance.GetValue<float>("Stats.Weight.DecreaseRateBase", 0.0f) * PERCENT_PER_HOUR_TO_UNITS_PER_SECOND;

        // This comparison is inclusive, and it uses the hunger already lowered by UpdateHunger
        // earlier in this frame. The modifier replaces nothing; it multiplies the base drain.
        if (p.hunger <= Config.instance.GetValue<float>("Stats.Weight.DecreaseModifierHungerThreshold", 0.0f) / 100.0f)
        {
            delta *= Config.instance.GetValue<float>("Stats.Weight.DecreaseModifierHungerValue", 0.0f);
        }

        p.weight += delta * dt;
    }

    protected virtual void UpdatePower(float dt)
    {
        ProfilePet p = Profile.instance.pet;

        // Power is rebuilt from scratch every frame and dt is unused. For example, an initial
        // value of 10, an age bonus of 1 and an age of 5 days give 15. An energy bonus of 20 with
        // energy at 0.5 adds 0.1 to the multiplier, giving 15 * 1.1 = 16.5.
        p.power = Config.instance.GetValue<float>("Stats.Power.InitialValue", 0.0f);
        p.power += Config.instance.GetValue<float>("Stats.Power.AgeBonus", 0.0f) * (float)(System.DateTime.UtcNow - p.birthdate).TotalDays;

        float penalty = 1.0f;

        // Apply weight penalties

        penalty -= Config.instance.GetValue<float>("Stats.Power.UnderweightPenaltyFactor", 0.0f) / 100.0f * GetUnderweightFactor();
        penalty -= Config.instance.GetValue<float>("Stats.Power.OverweightPenaltyFactor", 0.0f) / 100.0f * GetOverweightFactor();
        
        // Apply stat bonuses

        penalty += Config.instance.GetValue<float>("Stats.Power.EnergyBonusFactor", 0.0f) / 100.0f * p.energy;
        penalty += Config.instance.GetValue<float>("Stats.Power.HappinessBonusFactor", 0.0f) / 100.0f * p.happiness;
        penalty += Config.instance.GetValue<float>("Stats.Power.HungerBonusFactor", 0.0f) / 100.0f * p.hunger;

        p.power *= penalty;
    }

    // Helper - 0.0 to 1.0 where 1.0 is maximum underweight
    protected float GetUnderweightFactor()
    {
        float underweightThreshold = Config.instance.GetValue<float>("Stats.Weight.UnderweightThreshold", 0.0f) / 100.0f;
        float weight = Profile.instance.pet.weight;

        // A non-positive threshold returns 0 rather than dividing by zero. With a threshold of 20
        // (0.2) and weight 0.05, the result is 1 - 0.25 = 0.75; it reaches 1.0 at weight 0.
        if (weight >= underweightThreshold || underweightThreshold <= 0.0f)
        {
            return 0.0f;
        }

        return 1.0f - weight / underweightThreshold;
    }

    // Helper - 0.0 to 1.0 where 1.0 is maximum overweight
    protected float GetOverweightFactor()
    {
        float overweightThreshold = Config.instance.GetValue<float>("Stats.Weight.OverweightThreshold", 0.0f) / 100.0f;
        float weight = Profile.instance.pet.weight;

        // A threshold at or above 1 would make the divisor zero or negative, so it returns 0. With
        // a threshold of 80 (0.8) and weight 0.9, the result is 0.1 / 0.2 = 0.5; it reaches 1.0 at
        // weight 1.
        if (weight <= overweightThreshold || overweightThreshold >= 1.0f)
        {
            return 0.0f;
        }

        return (weight - overweightThreshold) / (1.0f - overweightThreshold);
    }

    // Helper - determine by happiness if the pet should ignore a player call
    protected bool ShouldIgnorePlayerCall()
    {
        // Does this pet feel like responding?

        if (Profile.instance.pet.happiness >= Config.instance.GetValue<float>("Stats.Happiness.IgnorePlayerCallThreshold", 0.0f) / 100.0f)
        {
            return false;
        }

        // Between the two thresholds, the chance of ignoring the call rises as happiness falls.
        // With an upper of 0.5, a lower of 0.2 and happiness 0.35, the ratio is 0.5, so about half
        // of calls are ignored. At or below the lower threshold the ratio is at most 0, so the
        // call is always ignored.
        float upperThreshold = Config.instance.GetValue<float>("Stats.Happiness.IgnorePlayerCallThreshold", 0.0f) / 100.0f;
        float lowerThreshold = Config.instance.GetValue<float>("Stats.Happiness.CriticalThreshold", 0.0f) / 100.0f;

        return UnityEngine.Random.value >= (Profile.instance.pet.happiness - lowerThreshold) / (upperThreshold - lowerThreshold);
    }

    // Helper - determine by stats if the pet should ignore a food bowl
    protected bool ShouldIgnoreFoodBowl()
    {
        // Is the pet too full or overweight?

        return Profile.instance.pet.hunger > Config.instance.GetValue<float>("Stats.Hunger.IgnoreFoodBowlThreshold", 0.0f) / 100.0f &&
               Profile.instance.pet.weight > Config.instance.GetValue<float>("Stats.Weight.UnderweightThreshold", 0.0f) / 100.0f;
    }

    // Helper - play a pet audio event
    protected SoundEffect PlaySound(string eventID, bool loop = false)
    {
        PetAudioEventProperties props = PetAudioManager.instance.GetProperties(eventID);

        // Each audio event holds one clip per evolution level, picked by index. It returns null
        // when the event or its clips are missing, or when there are fewer clips than
        // evolutionLevel + 1.
        if (props != null && props.sounds != null && props.sounds.Length > Profile.instance.pet.evolutionLevel)
        {
            return SoundEffectManager.instance.Play(props.sounds[Profile.instance.pet.evolutionLevel], m_actor.transform, loop, true);
        }

        return null;
    }

    // Helper - rotate to a position
    protected void RotateToward(Vector3 pos, float speed)
    {
        Vector3 vec = pos - m_actor.transform.position;

        // Flattening y keeps the rotation to a turn around the vertical axis, so the pet never
        // tilts toward a target above or below it.
        vec.y = 0.0f;

        Quaternion rot = Quaternion.LookRotation(vec);

        // speed is used as the Slerp fraction for a single call, so callers pass Time.deltaTime
        // times a rate to turn smoothly over several frames.
        m_actor.transform.rotation = Quaternion.Slerp(m_actor.transform.rotation, rot, speed);
    }

    // Helper - move to a position
    protected void MoveTo(Vector3 pos, bool run = false)
    {
        if (run)
        {
            // Each motion setting is a config array indexed by evolution level, so every array
            // needs at least evolutionLevel + 1 entries.
            m_actor.navMeshAgent.speed = Config.instance.GetArray<float>("HubPet.Motion.Running.Speed")[Profile.instance.pet.evolutionLevel];
            m_actor.navMeshAgent.angularSpeed = Config.instance.GetArray<float>("HubPet.Motion.Running.AngularSpeed")[Profile.instance.pet.evolutionLevel];
            m_actor.navMeshAgent.acceleration = Config.instance.GetArray<float>("HubPet.Motion.Running.Acceleration")[Profile.instance.pet.evolutionLevel];
            m_actor.navMeshAgent.stoppingDistance = Config.instance.GetArray<float>("HubPet.Motion.Running.StoppingDistance")[Profile.instance.pet.evolutionLevel];
        }
        else
        {
            m_actor.navMeshAgent.speed = Config.instance.GetArray<float>("HubPet.Motion.Walking.Speed")[Profile.instance.pet.evolutionLevel];
            m_actor.navMeshAgent.angularSpeed = Config.instance.GetArray<float>("HubPet.Motion.Walking.AngularSpeed")[Profile.instance.pet.evolutionLevel];
            m_actor.navMeshAgent.acceleration = Config.instance.GetArray<float>("HubPet.Motion.Walking.Acceleration")[Profile.instance.pet.evolutionLevel];
            m_actor.navMeshAgent.stoppingDistance = Config.instance.GetArray<float>("HubPet.Motion.Walking.StoppingDistance")[Profile.instance.pet.evolutionLevel];
        }

        m_actor.navMeshAgent.destination = pos;
        // Clearing isStopped lets the agent resume moving if an earlier state had halted it.
        m_actor.navMeshAgent.isStopped = false;
    }

    protected virtual void OnAnimationEvent(PetAnimation anim, string param)
    {
        // The base handler only plays footstep sounds. Overrides call it first, then add their own
        // per-state handling.
        if (param == "footstep")
        {
            PlaySound("footstep");
        }
    }
}
