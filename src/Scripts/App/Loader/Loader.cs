/*
 * Drives the start-up sequence as a timed state machine. Update advances one state at a time, and
 * SetState runs each state's entry work (VR controller setup, config and profile loading, manager
 * initialization, fade-out) and resets the per-state timer. Awake first works out, from
 * STATE_DURATION, the share of overall progress each state owns. The progress property combines
 * that share with the current state's timer or with the initialization manager's own progress. On
 * reaching DONE the loader starts the game flow and destroys its own GameObject.
 */
using UnityEngine;
using UnityEngine.VR;

using System;
using System.Linq;

public class Loader : MonoBehaviour
{
    /// <summary>
    /// States run in declaration order, and their integer values index STATE_DURATION and both
    /// progress arrays, so adding or reordering a state needs a matching entry at the same position
    /// in each.
    /// </summary>
    private enum State
    {
        INITIAL,
        INITIALIZING_VR,

        LOADING_CONFIG,
        LOADING_CONFIG_DELAY,

        LOADING_PROFILE,
        LOADING_PROFILE_DELAY,

        INITIALIZING_MANAGERS,
        INITIALIZING_MANAGERS_DELAY,

        FADING_OUT,
        DONE
    }



    /// <summary>
    /// Seconds per state, one entry per State value in order. Only INITIALIZING_MANAGERS (2.0),
    /// INITIALIZING_MANAGERS_DELAY (0.1) and FADING_OUT (1.5) are nonzero, so only they take up
    /// progress. The 2.0 acts only as a progress weight, because that state waits on the manager
    /// rather than the timer.
    /// </summary>
    private static readonly float[] STATE_DURATION = { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 2.0f, 0.1f, 1.5f, 0.0f };

    /// <summary>
    /// Measured from Awake; INITIALIZING_MANAGERS_DELAY keeps waiting past its own 0.1 s until more
    /// than this much wall-clock time has passed.
    /// </summary>
    private const float MINIMUM_LOADING_DURATION = 3.0f; //seconds

    private State m_state;
    private float m_timer;

    private DateTime m_lastUpdateTime = new DateTime();
    private DateTime m_loadingStartTime = new DateTime();
    private DateTime m_stateStartTimestamp = new DateTime();


    //PROGRESS
    private float[] m_stateProgressStart;
    /// <summary>
    /// For each state, the fraction of overall progress at which it begins and the fraction it
    /// spans; both are filled in Awake before any state is set.
    /// </summary>
    private float[] m_stateProgressTotal;

    //METHODS
    public void Awake()
    {
        Application.runInBackground = true;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        m_loadingStartTime = DateTime.Now;

        //Calculate progress
        m_stateProgressStart = new float[STATE_DURATION.Length];
        m_stateProgressTotal = new float[STATE_DURATION.Length];

        // Normalizes durations into progress fractions. With the current table the total is 3.6 s,
        // so INITIALIZING_MANAGERS spans 2.0/3.6 ≈ 0.556, the delay ≈ 0.028 and FADING_OUT ≈
        // 0.417. At least one duration must be nonzero or these divisions give NaN.
        float totalDuration = 0.0f;
        for (int i = 0; i < STATE_DURATION.Length; i++)
        {
            totalDuration += STATE_DURATION[i];
        }

        for (int i = 0; i < m_stateProgressTotal.Length; i++)
        {
            m_stateProgressTotal[i] += STATE_DURATION[i] / totalDuration;
        }

        m_stateProgressStart[0] = 0.0f;
        for (int i = 1; i < m_stateProgressStart.Length; i++)
        {
            // Running sum of earlier spans: every state before INITIALIZING_MANAGERS starts at 0,
            // the delay at ≈0.556, FADING_OUT at ≈0.583 and DONE at 1.0.
            m_stateProgressStart[i] += m_stateProgressStart[i - 1] + m_stateProgressTotal[i - 1];
        }
    }

    public void Start()
    {
        m_lastUpdateTime = DateTime.Now;
        SetState(State.INITIAL);
    }

    public void OnEnable()
    {
        
    }

    public void OnDisable()
    {
        
    }

