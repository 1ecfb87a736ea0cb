/*
 * Drives the battle arena's tug-of-war bar between the player's pet and the enemy, showing each
 * side's rounded power. While enabled it listens to BattlePet.OnAdvancing, turns the advancing
 * pet's position into a signed fraction of the configured position count, and eases the bar there
 * over 1.25 seconds in Update. If the "battle-arena" progress gate is closed at init, it shows
 * only the instructions and ignores advances. The two sliders are driven together so they always
 * sum to 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleArenaProgressDisplay : Display
{
    /// <summary>
    /// INTRO shows only the instructions and ignores advances. IDLE shows both sides and the bar.
    /// ANIMATING eases the bar and returns to IDLE when the animation ends.
    /// </summary>
    private enum State {
        INTRO,
        IDLE,
        ANIMATING
    }

    // Constants
    //-------------------------------------------------------------------------
    private const float ANIMATION_DURATION = 1.25f;

    // Data
    //-------------------------------------------------------------------------
    private State m_state;
    /// <summary>
    /// Seconds since the last SetState call, which resets it. It serves as elapsed time for the
    /// easing.
    /// </summary>
    private float m_timer;

    // UI
    //-------------------------------------------------------------------------
    private GameObject m_petContainer;
    private GameObject m_enemyContainer;
    private GameObject m_progressContainer;
    private GameObject m_instructionsContainer;

    private Text       m_petPowerValue;
    private Text       m_enemyPowerValue;

    private Slider     m_petProgressSlider;
    private Slider     m_enemyProgressSlider;

    private Image      m_hitIcon;

    /// <summary>
    /// Read from config, defaulting to 0. A pet at this position moves the bar fully to one end.
    /// </summary>
    private int        m_totalPositions;
    /// <summary>
    /// Signed bar value in [-1, 1], positive toward the player's side, as last set by SetProgress.
    /// It is the start point for the next animation.
    /// </summary>
    private float      m_currentProgress;

    /// <summary>
    /// Endpoints of the animation currently running, captured by Animate.
    /// </summary>
    private float      m_progressStart;
    private float      m_progressEnd;

    protected override void OnInit() {
        Utils.BindGameObject( ref m_petContainer,             "PetContainer",             transform );
        Utils.BindGameObject( ref m_enemyContainer,           "EnemyContainer",           transform );
        Utils.BindGameObject( ref m_progressContainer,        "ProgressContainer",        transform );
        Utils.BindGameObject( ref m_instructionsContainer,    "InstructionsContainer",    transform );
        Utils.BindComponent<Text>  ( ref m_petPowerValue,          "PetPowerValue",            transform );
        Utils.BindComponent<Text>  ( ref m_enemyPowerValue,        "EnemyPowerValue",          transform );
        Utils.BindComponent<Slider>( ref m_petProgressSlider,      "PetProgressSlider",        transform );
        Utils.BindComponent<Slider>( ref m_enemyProgressSlider,    "EnemyProgressSlider",      transform );
        Utils.BindComponent<Image> ( ref m_hitIcon,                "HitIcon",                  transform );
        // Initial
        m_petPowerValue.text    = string.Format( StringManager.instance.GetString( "BATTLE_ARENA_PROGRESS_SCREEN_POWER_FORMAT" ), Mathf.RoundToInt( Profile.instance.pet.power ) );
        m_enemyPowerValue.text  = string.Format( StringManager.instance.GetString( "BATTLE_ARENA_PROGRESS_SCREEN_POWER_FORMAT" ), Mathf.RoundToInt( Profile.instance.battle.enemyPower ) );
        m_totalPositions        = Config.instance.GetValue<int>( "Battle.PositionCount", 0 );

        // Starts centred: each slider at 0.5.
        SetProgress( 0.0f );

        m_hitIcon.gameObject.SetActive( false );
        if ( !Profile.instance.progressGates.IsOpen( "battle-arena" ) ) {
            SetState( State.INTRO );

        } else {
            SetState( State.IDLE );
        }
    }


    //--------------------------------------------------------------------------
    protected override
    void OnButtonClicked( string name ) {
    }

    //--------------------------------------------------------------------------
    private void Update() {
        // Accumulates in every state, but only ANIMATING reads it.
        m_timer += Time.deltaTime;
        switch ( m_state ) {
        case State.IDLE:
            break;
        case State.ANIMATING:
            // Animate pet
            SetProgress( Easing.Apply( m_progressStart, m_progressEnd, m_timer, ANIMATION_DURATION, EasingType.IN_OUT_CUBIC ));
            if ( m_timer >= ANIMATION_DURATION ) {
                // Snaps to the exact target on the last frame, whatever the final eased sample
                // was.
                SetProgress( m_progressEnd );
                SetState( State.IDLE );
            }
            break;
        default:
            break;
        }
    }

    //--------------------------------------------------------------------------
    private void OnEnable() {
        // Paired with the unsubscribe in OnDisable, so a disabled display receives no advances.
        BattlePet.OnAdvancing += OnPetAdvanced;
    }

    //--------------------------------------------------------------------------
    private void OnDisable() {
        BattlePet.OnAdvancing -= OnPetAdvanced;
    }

    //--------------------------------------------------------------------------
    private 
    void OnPetAdvanced( BattlePet pet ) {
        // Enemy positions are negated so they pull the bar the other way. With 10 positions, a
        // player pet at 3 gives 0.3 and an enemy pet at 3 gives -0.3.
        int position = (pet.side == Side.PLAYER) ? pet.position : -pet.position;
        Animate( (float) position / (float)m_totalPositions );
    }

    //--------------------------------------------------------------------------
    private 
    void Animate( float targetValue ) {
        if ( m_state == State.INTRO ) { 
            return;
        }

        // Starts from the value currently shown, so a new advance mid-animation continues from
        // where the bar is instead of jumping. SetState also restarts the timer.
        m_progressStart = m_currentProgress;
        m_progressEnd   = targetValue;
        SetState( State.ANIMATING );
    }

    //--------------------------------------------------------------------------
    private 
    void SetProgress( float progress ) {
        progress = Mathf.Clamp( progress, -1.0f, 1.0f );
        m_currentProgress = progress;

        // Maps [-1, 1] to [0, 1]. For example, -0.3 becomes 0.35 for the pet slider and 0.65 for
        // the enemy slider.
        progress = progress / 2.0f + 0.5f;
        m_petProgressSlider.value   = progress;
        m_enemyProgressSlider.value = 1.0f - progress;
    }

    //--------------------------------------------------------------------------
    private 
    void SetState( State state ) {
        m_state         = state;
        // Each state change restarts the timer, which ANIMATING relies on.
        m_timer         = 0;

        switch ( m_state ) {
        case State.INTRO:
            m_petContainer.SetActive( false );
            m_enemyContainer.SetActive( false );
            m_progressContainer.SetActive( false );
            m_instructionsContainer.SetActive( true );
            break;
        case State.IDLE:
            m_petContainer.SetActive( true );
            m_enemyContainer.SetActive( true );
            m_progressContainer.SetActive( true );
            m_instructionsContainer.SetActive( false );
            break;
        // Visibility is left as IDLE set it.
        case State.ANIMATING:
            break;
        default:
            break;
        }
    }
}
