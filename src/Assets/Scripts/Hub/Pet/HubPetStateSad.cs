using UnityEngine;

/// <summary>
/// Sad state: the pet walks to a point near the nearest teleporter, then plays a looping sad
/// animation and sound. Taps on the bed, toy or food bowl only show happiness feedback. The state
/// ends once happiness reaches the critical threshold again.
/// </summary>
public class HubPetStateSad : HubPetState
{
  public override string id
  {
    get { return "sad"; }
  }

  private enum State
  {
    MOVING_TO_TELEPORTER,
    WAITING
  }

  // Main state
  private State m_state;

  // State elapsed time
  private float m_timer;

  // All teleporters in scene
  private Teleporter[] m_teleporters;

  // Position of nearest teleporter
  private Vector3 m_nearestTeleporterPosition;

  // Sound played during sad state
  private SoundEffect m_sound;

  // Ideal distance from teleporter
  private const float DISTANCE_FROM_TELEPORTER_MIN = 0.6f;
  private const float DISTANCE_FROM_TELEPORTER_MAX = 0.75f;

  protected override void OnInit()
  {
    // Cache teleporters
    m_teleporters = Object.FindObjectsOfType<Teleporter>();
  }

  protected override void OnEnter(object param)
  {
    HubPet.OnSelected += OnPetSelected;
    Bed.OnSelected += OnBedSelected;
    Toy.OnThrown += OnToyThrown;
    FoodBowl.OnActivated += OnFoodBowlActivated;

    SetState(State.MOVING_TO_TELEPORTER);
  }

  protected override void OnExit()
  {
    HubPet.OnSelected -= OnPetSelected;
    Bed.OnSelected -= OnBedSelected;
    Toy.OnThrown -= OnToyThrown;
    FoodBowl.OnActivated -= OnFoodBowlActivated;

    // Stop sound
    SoundEffect.Clear(ref m_sound);
  }

  protected override void OnUpdate(float dt)
  {
    m_timer += dt;

    switch (m_state)
    {
      case State.MOVING_TO_TELEPORTER:
        // Check if we reached the destination, although we should never reach it. The idea
        // is to wander around the teleporter until we cheer the pet up.
        if (!m_actor.navMeshAgent.pathPending && m_actor.navMeshAgent.remainingDistance <= m_actor.navMeshAgent.stoppingDistance)
        {
          SetState(State.WAITING);
        }

        break;
      case State.WAITING:
        // Rotate toward teleporter
        RotateToward(m_nearestTeleporterPosition, 10.0f * Time.deltaTime);

        // Exit sad state as soon as the pet is no longer in critical state
        if (Profile.instance.pet.happiness >= (Config.instance.GetValue<float>("Stats.Happiness.CriticalThreshold") / 100.0f))
        {
          m_actor.petAnimation.CrossFade("Idle", 0.25f);
          // Clearing first leaves roaming as the only queued entry, so the dequeue switches
          // straight to it.
          m_stateMachine.Clear();
          m_stateMachine.Enqueue("roaming");
          m_stateMachine.Dequeue();
        }
        break;
    }
  }

  private void OnPetSelected(HubPet pet)
  {
    // Pets itself when it's close enough
    if (Vector3.Distance(Avatar.instance.interactionLocator.position, m_actor.transform.position) <= Config.instance.GetValue<float>("HubPet.Sad.PettingDistanceThreshold"))
    {
      // The queue is not cleared here, so any states already queued stay behind petting.
      m_stateMachine.Enqueue("petting");
      m_stateMachine.Dequeue();
    }
    // Otherwise ignore the player's tap
    else
    {
      HubPetFeedbackUI.instance.Show(HubPetFeedbackUI.Type.HAPPINESS);
    }
  }

  private void OnBedSelected(Bed bed)
  {
    // Neglect player
    HubPetFeedbackUI.instance.Show(HubPetFeedbackUI.Type.HAPPINESS);
  }

  private void OnToyThrown(Toy toy)
  {
    // Neglect player
    HubPetFeedbackUI.instance.Show(HubPetFeedbackUI.Type.HAPPINESS);
  }

  private void OnFoodBowlActivated(FoodBowl bowl)
  {
    // Neglect player
    HubPetFeedbackUI.instance.Show(HubPetFeedbackUI.Type.HAPPINESS);
  }

  /// <summary>
  /// Picks by straight-line distance, not path length. Requires at least one teleporter cached in
  /// OnInit; with none, nearestTeleporter stays null and the return throws.
  /// </summary>
  private Vector3 GetNearestTeleporterPosition()
  {
    float distance = float.PositiveInfinity;
    Teleporter nearestTeleporter = null;
    for (int i = 0; i < m_teleporters.Length; i++)
    {
      float d = Vector3.Distance(m_teleporters[i].transform.position, m_actor.transform.position);
      if (d < distance)
      {
        distance = d;
        nearestTeleporter = m_teleporters[i];
      }
    }

    return nearestTeleporter.transform.position;
  }

  private void SetState(State state)
  {
    m_state = state;

    // Reset state timer
    m_timer = 0.0f;

    // Apply state specific action
    switch (m_state)
    {
      case State.MOVING_TO_TELEPORTER:

        // Go to nearest teleporter location
        m_nearestTeleporterPosition = Utils.FindRandomPointOnNavMesh(GetNearestTeleporterPosition(), DISTANCE_FROM_TELEPORTER_MAX, DISTANCE_FROM_TELEPORTER_MIN);
        MoveTo(m_nearestTeleporterPosition);

        break;

      case State.WAITING:

        // Play animation
        m_actor.petAnimation.CrossFade("Sad", 0.25f);

        // Play sad sound
        m_sound = PlaySound("sad", true);

        break;
    }
  }
}
