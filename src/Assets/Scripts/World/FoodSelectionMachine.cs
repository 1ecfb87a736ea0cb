/*
 * Lets the player step through the food list with next and previous buttons and put the shown item
 * into the scene's food bowl. The index is stored in the profile's hub data, so browsing resumes
 * where it left off. Until its progress gate opens, the machine is in intro mode: the select
 * button is forced on, and the first click only opens and saves the gate. After that, the select
 * button is on only while the item exists, the bowl was found and is empty, and the item is either
 * default or owned. Update checks this every frame.
 */
using UnityEngine;

public class FoodSelectionMachine : TeleporterActivatedMachine
{
	public const string PROGRESS_GATE_ID = "food-selection-machine";

	private PhysicalButton m_selectButton;
	private PhysicalButton m_nextButton;
	private PhysicalButton m_prevButton;

	private int m_currentItemIndex;

	private FoodBowl m_foodBowl;

	private bool m_intro;

	public int currentItemIndex
	{
		get
		{
			return m_currentItemIndex;
		}
	}

		public string currentItemID
	{
		get
		{
			return FoodItemManager.instance.foodItems[m_currentItemIndex].id;
		}
	}

	public override bool interactable
	{
		get
		{
			return m_interactable;
		}
		set
		{
			base.interactable = value;
		}
	}

	#region Public methods

	protected override void OnInit()
	{
		base.OnInit();

		Utils.BindComponent<PhysicalButton>(ref m_selectButton, "SelectButton", transform);
		Utils.BindComponent<PhysicalButton>(ref m_nextButton, "NextButton", transform);
		Utils.BindComponent<PhysicalButton>(ref m_prevButton, "PrevButton", transform);

		// SetItem writes to m_selectButton, so the buttons must be bound first. m_foodBowl is
		// still null at this point, so the select button starts off until intro mode or Update
		// turns it on.
		SetItem(Profile.instance.hub.foodSelectionMachine);

		m_foodBowl = FindObjectOfType<FoodBowl>();

		m_intro = !Profile.instance.progressGates.IsOpen(PROGRESS_GATE_ID);

		if (m_intro)
		{
			m_selectButton.isEnabled = true;
		}

		m_initialized = true;
	}

	public override void Update()
	{
		if (!m_initialized)
		{
			return;
		}

		base.Update();

		if (!m_intro)
		{
			FoodItemProperties fip = FoodItemManager.instance.foodItems[m_currentItemIndex];
			m_selectButton.isEnabled = fip != null && (m_foodBowl != null && m_foodBowl.foodItem == null) && (fip.isDefault || Profile.instance.foodItems.GetCount(fip.id) > 0);
		}
	}

	protected override void OnButtonClicked(string name)
	{
		// Any button press ends the intro. It neither changes the item nor fills the bowl.
		if (m_intro)
		{
			m_intro = false;
			Profile.instance.progressGates.SetOpen(PROGRESS_GATE_ID, true);
			Profile.instance.Save();

			FoodItemProperties fip = FoodItemManager.instance.foodItems[m_currentItemIndex];
			m_selectButton.isEnabled = fip != null && (m_foodBowl != null && m_foodBowl.foodItem == null) && (fip.isDefault || Profile.instance.foodItems.GetCount(fip.id) > 0);
		}
		else
		{
			switch (name)
			{
				case "NextButton":
					// The index wraps both ways. With 4 items, next from 3 gives (3+1)%4 = 0, and
					// previous from 0 gives (0-1+4)%4 = 3.
					SetItem((m_currentItemIndex + 1) % FoodItemManager.instance.foodItems.Length);
					break;
				case "PrevButton":
					SetItem((m_currentItemIndex - 1 + FoodItemManager.instance.foodItems.Length) % FoodItemManager.instance.foodItems.Length);
					break;
				case "SelectButton":
					m_foodBowl.Fill(currentItemID, true);
					m_selectButton.isEnabled = false;
					break;
			}
		}
	}

	#endregion // Public methods

	#region Private methods

	private void SetItem(int index)
	{
		// Clamping covers a saved index outside the list. For example, 7 with 5 items becomes 4.
		m_currentItemIndex = Mathf.Clamp(index, 0, FoodItemManager.instance.foodItems.Length - 1);

		Profile.instance.hub.foodSelectionMachine = m_currentItemIndex;

		FoodItemProperties fip = FoodItemManager.instance.foodItems[m_currentItemIndex];
		m_selectButton.isEnabled = fip != null && (m_foodBowl != null && m_foodBowl.foodItem == null) && (fip.isDefault || Profile.instance.foodItems.GetCount(fip.id) > 0);
	}
		#endregion // Private methods
}
