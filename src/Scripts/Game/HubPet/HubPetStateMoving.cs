using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// The pet moves towards a target, walking or running depending on the distance.
/// </summary>
public class HubPetStateMoving : HubPetState
{
	// Constants
	private const string STATE_ID = "moving";
	/// <summary>
	/// Compared against sqrMagnitude, so this is a squared speed. A value of 0.1 means about 0.32
	/// units per second.
	/// </summary>
	private const float PET_BLOCKED_SPEED_TRHESHOLD = 0.1f;	// epsilon

	// Exposed
	public override string id { get { return STATE_ID; }}

	protected override void OnInit() {
	}

	/// <summary>
	/// The param must be a Transform. Anything else leaves m_target null, and the next line throws.
	/// </summary>
	protected override void OnEnter(object param) {
		// We expect the target transform as parameter
		m_target = param as Transform;
		m_prevTargetPosition = m_target.position;
		m_movementStoppedTimer = 0f;

		// Cache some properties from the target
		m_targetRigidbody = m_target.GetComponent<Rigidbody>();
		// Reset on every entry because the state object is reused. A target without a
		// NavMeshObstacle is approached at its pivot, with zero extra arrival tolerance.
		m_targetRadius = 0f;
		NavMeshObstacle navMeshObstacle = m_target.GetComponent<NavMeshObstacle>();
		if (navMeshObstacle != null) {
			m_targetRadius = navMeshObstacle.radius;
		}

		// Whether to run or walk to the target
		if(Vector3.Distance(m_actor.transform.position, m_target.position) >= Config.instance.GetValue<float>("HubPet.Moving.RunningDistanceThreshold")) {
			// At exactly the threshold distance the pet runs.
			SetState(State.RUNNING);
		} else {
			SetState(State.WALKING);
		}

		// Subscribe to external events
		Toy.OnSelected += Toy_OnSelected;
		Toy.OnThrown += Toy_OnThrown;
		FoodBowl.OnActivated += FoodBowl_OnActivated;
		Bed.OnSelected += Bed_OnSelected;
	}

	/// <summary>
	/// Must remove exactly the handlers added in OnEnter. The events are static and would otherwise
	/// keep driving this state after it exits.
	/// </summary>
	protected override void OnExit() {
		// Unsubscribe from external events
		Toy.OnSelected -= Toy_OnSelected;
		Toy.OnThrown -= Toy_OnThrown;
		FoodBowl.OnActivated -= FoodBowl_OnActivated;
		Bed.OnSelected -= Bed_OnSelected;
	}

