/*
 * Sets app-wide runtime settings and picks the first room: the intro until its progress gate
 * opens, then the evolution scene when the pet has enough XP, otherwise the hub.
 */
#region Using Directives


using UnityEngine;
using Debug = UnityEngine.Debug;

#endregion // Using Directives

public class Game : MonoBehaviour
{
	#region Static

	public const string VERSION = "1.0.15";
	
	#endregion // Static
	#region Methods

	public void Awake()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Application.targetFrameRate = 60;

		DontDestroyOnLoad(gameObject);
	}

	// Decide where to start the app flow based on condition.
	public static void StartFlow()
	{
		ProfilePet pet = Profile.instance.pet;
		int[] requiredXP = Config.instance.GetArray<int>("Evolution.RequiredXP");
		if (!Profile.instance.progressGates.IsOpen(IntroRoom.PROGRESS_GATE_ID))
		{
			RoomManager.instance.SetRoom("Intro", 0.5f);
		}
		else if (pet.evolutionLevel < requiredXP.Length - 1 && pet.xp >= requiredXP[pet.evolutionLevel + 1])
		{
			// With RequiredXP {0,100,250}, level 1 and 260 xp, 260 >= 250 moves the pet to level 2
			// and resets xp. At the last level no index +1 exists, so no check is made. The
			// profile is saved before the room changes.
			++ pet.evolutionLevel;
			pet.xp = 0;
			Profile.instance.Save();
			RoomManager.instance.SetRoom("Evolution", 0.5f);
		}
		else
		{
			RoomManager.instance.SetRoom("Hub", "reset", 1.5f);
		}
	}

	#endregion // Methods
}
