using UnityEngine;

/// <summary>
/// The player has tapped on the pet and is petting it.
/// </summary>
public class HubPetStatePetting : HubPetState
{
	// Constants
	private const string STATE_ID = "petting";

	// Lists the Happy animation names (instead of hardcoding them down in the code) - For easier readability
	private static readonly string[] HAPPY_ANIMATION_NAMES = new string[] { 
		"Happy2", 
		"Happy4", 
	};

	// Exposed
	public override string id { get { return STATE_ID; }}

	protected override void OnInit() {
	}

	protected override void OnEnter(object param) {
		// Subscribe to different toy events, so we can get ready to play
		Toy.OnSelected += Toy_OnSelected;
		Toy.OnThrown += Toy_OnThrown;

		// Update last interaction timestamp (bored time will be contabilized from now)
		Profile.instance.pet.lastInteraction = System.DateTime.UtcNow;

		// Start panting
		m_pantingSound = PlaySound("panting", true);

		// Start playing petting animation
		SetState(State.PETTING_ANIMATION);
	}

	protected override void OnExit() {
		// Update last interaction timestamp (bored time will be contabilized from now)
		Profile.instance.pet.lastInteraction = System.DateTime.UtcNow;

		// Stop panting
		SoundEffect.Clear(ref m_pantingSound);

		// Unsubscribe from toy events
		Toy.OnSelected -= Toy_OnSelected;
		Toy.OnThrown -= Toy_OnThrown;
	}

	protected override void OnUpdate(float dt) {
		// Increase current timer
		m_timer += dt;

		// Different behaviour depending on current state
		switch(m_state) {
			case State.PETTING_ANIMATION: {
				// Adjust stats, increase happiness, lower weight and some energy
				Profile.instance.pet.happiness += Config.instance.GetValue<float>("HubPet.Petting.HappinessIncreaseRate") / 100 * dt;
				Profile.instance.pet.weight -= Config.instance.GetValue<float>("HubPet.Petting.WeightDecreaseRate") / 100 * dt;
				float energyDecrease = Config.instance.GetValue<float>("HubPet.Petting.EnergyDecreaseRate") / 100 * dt;
				energyDecrease *= Mathf.Lerp(1f, Config.instance.GetValue<float>("Stats.Energy.DecreaseWeightModifierUnderweight"), GetUnderweightFactor());
				energyDecrease *= Mathf.Lerp(1f, Config.instance.GetValue<float>("Stats.Energy.DecreaseWeightModifierOverweight"), GetOverweightFactor ());
				Profile.instance.pet.energy -= energyDecrease;

				// Exit conditions, kind of arbitrary we should just call it done if the player stops petting it
				if(!m_actor.isFocused || Vector3.Distance(Avatar.instance.interactionLocator.position, m_actor.transform.position) > Config.instance.GetValue<float>("HubPet.Petting.AvatarDistanceThreshold")) {
					SetState(State.HAPPY_ANIMATION);
				}
			} break;

			case State.HAPPY_ANIMATION: {
				// Jump of happiness! Go back to idle after a while
				if(!m_actor.petAnimation.IsPlayingOrTransitioning()) {
					SetState(State.DONE);
				}
			} break;

			case State.DONE: {
				// Waiting for exit point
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
		PETTING_ANIMATION,	// Plays the petting animation
		HAPPY_ANIMATION,	// Plays the happy animation after being petted
		DONE				// Waiting for exit point
	}

	private State m_state;
	private float m_timer;
	private SoundEffect m_pantingSound;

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
			case State.PETTING_ANIMATION: {
				// Start petted animation
				m_actor.petAnimation.CrossFade((Random.value > 0.5f) ? "Petted" : "Petted2", 0.25f);

				// Stop and stare at the player
				m_actor.navMeshAgent.isStopped = true;
			} break;

			case State.HAPPY_ANIMATION: {
				// Play a random animation between those available
				m_actor.petAnimation.CrossFade(Utils.GetRandomElement <string> (HAPPY_ANIMATION_NAMES), 0.25f);
			} break;

			case State.DONE: {
				// Back to idle
				m_actor.petAnimation.CrossFade("Idle", 0.25f);

				if (Profile.instance.pet.energy < Config.instance.GetValue<float>("Stats.Energy.CriticalThreshold") / 100f)
				{
					m_stateMachine.Enqueue("tired");
					m_stateMachine.Dequeue();
				}
				else if (Profile.instance.pet.happiness < Config.instance.GetValue<float>("Stats.Happiness.CriticalThreshold") / 100f)
				{
					m_stateMachine.Enqueue("sad");
					m_stateMachine.Dequeue();
				}
				else
				{
					m_stateMachine.Enqueue("moving", Avatar.instance.interactionLocator);
					m_stateMachine.Enqueue("following");
					m_stateMachine.Dequeue();
				}
			} break;
		}
	}

	//---------------------------------------------------------------------------------------
	// CALLBACKS
	//---------------------------------------------------------------------------------------
	/// <summary>
	/// The toy has been selected (the player pressed the button hovering the toy).
	/// </summary>
	/// <param name="_toy">The selected toy.</param>
	private void Toy_OnSelected(Toy _toy) {
		// Only answer the call if the pet has been petted enough :P
		if (Profile.instance.pet.happiness >= Config.instance.GetValue<float>("Stats.Happiness.CriticalThreshold") / 100f)
		{
			m_stateMachine.Enqueue("moving", Avatar.instance.interactionLocator);
			m_stateMachine.Enqueue("following");
			m_stateMachine.Dequeue();
		}
	}

	/// <summary>
	/// The toy has been thrown by the player
	/// </summary>
	/// <param name="_toy">The thrown toy.</param>
	private void Toy_OnThrown(Toy _toy) {
		// Only go after the toy if the pet has been petted enough :P
		if (Profile.instance.pet.happiness >= Config.instance.GetValue<float>("Stats.Happiness.CriticalThreshold") / 100f)
		{
			m_stateMachine.Enqueue("moving", _toy.transform);
			m_stateMachine.Enqueue("fetching", _toy);
			m_stateMachine.Dequeue();
		}
	}
}