    public void Update()
    {
        // Elapsed time comes from the system clock rather than Unity's frame time, so
        // Time.timeScale does not affect these timers.
        float deltaTime = (float)(DateTime.Now - m_lastUpdateTime).TotalSeconds;
        m_lastUpdateTime = DateTime.Now;

        m_timer += deltaTime;


        switch (m_state)
        {
            // Zero-duration states advance on their first Update, so each entry action in SetState
            // gets its own frame.
            case State.INITIAL:
                {
                    SetState(State.INITIALIZING_VR);
                }
                break;

            case State.INITIALIZING_VR:
                {
                    SetState(State.LOADING_CONFIG);
                }
                break;

            case State.LOADING_CONFIG:
                {
                    SetState(State.LOADING_CONFIG_DELAY);
                }
                break;

            case State.LOADING_CONFIG_DELAY:
                {
                    // Both config and profile delays have a duration of 0, so this passes on the
                    // next Update.
                    if (m_timer >= STATE_DURATION[(int)m_state])
                    {
                        SetState(State.LOADING_PROFILE);
                    }
                }
                break;

            case State.LOADING_PROFILE:
                {
                    SetState(State.LOADING_PROFILE_DELAY);
                }
                break;

            case State.LOADING_PROFILE_DELAY:
                {
                    if (m_timer >= STATE_DURATION[(int)m_state])
                    {
                        SetState(State.INITIALIZING_MANAGERS);
                    }
                }
                break;

            case State.INITIALIZING_MANAGERS:
                {
                    // Waits on the manager's done flag with no timeout; the state timer is not
                    // checked here.
                    if (InitializationManager.instance.done)
                    {
                        SetState(State.INITIALIZING_MANAGERS_DELAY);
                    }
                }
                break;

            case State.INITIALIZING_MANAGERS_DELAY:
                {
                    if (m_timer >= STATE_DURATION[(int)m_state])
                    {
                        // Both conditions must hold; until the 3 s minimum passes the state keeps
                        // waiting while m_timer keeps growing.
                        if ((DateTime.Now - m_loadingStartTime).TotalSeconds > MINIMUM_LOADING_DURATION)
                        {
                            SetState(State.FADING_OUT);
                        }
                    }
                }
                break;

            case State.FADING_OUT:
                {
                    if (m_timer >= STATE_DURATION[(int)m_state])
                    {
                        SetState(State.DONE);
                    }
                }
                break;

            case State.DONE:
                {
                    //NOTHING
                }
                break;
        }
    }


    //PROPERTIES
    public float progress
    {
        get
        {
            // Starts from the state's offset and adds its span scaled by how far it has run, e.g.
            // 1.0 s into FADING_OUT gives 0.583 + 0.417 × (1.0/1.5) ≈ 0.861.
            float progress = m_stateProgressStart[(int)m_state];
            if (m_state == State.INITIALIZING_MANAGERS)
            {
                progress += m_stateProgressTotal[(int)m_state] * InitializationManager.instance.progress;
            }
            else if (STATE_DURATION[(int)m_state] > 0f)
            {
                progress += m_stateProgressTotal[(int)m_state] * (m_timer / STATE_DURATION[(int)m_state]);
            }

            // The clamp caps the sum at 1, since m_timer can run past a state's duration while it
            // waits.
            return Mathf.Clamp01(progress);
        }
    }


    //Helpers
    private void SetState(State state)
    {
        m_stateStartTimestamp = DateTime.Now;
        m_state = state;
        // Every transition restarts the timer, so the duration checks in Update measure time since
        // entering the state.
        m_timer = 0f;

        switch (m_state)
        {
            case State.INITIAL:
                {
                    GazeReticle.instance.Hide();
                }
                break;

            case State.INITIALIZING_VR:
                {
                    // Controller prefabs are added only when the loaded VR device name contains
                    // "daydream" in any letter case; each is parented to the avatar's controller
                    // locator with an identity local transform.
                    if (VRSettings.loadedDeviceName.ToLower().Contains("daydream"))
                    {
                        GameObject gvrMain = Instantiate(Resources.Load("Prefabs/VR/GvrControllerMain") as GameObject);
                        gvrMain.transform.SetParent(Avatar.instance.controllerLocator);
                        gvrMain.transform.localPosition = Vector3.zero;
                        gvrMain.transform.localRotation = Quaternion.identity;
                        gvrMain.transform.localScale = Vector3.one;

                        GameObject gvrPointer = Instantiate(Resources.Load("Prefabs/VR/GvrControllerPointer") as GameObject);
                        gvrPointer.transform.SetParent(Avatar.instance.controllerLocator);
                        gvrPointer.transform.localPosition = Vector3.zero;
                        gvrPointer.transform.localRotation = Quaternion.identity;
                        gvrPointer.transform.localScale = Vector3.one;
                    }
                }
                break;

            case State.LOADING_CONFIG:
                {
                    Config.instance.Load("XML/Config.xml");
                }
                break;

            case State.LOADING_CONFIG_DELAY:
                {
                    //PASS
                }
                break;

            case State.LOADING_PROFILE:
                {
                    Profile.instance.Load();
                }
                break;

            case State.LOADING_PROFILE_DELAY:
                {
                    //PASS
                }
                break;

            case State.INITIALIZING_MANAGERS:
                {
                    InitializationManager.instance.Init();
                }
                break;

            case State.INITIALIZING_MANAGERS_DELAY:
                {
                    //PASS
                }
                break;

            case State.FADING_OUT:
                {
                    // The fade length equals this state's duration, so Update moves to DONE as the
                    // fade finishes.
                    Fader.instance.FadeOut(STATE_DURATION[(int)m_state], null);
                }
                break;

            case State.DONE:
                {
                    GazeReticle.instance.Show();
                    Resources.UnloadUnusedAssets();
                    GC.Collect();

                    // Incremented in memory; no Save follows in this method.
                    Profile.instance.meta.sessions++;

                    Game.StartFlow();

                    Application.runInBackground = true;
                    // Destroying the loader object ends its Update loop after the game flow has
                    // been started.
                    Destroy(gameObject);
                }
                break;
        }
    }
}
