using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Roaming state: the pet idles and wanders between points of interest. It hands control to another
/// state by queuing that state and dequeuing at once when a stat is critical, food is served, a toy
/// is seen, the avatar lingers nearby, or the player taps something.
/// </summary>
public class HubPetStateRoaming : HubPetState
{
  public override string id
  {
    get { return "roaming"; }
  }

  private enum State
  {
    IDLE,
    MOVING
  }

  // Main state
  private State m_state;

  // State elapsed time
  private float m_timer;

  // Duration of current IDLE state
  private float m_idleDuration;

  // Time spent near avatar
  private float m_avatarProximityTimer;

  // Time spent without moving
  private float m_movementStoppedTimer;

  // Points of interest in the current scene
  private GameObject[] m_pointsOfInterest;

  // Points of interest that are in the area the pet wants to go next
  private GameObject m_currentPointOfInterest;

  // Toy currently being detected by the pet in the surroundings
  private Toy m_detectedToy;

  // Toys layer
  private int m_toyLayer;

  // Keep track of toys around the pet
  private Collider[] m_preAllocatedColliders;

  // Toys recently detected by the pet, and when they were detected
  private Dictionary<Toy, float> m_toyHistory;

  // Reference to the food bowl
  private FoodBowl m_foodBowl;

  // Default threshold used to determine if the pet is blocked
  private const float PET_BLOCKED_SPEED_TRHESHOLD = 0.1f;

  /// <summary>
  /// Scene lookups run once, at init, so points of interest or a food bowl created later are never
  /// seen by this state.
  /// </summary>
  protected override void OnInit()
  {
    m_toyHistory = new Dictionary<Toy, float>();
    // OverlapSphereNonAlloc fills at most these 32 slots, so toys beyond the 32nd collider in
    // range are ignored for that frame.
    m_preAllocatedColliders = new Collider[32];
    m_toyLayer = LayerMask.NameToLayer("Toy");
    m_pointsOfInterest = GameObject.FindGameObjectsWithTag("PointOfInterest");
    m_foodBowl = Object.FindObjectOfType<FoodBowl>();
  }

  /// <summary>
  /// Cleared so the first pick may land on any point of interest, including the one used last time
  /// this state ran.
  /// </summary>
  protected override void OnEnter(object param)
  {
    m_currentPointOfInterest = null;

    // Every subscription here is removed in OnExit, so the handlers act only while roaming is the
    // active state.
    HubPet.OnSelected += OnPetSelected;
    Toy.OnSelected += OnToySelected;
    Toy.OnThrown += OnToyThrown;
    FoodBowl.OnActivated += OnFoodBowlActivated;
    Bed.OnSelected += OnBedSelected;

    SetState(State.MOVING);
  }

  protected override void OnExit()
  {
    HubPet.OnSelected -= OnPetSelected;
    Toy.OnSelected -= OnToySelected;
    Toy.OnThrown -= OnToyThrown;
    FoodBowl.OnActivated -= OnFoodBowlActivated;
    Bed.OnSelected -= OnBedSelected;
  }

