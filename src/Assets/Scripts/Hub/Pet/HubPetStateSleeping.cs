/*
 * Runs the pet's sleep sequence as a private sub-state machine: OnEnter picks either a short intro
 * that starts already lying in bed (only when passed a boxed true) or an eased snap onto the bed's
 * interaction locator followed by the enter-bed animation. OnUpdate advances sub-states using
 * m_timer, the STATE_DURATION table and animation checks, while SetState resets the timer and
 * applies each sub-state's side effects. Tapping the pet or the bed replaces the outer queue and
 * sets m_wakeUp. The DONE step restores collisions and navigation, then either jumps into a
 * critical state or dequeues whatever was queued. While this state is active, the stat overrides
 * raise energy, happiness and health and lower hunger and weight.
 */
using UnityEngine;

public class HubPetStateSleeping : HubPetState
{
  public override string id
  {
    get { return "sleeping"; }
  }

  /// <summary>
  /// Order must match STATE_DURATION, which is indexed by casting the sub-state to int; for example
  /// SNAPPING_TO_LOCATOR is index 1, so the snap lasts 0.25 seconds. SLEEPING and DONE hold 0
  /// because they end on conditions rather than on time.
  /// </summary>
  private enum State
  {
    INTRO,
    SNAPPING_TO_LOCATOR,
    ENTERING_BED,
    SLEEPING,
    EXITING_BED,
    DONE
  }

  // Duration of each state
  private static readonly float[] STATE_DURATION = new float[]
  {
    1.50f,
    0.25f,
    0.50f,
    0.00f,
    0.50f,
    0.00f
  };

  // Main state
  private State m_state;

  // State elapsed time
  private float m_timer;

  // Wake up?
  private bool m_wakeUp;

  // Reference to bed
  private Bed m_bed;

  // Pets layer
  private int m_petLayer;

  // Beds layer
  private int m_bedLayer;

  // Position and rotation of the pet when it's about to go to sleep
  private Vector3 m_petInitialPosition;
  private Quaternion m_petInitialRotation;

  // Snoring sound
  private SoundEffect m_sleepingSound;

  protected override void OnInit()
  {
    m_bed = Object.FindObjectOfType<Bed>();
    m_petLayer = LayerMask.NameToLayer("Pet");
    m_bedLayer = LayerMask.NameToLayer("Bed");
  }

  protected override void OnEnter(object param)
  {
    m_wakeUp = false;
    // Captured before anything moves the pet, so SNAPPING_TO_LOCATOR can ease from where the pet
    // arrived to the bed locator.
    m_petInitialPosition = m_actor.transform.position;
    m_petInitialRotation = m_actor.transform.rotation;

    HubPet.OnSelected += OnPetSelected;
    Bed.OnSelected += OnBedSelected;

    // Play the intro only when requested, otherwise snap to the bed first
    bool intro = param != null && param.GetType() == typeof(bool) && (bool)param;

    // A null param, or one of another type such as a Transform, counts as no intro.
    SetState(intro ? State.INTRO : State.SNAPPING_TO_LOCATOR);
  }

  protected override void OnExit()
  {
    HubPet.OnSelected -= OnPetSelected;
    Bed.OnSelected -= OnBedSelected;

    // Stop sound
    SoundEffect.Clear(ref m_sleepingSound);
  }

  protected override void OnUpdate(float dt)
  {
    m_timer += dt;

    switch (m_state)
    {
      case State.INTRO:

        if (m_wakeUp)
        {
          SetState(State.EXITING_BED);
        }
        else if (m_timer >= STATE_DURATION[(int)m_state])
        {
          // After 1.5 seconds the intro ends by itself: the queue is replaced with roaming so DONE
          // dequeues into it. The wake-up branch above keeps whatever queue the tap handler set.
          m_stateMachine.Clear();
          m_stateMachine.Enqueue("roaming");

          SetState(State.EXITING_BED);
        }
        break;

      // Eases with cubic ease-out over 0.25 seconds; the NavMeshAgent was disabled in SetState, so
      // it does not override these transform writes.
      case State.SNAPPING_TO_LOCATOR:

        // Snap to locator over time
        m_actor.transform.position = Easing.Apply(m_petInitialPosition, m_bed.interactionLocator.position, m_timer, STATE_DURATION[(int)m_state], EasingType.OUT_CUBIC, 1.0f);
        m_actor.transform.rotation = Easing.Apply(m_petInitialRotation, m_bed.interactionLocator.rotation, m_timer, STATE_DURATION[(int)m_state], EasingType.OUT_CUBIC, 1.0f);

        // Enter sleeping animation
        if (m_timer >= STATE_DURATION[(int)m_state])
        {
          SetState(State.ENTERING_BED);
        }
        break;

      case State.ENTERING_BED:
        // Waits until layer 0 is neither blending nor still playing Enter_Bed, so SLEEPING starts
        // only after the enter animation finishes.
        if (!m_actor.petAnimation.IsTransitioning(0) && !m_actor.petAnimation.IsPlaying("Enter_Bed", 0))
        {
          SetState(State.SLEEPING);
        }
        break;

      case State.SLEEPING:
        if (m_wakeUp)
        {
          SetState(State.EXITING_BED);
        }
        else if (Profile.instance.pet.energy >= 1.0f && m_timer >= Config.instance.GetValue<float>("HubPet.Sleeping.MinimumDuration"))
        {
          // A natural wake needs both full energy (1.0) and the configured minimum sleep time; the
          // queue then holds only roaming.
          m_stateMachine.Clear();
          m_stateMachine.Enqueue("roaming");

          SetState(State.EXITING_BED);
        }
        break;

      case State.EXITING_BED:
        if (!m_actor.petAnimation.IsTransitioning(0) && !m_actor.petAnimation.IsPlaying("WakeUp", 0))
        {
          SetState(State.DONE);
        }
        break;
    }
  }

