using UnityEngine;

using Debug = System.Diagnostics.Debug;

/// <summary>
/// Base class for in-world machines. Each instance waits for the first Room.OnLoaded and then
/// unsubscribes, so set-up runs once. It sets m_interactable directly, without updating the child
/// GazeTargets, and hooks every child PhysicalButton, inactive ones included, to OnClick. It then
/// runs the subclass's OnInit. A click goes to the subclass's OnButtonClicked first, then to the
/// static event along with the machine and button name.
/// </summary>
public abstract class Machine : MonoBehaviour
{
	public delegate void ButtonClickedEventHandler(Machine machine, string buttonName);

	public static event ButtonClickedEventHandler OnMachineButtonClicked;

	protected bool m_initialized;
	protected bool m_interactable;

	#region Methods

	public virtual void Awake()
	{
		Room.OnLoaded += OnRoomLoaded;
	}

	public void OnDestroy()
	{
		Room.OnLoaded -= OnRoomLoaded;
	}

	public virtual bool interactable
	{
		get
		{
			return m_interactable;
		}
		set
		{
			m_interactable = value;

			GazeTarget[] gts = GetComponentsInChildren<GazeTarget>(true);
			foreach (GazeTarget gt in gts)
			{
				gt.interactable = m_interactable;
			}
		}
	}

	protected virtual void OnButtonClicked(string name)
	{
	}

	protected void OnClick(PhysicalButton button)
	{
		OnButtonClicked(button.name);

		if (OnMachineButtonClicked != null)
		{
			OnMachineButtonClicked(this, button.name);
		}
	}

	protected abstract void OnInit();

	private void OnRoomLoaded(Room room)
	{
		Room.OnLoaded -= OnRoomLoaded;

		m_interactable = true;

		PhysicalButton[] pbs = GetComponentsInChildren<PhysicalButton>(true);
		foreach (PhysicalButton pb in pbs)
		{
			pb.onSelected += OnClick;
		}

		OnInit();

		m_initialized = true;
	}

	#endregion // Methods
}
