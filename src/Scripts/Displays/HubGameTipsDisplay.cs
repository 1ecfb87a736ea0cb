/*
 * Drives the hub's game tips screen. At init it collects every localized string with the ids
 * GAME_TIP_0000, GAME_TIP_0001 and so on, up to the first missing one. It shuffles them once and
 * shows them in that order through NextTip, wrapping at the end. The "game-tips-machine" progress
 * gate decides whether the tip content or the instructions container shows, and activation scales
 * one container vertically in and out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Quarafen;

public class HubGameTipsDisplay : TeleporterActivatedDisplay
{
	//--------------------------------------
	// Properties
	//--------------------------------------
	
	//--------------------------------------
	// Members
	//--------------------------------------
	
	private Text						m_gameTipText		= null;
	
	/// <summary>
	/// Shuffled tip texts; the order is fixed after OnInit.
	/// </summary>
	private	List<string>				m_tips				= null;
	/// <summary>
	/// Index of the tip NextTip will show next, not the one currently on screen.
	/// </summary>
	private int							m_currentTipIndex	= 0;
	
	private GameObject					m_animatingContainer = null;
	private GameObject					m_activeContainer = null;
	private GameObject					m_instructionsContainer = null;

	//--------------------------------------
	// Constants
	//--------------------------------------

	private const string TIP_STRING_ID_FORMAT = "GAME_TIP_{0:0000}";

	private static readonly Vector3 ANIMATION_SCALE_START = new Vector3( 1, 0.0001f, 1 );
	private static readonly Vector3 ANIMATION_SCALE_END = new Vector3( 1, 1, 1 );

	//--------------------------------------
	// Initialization
	//--------------------------------------
	
	protected override void OnInit()
	{
		Utils.BindGameObject( ref m_animatingContainer, "AnimatingContainer", transform );
		Utils.BindGameObject( ref m_activeContainer, "ActiveContainer", transform );
		Utils.BindGameObject( ref m_instructionsContainer, "InstructionsContainer", transform );

		Utils.BindComponent( ref m_gameTipText, "GameTipText", transform );
		
		m_tips = new List<string>( );

		int tipIndex = 0;
		string tipString = string.Empty;
		// Stops at the first id that yields a null or empty string, so tips must be numbered
		// without gaps from 0000. For example, with ids 0000 to 0002 present, the loop reads 0003,
		// finds nothing and keeps three tips.
		while( true )
		{
			tipString = StringManager.instance.GetString( string.Format( TIP_STRING_ID_FORMAT, tipIndex++ ) );
			if( !string.IsNullOrEmpty( tipString ) )
			{
				m_tips.Add( tipString );
			}
			else
			{
				break;
			}
		}

		Utils.Shuffle( m_tips );

		// Puts the first shuffled tip on screen before any activation.
		NextTip( );

		m_alwaysActive = Config.instance.GetValue( "Displays.AlwaysActive" , false );

		// Call base last as manually activating
		base.OnInit();
	}

	//--------------------------------------
	// Public
	//--------------------------------------
	
	public void NextTip( )
	{
		// Only switches to the tip view when the gate is open. It never switches back to
		// instructions; OnPreActivation handles that case.
		if( Profile.instance.progressGates.IsOpen( "game-tips-machine" ) )
		{
			m_activeContainer.SetActive( true );
			m_instructionsContainer.SetActive( false );
		}

		m_gameTipText.text = m_tips[ m_currentTipIndex ];
		// Advances with wraparound: with three tips, the shown indices run 0, 1, 2, 0.
		m_currentTipIndex = ( m_currentTipIndex + 1 ) % m_tips.Count;
	}

	//--------------------------------------
	// HubMachineActivatedDisplay Methods
	//--------------------------------------

	protected override void OnButtonClicked( string name )
	{
	}
	
	protected override void OnPreActivation()
	{
		// The gate is re-read on every activation, since this class has no gate-change
		// subscription.
		if( Profile.instance.progressGates.IsOpen( "game-tips-machine" ) )
		{
			m_activeContainer.SetActive( true );
			m_instructionsContainer.SetActive( false );
		}
		else
		{
			m_activeContainer.SetActive( false );
			m_instructionsContainer.SetActive( true );
		}

		m_animatingContainer.transform.localScale = ANIMATION_SCALE_START;

		m_animatingContainer.SetActive( true );
    }
	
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
		m_animatingContainer.transform.localScale = Easing.Apply( ANIMATION_SCALE_START, ANIMATION_SCALE_END, progress, 1.0f, EasingType.IN_QUADRATIC );
	}
	
	protected override void OnDeactivation( float progress )
	{
		m_animatingContainer.transform.localScale = Easing.Apply( ANIMATION_SCALE_END, ANIMATION_SCALE_START, progress, 1.0f, EasingType.OUT_QUADRATIC );
	}
}
