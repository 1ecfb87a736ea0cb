/*
 * Drives the hub's stats display, which only scales one container in on activation and out on
 * deactivation. Once the "stats-machine" progress gate is open, the whole GameObject is switched
 * off. That happens either straight away at init or after the next deactivation ends, so an active
 * display stays visible until its closing animation finishes.
 */
using UnityEngine;
using UnityEngine.UI;

using Quarafen;

public class HubStatsDisplay : TeleporterActivatedDisplay
{
	//--------------------------------------
	// Properties
	//--------------------------------------
	
	//--------------------------------------
	// Members
	//--------------------------------------
	
	private GameObject	m_animatingContainer	= null;
	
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

		// A gate already open at load hides the display before it is ever activated.
		if( Profile.instance.progressGates.IsOpen( "stats-machine" ) )
		{
			gameObject.SetActive( false );
		}

		m_alwaysActive = Config.instance.GetValue( "Displays.AlwaysActive" , false );

		// Call base last as manually activating
		base.OnInit();
	}
	
	//--------------------------------------
	// Public
	//--------------------------------------
	
	//--------------------------------------
	// HubMachineActivatedDisplay Methods
	//--------------------------------------

	protected override void OnButtonClicked( string name )
	{
	}
	
	protected override void OnPreActivation()
	{
		m_animatingContainer.transform.localScale = ANIMATION_SCALE_START;
		
		m_animatingContainer.SetActive( true );
    }
	
	protected override void OnActivated()
    {
		// Snaps to full scale so the end state does not depend on the last eased progress value.
		m_animatingContainer.transform.localScale = ANIMATION_SCALE_END;
    }
	
	protected override void OnDeactivated()
	{
		m_animatingContainer.SetActive( false );

		// Checked after the container is hidden, so a gate that opened while the display was
		// active takes effect only once it has closed.
		if( Profile.instance.progressGates.IsOpen( "stats-machine" ) )
		{
			gameObject.SetActive( false );
		}
	}

	protected override void OnActivation( float progress )
	{
		// Eased in with a quadratic curve from a near-flat y scale to full size; OnDeactivation
		// runs the reverse.
		m_animatingContainer.transform.localScale = Easing.Apply( ANIMATION_SCALE_START, ANIMATION_SCALE_END, progress, 1.0f, EasingType.IN_QUADRATIC );
	}
	
	protected override void OnDeactivation( float progress )
	{
		m_animatingContainer.transform.localScale = Easing.Apply( ANIMATION_SCALE_END, ANIMATION_SCALE_START, progress, 1.0f, EasingType.OUT_QUADRATIC );
	}
}