  /// <summary>
  /// Energy rises at the sleeping rate, converted from percent per hour to units per second and
  /// scaled by dt, with no upper check here.
  /// </summary>
  protected override void UpdateEnergy(float dt)
  {
    float increase = 0.0f;

    ProfilePet pet = Profile.instance.pet;

    // Increase
    increase = Config.instance.GetValue<float>("Stats.Energy.IncreaseRateBaseSleeping") * PERCENT_PER_HOUR_TO_UNITS_PER_SECOND;
    pet.energy += increase * dt;
  }

  /// <summary>
  /// Happiness rises only while below the configured cap, a percent divided by 100 (80 becomes
  /// 0.8); the last frame's step may cross it slightly.
  /// </summary>
  protected override void UpdateHappiness(float dt)
  {
    float increase = 0.0f;

    ProfilePet pet = Profile.instance.pet;

    // Increase
    if (pet.happiness < Config.instance.GetValue<float>("Stats.Happiness.IncreaseSleepingMaximum") / 100.0f)
    {
      increase = Config.instance.GetValue<float>("Stats.Happiness.IncreaseRateBaseSleeping") * PERCENT_PER_HOUR_TO_UNITS_PER_SECOND;
      pet.happiness += increase * dt;
    }
  }

  /// <summary>
  /// Health follows the same capped rule as happiness, using its own sleeping maximum and rate.
  /// </summary>
  protected override void UpdateHealth(float dt)
  {
    float change = 0.0f;

    ProfilePet pet = Profile.instance.pet;

    // Increase
    if (pet.health < Config.instance.GetValue<float>("Stats.Health.IncreaseSleepingMaximum") / 100.0f)
    {
      change += Config.instance.GetValue<float>("Stats.Health.IncreaseRateSleeping") * PERCENT_PER_HOUR_TO_UNITS_PER_SECOND;
      pet.health += change * dt;
    }
  }

  /// <summary>
  /// Hunger is lowered only while above the configured minimum; since a low hunger value is what
  /// triggers the hungry state, a long sleep can lead DONE to choose it.
  /// </summary>
  protected override void UpdateHunger(float dt)
  {
    float change = 0.0f;

    ProfilePet pet = Profile.instance.pet;

    // Decrease
    if (pet.hunger > Config.instance.GetValue<float>("Stats.Hunger.DecreaseSleepingMinimum") / 100.0f)
    {
      change = -Config.instance.GetValue<float>("Stats.Hunger.DecreaseRateBaseSleeping") * PERCENT_PER_HOUR_TO_UNITS_PER_SECOND;
      pet.hunger += change * dt;
    }
  }

  /// <summary>
  /// Weight is lowered at the sleeping rate only while above its configured minimum.
  /// </summary>
  protected override void UpdateWeight(float dt)
  {
    float weightChange = 0.0f;

    ProfilePet pet = Profile.instance.pet;

    // Decrease
    if (pet.weight > Config.instance.GetValue<float>("Stats.Weight.DecreaseSleepingMinimum") / 100.0f)
    {
      weightChange = -Config.instance.GetValue<float>("Stats.Weight.DecreaseRateBaseSleeping") * PERCENT_PER_HOUR_TO_UNITS_PER_SECOND;
      pet.weight += weightChange * dt;
    }
  }

  private void OnPetSelected(HubPet pet)
  {
    // Wake up pet
    SoundEffectManager.instance.Play("call-pet");

    // DONE will later dequeue the move toward the avatar, then following. m_wakeUp is read only in
    // INTRO and SLEEPING, so a tap during snapping or entering takes effect once SLEEPING begins.
    m_stateMachine.Clear();
    m_stateMachine.Enqueue("moving", Avatar.instance.interactionLocator);
    m_stateMachine.Enqueue("following");

    m_wakeUp = true;
  }

