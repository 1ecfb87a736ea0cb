using UnityEngine;

/// <summary>
/// The pet is idle staring at the player until something interrupts it.
/// </summary>
public class HubPetStateFollowing : HubPetState
{
	// Constants
	private const string STATE_ID = "following";

	// Exposed
	public override string id { get { return STATE_ID; }}

	protected override void OnInit() {
	}

	protected override void OnEnter(object param) {
		// Init properties
		m_timer = 0f;
		m_boredDuration = Random.Range(
			Config.instance.GetValue<float>("HubPet.Following.BoredDurationMin"),
			Config.instance.GetValue<float>("HubPet.Following.BoredDurationMax")
		);

		// Update last interaction timestamp (bored time will be contabilized from now)
		Profile.instance.pet.lastInteraction = System.DateTime.UtcNow;

		// Basically stop and stare at the avatar
		m_actor.navMeshAgent.isStopped = true;
		m_actor.petAnimation.CrossFade("Sitting", 0.25f);

		// Play looping sound
		m_pantingSound = PlaySound("panting", true);

		// Subscribe to external events
		HubPet.OnSelected += HubPet_OnSelected;
		Toy.OnThrown += Toy_OnThrown;
		FoodBowl.OnActivated += FoodBowl_OnActivated;
		Bed.OnSelected += Bed_OnSelected;
		Teleporter.OnActivated += Teleporter_OnActivated;
	}

	protected override void OnExit() {
		// Stop kind of idle sitting animation
		m_actor.petAnimation.CrossFade("Idle", 0.25f);

		// Look back at the camera
		m_actor.petAnimation.eyeTrackingTarget = Camera.main.transform;

		// Clear looping sound
		SoundEffect.Clear(ref m_pantingSound);

		// Unsubscribe from external events
		HubPet.OnSelected -= HubPet_OnSelected;
		Toy.OnThrown -= Toy_OnThrown;
		FoodBowl.OnActivated -= FoodBowl_OnActivated;
		Bed.OnSelected -= Bed_OnSelected;
		Teleporter.OnActivated -= Teleporter_OnActivated;
	}

	protected override void OnUpdate(float dt) {
		// Count how much the pet has been following the avatar
		m_timer += dt;

		// Rotate to look at the player
		RotateToward(Avatar.instance.transform.position, Time.deltaTime * 10);

		// Update target of eye tracking
		m_actor.petAnimation.eyeTrackingTarget = (Avatar.instance.toy != null) ? Avatar.instance.toyLocator : Camera.main.transform;

		// If one of the stats is in a critical state, we have to address it!
		// First the most critical states by order of priority
		if (Profile.instance.pet.hunger < Config.instance.GetValue<float>("Stats.Hunger.CriticalThreshold") / 100f)
		{
			m_stateMachine.Enqueue("hungry");
			m_stateMachine.Dequeue();
		}
		else if (Profile.instance.pet.energy < Config.instance.GetValue<float>("Stats.Energy.CriticalThreshold") / 100f)
		{
			m_stateMachine.Enqueue("tired");
			m_stateMachine.Dequeue();
		}
		else if (Profile.instance.pet.health < Config.instance.GetValue<float>("Stats.Health.CriticalThreshold") / 100f)
		{
			m_stateMachine.Enqueue("unhealthy");
			m_stateMachine.Dequeue();
		}
		else if (Profile.instance.pet.happiness < Config.instance.GetValue<float>("Stats.Happiness.CriticalThreshold") / 100f)
		{
			m_stateMachine.Enqueue("sad");
			m_stateMachine.Dequeue();
		}
		else
		{
			// Is the avatar moving too far from the pet?
			if (Vector3.Distance(Avatar.instance.transform.position, m_actor.transform.position) > Config.instance.GetValue<float>("HubPet.Following.AvatarDistanceThreshold") && m_timer >= 1f) {
				// A second move state is enqueued to compensate the default moving state's dequeueing behaviour
				m_stateMachine.Enqueue("moving", Avatar.instance.transform);
				m_stateMachine.Enqueue("following");
				m_stateMachine.Dequeue();
			} else if (m_timer >= m_boredDuration && Avatar.instance.toy == null) {
				// If I'm sadly bored, go roaming :(!
				m_stateMachine.Set("roaming");
			}
		}
	}

	//---------------------------------------------------------------------------------------
	// INTERNAL
	//---------------------------------------------------------------------------------------
	private float m_timer;
	private float m_boredDuration;
	private SoundEffect m_pantingSound;

	//---------------------------------------------------------------------------------------
	// CALLBACKS
	//---------------------------------------------------------------------------------------
	/// <summary>
	/// The pet has been selected (the player pressed the button hovering it).
	/// </summary>
	/// <param name="pet">The selected pet.</param>
	private void HubPet_OnSelected(HubPet pet) {
		// only if not carrying a toy
        if (Avatar.instance.toy == null) {			
			m_stateMachine.Enqueue("petting");
			m_stateMachine.Dequeue();
        }
    }

	/// <summary>
	/// The toy has been thrown by the player
	/// </summary>
	/// <param name="_toy">The thrown toy.</param>
	private void Toy_OnThrown(Toy _toy) {
		// The player has thrown a toy, drop whatever we're doing and fetch it!
		m_stateMachine.Enqueue("moving", _toy.transform);
		m_stateMachine.Enqueue("fetching", _toy);
		m_stateMachine.Dequeue();

		// Keep looking at the toy
		m_actor.petAnimation.eyeTrackingTarget = _toy.transform;
	}

	/// <summary>
	/// A food bowl has been activated by the player, the pet has to eat.
	/// </summary>
	/// <param name="_foodBowl">Food bowl activated.</param>
	private void FoodBowl_OnActivated(FoodBowl _foodBowl) {
		// Some stats might be the needed value to decide whether to eat or not
		if(ShouldIgnoreFoodBowl()) return;

		m_stateMachine.Enqueue("moving", _foodBowl.interactionLocator);
		m_stateMachine.Enqueue("eating", _foodBowl);
		m_stateMachine.Dequeue();
	}

	/// <summary>
	/// A bed has been selected by the player. The pet has to stop doing what they're doing and go to bed
	/// </summary>
	/// <param name="_bed">Selected bed.</param>
	private void Bed_OnSelected(Bed _bed) {
		// play ui sound
		SoundEffectManager.instance.Play("call-pet");

		m_stateMachine.Enqueue("moving", _bed.interactionLocator);
		m_stateMachine.Enqueue("sleeping");
		m_stateMachine.Dequeue();
	}

	/// <summary>
	/// The player has activated a teleporter.
	/// </summary>
	/// <param name="teleporter">Teleporter activated.</param>
	private void Teleporter_OnActivated(Teleporter teleporter) {
		// Go with the player
		m_stateMachine.Enqueue("moving", Avatar.instance.transform);
		m_stateMachine.Enqueue("following");
		m_stateMachine.Dequeue();	
	}
}
