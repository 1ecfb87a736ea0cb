using UnityEngine;

/// <summary>
/// Tired state: the pet walks to the bed and waits with the tired animation. Only a bed tap leads
/// to sleeping; other taps just show energy feedback.
/// </summary>
public class HubPetStateTired : HubPetState
{
  public override string id
  {
    get { return "tired"; }
  }

  private enum State
  {
    MOVING_TO_BED,
    WAITING
  }

  // Main state
  private State m_state;

  // State elapsed time
  private float m_timer;

  // Reference to bed in scene
  private Bed m_bed;

  /// <summary>
  /// Requires a bed in the scene; otherwise m_bed is null and MoveTo in SetState throws.
  /// </summary>
  protected override void OnInit()
  {
    // Cache bed
    m_bed = Object.FindObjectOfType<Bed>();
  }

  protected override void OnEnter(object param)
  {
    Bed.OnSelected += OnBedSelected;
    HubPet.OnSelected += OnPetSelected;
    Toy.OnThrown += OnToyThrown;
    FoodBowl.OnActivated += OnFoodBowlActivated;

    SetState(State.MOVING_TO_BED);
  }

  protected override void OnExit()
  {
    Bed.OnSelected -= OnBedSelected;
    HubPet.OnSelected -= OnPetSelected;
    Toy.OnThrown -= OnToyThrown;
    FoodBowl.OnActivated -= OnFoodBowlActivated;
  }

  protected override void OnUpdate(float dt)
  {
    m_timer += dt;

    switch (m_state)
    {
      case State.MOVING_TO_BED:
        // Check if we reached the destination
        if (!m_actor.navMeshAgent.pathPending && m_actor.navMeshAgent.remainingDistance <= m_actor.navMeshAgent.stoppingDistance)
        {
          SetState(State.WAITING);
        }
        break;
      case State.WAITING:
        // Remain here until the player selects the bed or leaves this state for another reason
        break;
    }
  }

  private void OnBedSelected(Bed bed)
  {
    // Sleep when player taps on the bed while waiting
    SoundEffectManager.instance.Play("call-pet");

    // The handler does not check m_state, so a bed tap while still walking also starts sleeping.
    // Sleeping then eases the pet from its current pose onto the locator.
    m_stateMachine.Enqueue("sleeping");
    m_stateMachine.Dequeue();
  }

  private void OnPetSelected(HubPet pet)
  {
    // Neglect player
    HubPetFeedbackUI.instance.Show(HubPetFeedbackUI.Type.ENERGY);
  }

  private void OnToyThrown(Toy toy)
  {
    // Neglect player
    HubPetFeedbackUI.instance.Show(HubPetFeedbackUI.Type.ENERGY);
  }

  private void OnFoodBowlActivated(FoodBowl bowl)
  {
    // Neglect player
    HubPetFeedbackUI.instance.Show(HubPetFeedbackUI.Type.ENERGY);
  }

  protected override void OnAnimationEvent(PetAnimation anim, string param)
  {
    // The base call keeps the shared animation event handling; only "yawn" adds a sound here.
    base.OnAnimationEvent(anim, param);

    if (param == "yawn")
    {
      PlaySound("yawn");
    }
  }

  private void SetState(State state)
  {
    m_state = state;

    // Reset state timer
    m_timer = 0.0f;

    // Apply state specific action
    switch (m_state)
    {
      case State.MOVING_TO_BED:

        // Go to bed notch
        MoveTo(m_bed.interactionLocator.position);

        break;

      case State.WAITING:

        // Play animation
        m_actor.petAnimation.CrossFade("Tired", 0.25f);

        break;
    }
  }
}
