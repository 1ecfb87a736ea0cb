using UnityEngine;

/// <summary>
/// Define all possible states for a Hub Pet and create them.
/// </summary>
public class HubPetStateMachine : StateMachine<HubPet> {
    //------------------------------------------------------------------//
    // METHODS                                                          //
    //------------------------------------------------------------------//
    // Constructor
    public HubPetStateMachine(HubPet pet, string initialStateID, object initialStateParam = null) : base(pet, initialStateID, initialStateParam) {}

    //------------------------------------------------------------------//
    // INTERNAL                                                         //
    //------------------------------------------------------------------//	
    /// <summary>
    /// Create all possible states in the state machine.
    /// </summary>
    protected override void CreateStates() {
        // Basic states
        AddState(new HubPetStateRoaming());
        AddState(new HubPetStateMoving());
        AddState(new HubPetStateFollowing());
        AddState(new HubPetStatePlaying());
        AddState(new HubPetStateFetching());
        AddState(new HubPetStateEating());
        AddState(new HubPetStateSleeping());
        AddState(new HubPetStatePetting());

		// Error states
		AddState(new HubPetStateHungry());
		AddState(new HubPetStateTired());
		AddState(new HubPetStateSad());
		AddState(new HubPetStateUnhealthy());
    }
}