  protected override void OnUpdate(float dt)
  {
    m_timer += dt;

    // Transition into a critical state as soon as a stat drops too low
    if (Profile.instance.pet.hunger < (Config.instance.GetValue<float>("Stats.Hunger.CriticalThreshold") / 100.0f))
    {
      // Enqueue followed by Dequeue switches state at once. The return stops anything below from
      // queuing a second transition in the same frame.
      m_stateMachine.Enqueue("hungry");
      m_stateMachine.Dequeue();
      return;
    }

    // The first stat below its threshold wins, in the order hunger, energy, health, happiness.
    // Thresholds are percentages, so a value of 25 triggers below 0.25.
    if (Profile.instance.pet.energy < (Config.instance.GetValue<float>("Stats.Energy.CriticalThreshold") / 100.0f))
    {
      m_stateMachine.Enqueue("tired");
      m_stateMachine.Dequeue();
      return;
    }

    if (Profile.instance.pet.health < (Config.instance.GetValue<float>("Stats.Health.CriticalThreshold") / 100.0f))
    {
      m_stateMachine.Enqueue("unhealthy");
      m_stateMachine.Dequeue();
      return;
    }

    if (Profile.instance.pet.happiness < (Config.instance.GetValue<float>("Stats.Happiness.CriticalThreshold") / 100.0f))
    {
      m_stateMachine.Enqueue("sad");
      m_stateMachine.Dequeue();
      return;
    }

    // Go to food bowl if food is served
    if (m_foodBowl.foodItem != null && !ShouldIgnoreFoodBowl())
    {
      // The pet first walks to the bowl's interaction locator, and "eating" runs only after
      // "moving" completes.
      m_stateMachine.Enqueue("moving", m_foodBowl.interactionLocator);
      m_stateMachine.Enqueue("eating", m_foodBowl);
      m_stateMachine.Dequeue();
      return;
    }

    // Go play if there's a toy around the pet
    if (DetectToys())
    {
      // DetectToys has already set m_detectedToy and stamped its history entry, which starts its
      // cooldown.
      m_stateMachine.Enqueue("moving", m_detectedToy.transform);
      m_stateMachine.Enqueue("playing", m_detectedToy);
      m_stateMachine.Dequeue();
      return;
    }

    switch (m_state)
    {
      case State.IDLE:
        // The proximity timer only grows while idle. Entering IDLE resets it to zero.
        if (IsAvatarNear())
        {
          m_avatarProximityTimer += dt;

          // Start following avatar if the player has been standing nearby long enough
          if (m_avatarProximityTimer >= Config.instance.GetValue<float>("HubPet.Roaming.AvatarDetectionDuration"))
          {
            m_stateMachine.Enqueue("moving", Avatar.instance.interactionLocator);
            m_stateMachine.Enqueue("following");
            m_stateMachine.Dequeue();
          }
        }
        else
        {
          // Not near avatar, clear timer
          m_avatarProximityTimer = 0.0f;

          // Start moving
          if (m_timer >= m_idleDuration)
          {
            SetState(State.MOVING);
          }
        }
        break;
      case State.MOVING:
        // Check if we reached the destination
        if (m_actor.navMeshAgent.remainingDistance <= m_actor.navMeshAgent.stoppingDistance || !m_actor.navMeshAgent.hasPath)
        {
          // Having no path counts as arrival, so a failed path request drops to idle instead of
          // waiting forever.
          SetState(State.IDLE);
        }
        // Has velocity
        else if (m_actor.navMeshAgent.velocity.sqrMagnitude > PET_BLOCKED_SPEED_TRHESHOLD)
        {
          // The speed is compared squared: 0.1 squared speed is about 0.32 units per second.
          m_movementStoppedTimer = 0f;
        }
        // Velocity is too low or zero
        else
        {
          m_movementStoppedTimer += dt;
          // After MovementTimeout seconds below that speed, a new target is picked. SetState
          // resets this timer and avoids repeating the current point when there is more than one.
          if (m_movementStoppedTimer >= Config.instance.GetValue<float>("HubPet.Roaming.MovementTimeout"))
          {
            // Be nice and change target
            SetState(State.MOVING);
          }
        }

        break;
    }
  }

  private void OnPetSelected(HubPet pet)
  {
    SoundEffectManager.instance.Play("call-pet");

    // The call sound plays even when the call is then ignored.
    if (ShouldIgnorePlayerCall())
    {
      return;
    }

    // Follow avatar when tapped on
    m_stateMachine.Enqueue("moving", Avatar.instance.interactionLocator);
    m_stateMachine.Enqueue("following");
    m_stateMachine.Dequeue();
  }

  private void OnToySelected(Toy toy)
  {
    // Recording the toy keeps DetectToys from chasing it again until the cooldown has passed.
    m_toyHistory[toy] = Time.time;

    // Follow avatar when toy is selected
    m_stateMachine.Enqueue("moving", Avatar.instance.interactionLocator);
    m_stateMachine.Enqueue("following");
    m_stateMachine.Dequeue();
  }

  private void OnToyThrown(Toy toy)
  {
    m_toyHistory[toy] = Time.time;

    // Go after thrown toy
    m_stateMachine.Enqueue("moving", toy.transform);
    m_stateMachine.Enqueue("fetching", toy);
    m_stateMachine.Dequeue();
  }

  private void OnFoodBowlActivated(FoodBowl bowl)
  {
    if (ShouldIgnoreFoodBowl())
    {
      return;
    }

    // Go after food bowl
    m_stateMachine.Enqueue("moving", bowl.interactionLocator);
    m_stateMachine.Enqueue("eating", bowl);
    m_stateMachine.Dequeue();
  }

  /// <summary>
  /// Unlike the pet tap and the food bowl, a bed tap has no ignore check, so it always sends the
  /// pet to sleep.
  /// </summary>
  private void OnBedSelected(Bed bed)
  {
    SoundEffectManager.instance.Play("call-pet");

    // Go to bed
    m_stateMachine.Enqueue("moving", bed.interactionLocator);
    m_stateMachine.Enqueue("sleeping");
    m_stateMachine.Dequeue();
  }

