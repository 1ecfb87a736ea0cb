using UnityEngine;

// A pet in the battle arena, the player's or the enemy: how far it has pushed the other back.
public class BattlePet : MonoBehaviour
{
	public delegate void AdvancingEventHandler(BattlePet pet);

	// Raised each time a pet pushes the other back a place.
	public static event AdvancingEventHandler OnAdvancing;

	public Side side { get; private set; }

	// Places gained toward the other pet's side; negative when pushed back.
	public int position { get; private set; }

	public void Init(Side side)
	{
		this.side = side;
		position = 0;

		gameObject.AddComponent<PetVisual>().Init(side, Profile.instance.pet.evolutionLevel);
		gameObject.AddComponent<PetAnimation>().Init(Profile.instance.pet.evolutionLevel);
	}

	public void Advance(BattlePet other)
	{
		position++;
		other.position--;

		if (OnAdvancing != null)
		{
			OnAdvancing(this);
		}
	}
}