	protected override void OnUpdate(float dt)
	{
		// Increase current timer
		m_timer += dt;

		// Different behaviour depending on current state
		switch(m_state) {
			//------------------------------------------------------------------------//
			// WALKING / RUNNING														  //
			// Target may have moved, update destination and check for completion	  //
			//------------------------------------------------------------------------//
			case State.WALKING:
			case State.RUNNING: {
				// If target has moved no matter the minimum duration, update destination
				if(Vector3.Distance(m_target.position, m_prevTargetPosition) >= Config.instance.GetValue<float>("HubPet.Moving.TargetMovementDistanceThreshold")) {
					m_prevTargetPosition = m_target.position;
					// Same aim point as SetState: the target's edge along its forward. The
					// destination therefore tracks the target's facing as well as its position.
					m_actor.navMeshAgent.destination = m_target.position + m_target.forward * m_targetRadius;
				}

				// Check end conditions
				if (m_timer >= Config.instance.GetValue<float>("HubPet.Moving.MinimumDuration")) {
					// Has the target stopped and did we reach it?
					if((m_targetRigidbody == null || m_targetRigidbody.velocity.magnitude <= Config.instance.GetValue<float>("HubPet.Moving.TargetMovementSpeedThreshold")) 
						&& !m_actor.navMeshAgent.pathPending && m_actor.navMeshAgent.remainingDistance <= m_actor.navMeshAgent.stoppingDistance + m_targetRadius) {
						// Breaking here skips the blocked check on the frame the state is left.
						m_stateMachine.Dequeue();
						break;
					}
				}

				// check if the pet has stopped moving for a while
				// if so, the pet is blocked (stuck in a corner for example)
				// clear the queue and enqueue a random state
				if (m_actor.navMeshAgent.velocity.sqrMagnitude <= PET_BLOCKED_SPEED_TRHESHOLD) {
					// Counts from entry, even before MinimumDuration has passed, and only across
					// consecutive slow frames. Any faster frame resets it to zero.
					m_movementStoppedTimer += dt;
					if (m_movementStoppedTimer >= Config.instance.GetValue<float>("HubPet.Moving.MovementTimeout")) {
						// Clearing drops the queued follow-up state, so a blocked pet abandons the
						// whole plan and roams instead.
						m_stateMachine.Clear();
						m_stateMachine.Enqueue("roaming");
						m_stateMachine.Dequeue();
					}
				}
				else {
					m_movementStoppedTimer = 0f;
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
		WALKING,	// Pet is walking towards its target
		RUNNING		// Pet is running towards its target
	}

	private State m_state;
	private float m_timer;
	private Transform m_target;
	private Vector3 m_prevTargetPosition;
	private float m_targetRadius;
	private Rigidbody m_targetRigidbody;
	private float m_movementStoppedTimer;

	/// <summary>
	/// Transition into a new substate.
	/// </summary>
	/// <param name="_state">Target state.</param>
	private void SetState(State _state) {
		// Store new state
		m_state = _state;
		// Restarting the timer makes MinimumDuration count from entry into the substate.
		m_timer = 0f;

		// Different logic when entering each state
		switch(m_state) {
			case State.WALKING: {
				// Move to a slightly different location in such a way that the pet eventually steps at the target's edge
				MoveTo(m_target.position + m_target.forward * m_targetRadius, false);
			} break;

			case State.RUNNING: {
				// Same with walking
				MoveTo(m_target.position + m_target.forward * m_targetRadius, true);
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
		// We've been called, follow the avatar again
		m_stateMachine.Clear();
		m_stateMachine.Enqueue("moving", Avatar.instance.interactionLocator);
		m_stateMachine.Enqueue("following");
		m_stateMachine.Dequeue();
	}

	/// <summary>
	/// The toy has been thrown by the player
	/// </summary>
	/// <param name="_toy">The thrown toy.</param>
	private void Toy_OnThrown(Toy _toy) {
		// The player has thrown a toy, drop whatever we're doing and fetch it!
		m_stateMachine.Clear();
		m_stateMachine.Enqueue("moving", _toy.transform);
		m_stateMachine.Enqueue("fetching", _toy);
		m_stateMachine.Dequeue();
	}

	/// <summary>
	/// A food bowl has been activated by the player, the pet has to eat.
	/// </summary>
	/// <param name="_foodBowl">Food bowl activated.</param>
	private void FoodBowl_OnActivated(FoodBowl _foodBowl) {
		if(ShouldIgnoreFoodBowl()) return;

		m_stateMachine.Clear();
		m_stateMachine.Enqueue("moving", _foodBowl.interactionLocator);
		m_stateMachine.Enqueue("eating", _foodBowl);
		m_stateMachine.Dequeue();
	}

	/// <summary>
	/// A bed has been selected by the player. The pet has to stop doing what they're doing and go to bed
	/// </summary>
	/// <param name="_bed">Selected bed.</param>
	private void Bed_OnSelected(Bed _bed) {
		// ignore if it's the same location the pet was moving towards
		if (m_target == _bed.interactionLocator) return;

		// play ui sound
		SoundEffectManager.instance.Play("call-pet");
		
		// Reached only when the bed is not the current target. Reselecting the same bed neither
		// replays the sound nor restarts the move.
		m_stateMachine.Clear();
		m_stateMachine.Enqueue("moving", _bed.interactionLocator);
		m_stateMachine.Enqueue("sleeping");
		m_stateMachine.Dequeue();
	}
}
