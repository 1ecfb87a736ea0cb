/*
 * Drives the hub's food selection screen. It shows the item that the FoodSelectionMachine
 * currently points at, marks that item among six element widgets, and draws five stat bars scaled
 * against the largest absolute stat of any food item. While the "food-selection-machine" progress
 * gate is closed, it stays in intro mode and shows only instructions. The gate-change handler and
 * OnPreActivation switch between the instruction and detail containers. Update redraws only when
 * the machine's index differs from the one last drawn, and the activation callbacks grow and
 * shrink one container vertically.
 */
using UnityEngine;
using UnityEngine.UI;

using Quarafen;

public class HubFoodItemSelectionDisplay : TeleporterActivatedDisplay
{
	//--------------------------------------
	// Properties
	//--------------------------------------

	//--------------------------------------
	// Members
	//--------------------------------------

	private GameObject  m_animatingContainer        = null;
	private GameObject  m_instructionsContainer     = null;
	private GameObject  m_elementsContainer   = null;
	private GameObject  m_detailsContainer     = null;

	/// <summary>
	/// Found once in OnInit; Update polls its currentItemIndex every frame.
	/// </summary>
	private FoodSelectionMachine m_machine;

	/// <summary>
	/// Index of the item SetItem last drew. It starts at -1 so that the first poll after intro
	/// differs from any valid index and forces a draw.
	/// </summary>
	private int m_displayedItemIndex;

	private Text m_itemTitle;
	private Text m_itemDescription;

	/// <summary>
	/// Each stat has a positive and a negative bar, and SetStatBar shows at most one of the pair,
	/// sized by the stat's magnitude.
	/// </summary>
	private RectTransform m_energyBarPositive;
	private RectTransform m_energyBarNegative;
	private RectTransform m_happinessBarPositive;
	private RectTransform m_happinessBarNegative;
	private RectTransform m_hungerBarPositive;
	private RectTransform m_hungerBarNegative;
	private RectTransform m_healthBarPositive;
	private RectTransform m_healthBarNegative;
	private RectTransform m_weightBarPositive;
	private RectTransform m_weightBarNegative;

	private RectTransform m_elementsGrid;

	private HubFoodItemSelectionDisplayElement[] m_elements;

	/// <summary>
	/// Largest absolute value of any stat across all food items, computed once in OnInit. Every bar
	/// height is BAR_HEIGHT_FULL scaled by a stat's magnitude relative to this value.
	/// </summary>
	private float m_itemMaxValue;

	/// <summary>
	/// True while the food-selection-machine gate is closed; Update does not redraw items in this
	/// mode.
	/// </summary>
	private bool m_intro = false;

	//--------------------------------------
	// Constants
	//--------------------------------------

	private static readonly Vector3 ANIMATION_SCALE_START = new Vector3( 1, 0.0001f, 1 );
	/// <summary>
	/// Container scale at full activation. The start value, squashed to near-zero height, is eased
	/// toward this one.
	/// </summary>
	private static readonly Vector3 ANIMATION_SCALE_END = new Vector3( 1, 1, 1 );

	/// <summary>
	/// Number of element widgets built. Element i is created from food item i, so only items 0 to 5
	/// get a widget that SetItem can mark as selected.
	/// </summary>
	private const int MAX_ELEMENTS = 6;

	/// <summary>
	/// Height of a bar whose stat magnitude equals m_itemMaxValue.
	/// </summary>
	private const float BAR_HEIGHT_FULL = 154f;

	//--------------------------------------
	// Initialization
	//--------------------------------------
	
