using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays with a toy and after that, decides what to do.
/// </summary>
public class HubPetStatePlaying : HubPetState
{
	// Constants
	private const string STATE_ID = "playing";

	// Exposed
	public override string id { get { return STATE_ID; }}

	/// <summary>
	/// Weights are read once, at init. The keys must match the case labels in SetState(DONE); any
	/// other drawn key falls through to roaming.
	/// </summary>
	protected override void OnInit() {
		m_nextStateProbabilities = new Dictionary<string, float>();
		m_nextStateProbabilities.Add("roaming", Config.instance.GetValue<float>("HubPet.Playing.RoamingChance"));
		m_nextStateProbabilities.Add("playing", Config.instance.GetValue<float>("HubPet.Playing.PlayingChance"));
		m_nextStateProbabilities.Add("fetching", Config.instance.GetValue<float>("HubPet.Playing.FetchingChance"));
	}

	/// <summary>
	/// The toy is required here, because PICKING_UP_TOY dereferences it every frame. The null
	/// checks in HAPPY_ANIMATION and DONE cover the toy going missing later in play.
	/// </summary>
	protected override void OnEnter(object param) {
		// We expect the toy as parameter
		m_toy = param as Toy;

		// Subscribe to external events
		HubPet.OnSelected += HubPet_OnSelected;
		Toy.OnSelected += Toy_OnSelected;
		Toy.OnThrown += Toy_OnThrown;
		FoodBowl.OnActivated += FoodBowl_OnActivated;
		Bed.OnSelected += Bed_OnSelected;

		// Get the ball!
		SetState(State.PICKING_UP_TOY);
	}

	/// <summary>
	/// Must mirror the subscriptions in OnEnter exactly, since these events are static.
	/// </summary>
	protected override void OnExit() {
		// Unsubscribe from external events
		HubPet.OnSelected -= HubPet_OnSelected;
		Toy.OnSelected -= Toy_OnSelected;
		Toy.OnThrown -= Toy_OnThrown;
		FoodBowl.OnActivated -= FoodBowl_OnActivated;
		Bed.OnSelected -= Bed_OnSelected;
	}

