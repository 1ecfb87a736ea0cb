/*
 * Holds toys in fixed slots, one per Locator found under the rack at Awake, in the order
 * GetComponentsInChildren returns them. Attach fills the first empty slot or a given one and keeps
 * the toy interactable there. Toy.OnSelected frees a slot when its toy is grabbed. Submitting the
 * rack's own gaze target reattaches every loose toy. Before a profile save, each entry's rackSlot
 * is rewritten to its slot index, or -1.
 */
using UnityEngine;

public class ToyRack : MonoBehaviour
{
	private class Slot
	{
		public Slot(Transform t)
		{
			transform = t;
		}

		public Transform transform { get; private set; }
		public Toy toy { get; set; }
	}

	private Slot[] m_slots;

	private GazeTargetDispatcher m_gazeTaregt;

	public void Awake()
	{
		Locator[] locators = GetComponentsInChildren<Locator>();

		m_slots = new Slot[locators.Length];

		for (int i = 0; i < locators.Length; i++)
		{
			m_slots[i] = new Slot(locators[i].transform);
		}

		m_gazeTaregt = GetComponentInChildren<GazeTargetDispatcher>();
	}

	public void Start()
	{
	}

	public void OnEnable()
	{
		Toy.OnSelected += OnToySelected;

		Profile.OnPreSave += OnProfilePreSave;

		if (m_gazeTaregt != null)
		{
			m_gazeTaregt.OnSubmitted += OnGazeTargetSubmitted;
		}
	}

	public void OnDisable()
	{
		Toy.OnSelected -= OnToySelected;

		Profile.OnPreSave -= OnProfilePreSave;

		if (m_gazeTaregt != null)
		{
			m_gazeTaregt.OnSubmitted -= OnGazeTargetSubmitted;
		}
	}

	public void Update()
	{
	}

	/// <summary>
	/// Toys attached anywhere, including one held by the avatar, are skipped. With 5 free slots and
	/// 7 loose toys, 2 toys stay loose.
	/// </summary>
	public void AttachAll(bool immediately=false)
	{
		foreach (Toy toy in ToyManager.instance.toys)
		{
			if (!toy.attached)
			{
				Attach(toy, immediately);
			}
		}
	}

	public void Attach(Toy toy, bool immediately=false)
	{
		if (toy == null || m_slots == null)
		{
			return;
		}

		for (int i = 0; i < m_slots.Length; i++)
		{
			// Takes the first empty slot; if every slot is full, the toy is left as it was.
			if (m_slots[i].toy == null)
			{
				m_slots[i].toy = toy;
				toy.Attach(m_slots[i].transform, true, immediately);
				break;
			}
		}
	}

	public void Attach(Toy toy, int index, bool immediately)
	{
		// An occupied index is rejected, not replaced.
		if (toy == null || m_slots == null || index < 0 || index >= m_slots.Length || m_slots[index].toy != null)
		{
			return;
		}
		
		m_slots[index].toy = toy;
		
		toy.Attach(m_slots[index].transform, true, immediately);
	}

	// event handlers ///
	private void OnToySelected(Toy toy)
	{
		if (toy == null || m_slots == null)
		{
			return;
		}

		for (int i = 0; i < m_slots.Length; i++)
		{
			// Only the slot holding this exact toy is freed; a grabbed toy not on the rack changes
			// nothing.
			if (m_slots[i].toy == toy)
			{
				m_slots[i].toy = null;
				break;
			}
		}
	}

	private void OnProfilePreSave()
	{
		if (m_slots == null)
		{
			return;
		}

		foreach (ProfileToys.Entry e in Profile.instance.toys.toys.Values)
		{
			// Every entry is reset first, so toys not on the rack save -1.
			e.rackSlot = -1;
		}

		for (int i = 0; i < m_slots.Length; i++)
		{
			if (m_slots[i].toy != null)
			{
				ProfileToys.Entry e = Profile.instance.toys.GetEntry(m_slots[i].toy.properties.id);
				
				if (e != null)
				{
					e.rackSlot = i;
				}
			}
		}
	}

	private void OnGazeTargetSubmitted(GazeTarget target)
	{
		AttachAll();
	}
}