  private bool IsAvatarNear()
  {
    // Distance is measured to the avatar's interaction locator, the same point the pet walks to
    // when following.
    return Vector3.Distance(m_actor.transform.position, Avatar.instance.interactionLocator.position) <= Config.instance.GetValue<float>("HubPet.Roaming.AvatarDetectionDistance");
  }

  /// <summary>
  /// Returns true for the first toy that is in range, visible, not attached and not detected within
  /// the cooldown. It returns false when nothing qualifies.
  /// </summary>
  private bool DetectToys()
  {
    m_detectedToy = null;

    // Detect toys that are around the pet's head
    int collidersCount = Physics.OverlapSphereNonAlloc(m_actor.visual.toyLocator.position, Config.instance.GetValue<float>("HubPet.Roaming.ToyDetectionRadius"), m_preAllocatedColliders, 1 << m_toyLayer);
    if (collidersCount > 0)
    {
      for (int i = 0; i < collidersCount; i++)
      {
        // Check if the toys are also seen by the pet
        RaycastHit hit;
        // The ray aims at collider i but counts only if the first thing hit is on the toy layer,
        // so obstacles block sight. The toy taken is the one hit, which may not be collider i.
        if (Physics.Raycast(m_actor.visual.toyLocator.position, m_preAllocatedColliders[i].transform.position - m_actor.visual.toyLocator.position, out hit) && hit.collider.gameObject.layer == m_toyLayer)
        {
          Toy toy = hit.collider.GetComponent<Toy>();
          if (toy != null && !toy.attached)
          {
            // Check if the toy was detected recently. If so, don't go after it again.
            if (!m_toyHistory.ContainsKey(toy) || Time.time - m_toyHistory[toy] >= Config.instance.GetValue<float>("HubPet.Roaming.ToyDetectionCooldown"))
            {
              m_detectedToy = toy;
              m_toyHistory[m_detectedToy] = Time.time;

              return true;
            }
          }
        }
      }
    }

    return false;
  }

  private void SetState(State state)
  {
    m_state = state;

    // Reset state timer
    m_timer = 0.0f;

    // Apply state specific action
    switch (m_state)
    {
      case State.IDLE:

        // Random.Range with floats can return either bound.
        m_idleDuration = Random.Range(Config.instance.GetValue<float>("HubPet.Roaming.IdleDurationMin"), Config.instance.GetValue<float>("HubPet.Roaming.IdleDurationMax"));

        // Stop moving
        m_actor.navMeshAgent.isStopped = true;

        // Reset avatar proximity timer
        m_avatarProximityTimer = 0.0f;

        break;

      case State.MOVING:

        // Go to food bowl when pet is fairly hungry
        GameObject pointOfInterest = null;
        // Below this threshold the pet may head for the bowl, with a chance that rises as hunger
        // nears critical.
        if (Profile.instance.pet.hunger < (Config.instance.GetValue<float>("Stats.Hunger.RoamToFoodBowlThreshold") / 100.0f))
        {
          float threshold = Config.instance.GetValue<float>("Stats.Hunger.RoamToFoodBowlThreshold") / 100.0f;
          float criticalThreshold = Config.instance.GetValue<float>("Stats.Hunger.CriticalThreshold") / 100.0f;
          // Example: threshold 0.5, critical 0.2, hunger 0.3 gives (0.3−0.2)/(0.5−0.2) ≈ 0.33, so
          // the bowl is picked about 67% of the time.
          if (Random.value > (Profile.instance.pet.hunger - criticalThreshold) / (threshold - criticalThreshold))
          {
            pointOfInterest = m_foodBowl.gameObject;
          }
        }

        // Pick a different POI
        if (pointOfInterest == null)
        {
          // Rerolls until the pick differs from the current point. With a single point of
          // interest, repeats are allowed so the loop ends.
          do
          {
            pointOfInterest = m_pointsOfInterest[Random.Range(0, m_pointsOfInterest.Length)];
          }
          while (pointOfInterest == m_currentPointOfInterest && m_pointsOfInterest.Length > 1);
        }

        // Set POI
        m_currentPointOfInterest = pointOfInterest;

        // Start moving
        MoveTo(m_currentPointOfInterest.transform.position);

        // Reset movement stop watch
        m_movementStoppedTimer = 0.0f;

        break;
    }
  }
}
