/*
 * A gaze-driven push button whose visual is animated by a small state machine stepped once per
 * frame. Gaze entry lights an idle button, and gaze submit starts a press that eases the visual
 * toward m_pressAnimationOffset. When the press completes, onSelected fires; the button stays
 * pressed until gaze leaves, then eases back to idle. Every state change goes through SetState,
 * which zeroes the shared timer that Update feeds to the easing and pulse curves. Disabling while
 * a press is under way is deferred through m_shouldDisable so the animation can finish first.
 */
using UnityEngine;

public class PhysicalButton : GazeTarget
{
    public delegate void SelectedEventHandler(PhysicalButton button);

    [Tooltip("Does the button support repeating pressed?")]
    [SerializeField]
    bool m_repeating = false;

    [Tooltip("Should the button start as interactable?")]
    [SerializeField]
    bool m_startInteractable = true;

    [Tooltip("Button's visual. If not defined, current transform is used.")]
    [SerializeField]
    Transform m_visual = null;

    [Tooltip("Normal material.")]
    [SerializeField]
    Material m_normalMaterial = null;

    [Tooltip("Selected material.")]
    [SerializeField]
    Material m_selectedMaterial = null;

    [Tooltip("Disabled material.")]
    [SerializeField]
    Material m_disabledMaterial = null;

    /// <summary>
    /// Added to the visual's starting local position; the press eases from zero offset to this
    /// value and the reset eases back.
    /// </summary>
    [Tooltip("Offset of the visual when pressed, relative to initial position.")]
    [SerializeField]
    Vector3 m_pressAnimationOffset = Vector3.zero;

    [Tooltip("Button press sound effect ID.")]
    [SerializeField]
    string m_soundEffectID = string.Empty;

    /// <summary>
    /// When set, IDLE pulses the current material's _EmissionColor between black and
    /// m_emissiveAnimationColor, and highlight, press and reset drive it to or from that colour.
    /// </summary>
    [Tooltip("Should the non-disabled materials be animated?")]
    [SerializeField]
    bool m_animateEmissive = false;

    [Tooltip("Emissive animation color")]
    [SerializeField]
    Color m_emissiveAnimationColor = Color.red;

    // ENUMERATIONS

    enum State
    {
        IDLE,
        HIGHLIGHTED,
        PRESSING,
        /// <summary>
        /// Held while gaze stays on the button, so onSelected fires once per press and not once per
        /// frame.
        /// </summary>
        PRESSED,
        /// <summary>
        /// Eases back over RESETTING_DURATION, then ends in IDLE or DISABLED.
        /// </summary>
        RESETTING,
        DISABLED,
    }

    // CONSTANTS

    const float PRESSING_DURATION = 0.25f;
    /// <summary>
    /// With PRESSING_DURATION, a press and release animates for 0.25 + 0.15 = 0.4 s, plus however
    /// long gaze stays on the pressed button.
    /// </summary>
    const float RESETTING_DURATION = 0.15f;
    const float EMISSIVE_ANIMATION_CYCLE_DURATION = 1f;

    // INSTANCE PROPERTIES

    public SelectedEventHandler onSelected { get; set; }

    // INSTANCE FIELDS

    State m_state = State.IDLE;
    /// <summary>
    /// Seconds since the last SetState, and also the phase of the idle pulse, so the pulse restarts
    /// from black each time IDLE is re-entered.
    /// </summary>
    float m_timer = 0f;
    bool m_interactable = false;
    /// <summary>
    /// Pending disable request, set when isEnabled is cleared mid-animation and cleared on entering
    /// DISABLED.
    /// </summary>
    bool m_shouldDisable = false;
    /// <summary>
    /// Captured once in Start; every reset or press offset is measured from it.
    /// </summary>
    Vector3 m_visualOriginalPosition = Vector3.zero;
    /// <summary>
    /// Includes inactive children, so they also receive the state materials.
    /// </summary>
    Renderer[] m_visualRenderers = null;
    /// <summary>
    /// The material last applied by SetMaterial, whose emission is animated; null until a non-null
    /// material has been applied.
    /// </summary>
    Material m_currentMaterial = null;

    //---INSTANCE METHODS---//

