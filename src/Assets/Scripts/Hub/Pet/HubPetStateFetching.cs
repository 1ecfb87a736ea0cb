/*
 * Runs a game of fetch with a thrown Toy, passed in as the Enter parameter. The state waits for
 * the toy to come down near the pet's toy locator, grabs it, runs to a point in front of the
 * player's avatar, drops it, and plays a happy animation before switching to following. Animation
 * events drive the physical steps: attaching, detaching and eye tracking depend on m_state when
 * the event fires. A new throw at any point drops the current toy and queues a move toward the new
 * one, followed by a fresh fetching state. If the pet stays blocked on the way back for too long,
 * it drops the toy and roams.
 */
using UnityEngine;
using UnityEngine.AI;

public class HubPetStateFetching : HubPetState
{
    private enum State
    {
        WAITING,
        PICKING_UP_TOY,
        MOVING_TO_AVATAR,
        DROPPING_TOY,
        HAPPY_ANIMATION,
        DONE
    }

    private State m_state;
    private float m_timer;
    private Toy m_toy = null;
    /// <summary>
    /// This radius comes from the pet's own NavMeshAgent in OnInit. It pushes the target point out
    /// in front of the avatar and widens the arrival distance.
    /// </summary>
    private float m_avatarRadius = 0.0f;
    private Vector3 m_prevAvatarPosition;
    private float m_movementStoppedTimer = 0.0f;

    /// <summary>
    /// This is compared against the velocity's sqrMagnitude, so 0.1 corresponds to a speed of about
    /// 0.32 units per second.
    /// </summary>
    private const float PET_BLOCKED_SPEED_TRHESHOLD = 0.1f;

    private void OnToyThrown(Toy toy)
    {
        if (m_toy != null)
        {
            // A toy already held is thrown forward with the configured force and torque before the
            // pet chases the new one.
            m_toy.Detach(Config.instance.GetValue<float>("HubPet.Fetching.ToyDetachForce", 0.0f) * m_actor.transform.forward, Config.instance.GetValue<Vector3>("HubPet.Fetching.ToyDetachTorque"));
            m_toy = null;
        }

        m_actor.petAnimation.CrossFade("Idle", 0.25f);

        // The move to the thrown toy's transform is queued ahead of a new fetching state for the
        // same toy.
        m_stateMachine.Enqueue("moving", toy.transform);
        m_stateMachine.Enqueue("fetching", toy);
        m_stateMachine.Dequeue();
    }

    public override string id { get { return "fetching"; } }

    //------------------------------------------------------------------------------------------------------------------------

    protected override void OnInit()
    {
        m_avatarRadius = m_actor.GetComponent<NavMeshAgent>().radius;
    }

    protected override void OnEnter(object param)
    {
        m_toy = param as Toy;
        Profile.instance.pet.lastInteraction = System.DateTime.UtcNow;

        // The static subscription is removed in OnExit, so only the active fetching state reacts
        // to throws.
        Toy.OnThrown += OnToyThrown;

        SetState(State.WAITING);
    }

    protected override void OnExit()
    {
        Profile.instance.pet.lastInteraction = System.DateTime.UtcNow;

        // Eye tracking is handed back to the camera on exit, whichever step the state was in.
        m_actor.petAnimation.eyeTrackingTarget = Camera.main.transform;

        Toy.OnThrown -= OnToyThrown;
    }

    protected override void OnUpdate(float dt)
    {
        // m_timer uses Time.deltaTime, whereas the blocked timer below adds the dt passed in.
        m_timer += Time.deltaTime;

        switch (m_state)
        {
            case State.WAITING:
            {
                // Grabbing starts once the toy is no higher than the toy locator plus the
                // tolerance, or once the waiting timeout passes, whichever comes first.
                if (m_toy.transform.position.y - m_actor.visual.toyLocator.position.y <= Config.instance.GetValue<float>("HubPet.Fetching.ToyHeightDeltaTolerance") ||
                    m_timer >= Config.instance.GetValue<float>("HubPet.Fetching.WaitingTimeout"))
                {
                    SetState(State.PICKING_UP_TOY);
                }

                break;
            }
            case State.PICKING_UP_TOY:
            {
                if (m_toy != null)
                {
                    RotateToward(m_toy.transform.position, Time.deltaTime * 10.0f);
                }

                // Moves on once the Grabbing animation is neither playing nor blending in. The toy
                // should already be attached by an animation event.
                if (!m_actor.petAnimation.IsPlayingOrTransitioning("Grabbing"))
                {
                    SetState(State.MOVING_TO_AVATAR);
                }

                break;
            }
            case State.MOVING_TO_AVATAR:
            {
                // The path is only reset after the avatar has moved at least the threshold
                // distance, so the agent isn't asked to repath every frame.
                if (Vector3.Distance(Avatar.instance.interactionLocator.position, m_prevAvatarPosition) >= Config.instance.GetValue<float>("HubPet.Moving.TargetMovementDistanceThreshold"))
                {
                    m_prevAvatarPosition = Avatar.instance.interactionLocator.position;
                    m_actor.navMeshAgent.destination = Avatar.instance.interactionLocator.position + Avatar.instance.interactionLocator.forward * m_avatarRadius;
                }

                // pathPending is checked first because remainingDistance isn't reliable while the
                // path is still being computed.
                if (!m_actor.navMeshAgent.pathPending && m_actor.navMeshAgent.remainingDistance <= m_actor.navMeshAgent.stoppingDistance + m_avatarRadius)
                {
                    SetState(State.DROPPING_TOY);
                }
                else if (m_actor.navMeshAgent.velocity.sqrMagnitude <= PET_BLOCKED_SPEED_TRHESHOLD) // speed threshold for detecting not moving
                {
                    // Blocked time builds up only while the pet is both short of the target and
                    // nearly still. Any real movement resets it to zero.
                    m_movementStoppedTimer += dt;

                    if (m_movementStoppedTimer >= Config.instance.GetValue<float>("HubPet.Fetching.MovementTimeout"))
                    {
                        // timed out

                        m_toy.Detach();

                        // The pet was stuck past the timeout, so the toy is released in place and
                        // the pet roams.
                        m_stateMachine.Enqueue("roaming");
                        m_stateMachine.Dequeue();
                    }
                }
                else
                {
                    m_movementStoppedTimer = 0.0f;
                }

                break;
            }
            case State.DROPPING_TOY:
            {
                if (!m_actor.petAnimation.IsPlayingOrTransitioning("Dropping"))
                {
                    SetState(State.HAPPY_ANIMATION);
                }

                break;
            }
            case State.HAPPY_ANIMATION:
            {
                if (!m_actor.petAnimation.IsPlayingOrTransitioning())
                {
                    SetState(State.DONE);
                }

                break;
            }
        }
    }

