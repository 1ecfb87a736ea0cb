/*
 * Moves itself to the main camera, finds the scene's Loader, and times a two-state cycle that
 * starts in SHOWING; Update adds wall-clock elapsed time to m_timer and SetState resets it to
 * zero.
 */
using UnityEngine;

public class LoadingUI : MonoBehaviour
{
    private enum State
    {
        SHOWING,
        DONE
    };
    
    private static readonly float[] STATE_DURATION =
    {
        0.0f,
        0.0f
    };
    
    private State m_state;
    private float m_timer;
    
    private System.DateTime m_lastUpdateTime;
    
    private Loader m_loader;
    
    public void Awake()
    {
        m_loader = FindObjectOfType<Loader>();
        
        transform.position = Camera.main.transform.position;
    }

    public void Start()
    {
        // Seeds the clock so the first Update measures from Start.
        m_lastUpdateTime = System.DateTime.Now;
        
        SetState(State.SHOWING);
    }

    public void OnEnable()
    {
    }
    
    public void OnDisable()
    {
    }

    public void Update()
    {
        // Wall-clock difference rather than Time.deltaTime, so Time.timeScale has no effect; calls
        // 0.02 s apart add 0.02.
        float deltaTime = (float)(System.DateTime.Now - m_lastUpdateTime).TotalSeconds;
        m_lastUpdateTime = System.DateTime.Now;
        
        m_timer += deltaTime;

        switch (m_state)
        {
            case State.SHOWING:
                break;

            case State.DONE:
                break;
        }
    }

    private void SetState(State state)
    {
        m_state = state;
        m_timer = 0;

        switch (m_state)
        {
            case State.SHOWING:
                break;

            case State.DONE:
                break;
        }
    }
}
