/*
 * Runs a display through a timed show/hide state machine that is driven by unscaled time. Activate
 * and Deactivate store the phase durations and pick a starting state. SetActivationState resets
 * the shared timer, switches interactability and fires the entry hooks. Update then moves through
 * the delay and animation phases, passing 0–1 progress to subclass hooks. Displays flagged
 * always-active go straight to ACTIVE at init and ignore both calls.
 */
using UnityEngine;

public abstract class ActivatedDisplay : Display {
    /// <summary>
    /// Without immediate calls the states follow INACTIVE, PRE_ACTIVATION_DELAY, ACTIVATING,
    /// ACTIVE, PRE_DEACTIVATION_DELAY, DEACTIVATING and back to INACTIVE; immediate calls jump
    /// straight to ACTIVE or INACTIVE.
    /// </summary>
    protected enum ActivationState {
        INACTIVE,
        PRE_ACTIVATION_DELAY,
        ACTIVATING,
        ACTIVE,
        PRE_DEACTIVATION_DELAY,
        DEACTIVATING
    }

    // Constants
    //-------------------------------------------------------------------------
    protected const string                ACTIVATION_SOUND_ID = "screen-turn-on";
    protected const string                DEACTIVATION_SOUND_ID = "";

    // Data
    //-------------------------------------------------------------------------
    protected ActivationState             m_activationState;
    /// <summary>
    /// Seconds spent in the current state; SetActivationState resets it to zero, so each phase
    /// measures its own duration from zero.
    /// </summary>
    protected float                       m_activationTimer;
    protected float                       m_preActivationDelayDuration;
    protected float                       m_activatingDuration;
    protected float                       m_preDeactivationDelayDuration;
    protected float                       m_deactivatingDuration;
    /// <summary>
    /// When true, Activate and Deactivate return at once and OnInit goes straight to ACTIVE.
    /// </summary>
    protected bool                        m_alwaysActive;

    //--------------------------------------------------------------------------
    // Public Methods
    protected override 
    void OnInit() {
        // OnPreActivation is called here by hand because jumping directly to ACTIVE skips the
        // PRE_ACTIVATION_DELAY entry that normally fires it.
        if ( m_alwaysActive ) {
            OnPreActivation();
            SetActivationState( ActivationState.ACTIVE );
        } else {
            SetActivationState( ActivationState.INACTIVE );
        }
    }

    //--------------------------------------------------------------------------
    public virtual 
    void Update() {
        // Unscaled time keeps transitions running when Time.timeScale is slowed or zero.
        m_activationTimer += Time.unscaledDeltaTime;
        switch ( m_activationState ) {
        case ActivationState.INACTIVE:
            break;
        case ActivationState.PRE_ACTIVATION_DELAY:
            if ( m_activationTimer >= m_preActivationDelayDuration ) {
                SetActivationState( ActivationState.ACTIVATING );
            }
            break;
        case ActivationState.ACTIVATING:
            // Progress is the timer over the duration, clamped to 0..1; e.g. 0.15s into a 0.3s
            // animation gives 0.5. A zero or negative duration reports 1 instead of dividing, and
            // the same frame moves to ACTIVE. The hook runs before the completion check, so the
            // frame that ends the phase always reports 1 first.
            OnActivation( m_activatingDuration > 0 ? Mathf.Clamp01( m_activationTimer / m_activatingDuration ) : 1.0f );
            if ( m_activationTimer >= m_activatingDuration ) {
                SetActivationState( ActivationState.ACTIVE );
            }
            break;
        case ActivationState.ACTIVE:
            break;
        case ActivationState.PRE_DEACTIVATION_DELAY:
            if ( m_activationTimer >= m_preDeactivationDelayDuration ) {
                SetActivationState( ActivationState.DEACTIVATING );
            }
            break;
        case ActivationState.DEACTIVATING:
            // Mirrors ACTIVATING, with progress running from 0 to 1 as the display hides.
            OnDeactivation( m_deactivatingDuration > 0 ? Mathf.Clamp01( m_activationTimer / m_deactivatingDuration) : 1.0f );
            if ( m_activationTimer >= m_deactivatingDuration ) {
                SetActivationState( ActivationState.INACTIVE );
            }
            break;
        default:
            break;
        }
    }