    protected override void OnAnimationEvent(PetAnimation anim, string param)
    {
        base.OnAnimationEvent(anim, param);

        switch (m_state)
        {
            case State.WAITING:
            {
                break;
            }
            case State.PICKING_UP_TOY:
            {
                // Every animation event during grabbing, footsteps included, attaches the toy to
                // the pet's toy locator.
                m_toy.Attach(m_actor.visual.toyLocator, false, false);
                break;
            }
            case State.MOVING_TO_AVATAR:
            {
                // Animation events during the run point the pet's eyes at the camera.
                m_actor.petAnimation.eyeTrackingTarget = Camera.main.transform;
                break;
            }
            case State.DROPPING_TOY:
            {
                if (m_toy != null)
                {
                    // The toy is thrown forward when the drop event fires. m_toy is nulled so
                    // later events and throws don't detach it again.
                    m_toy.Detach(Config.instance.GetValue<float>("HubPet.Fetching.ToyDetachForce", 0.0f) * m_actor.transform.forward, Config.instance.GetValue<Vector3>("HubPet.Fetching.ToyDetachTorque"));
                    m_toy = null;
                }

                break;
            }
            case State.HAPPY_ANIMATION:
            {
                break;
            }
            case State.DONE:
            {
                break;
            }
        }
    }

    //------------------------------------------------------------------------------------------------------------------------

    private void SetState(State state)
    {
        m_state = state;
        m_timer = 0.0f;

        switch (m_state)
        {
            case State.WAITING:
            {
                break;
            }
            case State.PICKING_UP_TOY:
            {
                m_actor.petAnimation.CrossFade("Grabbing", 0.25f);
                break;
            }
            case State.MOVING_TO_AVATAR:
            {
                m_actor.petAnimation.CrossFade("Idle", 0.25f);

                // Update stats

                Profile.instance.pet.happiness += m_toy.properties.throwHappiness;
                // Stats change once, when the run back starts. Happiness rises by the toy's
                // throwHappiness, and weight falls by the configured percentage.
                Profile.instance.pet.weight -= Config.instance.GetValue<float>("HubPet.Fetching.WeightCost", 0.0f) / 100.0f;

                float increment = Config.instance.GetValue<float>("HubPet.Fetching.EnergyCost", 0.0f) / 100.0f;

                // The energy cost uses the same weight blend as the passive drain. For example, a
                // cost of 2 (0.02), an overweight modifier of 3 and an overweight factor of 0.5
                // give Lerp 2, so 0.04 energy is used.
                increment *= Mathf.Lerp(1.0f, Config.instance.GetValue<float>("Stats.Energy.DecreaseWeightModifierUnderweight", 0.0f), GetUnderweightFactor());
                increment *= Mathf.Lerp(1.0f, Config.instance.GetValue<float>("Stats.Energy.DecreaseWeightModifierOverweight", 0.0f), GetOverweightFactor());

                Profile.instance.pet.energy -= increment;

                // Move to avatar

                m_movementStoppedTimer = 0.0f;
                // Resetting the blocked timer and storing the avatar's position give the repath
                // and blocked checks in OnUpdate a fresh start.
                m_prevAvatarPosition = Avatar.instance.interactionLocator.position;

                // The pet runs to a point one agent radius in front of the avatar's interaction
                // locator.
                MoveTo(Avatar.instance.interactionLocator.position + Avatar.instance.interactionLocator.forward * m_avatarRadius, true);
              
                break;
            }
            case State.DROPPING_TOY:
            {
                m_actor.petAnimation.CrossFade("Dropping", 0.25f);
                break;
            }
            case State.HAPPY_ANIMATION:
            {
                // Picks one of two happy animations at roughly even odds.
                m_actor.petAnimation.CrossFade(UnityEngine.Random.value > 0.5f ? "Happy" : "Happy3", 0.25f);
                break;
            }
            case State.DONE:
            {
                m_actor.petAnimation.CrossFade("Idle", 0.25f);

                // Following is queued once the fetch is complete.
                m_stateMachine.Enqueue("following");
                m_stateMachine.Dequeue();

                break;
            }
        }
    }
}