    void Start()
    {
        // Set interactable / repeating values.
        interactable = m_startInteractable;
        repeating = m_repeating;

        if (m_visual == null)
        {
            // If not defined, use the current transform.
            m_visual = transform;
        }

        // Save original transform.
        m_visualOriginalPosition = m_visual.transform.localPosition;

        // Get renderers.
        m_visualRenderers = m_visual.GetComponentsInChildren<Renderer>(true);

        // Use copies of the materials, so the emissive colour animated here doesn't light other buttons sharing them.
        m_normalMaterial = m_normalMaterial != null ? new Material(m_normalMaterial) : null;
        m_selectedMaterial = m_selectedMaterial != null ? new Material(m_selectedMaterial) : null;
        m_disabledMaterial = m_disabledMaterial != null ? new Material(m_disabledMaterial) : null;

        // Applies the normal material and original position, so m_currentMaterial is set before
        // Update first pulses it.
        SetState(State.IDLE);
    }

    void Update()
    {
        // Update timer.
        m_timer += Time.deltaTime;


        switch (m_state)
        {
            case State.IDLE:
                // Pulse material, if any.
                if (m_currentMaterial != null && m_animateEmissive)
                {
                    // To animate, we pulse `emissiveColor` of the material if non-null.
                    m_currentMaterial.SetColor(
                        "_EmissionColor",
                        Pulse.Apply(Color.black, m_emissiveAnimationColor, m_timer, EMISSIVE_ANIMATION_CYCLE_DURATION, PulseType.SINE, PulseMode.PING_PONG)
                    );
                }

                // Example: isEnabled cleared while HIGHLIGHTED only sets the request; once gaze
                // leaves, the button drops to IDLE and is disabled here on the next frame.
                if (m_shouldDisable)
                {
                    SetState(State.DISABLED);
                }

                break;

            case State.HIGHLIGHTED:
                if (!isFocused)
                {
                    SetState(State.IDLE);
                }

                break;

            // Example: at m_timer 0.125 s the press is halfway through its 0.25 s in time;
            // Easing.Apply gives the offset between zero and m_pressAnimationOffset.
            case State.PRESSING:
                {
                    // Update animation position.
                    m_visual.transform.localPosition =
                        m_visualOriginalPosition +
                        Easing.Apply(Vector3.zero, m_pressAnimationOffset, m_timer, PRESSING_DURATION, EasingType.OUT_CUBIC);

                    // Should the animation be completed?
                    if (m_timer >= PRESSING_DURATION)
                    {
                        // A long frame can push m_timer past the duration; PRESSED then snaps the
                        // visual to the exact offset.
                        SetState(State.PRESSED);
                    }
                    break;
                }

            case State.PRESSED:
                if (!isFocused)
                {
                    SetState(State.RESETTING);
                }
                break;

            case State.RESETTING:
                {
                    // Update emmisive color ("fade-out").
                    if (m_animateEmissive && m_currentMaterial != null)
                    {
                        // SetState(RESETTING) has already swapped m_currentMaterial to the normal
                        // or disabled copy, so this fade acts on that material.
                        m_currentMaterial.SetColor(
                            "_EmissionColor",
                            Easing.Apply(m_emissiveAnimationColor, Color.black, m_timer, RESETTING_DURATION, EasingType.OUT_CUBIC)
                        );
                    }


                    // Update press animation to animate back to position.
                    m_visual.transform.localPosition =
                        m_visualOriginalPosition +
                        Easing.Apply(m_pressAnimationOffset, Vector3.zero, m_timer, RESETTING_DURATION, EasingType.IN_CUBIC);
                    
                    // Should the animation be completed?
                    if (m_timer >= RESETTING_DURATION)
                    {
                        // A disable requested during the press is applied only after the visual
                        // has returned to its original position.
                        SetState(m_shouldDisable ? State.DISABLED : State.IDLE);
                    }

                    break;
                }

            case State.DISABLED:
                // Do nothing.
                break;
        }
    }

    private void SetMaterial(Material mat)
    {
        // A null material leaves the renderers and m_currentMaterial unchanged, so an unset
        // disabled material keeps whatever material was applied last.
        if (m_visualRenderers == null || mat == null)
        {
            return;
        }

        m_currentMaterial = mat;

        for (int i = 0, count = m_visualRenderers.Length; i < count; ++i)
        {
            // All renderers share the one per-button copy, so a single SetColor on
            // m_currentMaterial recolours the whole visual.
            m_visualRenderers[i].material = mat;
        }
    }