	protected override void OnInit()
	{
		m_machine = FindObjectOfType<FoodSelectionMachine>( );

		Utils.BindGameObject( ref m_animatingContainer, "AnimatingContainer", transform );
		Utils.BindGameObject( ref m_instructionsContainer, "InstructionsContainer", transform );
		Utils.BindGameObject( ref m_elementsContainer, "ElementsContainer", transform );
		Utils.BindGameObject( ref m_detailsContainer, "DetailsContainer", transform );

		Utils.BindComponent( ref m_itemTitle, "ItemTitle", transform );
		Utils.BindComponent( ref m_itemDescription, "ItemDescription", transform );

		Utils.BindComponent( ref m_energyBarPositive, "EnergyBarPositive", transform );
		Utils.BindComponent( ref m_energyBarNegative, "EnergyBarNegative", transform );
		Utils.BindComponent( ref m_happinessBarPositive, "HappinessBarPositive", transform );
		Utils.BindComponent( ref m_happinessBarNegative, "HappinessBarNegative", transform );
		Utils.BindComponent( ref m_hungerBarPositive, "HungerBarPositive", transform );
		Utils.BindComponent( ref m_hungerBarNegative, "HungerBarNegative", transform );
		Utils.BindComponent( ref m_healthBarPositive, "HealthBarPositive", transform );
		Utils.BindComponent( ref m_healthBarNegative, "HealthBarNegative", transform );
		Utils.BindComponent( ref m_weightBarPositive, "WeightBarPositive", transform );
		Utils.BindComponent( ref m_weightBarNegative, "WeightBarNegative", transform );

		Utils.BindComponent( ref m_elementsGrid, "ElementsGrid", transform );

		m_elements = new HubFoodItemSelectionDisplayElement[ MAX_ELEMENTS ];
		for( int i = 0 ; i < m_elements.Length ; ++i )
		{
			m_elements[ i ] = HubFoodItemSelectionDisplayElement.Create( FoodItemManager.instance.foodItems[ i ], m_elementsGrid.transform );
		}

		// Computed before any SetItem call can happen, since SetStatBar divides by it.
		m_itemMaxValue = GetItemMaxValue( );

		m_displayedItemIndex = -1;
		
		// Intro mode comes from the gate being closed at load time; later changes arrive through
		// OnProgressGateChanged.
		m_intro = !Profile.instance.progressGates.IsOpen( "food-selection-machine" );

		m_alwaysActive = Config.instance.GetValue( "Displays.AlwaysActive" , false );

		// Call base last as manually activating
		base.OnInit();
	}

	public override void OnEnable()
	{
		base.OnEnable();
		// Paired with the removal in OnDisable, so the static event holds this handler only while
		// the display is enabled.
		ProfileProgressGates.OnChanged += OnProgressGateChanged;
	}

	public override void OnDisable()
	{
		base.OnDisable();
		ProfileProgressGates.OnChanged -= OnProgressGateChanged;
	}

	//--------------------------------------
	// Update
	//--------------------------------------
	
	public override void Update()
	{
		base.Update();
		
		// Polls rather than waits for an event. Any change of the machine's index outside intro
		// mode triggers one redraw, after which the two indices match again.
		if( !m_intro && m_machine.currentItemIndex != m_displayedItemIndex )
		{
			SetItem( m_machine.currentItemIndex );
		}
	}
	
	//--------------------------------------
	// Events
	//--------------------------------------

	protected override void OnButtonClicked( string name )
	{
	}

	//--------------------------------------
	// Private
	//--------------------------------------

	private void SetItem( int itemIndex )
	{
		FoodItemProperties item = FoodItemManager.instance.foodItems[ itemIndex ];
		// A null entry leaves m_displayedItemIndex unchanged, so Update calls SetItem again on
		// following frames.
		if( item == null )
		{
			return;
		}

		m_displayedItemIndex = itemIndex;

		for( int i = 0 ; i < m_elements.Length ; ++i )
		{
			// One widget is marked when the index is below MAX_ELEMENTS; a higher index clears
			// them all.
			m_elements[ i ].selected = ( i == m_displayedItemIndex );
		}

		// The item's name and description hold string ids, which are resolved through
		// StringManager.
		m_itemTitle.text = StringManager.instance.GetString( item.name );
		m_itemDescription.text = StringManager.instance.GetString( item.description );

		SetStatBar( item.energy, m_energyBarPositive, m_energyBarNegative );
		SetStatBar( item.happiness, m_happinessBarPositive, m_happinessBarNegative );
		SetStatBar( item.health, m_healthBarPositive, m_healthBarNegative );
		SetStatBar( item.hunger, m_hungerBarPositive, m_hungerBarNegative );
		SetStatBar( item.weight, m_weightBarPositive, m_weightBarNegative );
	}

