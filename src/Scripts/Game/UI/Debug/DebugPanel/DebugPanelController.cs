/*
 * Shows and hides the child ActivatedDisplay objects as a VR debug panel, driven by presses of the
 * VR input button read each frame in Update. Two presses within half a second toggle the panel,
 * and a four-step state machine runs the staggered appear and disappear animations; SetState
 * starts each step, and Update moves on once no display is still animating. Holding the button for
 * a second while the panel is showing parents it to the main camera, and it returns to its
 * starting parent when released. A context-menu method arranges the displays on an arc in the
 * editor.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using UnityEngine.VR;

using System;

public class DebugPanelController : MonoBehaviour
{
    /// <summary>
    /// Cycles HIDDEN, APPEARING, SHOWING, DISAPPEARING and back to HIDDEN; only SetState assigns
    /// it.
    /// </summary>
    private enum State
    {
        HIDDEN,
        APPEARING,
        SHOWING,
        DISAPPEARING
    }

    
    private const float PRESS_DETECTION_TRHESHOLD = 1.0f; //Seconds
    /// <summary>
    /// The lower bound is applied only on Daydream; on other devices any second press within the
    /// maximum counts.
    /// </summary>
    private const float DOUBLE_CLICK_DETECTION_TRHESHOLD_MIN = 0.05f; //Seconds
    private const float DOUBLE_CLICK_DETECTION_TRHESHOLD_MAX = 0.5f; //Seconds
    
    /// <summary>
    /// Display i starts i times the stagger later, so with 8 displays the last one starts 0.35 s
    /// after the first.
    /// </summary>
    private const float APPEARING_STAGGER = 0.05f; //Seconds
    private const float APPEARING_DURATION = 0.15f; //Seconds
    private const float DISAPPEARING_STAGGER = 0.05f; //Seconds
    private const float DISAPPEARING_DURATION = 0.15f; //Seconds

    private const string PREFAB_PATH = "Prefabs/Debug/DebugPanelController";
    private static readonly Vector3 PREFAB_OFFSET = new Vector3(0f, 1.7f, 0f);

    /// <summary>
    /// Set in Awake, so the most recently awakened controller is the one returned.
    /// </summary>
    private static DebugPanelController m_instance = null;
    
    //FIELDS    
    [SerializeField, Range(0.25f, 20f)]
    private float m_displayRadius = 1f;
    [SerializeField, Range(5f, 90f)]
    private float m_displayAngleDelta = 45f;
    [SerializeField, Range(0.1f, 10f)]
    private float m_displayScale = 1f;
    [SerializeField, Range(1, 8)]
    private int m_displayRows = 1;
    [SerializeField, Range(0f, 2.0f)]
    private float m_displayRowSpacing = 1f;

    private State m_state;
    private float m_timer;
    private Transform m_originalParent;
    /// <summary>
    /// MinValue makes the elapsed time of the first press huge, so it can never count as a double
    /// click.
    /// </summary>
    private DateTime m_lastClickTimestamp;
    private float m_pressTimer;
    private bool m_isDaydream;

    private ActivatedDisplay[] m_displays;

    //PROPERTIES
    public static DebugPanelController instance
    {
        get
        {
            return m_instance;
        }
    }

    //FACTORY
    public static DebugPanelController Create(Transform parent)
    {
        // Awake runs inside Instantiate, before the parent and offset below are assigned.
        GameObject go = Instantiate(Resources.Load(PREFAB_PATH) as GameObject);
        go.name = "DebugPanelController";

        go.transform.parent = parent;
        go.transform.localPosition = PREFAB_OFFSET;
        go.transform.localScale = Vector3.one;
        go.transform.localRotation = Quaternion.identity;

        return go.GetComponent<DebugPanelController>();
    }

    //Monobehaviour
    public void Awake()
    {
        m_lastClickTimestamp = DateTime.MinValue;

        // Inactive children are included because the HIDDEN state disables every display's
        // GameObject.
        m_displays = GetComponentsInChildren<ActivatedDisplay>(true);
        m_isDaydream = VRSettings.loadedDeviceName.ToLower().Contains("daydream");

        m_instance = this;
    }

    public void Start()
    {
        // Read in Start rather than Awake so it picks up the parent that Create assigns after
        // instantiation.
        m_originalParent = transform.parent;

        foreach(ActivatedDisplay d in m_displays)
        {
            d.Deactivate(true, 0.05f * 8f, 0.3f);
        }

        SetState(State.HIDDEN);
    }

    public void OnEnable()
    {

    }

    public void OnDisable()
    {

    }

    /// <summary>
    /// Only acts from HIDDEN; calls made while an animation runs are ignored, and Hide likewise
    /// only acts from SHOWING.
    /// </summary>
    public void Show()
    {
        if (m_state == State.HIDDEN)
        {
            SetState(State.APPEARING);
        }
    }

    public void Hide()
    {
        if (m_state == State.SHOWING)
        {
            SetState(State.DISAPPEARING);
        }
    }

    public void Update()
    {
        bool buttonDown = VRInputController.instance.buttonDown;
        if (buttonDown)
        {            
            // Example: presses 0.3 s apart give 0.3, which is within 0.5 and toggles the panel; on
            // Daydream, presses 0.03 s apart are rejected by the 0.05 minimum.
            float elapsedSinceLastClick = (float)((DateTime.UtcNow - m_lastClickTimestamp).TotalSeconds);
            if (elapsedSinceLastClick <= DOUBLE_CLICK_DETECTION_TRHESHOLD_MAX)
            {
                if (m_isDaydream == false || elapsedSinceLastClick >= DOUBLE_CLICK_DETECTION_TRHESHOLD_MIN)
                {
                    if (m_state == State.SHOWING)
                    {
                        SetState(State.DISAPPEARING);
                    }
                    else if (m_state == State.HIDDEN)
                    {
                        SetState(State.APPEARING);
                    }
                }
            }

            // Updated on every press, including the one that toggled, so a quick third press falls
            // during APPEARING or DISAPPEARING and changes nothing.
            m_lastClickTimestamp = DateTime.UtcNow;
        }


        // Leaving SHOWING or releasing the button resets the hold timer and puts the panel back
        // under its original parent.
        if (m_state == State.SHOWING && VRInputController.instance.buttonPressed)
        {
            m_pressTimer += Time.unscaledDeltaTime;
            if (m_pressTimer >= PRESS_DETECTION_TRHESHOLD && transform.parent != Camera.main.transform)
            {
                transform.parent = Camera.main.transform;
            }
        }
        else
        {
            m_pressTimer = 0f;
            if (transform.parent != m_originalParent)
            {
                transform.parent = m_originalParent;
            }
        }

        m_timer += Time.unscaledDeltaTime;
        switch (m_state)
        {
            case State.HIDDEN:
                {
                    //PASS
                }
                break;

            case State.APPEARING:
                {
                    // Each frame while appearing, the panel's yaw follows the camera's local yaw,
                    // and its own pitch and roll are kept.
                    transform.localRotation = Quaternion.Euler(transform.localRotation.eulerAngles.x, Camera.main.transform.localRotation.eulerAngles.y, transform.localRotation.eulerAngles.z);

                    bool animating = false;
                    foreach(ActivatedDisplay d in m_displays)
                    {
                        // The OR means the state advances only when no display is animating; with
                        // no displays it advances on the next frame.
                        animating |= d.animating;
                    }
                    if (animating == false)
                    {
                        SetState(State.SHOWING);
                    }
                }
                break;

            case State.SHOWING:
                {

                }
                break;

            case State.DISAPPEARING:
                {
                    bool animating = false;
                    foreach (ActivatedDisplay d in m_displays)
                    {
                        animating |= d.animating;
                    }
                    if (animating == false)
                    {
                        SetState(State.HIDDEN);
                    }
                }
                break;
        }
    }

    private void OnValidate()
    {
    }

    [ContextMenu("Layout displays")]
    private void LayoutDisplays()
    {
        m_displays = GetComponentsInChildren<ActivatedDisplay>(true);

        // Example: 6 displays, 2 rows, 45° delta give angleRange 135 and 3 per row, so the columns
        // sit at -45°, 0° and 45°, and the rows sit at y = 0.5 and -0.5 with spacing 1.
        float angleRange = m_displayAngleDelta * m_displays.Length / m_displayRows;
        float totalRowSpacing = m_displayRows * m_displayRowSpacing;

        // Integer division: 7 displays in 2 rows gives 3 per row, and the seventh display lands in
        // a third row.
        int displaysPerRow = Mathf.Max(1, m_displays.Length / m_displayRows);
        for (int i = 0; i < m_displays.Length; ++i)
        {
            int row = i / displaysPerRow;
            int column = i % displaysPerRow;

            float displayAngle = -angleRange / 2f + m_displayAngleDelta / 2f + column * m_displayAngleDelta;
            m_displays[i].transform.localPosition = new Vector3(m_displayRadius * Mathf.Sin(displayAngle * Mathf.Deg2Rad), totalRowSpacing/2f - m_displayRowSpacing/2f - m_displayRowSpacing * row, m_displayRadius * Mathf.Cos(displayAngle * Mathf.Deg2Rad));
            m_displays[i].transform.localRotation = Quaternion.Euler(0f, displayAngle, 0f);
            // The base factor 0.001 is multiplied by the inspector scale.
            m_displays[i].transform.localScale = Vector3.one * 0.001f * m_displayScale;
        }
    }


    //METHODS
    private void SetState(State state)
    {
        m_state = state;
        m_timer = 0f;

        switch (m_state)
        {
            case State.HIDDEN:
                {
                    // Disabling the GameObjects happens only after the disappear animation has
                    // finished.
                    for (int i = 0; i < m_displays.Length; ++i)
                    {
                        m_displays[i].gameObject.SetActive(false);
                    }
                }
                break;

            case State.APPEARING:
                {
                    for (int i = 0; i < m_displays.Length; ++i)
                    {
                        // With the 0.05 s stagger, display 0 starts at once and display 4 starts
                        // 0.2 s later.
                        m_displays[i].Activate(false, APPEARING_STAGGER * i, APPEARING_DURATION);
                        m_displays[i].gameObject.SetActive(true);
                    }
                }
                break;

            case State.SHOWING:
                {

                }
                break;

            case State.DISAPPEARING:
                {
                    for (int i = 0; i < m_displays.Length; ++i)
                    {
                        // The GameObjects stay active here; Update moves to HIDDEN, which disables
                        // them, only once every display has stopped animating.
                        m_displays[i].Deactivate(false, DISAPPEARING_STAGGER * i, DISAPPEARING_DURATION);
                    }
                }
                break;
        }
    }
}
