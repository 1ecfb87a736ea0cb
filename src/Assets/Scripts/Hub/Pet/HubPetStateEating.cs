/*
 * Runs the pet's visit to a food bowl, passed in as the Enter parameter. The state waits for food
 * to appear, plays a timed eating animation with a looping sound, consumes the food, and plays a
 * happy animation. It then hands over to hungry, unhealthy or following depending on the stats. If
 * no food arrives within the configured wait, it goes back to roaming. SetState resets the shared
 * timer and starts each step's animation, while OnUpdate decides when to advance.
 */
using UnityEngine;
using UnityEngine.AI;

public class HubPetStateEating : HubPetState
{
    private enum State
    {
        WAITING,
        FEEDING_ANIMATION,
        HAPPY_ANIMATION,
        DONE
    };

    private State m_state;
    private float m_timer;
    private FoodBowl m_foodBowl = null;
    private SoundEffect m_feedingSound = null;

    public override string id { get { return "eating"; } }

    //------------------------------------------------------------------------------------------------------------------------

    protected override void OnInit()
    {
    }

    protected override void OnEnter(object param)
    {
        m_foodBowl = param as FoodBowl;
        // Setting lastInteraction on entry and exit resets the ignored-by-player clock that
        // UpdateHappiness checks.
        Profile.instance.pet.lastInteraction = System.DateTime.UtcNow;

        SetState(State.WAITING);
    }

    protected override void OnExit()
    {
        Profile.instance.pet.lastInteraction = System.DateTime.UtcNow;
    }

    protected override void OnUpdate(float dt)
    {
        // m_timer counts raw frame time from the last SetState, not the time-scaled stat dt.
        m_timer += dt;

        switch (m_state)
        {
            case State.WAITING:
            {
                // The pet keeps turning toward the bowl every frame while it waits, using a rate
                // of 10 per second as the Slerp fraction.
                RotateToward(m_foodBowl.transform.position, Time.deltaTime * 10.0f);

                if (m_foodBowl.foodItem != null)
                {
                    SetState(State.FEEDING_ANIMATION);
                }
                else if (m_timer >= Config.instance.GetValue<float>("HubPet.Eating.WaitingDuration", 0.0f))
                {
                    // The wait timed out with no food in the bowl, so roaming is queued. The
                    // method returns right away so nothing else runs in this state.
                    m_stateMachine.Enqueue("roaming");
                    m_stateMachine.Dequeue();
                    return;
                }

                break;
            }
            case State.FEEDING_ANIMATION:
            {
                RotateToward(m_foodBowl.transform.position, Time.deltaTime * 10.0f);

                // The eating phase lasts a fixed 2 seconds, regardless of the animation's length.
                if (m_timer >= 2.0f)
                {
                    SetState(State.HAPPY_ANIMATION);
                }

                break;
            }
            case State.HAPPY_ANIMATION:
            {
                RotateToward(Avatar.instance.transform.position, Time.deltaTime * 5.0f);

                if (!m_actor.petAnimation.IsPlayingOrTransitioning())
                {
                    SetState(State.DONE);
                }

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
            case State.FEEDING_ANIMATION:
            {
                m_actor.petAnimation.CrossFade("Eat", 0.25f);
                // The looping sound handle is kept so that the happy step can stop it.
                m_feedingSound = PlaySound("eating", true);
              
                break;
            }
            case State.HAPPY_ANIMATION:
            {
                m_actor.petAnimation.CrossFade(UnityEngine.Random.value > 0.5f ? "Happy" : "Happy2", 0.25f);
                // The food is consumed when eating ends. This relies on the bowl still holding the
                // foodItem it had when feeding started.
                m_foodBowl.foodItem.Consume();
                SoundEffect.Clear(ref m_feedingSound);
                break;
            }
            case State.DONE:
            {
                m_actor.petAnimation.CrossFade("Idle", 0.25f);

                // Checks run in priority order: critical hunger first, then critical health, then
                // following the player.
                if (Profile.instance.pet.hunger < Config.instance.GetValue<float>("Stats.Hunger.CriticalThreshold", 0.0f) / 100.0f)
                {
                    m_stateMachine.Enqueue("hungry");
                    m_stateMachine.Dequeue();
                }
                else if (Profile.instance.pet.health < Config.instance.GetValue<float>("Stats.Health.CriticalThreshold", 0.0f) / 100.0f)
                {
                    m_stateMachine.Enqueue("unhealthy");
                    m_stateMachine.Dequeue();
                }
                else
                {
                    m_stateMachine.Enqueue("following");
                    m_stateMachine.Dequeue();
                }

                break;
            }
        }
    }
}