    //--------------------------------------------------------------------------
    public virtual 
    void Activate( bool immediately = false, float delayDuration = 0.4f, float animationDuration = 0.3f ) {
        if ( m_alwaysActive ) {
            return;
        }
        // Durations are stored per call, so each activation can use its own timing; the defaults
        // give a 0.4s delay, then a 0.3s animation.
        m_preActivationDelayDuration = delayDuration;
        m_activatingDuration         = animationDuration;
        if ( immediately ) {
            // Same reason as in OnInit: the immediate path never enters PRE_ACTIVATION_DELAY.
            OnPreActivation();
        }
        SetActivationState ( immediately ?  ActivationState.ACTIVE : ActivationState.PRE_ACTIVATION_DELAY );
    }

    //--------------------------------------------------------------------------
    public virtual 
    void Deactivate( bool immediately = false, float delayDuration = 0.4f, float animationDuration = 0.3f ) {
        if ( m_alwaysActive ) {
            return;
        }
        m_preDeactivationDelayDuration = delayDuration;
        m_deactivatingDuration         = animationDuration;
        // The immediate path goes to INACTIVE without the PRE_DEACTIVATION_DELAY entry, so
        // OnPreDeactivation is not called on it.
        SetActivationState ( immediately ? ActivationState.INACTIVE : ActivationState.PRE_DEACTIVATION_DELAY );
    }


    public bool isActive {
        get {
            return m_activationState == ActivationState.ACTIVE;
        }
    }

    /// <summary>
    /// True in any of the four transitional states, including the delay phases where nothing is
    /// moving yet.
    /// </summary>
    public bool animating {
        get {
            return m_activationState != ActivationState.ACTIVE && m_activationState != ActivationState.INACTIVE;
        }
    }


    //--------------------------------------------------------------------------
    // Protected Methods
    protected virtual 
    void OnPreActivation() { }

    //--------------------------------------------------------------------------
    protected virtual 
    void OnPreDeactivation() { }

    //--------------------------------------------------------------------------
    protected virtual 
    void OnActivated() { }

    //--------------------------------------------------------------------------
    protected virtual 
    void OnDeactivated() { }

    //--------------------------------------------------------------------------
    protected virtual 
    void OnActivation( float progress ) { }

    //--------------------------------------------------------------------------
    protected virtual 
    void OnDeactivation( float progress ) { }

    //--------------------------------------------------------------------------
    // Private Methods
    private 
    void SetActivationState ( ActivationState state ) {
        m_activationState = state;
        // This reset is what lets each state in Update compare the timer against its own duration.
        m_activationTimer = 0;
        switch ( m_activationState ) {
        case ActivationState.INACTIVE:
            // The interactable setter in Display pushes this flag to every child GazeTarget.
            interactable = false;
            OnDeactivated();
            break;
        case ActivationState.PRE_ACTIVATION_DELAY:
            // Fires at the start of the delay, before any animation, so subclasses can prepare
            // their content.
            OnPreActivation();
            break;
        case ActivationState.ACTIVATING:
            SoundEffectManager.instance.Play( ACTIVATION_SOUND_ID, transform.position, transform );
            break;
        case ActivationState.ACTIVE:
            interactable = true;
            OnActivated();
            break;
        case ActivationState.PRE_DEACTIVATION_DELAY:
            OnPreDeactivation();
            // Interaction is cut as soon as hiding begins, whereas ACTIVE turns it on only after
            // the activation animation has finished.
            interactable = false;
            break;
        case ActivationState.DEACTIVATING:
            SoundEffectManager.instance.Play( DEACTIVATION_SOUND_ID, transform.position, transform );
            break;
        default:
            break;
        }
    }
}
