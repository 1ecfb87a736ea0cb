using UnityEngine;

// The pet's bed: selecting it sends the pet to sleep, or wakes it.
public class Bed : GazeTarget
{
	public delegate void SelectedEventHandler(Bed bed);

	public static event SelectedEventHandler OnSelected;

	private Transform m_interactionLocator;

	// Where and how the pet lies when it sleeps.
	public Transform interactionLocator
	{
		get
		{
			return m_interactionLocator;
		}
	}

	public void Awake()
	{
		interactable = true;

		Utils.BindTransform(ref m_interactionLocator, "InteractionLocator", transform);
	}

	protected override void OnGazeSubmit()
	{
		if (OnSelected != null)
		{
			OnSelected(this);
		}
	}
}