	protected override void OnUpdate(float dt) {
		// Increase current timer
		m_timer += dt;

		// Different behaviour depending on current state
		switch(m_state) {
			case State.PICKING_UP_TOY: {
				// Keep looking at the toy
				RotateToward(m_toy.transform.position, Time.deltaTime * 10);

                // Wait for animation to finish to begin throwing the ball
                if (!m_actor.petAnimation.IsPlayingOrTransitioning("Grabbing"))
				{
					// The animation event in this substate has attached the toy to the toy locator
					// by now.
					SetState(State.THROWING_TOY);
				}
			} break;

			case State.THROWING_TOY: {
				// Wait for animation to end
				if(!m_actor.petAnimation.IsPlayingOrTransitioning("Dropping")) {
					SetState(State.HAPPY_ANIMATION);	// Celebrate!
				}
			} break;

			case State.HAPPY_ANIMATION: {
				// Wait for animation to end
				if(!m_actor.petAnimation.IsTransitioning() && !m_actor.petAnimation.IsPlaying("Happy")) {
					SetState(State.DONE);				// We're done. Move to next state!
				}
			} break;

			// Entering DONE already queued the next state, so nothing is left to do per frame.
			case State.DONE: {
				// Wait for StateMachine to kill this state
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
		PICKING_UP_TOY,	// Pet is picking up a toy
		THROWING_TOY,	// Pet is throwing the toy to the avatar
		HAPPY_ANIMATION,// Pet is cheering after throwing the ball
		DONE			// The pet won, game has been completed =)
	}

	private State m_state;
	private float m_timer;

	private Toy m_toy;	// The toy we're picking up and throwing

	private Dictionary<string, float> m_nextStateProbabilities;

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
			case State.PICKING_UP_TOY: {
				// Start animation for picking up the attached toy
				m_actor.petAnimation.CrossFade("Grabbing", 0.25f);
			} break;

			case State.THROWING_TOY: {
				// Throw the ball
				m_actor.petAnimation.CrossFade("Dropping", 0.25f);
			} break;

			case State.HAPPY_ANIMATION: {
				m_actor.petAnimation.CrossFade("Happy", 0.25f);

				if (m_toy != null)
				{
					// Added once per round. Each time "playing" is drawn again, the pet gains this
					// happiness again.
					Profile.instance.pet.happiness += m_toy.properties.playHappiness;
				}
			} break;

			case State.DONE: {
				// Back to idle
				m_actor.petAnimation.CrossFade("Idle", 0.25f);

				// The toy we were playing with was eaten (by another pet?). We should stop this state and go to plan B
				if (m_toy == null) {
					m_stateMachine.Clear();
					m_stateMachine.Enqueue("roaming");
					m_stateMachine.Dequeue();
				} else {
					// Drawing "playing" queues this same state again. The pet can therefore loop
					// rounds with one toy until roaming or fetching is drawn.
					switch(Utils.GetRandomKeyByWeight<string>(m_nextStateProbabilities)) {
						case "playing":
							m_stateMachine.Clear();
							m_stateMachine.Enqueue("moving", m_toy.transform);
							m_stateMachine.Enqueue("playing", m_toy);
							m_stateMachine.Dequeue();
							break;
						case "fetching":
							m_stateMachine.Clear();
							m_stateMachine.Enqueue("moving", m_toy.transform);
							m_stateMachine.Enqueue("fetching", m_toy);
							m_stateMachine.Dequeue();
							break;
						default:
							m_stateMachine.Clear();
							m_stateMachine.Enqueue("roaming");
							m_stateMachine.Dequeue();
							break;
					}
				}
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
	private void HubPet_OnSelected(HubPet pet) {
		// play ui sound
		SoundEffectManager.instance.Play("call-pet");

		// Some stats might be the needed value to decide to respond to this call
		if (ShouldIgnorePlayerCall())
			return;

        // In PICKING_UP_TOY the animation event may already have attached the toy to the pet.
        // Detaching keeps the toy from staying on the pet after it leaves.
        if (m_state == State.PICKING_UP_TOY)
        {
            m_toy.Detach();
        }

		m_stateMachine.Enqueue("moving", Avatar.instance.interactionLocator);
		m_stateMachine.Enqueue("following");
		m_stateMachine.Dequeue();
	}

	/// <summary>
	/// The toy has been selected (the player pressed the button hovering the toy).
	/// </summary>
	/// <param name="_toy">The selected toy.</param>
	private void Toy_OnSelected(Toy _toy) {
		// Selecting or throwing the toy that is being picked up is ignored. Any other toy, or the
		// same toy in a later substate, interrupts play.
		if (m_toy != _toy || m_state != State.PICKING_UP_TOY) {
            if (m_state == State.PICKING_UP_TOY)
            {
                m_toy.Detach();
            }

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
		if (m_toy != _toy || m_state != State.PICKING_UP_TOY) {
            if (m_state == State.PICKING_UP_TOY)
            {
                m_toy.Detach();
            }

			m_stateMachine.Enqueue("moving", _toy.transform);
			m_stateMachine.Enqueue("fetching", _toy);
			m_stateMachine.Dequeue();
		}
	}

	/// <summary>
	/// A food bowl has been activated by the player, the pet has to eat.
	/// </summary>
	/// <param name="_foodBowl">Food bowl activated.</param>
	private void FoodBowl_OnActivated(FoodBowl _foodBowl) {
		// Some stats might be the needed value to decide whether to eat or not
		if (ShouldIgnoreFoodBowl())
			return;

        if (m_state == State.PICKING_UP_TOY)
        {
            m_toy.Detach();
        }

		m_stateMachine.Enqueue("moving", _foodBowl.interactionLocator);
		m_stateMachine.Enqueue("eating", _foodBowl);
		m_stateMachine.Dequeue();
	}

	/// <summary>
	/// A bed has been selected by the player. The pet has to stop doing what they're doing and go to bed
	/// </summary>
	/// <param name="_bed">Selected bed.</param>
	private void Bed_OnSelected(Bed _bed) {
        if (m_state == State.PICKING_UP_TOY)
        {
            m_toy.Detach();
        }

        // play sfx
        SoundEffectManager.instance.Play("call-pet");

		m_stateMachine.Enqueue("moving", _bed.interactionLocator);
		m_stateMachine.Enqueue("sleeping");
		m_stateMachine.Dequeue();
	}

	/// <summary>
	/// Attach the toy when picking it up and detach it when throwing it.
	/// </summary>
	/// <param name="anim">Animation that raised the event.</param>
	/// <param name="param">Parameter.</param>
	protected override void OnAnimationEvent(PetAnimation anim, string param) {
		// Pass it through first
		base.OnAnimationEvent(anim, param);	

		// Every animation event is routed by substate. Any event while picking up attaches the
		// toy, and any event while throwing detaches it; other substates only get the base
		// handling.
		switch(m_state) {
			// Attach toy to mouth
			case State.PICKING_UP_TOY: {
				m_toy.Attach(m_actor.visual.toyLocator, false, false);
			} break;

			// Throw ball
			case State.THROWING_TOY: {
				// The detach force points along the pet's facing, while the torque comes straight
				// from config.
				m_toy.Detach((Config.instance.GetValue<float>("HubPet.Playing.ToyDetachForce") * m_actor.transform.forward), Config.instance.GetValue<Vector3>("HubPet.Playing.ToyDetachTorque"));
			} break;
		}
	}
}
