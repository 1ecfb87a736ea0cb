/*
 * Runs the hub's battle machine screen, which grows open and shrinks closed through activation
 * callbacks that scale a container vertically. Before activation it picks a mode from the
 * "battle-machine" progress gate and the profile's battle date and result. INTRO shows
 * instructions while the gate is closed. READY applies once the battle date has passed. WON or
 * LOST show a countdown to that date. After init, Update calls Refresh every frame to redraw the
 * pet's power and the countdown, switching to READY when the date arrives. Gate changes heard
 * through ProfileProgressGates.OnChanged re-run the same mode choice while enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class HubBattleDisplay : TeleporterActivatedDisplay {
    /// <summary>
    /// WON and LOST differ only in their title. Both show the countdown instead of the ready
    /// caption.
    /// </summary>
    private enum Mode {
        INTRO,
        READY,
        WON,
        LOST,
    }

    // Constants
    //-------------------------------------------------------------------------
    private static readonly Vector3 ANIMATION_SCALE_START = new Vector3( 1, 0.0001f, 1 );
    private static readonly Vector3 ANIMATION_SCALE_END   = new Vector3( 1, 1,       1 );

    // UI
    //-------------------------------------------------------------------------
    private Mode        m_mode;
    private GameObject  m_animatingContainer;
    private GameObject  m_activeContainer;
    private GameObject  m_instructionsContainer;
    private Text        m_titleText;
    private Text        m_petPowerValue;
    private Text        m_enemyPowerValue;
    private Text        m_timerText;
    private Text        m_readyCaption;

    //--------------------------------------------------------------------------
    protected override void OnInit() {
        Utils.BindGameObject(ref m_animatingContainer,      "AnimatingContainer",       transform );
        Utils.BindGameObject(ref m_activeContainer,         "ActiveContainer",          transform );
        Utils.BindGameObject(ref m_instructionsContainer,   "InstructionsContainer",    transform );
        Utils.BindComponent<Text>( ref m_titleText,         "TitleText",                transform );
        Utils.BindComponent<Text>( ref m_enemyPowerValue,   "EnemyPowerValue",          transform );
        Utils.BindComponent<Text>( ref m_petPowerValue,     "PetPowerValue",            transform );
        Utils.BindComponent<Text>( ref m_timerText,         "TimerText",                transform );
        Utils.BindComponent<Text>( ref m_readyCaption,      "ReadyCaption",             transform );
        // Read from config, defaulting to false, and assigned before base.OnInit runs.
        m_alwaysActive = Config.instance.GetValue<bool>( "Displays.AlwaysActive", false );
        base.OnInit();
    }

    //--------------------------------------------------------------------------
    public override 
    void OnEnable() {
        // The base handler runs first, then the gate listener is added. OnDisable removes it in
        // the same order.
        base.OnEnable();
        ProfileProgressGates.OnChanged += OnProgressGateChanged;
    }

    //--------------------------------------------------------------------------
    public override 
    void OnDisable() {
        base.OnDisable();
        ProfileProgressGates.OnChanged -= OnProgressGateChanged;
    }

    //--------------------------------------------------------------------------
    public override 
    void Update() {
        base.Update();
        // Refresh uses the bound fields, so nothing is drawn until initialization has finished.
        if ( !m_initialized ) { 
            return;
        }
        Refresh();
    }

    //--------------------------------------------------------------------------
    protected override 
    void OnButtonClicked( string name ) {
    }

    //--------------------------------------------------------------------------
    private 
    void Refresh() {
        // INTRO has no case, so nothing is refreshed per frame in that mode.
        switch ( m_mode ) {
        case Mode.READY:
            // Pet power is redrawn every frame, so its changes show live. Enemy power is only set
            // in SetMode.
            m_petPowerValue.text    = string.Format( StringManager.instance.GetString( "HUB_BATTLE_SCREEN_POWER_FORMAT" ), Mathf.RoundToInt( Profile.instance.pet.power ) );
            break;
        case Mode.WON:
        case Mode.LOST:
            m_petPowerValue.text    = string.Format( StringManager.instance.GetString( "HUB_BATTLE_SCREEN_POWER_FORMAT" ), Mathf.RoundToInt( Profile.instance.pet.power ) );
            // Once the battle date is reached, the countdown ends and the screen switches to
            // READY.
            if ( DateTime.UtcNow >= Profile.instance.battle.date ) {
                SetMode( Mode.READY );
            } else {
                TimeSpan ts = Profile.instance.battle.date - DateTime.UtcNow;
                // Days are folded into hours. For example, 1 day 2 h 5 m 9 s gives 26, 5, 9 for
                // the format.
                m_timerText.text = string.Format( StringManager.instance.GetString( "HUB_BATTLE_SCREEN_TIMER_FORMAT" ), ts.Days * 24 + ts.Hours, ts.Minutes, ts.Seconds );
            }
            break;
        }
    }

    //--------------------------------------------------------------------------
    private  void SetMode( Mode mode ) {
        // The mode is stored before the switch. The Refresh at the end then acts on the new mode.
        m_mode = mode;
        switch ( m_mode) {
        case Mode.INTRO:
            m_instructionsContainer.SetActive( true );
            m_activeContainer.SetActive( false );
            m_titleText.text = StringManager.instance.GetString( "HUB_BATTLE_SCREEN_INTRO_TITLE" );
            break;
        case Mode.READY:
            m_instructionsContainer.SetActive( false );
            m_activeContainer.SetActive( true );
            m_titleText.text = StringManager.instance.GetString( "HUB_BATTLE_SCREEN_READY_TITLE" );
            // READY shows the caption instead of the timer. WON and LOST do the reverse.
            m_timerText.gameObject.SetActive( false );
            m_readyCaption.gameObject.SetActive( true );
            m_enemyPowerValue.text = string.Format( StringManager.instance.GetString( "HUB_BATTLE_SCREEN_POWER_FORMAT" ), Mathf.RoundToInt( Profile.instance.battle.enemyPower ) );
            break;
        case Mode.WON:
            m_instructionsContainer.SetActive( false );
            m_activeContainer.SetActive( true );
            m_titleText.text = StringManager.instance.GetString( "HUB_BATTLE_SCREEN_WON_TITLE" );
            m_timerText.gameObject.SetActive( true );
            m_readyCaption.gameObject.SetActive( false );
            m_enemyPowerValue.text = string.Format( StringManager.instance.GetString( "HUB_BATTLE_SCREEN_POWER_FORMAT" ), Mathf.RoundToInt( Profile.instance.battle.enemyPower ) );
            break;
        case Mode.LOST:
            m_instructionsContainer.SetActive( false );
            m_activeContainer.SetActive( true );
            m_titleText.text = StringManager.instance.GetString( "HUB_BATTLE_SCREEN_LOST_TITLE" );
            m_timerText.gameObject.SetActive( true );
            m_readyCaption.gameObject.SetActive( false );
            m_enemyPowerValue.text = string.Format( StringManager.instance.GetString( "HUB_BATTLE_SCREEN_POWER_FORMAT" ), Mathf.RoundToInt( Profile.instance.battle.enemyPower ) );
            break;
        }
        // An immediate Refresh fills the timer. It also flips an already-expired WON or LOST to
        // READY in the same call, and READY's Refresh does not call SetMode again.
        Refresh();
    }

    //--------------------------------------------------------------------------
    private 
    void OnProgressGateChanged( string gateID, bool open ) {
        // Only the battle-machine gate matters, and only after init, since SetMode writes to bound
        // fields.
        if ( gateID == "battle-machine" && m_initialized ) {
            // This should happen only when the room is visible.
            if ( open ) {
                if ( DateTime.UtcNow >= Profile.instance.battle.date ) {
                    SetMode( Mode.READY );
                } else {
                    // Before the battle date, the stored result of the last battle selects the
                    // mode.
                    SetMode( Profile.instance.battle.victory ? Mode.WON : Mode.LOST );
                }
            } else {
                SetMode( Mode.INTRO );   // Just in case
            }
        }
    }

    //--------------------------------------------------------------------------
    protected override 
    void OnPreActivation() {
        // The same choice as in OnProgressGateChanged: a closed gate gives INTRO, a reached date
        // gives READY, and otherwise the last result decides.
        if ( !Profile.instance.progressGates.IsOpen( "battle-machine" ) ) {
            SetMode( Mode.INTRO );
        } else if ( DateTime.UtcNow >= Profile.instance.battle.date ) {
            SetMode( Mode.READY );
        } else { 
            SetMode( Profile.instance.battle.victory ? Mode.WON : Mode.LOST );
        }
        // The container starts flattened and visible. OnActivation then scales it by progress, and
        // OnActivated sets the final scale.
        m_animatingContainer.transform.localScale = ANIMATION_SCALE_START;
        m_animatingContainer.SetActive( true );
    }

    //--------------------------------------------------------------------------
    protected override 
    void OnActivated() {
        m_animatingContainer.transform.localScale = ANIMATION_SCALE_END;
    }

    //--------------------------------------------------------------------------
    protected override 
    void OnDeactivated() {
        // The container is hidden after deactivation and shown again by the next OnPreActivation.
        m_animatingContainer.SetActive( false );
    }

    //--------------------------------------------------------------------------
    protected override 
    void OnActivation( float progress ) {
        // Duration 1.0 is passed, so progress acts directly as the fraction of the way open,
        // easing in quadratically.
        m_animatingContainer.transform.localScale = Easing.Apply( ANIMATION_SCALE_START, ANIMATION_SCALE_END, progress, 1.0f, EasingType.IN_QUADRATIC );
    }

    //--------------------------------------------------------------------------
    protected override 
    void OnDeactivation( float progress ) {
        // The reverse of OnActivation, from full height back to nearly flat, easing out.
        m_animatingContainer.transform.localScale = Easing.Apply( ANIMATION_SCALE_END, ANIMATION_SCALE_START, progress, 1.0f, EasingType.OUT_QUADRATIC );
    }
}
