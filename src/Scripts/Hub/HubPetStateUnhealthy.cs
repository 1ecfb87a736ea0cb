/*
 * Drives the hub pet while it is unhealthy. On entering, the pet's nav agent walks to the food
 * bowl's interaction point and then waits there. It leaves for the "eating" state, passing the
 * bowl, once the bowl holds food or is activated. While active, bed, pet and toy interactions only
 * show the health feedback UI, and every subscription made in OnEnter is removed in OnExit.
 */
using UnityEngine;

public class HubPetStateUnhealthy : HubPetState
{
    private enum State
    {
        MOVING_TO_FOOD_BOWL,
        WAITING
    }

    private State m_state;
    private float m_timer;
    /// <summary>
    /// Found once in OnInit; OnInit must run before OnEnter because SetState reads this bowl's
    /// interaction locator.
    /// </summary>
    private FoodBowl m_foodBowl;

	public HubPetStateUnhealthy()
	{
	}

    public override string id
    {
        get 
        {
            return "unhealthy";
        }
    }

    protected override void OnInit()
    {
        m_foodBowl = GameObject.FindObjectOfType<FoodBowl>();
    }

    protected override void OnEnter(object param)
    {
        Bed.OnSelected += new Bed.SelectedEventHandler(OnBedSelected);
        HubPet.OnSelected += new HubPet.SelectedEventHandler(OnPetSelected);
        Toy.OnThrown += new Toy.ThrownEventHandler(OnToyThrown);
        FoodBowl.OnActivated += new FoodBowl.ActivatedEventHandler(OnFoodBowlActivated);

        SetState(State.MOVING_TO_FOOD_BOWL);
    }

    protected override void OnExit()
    {
        // A newly built delegate still removes the one added in OnEnter, because delegate equality
        // compares target and method.
        Bed.OnSelected -= new Bed.SelectedEventHandler(OnBedSelected);
        HubPet.OnSelected -= new HubPet.SelectedEventHandler(OnPetSelected);
        Toy.OnThrown -= new Toy.ThrownEventHandler(OnToyThrown);
        FoodBowl.OnActivated -= new FoodBowl.ActivatedEventHandler(OnFoodBowlActivated);
    }

    protected override void OnUpdate(float dt)
    {
        m_timer += dt;
                
        switch (m_state)
        {
            case State.MOVING_TO_FOOD_BOWL:
                // The pathPending check stops a path that is still being computed from counting as
                // arrival, since remainingDistance is not yet meaningful for it.
                if (!m_actor.navMeshAgent.pathPending && m_actor.navMeshAgent.remainingDistance <= m_actor.navMeshAgent.stoppingDistance)
                {
                    SetState(State.WAITING);
                }
                break;

            case State.WAITING:
                // Polled every frame, so food put in the bowl before the pet arrives is picked up
                // as soon as it starts waiting.
                if (m_foodBowl.foodItem != null)
                {
                    m_stateMachine.Enqueue("eating", m_foodBowl);
                    m_stateMachine.Dequeue();
                }
                break;
        }
    }

    private void OnFoodBowlActivated(FoodBowl bowl)
    {
        // Activation skips the walk and the wait, even mid-move, and passes the event's bowl
        // rather than m_foodBowl.
        m_stateMachine.Enqueue("eating", bowl);
        m_stateMachine.Dequeue();
    }

    private void OnBedSelected(Bed bed)
    {
        HubPetFeedbackUI.instance.Show(HubPetFeedbackUI.Type.HEALTH);
    }

    private void OnPetSelected(HubPet pet)
    {
        HubPetFeedbackUI.instance.Show(HubPetFeedbackUI.Type.HEALTH);
    }

    private void OnToyThrown(Toy toy)
    {
        HubPetFeedbackUI.instance.Show(HubPetFeedbackUI.Type.HEALTH);
    }

    private void SetState(State state)
    {
        m_state = state;
        m_timer = 0.0f;
        
        switch (m_state)
        {
            case State.MOVING_TO_FOOD_BOWL:
                MoveTo(m_foodBowl.interactionLocator.position);
                break;

            case State.WAITING:
                break;
        }
    }
}
