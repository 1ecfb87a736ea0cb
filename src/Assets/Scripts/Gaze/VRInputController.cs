/*
 * Turns a ray from this object (gaze mode) or a Daydream pointer (controller mode) into enter,
 * progress, submit and exit calls on GazeTarget components. Each Update casts the ray against
 * m_layerMask and keeps the nearest hit's GazeTarget if it is enabled and interactable. That
 * target feeds a state machine of IDLE, SELECTING and SUBMITTED; INACTIVE skips all of this. A
 * target is submitted after m_timedSelectionDuration of steady gaze in gaze mode, or on a click in
 * either mode, and each step is also raised as a static event. SetState zeroes m_timer, so the
 * timer measures time spent in the current state.
 */
using UnityEngine;
using UnityEngine.VR;

public class VRInputController : MonoBehaviour
{
    public delegate void TargetEnteredEventHandler(GazeTarget target);

    public delegate void TargetExitedEventHandler(GazeTarget target);

    public delegate void TargetSelectionProgressEventHandler(GazeTarget target, float progress);

    public delegate void TargetSubmittedEventHandler(GazeTarget target);

    private enum State
    {
        INACTIVE,
        IDLE,
        SELECTING,
        SUBMITTED
    }

    public enum Mode
    {
        GAZE,
        CONTROLLER
    }

    [SerializeField]
    private float m_timedSelectionDuration = 1.0f;

    [SerializeField]
    private float m_repeatDelay = 0.25f;

    [SerializeField]
    private LayerMask m_layerMask;

    private Mode m_mode;

    private State m_state;
    private float m_timer;
    private GazeTarget m_currentTarget;
    private GazeTarget m_lastFrameTarget;
    private Vector3 m_currentGazePoint;
    private Ray m_currentRay;
    private float m_selectionProgress;

    private static VRInputController m_instance;

    public static VRInputController instance
    {
        get
        {
            return m_instance;
        }
    }

    public void Awake()
    {
        // Only the first instance to wake is stored; later ones still run but are not what
        // instance returns.
        if (m_instance == null)
        {
            m_instance = this;
        }
    }

    public void Start()
    {
        // A loaded VR device whose name contains "daydream" in any case uses the controller
        // pointer and click; every other device uses gaze and Fire1.
        if (VRSettings.loadedDeviceName.ToLower().Contains("daydream"))
        {
            m_mode = Mode.CONTROLLER;
        }
        else
        {
            m_mode = Mode.GAZE;
        }

        SetState(State.IDLE);
    }

    public void OnEnable()
    {
        // Re-enabling returns to IDLE, clearing targets and progress.
        SetState(State.IDLE);
    }

    public void OnDisable()
    {
    }

    public Mode mode
    {
        get
        {
            return m_mode;
        }
    }

    public bool active
    {
        get
        {
            return m_state != State.INACTIVE;
        }

        set
        {
            // Changes state only when the value differs; turning it off goes through
            // SetState(INACTIVE), which calls Exit on the last target.
            if (m_state == State.INACTIVE && value)
            {
                SetState(State.IDLE);
            }
            else if (m_state != State.INACTIVE && !value)
            {
                SetState(State.INACTIVE);
            }
        }
    }

    public GazeTarget currentTarget
    {
        get
        {
            return m_currentTarget;
        }
    }

    public Vector3 currentGazePoint
    {
        get
        {
            return m_currentGazePoint;
        }
    }

    public Ray currentRay
    {
        get
        {
            return m_currentRay;
        }
    }

    public float selectionProgress
    {
        get
        {
            return m_selectionProgress;
        }
    }

    public static event TargetEnteredEventHandler OnTargetEntered;

    public static event TargetExitedEventHandler OnTargetExited;

    public static event TargetSubmittedEventHandler OnTargetSubmitted;

    public static event TargetSelectionProgressEventHandler OnTargetSelectionProgress;

    public bool buttonPressed
    {
        get
        {
            switch (m_mode)
            {
                case Mode.GAZE:
                    return Input.GetButton("Fire1");
                case Mode.CONTROLLER:
                    return GvrController.ClickButton;
                default:
                    return false;
            }
        }
    }

    public bool buttonDown
    {
        get
        {
            switch (m_mode)
            {
                case Mode.GAZE:
                    return Input.GetButtonDown("Fire1");
                case Mode.CONTROLLER:
                    return GvrController.ClickButtonDown;
                default:
                    return false;
            }
        }
    }

    public bool buttonUp
    {
        get
        {
            switch (m_mode)
            {
                case Mode.GAZE:
                    return Input.GetButtonUp("Fire1");
                case Mode.CONTROLLER:
                    return GvrController.ClickButtonUp;
                default:
                    return false;
            }
        }
    }

    public bool throwInput
    {
        get
        {
            switch (m_mode)
            {
                case Mode.GAZE:
                    return Input.GetButton("Fire1");
                case Mode.CONTROLLER:
                    // Unlike buttonPressed, controller mode is true only on the frame the click is
                    // released, while gaze mode stays true as long as Fire1 is held.
                    return GvrController.ClickButtonUp;
                default:
                    return false;
            }
        }
    }

