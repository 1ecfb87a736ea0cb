/*
 * Drives the alpha of a full-view Image: SHOWN means alpha 1 and the view is covered, HIDDEN means
 * alpha 0 and it is clear. FadeOut and FadeIn animate between the two, then call an optional
 * callback once the fade ends. The fader starts SHOWN in Awake. Fades run on unscaled time, so
 * they still progress when the time scale is 0.
 */
using UnityEngine;
using UnityEngine.UI;

// Full-view colour in front of the eyes: fading out covers the view, fading in uncovers it.
public class Fader : MonoBehaviour
{
    private enum State
    {
        HIDDEN,
        SHOWN,
        FADING_OUT,
        FADING_IN
    }

    public static readonly Color DEFAULT_COLOR = Color.black;

    private static Fader m_instance;

    private State m_state;
    private float m_timer;
    private float m_duration;
    private System.Action m_callback;
    private Image m_image;
    private Color m_color = DEFAULT_COLOR;

    public static Fader instance
    {
        get
        {
            return m_instance;
        }
    }

    public void Awake()
    {
        if (m_instance == null)
        {
            // Only the first instance is stored for the instance property; Image and state setup
            // still run on every copy.
            m_instance = this;
        }

        m_image = GetComponent<Image>();
        SetState(State.SHOWN);
    }

    public void Update()
    {
        // The timer advances in every state; it matters only while fading, and SetState resets it.
        m_timer += Time.unscaledDeltaTime;

        switch (m_state)
        {
            case State.FADING_OUT:
                Apply(Easing.Evaluate(m_timer, m_duration, EasingType.LINEAR));
                if (m_timer >= m_duration)
                {
                    Finish(State.SHOWN);
                }
                break;

            case State.FADING_IN:
                // Runs the same curve in reverse. For a 2 s fade-in, a linear fraction of 0.25 at
                // 0.5 s gives alpha 0.75.
                Apply(1.0f - Easing.Evaluate(m_timer, m_duration, EasingType.LINEAR));
                if (m_timer >= m_duration)
                {
                    Finish(State.HIDDEN);
                }
                break;
        }
    }

    public Color color
    {
        get
        {
            return m_color;
        }
        set
        {
            m_color = value;
            // Keeps the current alpha, so changing the colour never cuts a fade short.
            Apply(m_image.color.a);
        }
    }

    public void Show()
    {
        // Show and Hide cancel any running fade and drop its callback without calling it.
        SetState(State.SHOWN);
    }

    public void Hide()
    {
        SetState(State.HIDDEN);
    }

    public void FadeOut(float duration, System.Action callback = null)
    {
        Debug.LogFormat("Fader: fading out over {0}s", duration);
        Fade(State.FADING_OUT, duration, callback);
    }

    public void FadeIn(float duration, System.Action callback = null)
    {
        Debug.LogFormat("Fader: fading in over {0}s", duration);
        Fade(State.FADING_IN, duration, callback);
    }

    private void Fade(State state, float duration, System.Action callback)
    {
        // SetState clears the callback and the timer, so the new duration and callback must be
        // stored after it. A fading state leaves the alpha as it is until the next Update. With a
        // duration of 0, the next Update finishes at once.
        SetState(state);
        m_duration = duration;
        m_callback = callback;
    }

    private void Finish(State state)
    {
        // The callback is copied first because SetState clears it. It runs after the final state
        // is set, so a callback that starts another fade keeps that new fade's state and callback.
        System.Action callback = m_callback;
        SetState(state);

        if (callback != null)
        {
            callback();
        }
    }

    private void SetState(State state)
    {
        m_state = state;
        m_timer = 0.0f;
        m_callback = null;

        // Only the resting states set an alpha here; fading states get theirs from Update.
        switch (m_state)
        {
            case State.HIDDEN:
                Apply(0.0f);
                break;

            case State.SHOWN:
                Apply(1.0f);
                break;
        }
    }

    private void Apply(float alpha)
    {
        m_image.color = new Color(m_color.r, m_color.g, m_color.b, alpha);
    }
}