    private void SetState(State state)
    {
        m_state = state;
        // Zeroing here makes each state's easing start from its own beginning.
        m_timer = 0f;
        
        switch (m_state)
        {
            case State.IDLE:
                // Reset click offset and set original material.
                m_visual.transform.localPosition = m_visualOriginalPosition;
                SetMaterial(m_normalMaterial);
                break;

            // The material is left as is; only its emission is raised to the full colour.
            case State.HIGHLIGHTED:
                // Turn on emissive color by setting it to full `m_emissiveAnimationColor` color.
                if (m_animateEmissive && m_currentMaterial != null)
                {
                    m_currentMaterial.SetColor(
                        "_EmissionColor",
                        m_emissiveAnimationColor
                    );
                }

                break;

            case State.PRESSING:
                // Set material.
                SetMaterial(m_selectedMaterial);


                // Play sound effect.
                SoundEffectManager.instance.Play(m_soundEffectID);
                break;

            // Re-applying position and material makes the final pose exact, whichever eased frame
            // came last.
            case State.PRESSED:
                // Set click offset.
                m_visual.transform.localPosition = m_visualOriginalPosition + m_pressAnimationOffset;

                // Set material.
                SetMaterial(m_selectedMaterial);


                // Set full `m_emissiveAnimationColor` color emissive color.
                if (m_animateEmissive && m_currentMaterial != null)
                {
                    m_currentMaterial.SetColor(
                        "_EmissionColor",
                        m_emissiveAnimationColor
                    );
                }


                // Fire Gaze Submit event.
                if (onSelected != null && !m_shouldDisable)
                {
                    // Suppressed while a disable is pending, so a button being disabled mid-press
                    // does not report a selection.
                    onSelected(this);
                }

                break;

            case State.RESETTING:
                // Set click offset.
                m_visual.transform.localPosition = m_visualOriginalPosition + m_pressAnimationOffset;
                // The destination state's material is chosen up front so the emission fade plays
                // on it.
                SetMaterial(m_shouldDisable ? m_disabledMaterial : m_normalMaterial);

                break;

            case State.DISABLED:
                // Both the IDLE check and the end of RESETTING lead here, ending the deferred
                // path.
                m_shouldDisable = false;

                // Reset click-offset if it's not been yet.
                m_visual.transform.localPosition = m_visualOriginalPosition;
                SetMaterial(m_disabledMaterial);

                break;
        }
    }

    public bool isEnabled
    {
        // Reads false as soon as a disable is requested, even while the press animation is still
        // running.
        get { return m_state != State.DISABLED && !m_shouldDisable; }
        set
        {
            // Should we disable the button?
            if (!value)
            {
                // We don't need any animations.
                if (m_state == State.IDLE || m_state == State.DISABLED)
                {
                    SetState(State.DISABLED);
                }
                // We do. Request `IDLE` - wait - `DISABLED` transition.
                else
                {
                    // Example: disabling during PRESSED keeps the button pressed until gaze
                    // leaves, then RESETTING fades to the disabled material and ends in DISABLED.
                    m_shouldDisable = true;
                }
            }
            // Should we enable the button?
            else if (m_state == State.DISABLED)
            {
                m_shouldDisable = false;

                // IDLE restores the normal material and the original position.
                SetState(State.IDLE);
            }
        }
    }

    public override bool interactable
    {
        // A stored true still reads false while the button is disabled or a disable is pending.
        get { return m_interactable && isEnabled; }
        set
        {
            m_interactable = value;
        }
    }

    public bool animateEmissive
    {
        get { return m_animateEmissive; }
        set
        {
            // If we switched off emissive animation, reset emissive color
            if (!value)
            {
                m_currentMaterial.SetColor(
                    "_EmissionColor",
                    Color.black
                );
            }
            // If we switched emissive animation on, reset emissive color and timer.
            else if (value && !m_animateEmissive)
            {
                m_currentMaterial.SetColor(
                    "_EmissionColor",
                    Color.black
                );

                // Zeroing the shared timer also restarts the current state's timed animation, such
                // as a press in progress.
                m_timer = 0f;
            }

            m_animateEmissive = value;
        }
    }

    /// <summary>
    /// True from gaze submit until the reset finishes, including the time held in PRESSED.
    /// </summary>
    public bool animating { get { return m_state == State.PRESSING || m_state == State.PRESSED || m_state == State.RESETTING; } }

    override protected void OnGazeEnter()
    {
        switch (m_state)
        {
            // Only an idle button highlights; entering gaze in the other listed states changes
            // nothing.
            case State.IDLE:
                SetState(State.HIGHLIGHTED);
                break;

            case State.HIGHLIGHTED:
                break;

            case State.PRESSING:
                break;

            case State.PRESSED:
                break;

            case State.RESETTING:
                break;
        }
    }

    override protected void OnGazeSubmit()
    {
        // The timer and the press animation start from zero whichever state the button was in.
        SetState(State.PRESSING);
    }
}