    public void Update()
    {
        // Unscaled time, so dwell selection still advances when Time.timeScale is zero.
        m_timer += Time.unscaledDeltaTime;

        if (m_state == State.INACTIVE)
        {
            return;
        }
        
        m_currentRay = GetInputRay();
        
        m_currentTarget = null;
        // Without a valid hit, the gaze point is one unit along the ray, since Ray normalizes its
        // direction.
        m_currentGazePoint = m_currentRay.origin + m_currentRay.direction;

        RaycastHit hit;
        if (Physics.Raycast(m_currentRay, out hit, Mathf.Infinity, m_layerMask))
        {
            // Only the nearest collider counts, and only a GazeTarget on that collider's own
            // GameObject; a disabled or non-interactable one leaves no target even if another lies
            // behind it.
            GazeTarget gazeTarget = hit.collider.GetComponent<GazeTarget>();

            if (gazeTarget != null && gazeTarget.enabled && gazeTarget.interactable)
            {
                m_currentTarget = gazeTarget;
                m_currentGazePoint = hit.point;
            }
        }

        switch (m_state)
        {
            case State.IDLE:
                {
                    if (m_currentTarget != null)
                    {
                        m_currentTarget.Enter();

                        if (OnTargetEntered != null)
                        {
                            OnTargetEntered(m_currentTarget);
                        }

                        // Entering SELECTING zeroes the timer, so dwell time counts from this
                        // frame.
                        SetState(State.SELECTING);
                    }

                    break;
                }

            case State.SELECTING:
                {
                    if (m_currentTarget == null)
                    {
                        // Looking away ends the selection: the previous target gets Exit and the
                        // machine drops back to IDLE.
                        if (m_lastFrameTarget != null)
                        {
                            // No target
                            m_lastFrameTarget.Exit();

                            if (OnTargetExited != null)
                            {
                                OnTargetExited(m_lastFrameTarget);
                            }

                            SetState(State.IDLE);
                        }
                    }
                    else if (m_currentTarget != m_lastFrameTarget)
                    {
                        if (m_lastFrameTarget != null)
                        {
                            // Different target
                            m_lastFrameTarget.Exit();

                            if (OnTargetExited != null)
                            {
                                OnTargetExited(m_lastFrameTarget);
                            }
                        }

                        // Moving straight to another target restarts the timer and progress for
                        // the new one.
                        SetState(State.SELECTING);
                        m_currentTarget.Enter();

                        if (OnTargetEntered != null)
                        {
                            OnTargetEntered(m_currentTarget);
                        }
                    }
                    else if ((m_mode == Mode.GAZE && m_timer >= m_timedSelectionDuration) || buttonDown)
                    {
                        m_selectionProgress = 1.0f;
                        m_currentTarget.SelectionProgress(1.0f);

                        if (OnTargetSelectionProgress != null)
                        {
                            OnTargetSelectionProgress(m_currentTarget, 1.0f);
                        }

                        m_currentTarget.Submit();

                        if (OnTargetSubmitted != null)
                        {
                            OnTargetSubmitted(m_currentTarget);
                        }

                        SetState(State.SUBMITTED);
                    }
                    else
                    {
                        // E.g. a 1.0 s duration with 0.4 s elapsed gives 0.4; a duration of zero
                        // or less gives 1 and avoids dividing by zero.
                        m_selectionProgress = m_timedSelectionDuration <= 0 ? 1.0f : Mathf.Clamp01(m_timer / m_timedSelectionDuration);

                        m_currentTarget.SelectionProgress(m_selectionProgress);

                        if (OnTargetSelectionProgress != null)
                        {
                            OnTargetSelectionProgress(m_currentTarget, m_selectionProgress);
                        }
                    }

                    break;
                }

            case State.SUBMITTED:
                {
                    // A submitted target is released when the ray leaves it or moves to another,
                    // or, for a repeating target, after m_repeatDelay. IDLE re-enters it on the
                    // next frame, so a 0.25 s delay and 1.0 s dwell resubmit a held gaze about
                    // every 1.25 s plus a frame or two.
                    if ((m_currentTarget == null) || (m_currentTarget != m_lastFrameTarget) || (m_currentTarget.repeating && m_timer >= m_repeatDelay))
                    {
                        if (m_lastFrameTarget != null)
                        {
                            m_lastFrameTarget.Exit();

                            if (OnTargetExited != null)
                            {
                                OnTargetExited(m_lastFrameTarget);
                            }
                        }

                        SetState(State.IDLE);
                    }

                    break;
                }
        }

        // Runs after any SetState this frame, so a move to IDLE that cleared this field is
        // overwritten with the current target.
        m_lastFrameTarget = m_currentTarget;
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // pauseStatus is not checked, so tracking is recentered both on pausing and on resuming.
        InputTracking.Recenter();
    }

    private Ray GetInputRay()
    {
        if (m_mode == Mode.GAZE)
        {
            // Gaze mode casts along this object's own forward axis.
            return new Ray(this.transform.position, this.transform.forward);
        }

        // Controller mode casts along the Daydream pointer's transform.
        Transform p = GvrPointerManager.Pointer.PointerTransform;

        return new Ray(p.position, p.forward);
    }

    private void SetState(State state)
    {
        m_state = state;

        // Every state change restarts the timer used for dwell and repeat delays.
        m_timer = 0;

        switch (m_state)
        {
            case State.INACTIVE:
                {
                    // Deactivating while on a target sends it Exit before the references are
                    // cleared.
                    if (m_lastFrameTarget != null)
                    {
                        m_lastFrameTarget.Exit();

                        if (OnTargetExited != null)
                        {
                            OnTargetExited(m_lastFrameTarget);
                        }
                    }

                    m_lastFrameTarget = null;
                    m_currentTarget = null;
                    m_currentGazePoint = Vector3.zero;

                    break;
                }

            case State.IDLE:
                {
                    // Clears targets without calling Exit; the Update branches that move here call
                    // Exit first.
                    m_currentTarget = null;
                    m_lastFrameTarget = null;
                    m_selectionProgress = 0f;
                    
                    break;
                }

            case State.SELECTING:
                {
                    m_selectionProgress = 0f;
                    
                    break;
                }

            case State.SUBMITTED:
                {
                    m_selectionProgress = 1f;

                    break;
                }
        }
    }
}