	/// <summary>
	/// Shows the bar matching the sign of val and hides the other; a value near zero hides both.
	/// Height is BAR_HEIGHT_FULL times the magnitude of val over m_itemMaxValue. With a max of 10,
	/// val 5 gives 77 on the positive bar, and val -5 gives 77 on the negative bar, because the
	/// extra minus keeps the height positive. Only the y size changes; the width is kept.
	/// </summary>
	private void SetStatBar( float val, RectTransform positive, RectTransform negative )
	{
		if( Mathf.Approximately( val, 0f ) )
		{
			positive.gameObject.SetActive( false );
			negative.gameObject.SetActive( false );
		}
		else if( val > 0f )
		{
			positive.gameObject.SetActive( true );
			negative.gameObject.SetActive( false );

			positive.sizeDelta = new Vector2( positive.sizeDelta.x, BAR_HEIGHT_FULL * val / m_itemMaxValue );
		}
		else
		{
			positive.gameObject.SetActive( false );
			negative.gameObject.SetActive( true );

			negative.sizeDelta = new Vector2( negative.sizeDelta.x, -BAR_HEIGHT_FULL * val / m_itemMaxValue );
		}
	}

	/// <summary>
	/// Scans all five stats of every food item and returns the largest magnitude, so the most
	/// extreme stat in the data fills a bar exactly. It starts from 0, so an empty item list yields
	/// 0.
	/// </summary>
	private float GetItemMaxValue()
	{
		float max = 0f;

		foreach( FoodItemProperties prop in FoodItemManager.instance.foodItems )
		{
			max = Mathf.Max( max, Mathf.Abs( prop.energy ) );
			max = Mathf.Max( max, Mathf.Abs( prop.happiness ) );
			max = Mathf.Max( max, Mathf.Abs( prop.hunger ) );
			max = Mathf.Max( max, Mathf.Abs( prop.health ) );
			max = Mathf.Max( max, Mathf.Abs( prop.weight ) );
		}

		return max;
	}

	//--------------------------------------
	// Event Handlers
	//--------------------------------------

	private void OnProgressGateChanged( string gateID, bool open )
	{
		// Ignores other gates and any change arriving before base initialization, since the
		// containers are only bound in OnInit.
		if( gateID == "food-selection-machine" && m_initialized )
		{
			if( open )
			{
				m_intro = false;
				// Draws at once rather than waiting for Update. SetItem also records the index, so
				// Update's comparison then matches.
				SetItem( m_machine.currentItemIndex );
				m_instructionsContainer.SetActive( false );
				m_elementsContainer.SetActive( true );
				m_detailsContainer.SetActive( true );
			}
			else
			{
				m_intro = true ;
				m_instructionsContainer.SetActive( true );
				m_elementsContainer.SetActive( false );
				m_detailsContainer.SetActive( false );
			}
		}
	}

	//--------------------------------------
	// HubMachineActivatedDisplay Methods
	//--------------------------------------
	
	protected override void OnPreActivation()
	{
		// Chooses which content shows before the grow animation starts, using the same layout as
		// the gate handler.
		if( m_intro )
		{
			m_instructionsContainer.SetActive( true );
			m_elementsContainer.SetActive( false );
			m_detailsContainer.SetActive( false );
		}
		else
		{
			m_instructionsContainer.SetActive( false );
			m_elementsContainer.SetActive( true );
			m_detailsContainer.SetActive( true );
		}
		
		m_animatingContainer.transform.localScale = ANIMATION_SCALE_START;

		m_animatingContainer.SetActive( true );
	}
	
	/// <summary>
	/// Snaps to full scale so the end state does not depend on the last eased progress value.
	/// </summary>
	protected override void OnActivated()
	{
		m_animatingContainer.transform.localScale = ANIMATION_SCALE_END;
	}
	
	protected override void OnDeactivated()
	{
		m_animatingContainer.SetActive( false );
	}
	
	protected override void OnActivation( float progress )
	{
		// The progress value drives an in-quadratic ease from the flattened start to full scale;
		// deactivation runs the reverse with an out-quadratic ease.
		m_animatingContainer.transform.localScale = Easing.Apply( ANIMATION_SCALE_START, ANIMATION_SCALE_END, progress, 1.0f, EasingType.IN_QUADRATIC );
	}
	
	protected override void OnDeactivation( float progress )
	{
		m_animatingContainer.transform.localScale = Easing.Apply( ANIMATION_SCALE_END, ANIMATION_SCALE_START, progress, 1.0f, EasingType.OUT_QUADRATIC );
	}
}
