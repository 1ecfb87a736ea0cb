using UnityEngine;

/// <summary>
/// The pet is hungry.
/// </summary>
public class HubPetStateHungry : HubPetState
{
	// Constants
	private const string STATE_ID = "hungry";

	// Exposed
	public override string id { get { return STATE_ID; }}

	//---------------------------------------------------------------------------------------
	protected override void OnInit() {
		m_foodBowl = GameObject.FindObjectOfType<FoodBowl>();
	}

	protected override void OnEnter(object param) {
		// Subscribe to external events
		HubPet.OnSelected += HubPet_OnSelected;
		Bed.OnSelected += Bed_OnSelected;
		Toy.OnThrown += Toy_OnThrown;

		// Go to the food bowl
		SetState(State.MOVING_TO_FOOD_BOWL);
	}

	protected override void OnExit() {
		// Remove all subscriptions
		HubPet.OnSelected -= HubPet_OnSelected;
		Bed.OnSelected -= Bed_OnSelected;
		Toy.OnThrown -= Toy_OnThrown;
	}

	protected override void OnUpdate(float dt) {
		// Increase current timer
		m_timer += dt;

		// Different behaviour depending on current state
		switch(m_state) {
			case State.MOVING_TO_FOOD_BOWL: {
				if(!m_actor.navMeshAgent.pathPending && m_actor.navMeshAgent.remainingDistance <= m_actor.navMeshAgent.stoppingDistance) 
					SetState(State.WAITING);
			} break;

			case State.WAITING: {
				// If the food bowl is full break the loop and begin eating!
				if (m_foodBowl.foodItem != null)
				{
					m_stateMachine.Enqueue("eating", m_foodBowl);
					m_stateMachine.Dequeue();
				}
			} break;
		}
	}

	//---------------------------------------------------------------------------------------
	// INTERNAL
	//---------------------------------------------------------------------------------------
	/// <summary>
	/// Different states within this state ^_^.
	/// </summary>
	private enum State {
		MOVING_TO_FOOD_BOWL,	// Pet is moving towards the FoodBowl
		WAITING					// Pet is waiting for the player to feed it
	}

	private State m_state;
	private float m_timer;
	private FoodBowl m_foodBowl = null;

	/// <summary>
	/// Transition into a new substate.
	/// </summary>
	/// <param name="_state">Target state.</param>
	private void SetState(State _state) {
		// Store new state
		m_state = _state;
		m_timer = 0f;

		// Different logic when entering each state
		switch(m_state) {
			case State.MOVING_TO_FOOD_BOWL: {
				// Move to food bowl
				MoveTo(m_foodBowl.interactionLocator.position, false);
			} break;

			case State.WAITING: {
				// Play hungry animation
				m_actor.petAnimation.CrossFade("Hungry", 0.25f);
			} break;
		}
	}

	//---------------------------------------------------------------------------------------
	// CALLBACKS
	//---------------------------------------------------------------------------------------
	/// <summary>
	/// The pet has been selected (the player pressed the button hovering it).
	/// </summary>
	/// <param name="pet">The selected pet.</param>
	private void HubPet_OnSelected(HubPet pet){
		// show hunger feedback
		HubPetFeedbackUI.instance.Show(HubPetFeedbackUI.Type.HUNGER);
	}

	/// <summary>
	/// The bed has been selected (the player pressed the button hovering it).
	/// </summary>
	/// <param name="bed">The selected bed.</param>
	private void Bed_OnSelected(Bed bed) {
		// show hunger feedback
		HubPetFeedbackUI.instance.Show(HubPetFeedbackUI.Type.HUNGER);
	}

	/// <summary>
	/// The toy has been thrown by the player
	/// </summary>
	/// <param name="_toy">The thrown toy.</param>
	private void Toy_OnThrown(Toy _toy) {
		// show hunger feedback
		HubPetFeedbackUI.instance.Show(HubPetFeedbackUI.Type.HUNGER);
	}
}
