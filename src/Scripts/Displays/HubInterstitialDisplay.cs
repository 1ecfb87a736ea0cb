/*
 * Drives the hub display for the interstitial video machine. It looks up the InterstitialPlacement
 * on the object named "HubInterstitial". Once the "interstitial-machine" gate is open, it shows an
 * active container while that placement reports a ready video and an inactive one otherwise; while
 * the gate is closed it shows only instructions. Update re-evaluates readiness each frame, the
 * gate-change handler and OnPreActivation set the layout when the gate or activation state
 * changes, and the activation callbacks grow and shrink one container vertically.
 */
using UnityEngine;
using UnityEngine.UI;

using Quarafen;
using Quarafen.Interface;

public class HubInterstitialDisplay : TeleporterActivatedDisplay
{
	//--------------------------------------
	// Properties
	//--------------------------------------
	
	//--------------------------------------
	// Members
	//--------------------------------------
	
	private GameObject					m_animatingContainer = null;
	private GameObject					m_activeContainer = null;
	private GameObject					m_inactiveContainer = null;
	private GameObject					m_instructionsContainer = null;
	/// <summary>
	/// True while the interstitial-machine gate is closed; it suppresses the per-frame readiness
	/// check.
	/// </summary>
	private bool						m_intro = false ;
	private InterstitialPlacement		m_interstitialPlacementControl = null;
	
	//--------------------------------------
	// Constants
	//--------------------------------------
	
	private static readonly Vector3 ANIMATION_SCALE_START = new Vector3( 1, 0.0001f, 1 );
	private static readonly Vector3 ANIMATION_SCALE_END = new Vector3( 1, 1, 1 );
	
	//--------------------------------------
	// Initialization
	//--------------------------------------
	
	protected override void OnInit()
	{
		Utils.BindGameObject( ref m_animatingContainer, "AnimatingContainer", transform );
		Utils.BindGameObject( ref m_activeContainer, "ActiveContainer", transform );
		Utils.BindGameObject( ref m_inactiveContainer, "InactiveContainer", transform );
		Utils.BindGameObject( ref m_instructionsContainer, "InstructionsContainer", transform );
		
		// Located by object name once, at init.
		m_interstitialPlacementControl = GameObject.Find("HubInterstitial").GetComponent<InterstitialPlacement>();
		m_intro = !Profile.instance.progressGates.IsOpen( "interstitial-machine" );
		m_alwaysActive = Config.instance.GetValue( "Displays.AlwaysActive" , false );
		
		// Call base last as manually activating
		base.OnInit();
	}

	public override void OnEnable()
	{
		base.OnEnable();
		// Paired with the removal in OnDisable. While enabled, gate changes switch the layout at
		// once through OnProgressGateChanged.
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
		
		// The containers are bound only in OnInit, so nothing is toggled before base
		// initialization finishes.
		if( !m_initialized )
		{
			return;
		}
		
		if( !m_intro )
		{
			// The two conditions are complements, so exactly one of the active and inactive
			// containers shows; a missing placement counts as not ready.
			m_activeContainer.SetActive( m_interstitialPlacementControl != null && m_interstitialPlacementControl.VideoIsReady == true );
			m_inactiveContainer.SetActive( m_interstitialPlacementControl == null || m_interstitialPlacementControl.VideoIsReady == false );
		}
	}
	
	//--------------------------------------
	// Public
	//--------------------------------------

	protected override void OnButtonClicked( string name )
	{
	}
	
	//--------------------------------------
	// Event Handlers
	//--------------------------------------

	private void OnProgressGateChanged( string gateID, bool open )
	{
		// Same gate id as the one read at init; other gates are ignored.
		if( gateID == "interstitial-machine" && m_initialized )
		{
			if( open )
			{
				m_intro = false;
				m_instructionsContainer.SetActive( false );
				// Repeats Update's readiness logic so the correct container shows without waiting
				// a frame.
				m_activeContainer.SetActive( m_interstitialPlacementControl != null && m_interstitialPlacementControl.VideoIsReady == true );
				m_inactiveContainer.SetActive( m_interstitialPlacementControl == null || m_interstitialPlacementControl.VideoIsReady == false );
			}
			else
			{
				m_intro = true ;
				// Closing the gate returns to intro mode and hides both video containers.
				m_instructionsContainer.SetActive( true );
				m_activeContainer.SetActive( false );
				m_inactiveContainer.SetActive( false );
			}
		}
	}

	//--------------------------------------
	// HubMachineActivatedDisplay Methods
	//--------------------------------------
	
	protected override void OnPreActivation()
	{
		// Sets the layout before the container is made visible and grown, so the first animated
		// frame already shows the right content.
		if( m_intro )
		{
			m_instructionsContainer.SetActive( true );
			m_activeContainer.SetActive( false );
			m_inactiveContainer.SetActive( false );
		}
		else
		{
			m_instructionsContainer.SetActive( false );
			m_activeContainer.SetActive( m_interstitialPlacementControl != null && m_interstitialPlacementControl.VideoIsReady == true );
			m_inactiveContainer.SetActive( m_interstitialPlacementControl == null || m_interstitialPlacementControl.VideoIsReady == false );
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
		// The progress value drives an in-quadratic ease from a near-flat y scale to full size;
		// OnDeactivation runs the reverse with an out-quadratic ease.
		m_animatingContainer.transform.localScale = Easing.Apply( ANIMATION_SCALE_START, ANIMATION_SCALE_END, progress, 1.0f, EasingType.IN_QUADRATIC );
	}
	
	protected override void OnDeactivation( float progress )
	{
		m_animatingContainer.transform.localScale = Easing.Apply( ANIMATION_SCALE_END, ANIMATION_SCALE_START, progress, 1.0f, EasingType.OUT_QUADRATIC );
	}
}