  private void OnBedSelected(Bed bed)
  {
    // Wake up pet
    SoundEffectManager.instance.Play("call-pet");

    m_stateMachine.Clear();
    // Same wake path as tapping the pet, but the queue holds only roaming.
    m_stateMachine.Enqueue("roaming");

    m_wakeUp = true;
  }

  private void SetState(State state)
  {
    m_state = state;

    // Reset state timer
    m_timer = 0.0f;

    // Apply state specific action
    switch (m_state)
    {
      case State.INTRO:

        // Stop NavMeshAgent
        m_actor.navMeshAgent.isStopped = true;
        // The agent is disabled so the direct transform writes below and in later sub-states are
        // not overridden by navigation; DONE re-enables it.
        m_actor.navMeshAgent.enabled = false;

        // Play animation
        m_actor.petAnimation.Play("Sleep");

        // Make pet pass through the bed
        Physics.IgnoreLayerCollision(m_petLayer, m_bedLayer, true);

        // Snap the pet position and rotation to the locator. This is to cover
        // for the NavMeshAgent either not being in place in the transform, or
        // the pet is moving toward the position.
        m_actor.transform.position = m_bed.interactionLocator.position;
        m_actor.transform.rotation = m_bed.interactionLocator.rotation;

        break;

      case State.SNAPPING_TO_LOCATOR:

        // Make pet pass through the bed
        Physics.IgnoreLayerCollision(m_petLayer, m_bedLayer, true);

        // Stop NavMeshAgent
        m_actor.navMeshAgent.isStopped = true;
        // Disabled here for the same reason, since SNAPPING_TO_LOCATOR writes the transform every
        // frame.
        m_actor.navMeshAgent.enabled = false;

        break;

      case State.ENTERING_BED:

        // Play sleeping animation
        m_actor.petAnimation.CrossFade("Enter_Bed", 0.25f);

        break;

      case State.SLEEPING:

        // Play sleeping animation
        m_actor.petAnimation.CrossFade("Sleep", 0.25f);

        // Play snoring sound
        m_sleepingSound = PlaySound("snoring", true);

        // Make pet pass through the bed
        Physics.IgnoreLayerCollision(m_petLayer, m_bedLayer, true);

        // Move to the locator for good measure
        m_actor.transform.position = m_bed.interactionLocator.position;
        m_actor.transform.rotation = m_bed.interactionLocator.rotation;

        break;

      case State.EXITING_BED:

        // Stop sleeping sound
        SoundEffect.Clear(ref m_sleepingSound);

        // Play animation
        m_actor.petAnimation.Play("WakeUp");

        break;

      case State.DONE:

        // Pet no longer passes through the bed
        Physics.IgnoreLayerCollision(m_petLayer, m_bedLayer, false);

        // Resume NavMeshAgent
        m_actor.navMeshAgent.enabled = true;
        // Warp puts the re-enabled agent at the locator so its internal position agrees with the
        // transform.
        m_actor.navMeshAgent.Warp(m_bed.interactionLocator.position);

        // If pet has reached critical state while sleeping, transition into it now
        if (Profile.instance.pet.hunger < (Config.instance.GetValue<float>("Stats.Hunger.CriticalThreshold") / 100.0f))
        {
          // Critical checks run in the same order as roaming: hunger, energy, health, happiness.
          // Clear drops the queued roaming or follow target so the critical state runs next.
          m_stateMachine.Clear();
          m_stateMachine.Enqueue("hungry");
          m_stateMachine.Dequeue();
        }
        else if (Profile.instance.pet.energy < (Config.instance.GetValue<float>("Stats.Energy.CriticalThreshold") / 100.0f))
        {
          m_stateMachine.Clear();
          m_stateMachine.Enqueue("tired");
          m_stateMachine.Dequeue();
        }
        else if (Profile.instance.pet.health < (Config.instance.GetValue<float>("Stats.Health.CriticalThreshold") / 100.0f))
        {
          m_stateMachine.Clear();
          m_stateMachine.Enqueue("unhealthy");
          m_stateMachine.Dequeue();
        }
        else if (Profile.instance.pet.happiness < (Config.instance.GetValue<float>("Stats.Happiness.CriticalThreshold") / 100.0f))
        {
          m_stateMachine.Clear();
          m_stateMachine.Enqueue("sad");
          m_stateMachine.Dequeue();
        }
        else
        {
          // No critical stat: run the queued state, which is roaming or the move toward the avatar
          // set by a tap.
          m_stateMachine.Dequeue();
        }
        break;
    }
  }
}
