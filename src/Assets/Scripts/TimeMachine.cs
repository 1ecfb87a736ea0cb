/*
 * Runs an open and close cycle around an ad object. Ad events choose the state, Update advances it
 * by timer or by layer-0 animation progress, and SetState applies each state's entry actions to
 * the Animator and Light. The light eases up while opening, pulses while ready and eases down
 * while closing. The machine starts closed whenever it is enabled.
 */
using UnityEngine;

public class TimeMachine : TeleporterActivatedMachine
{
    static readonly Vector3 AD_OBJECT_OFFSET = new Vector3(0, 1.5f, 0);
    /// <summary>
    /// Indexed by State ordinal, so entries must stay in enum order. Only the two delay states read
    /// it, and a delay of 0 passes on the next Update.
    /// </summary>
    static readonly float[] STATE_DURATION =
    {
        0f, // CLOSED
        0f, // PRE_OPENING_DELAY
        0f, // OPENING
        0f, // READY
        0.25f, // PRE_CLOSING_DELAY
        0f, // CLOSING
    };

    const float LIGHT_INTENSITY_MAX = 4f;
    public const string PROGRESS_GATE_ID = "time-machine";

    enum State
    {
        CLOSED,
        PRE_OPENING_DELAY,
        OPENING,
        READY,
        PRE_CLOSING_DELAY,
        CLOSING
    }

    private State m_state;
    private float m_timer;

    private Animator m_animator;
    private AdObjectController m_adObjectController;
    private Light m_light;

    
    // Singleton Instance
    static private TimeMachine m_instance;
    static public TimeMachine instance { get { return m_instance; } }

    //---INSTANCE METHODS---//
    override public void Awake()
    {
        base.Awake();

        // Each Awake overwrites the instance, so with several time machines the last one to wake
        // is returned.
        m_instance = this;
        m_animator = GetComponentInChildren<Animator>();
        m_light = GetComponentInChildren<Light>();
        m_adObjectController = GetComponentInChildren<AdObjectController>();

        // Parent to our transform
        m_adObjectController.transform.SetParent(transform);
        m_adObjectController.transform.localPosition = AD_OBJECT_OFFSET;
        m_adObjectController.transform.localScale = Vector3.one;
        m_adObjectController.transform.localRotation = Quaternion.identity;
    }

    override protected void OnInit()
    {

    }

    override public void OnEnable()
    {
        base.OnEnable();

        AdObjectController.OnObjectAppeared += OnAdObjectAppered;
        AdObjectController.OnObjectClaimed += OnAdObjectClaimed;
        AdObjectController.OnObjectTimedOut += OnAdObjectTimedOut;

        // Always start closed.
        SetState(State.CLOSED);
    }

    override public void OnDisable()
    {
        base.OnDisable();

        AdObjectController.OnObjectAppeared -= OnAdObjectAppered;
        AdObjectController.OnObjectClaimed -= OnAdObjectClaimed;
        AdObjectController.OnObjectTimedOut -= OnAdObjectTimedOut;
    }

    override public void Update()
    {
        base.Update();

        // m_timer measures time since the last SetState, which resets it.
        m_timer += Time.deltaTime;

        switch (m_state)
        {
            case State.CLOSED:
                break;

            case State.PRE_OPENING_DELAY:
                if (m_timer >= STATE_DURATION[(int)m_state])
                {
                    SetState(State.OPENING);
                }
                break;

            case State.OPENING:
                // Update light intensity.
                m_light.intensity = Easing.Apply(0f, LIGHT_INTENSITY_MAX, GetAnimationProgress(), 1f, EasingType.OUT_CUBIC);

                if (!IsAnimationPlaying())
                {
                    SetState(State.READY);
                }
                break;

            case State.READY:
                // Pulses between 2 and 4, driven by the time spent in READY.
                m_light.intensity = Pulse.Apply(LIGHT_INTENSITY_MAX / 2, LIGHT_INTENSITY_MAX, m_timer, 1f, PulseType.SINE, PulseMode.PING_PONG);
                break;

            case State.PRE_CLOSING_DELAY:
                if (m_timer >= STATE_DURATION[(int)m_state])
                {
                    SetState(State.CLOSING);
                }
                break;

            case State.CLOSING:
                m_light.intensity = Easing.Apply(LIGHT_INTENSITY_MAX, 0f, GetAnimationProgress(), 1f, EasingType.OUT_CUBIC);

                if (!IsAnimationPlaying())
                {
                    SetState(State.CLOSED);
                }
                break;
        }
    }

    /// <summary>
    /// True only after the open animation has finished and before the ad object is claimed or times
    /// out.
    /// </summary>
    public bool ready { get { return m_state == State.READY; } }

    void OnAdObjectAppered(AdObjectController controller)
    {
        // Taken from any state, so a new ad object restarts the opening sequence even mid-close.
        SetState(State.PRE_OPENING_DELAY);
    }

    void OnAdObjectClaimed(AdObjectController controller, float happinessBonus)
    {
        // Claiming and timing out close the machine the same way. The happiness bonus is not used
        // here.
        SetState(State.PRE_CLOSING_DELAY);
    }

    void OnAdObjectTimedOut(AdObjectController controller)
    {
        SetState(State.PRE_CLOSING_DELAY);
    }

    // DERIVED METHODS
    override protected void OnDeactivated()
    {
        // Opens the time machine gate and saves only on the first deactivation.
        if (!Profile.instance.progressGates.IsOpen(PROGRESS_GATE_ID))
        {
            Profile.instance.progressGates.SetOpen(PROGRESS_GATE_ID, true);
            Profile.instance.Save();
        }
    }

    private bool IsAnimationPlaying()
    {
        // A normalized time below 1 means the current layer-0 state has not yet played through
        // once.
        return m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f;
    }

    // Returns value [0, 1]
    private float GetAnimationProgress()
    {
        return Mathf.Clamp01(m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
    }

    private void SetState(State state)
    {
        m_state = state;
        // Resetting here lets each delay and the READY pulse measure from state entry.
        m_timer = 0f;

        switch (m_state)
        {
            case State.CLOSED:
                m_light.intensity = 0f;
                // CLOSED switches the light off entirely. OPENING re-enables it at 0 before the
                // ease-in.
                m_light.enabled = false;
                m_animator.SetBool("IsOpen", false);
                break;

            case State.PRE_OPENING_DELAY:
                break;

            case State.OPENING:
                m_light.intensity = 0f;
                m_light.enabled = true;
                m_animator.SetBool("IsOpen", true);
                break;

            case State.READY:
                m_animator.Play("Open");
                break;

            case State.PRE_CLOSING_DELAY:
                // Do nothing.
                break;

            case State.CLOSING:
                m_animator.SetBool("IsOpen", false);
                break;
        }
    }
}
