/*
 * A prize dispenser that shows one reward at a time and drives its open/close Animator through a
 * timed state machine. Generate builds a Prize under the prize locator and starts the opening
 * sequence; the prize becomes interactable once the open animation has played through. When the
 * static Prize.OnConsumed event reports the prize held here, the machine waits briefly and closes.
 * The instance whose Awake ran last is exposed as instance.
 */
using UnityEngine;

public class PrizeMachine : TeleporterActivatedMachine
{
    /// <summary>
    /// Indexed by (int)State, so entries must stay in enum order; only the two delay states use a
    /// non-zero duration, e.g. 1.5 s between Generate and opening.
    /// </summary>
    static readonly float[] STATE_DURATION =
    {
        0f, // CLOSED
        1.5f, // PRE_OPENING_DELAY
        0f, // OPENING
        0f, // READY
        0.25f, // PRE_CLOSING_DELAY
        0f, // CLOSING
    };

    const string OPENING_SOUND_EFFECT_ID = "prize-machine-open";
    const string CLOSING_SOUND_EFFECT_ID = "prize-machine-close";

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
    private Transform m_prizeLocator;
    private Prize m_prize;

    
    // Singleton Instance
    static private PrizeMachine m_instance;
    static public PrizeMachine instance { get { return m_instance; } }

    //---INSTANCE METHODS---//
    override public void Awake()
    {
        base.Awake();

        m_instance = this;
        m_animator = GetComponentInChildren<Animator>();

        Utils.BindTransform(ref m_prizeLocator, "LOC_Prize", transform);
    }

    override protected void OnInit()
    {

    }

    override public void OnEnable()
    {
        base.OnEnable();

        // The event is static and outlives this object, so the handler is removed again in
        // OnDisable.
        Prize.OnConsumed += OnPrizeConsumed;
    }

    override public void OnDisable()
    {
        base.OnDisable();

        Prize.OnConsumed -= OnPrizeConsumed;
    }

    override public void Update()
    {
        base.Update();

        m_timer += Time.deltaTime;

        switch (m_state)
        {
            case State.CLOSED:
                break;

            case State.PRE_OPENING_DELAY:
                // Should we open now?
                if (m_timer >= STATE_DURATION[(int)m_state])
                {
                    SetState(State.OPENING);
                }
                break;

            case State.OPENING:
                // Waits until the current layer-0 animation has played through once.
                if (!IsAnimationPlaying())
                {
                    SetState(State.READY);
                }
                break;

            case State.READY:
                // Re-applied every frame while ready; skipped once the prize has been consumed and
                // the reference cleared.
                if (m_prize != null)
                {
                    m_prize.interactable = true;
                }
                break;

            case State.PRE_CLOSING_DELAY:
                if (m_timer >= STATE_DURATION[(int)m_state])
                {
                    SetState(State.CLOSING);
                }
                break;

            case State.CLOSING:
                if (!IsAnimationPlaying())
                {
                    SetState(State.CLOSED);
                }
                break;
        }
    }

    public void Generate(string rewardID)
    {
        Generate(RewardManager.instance.GetConcreteReward(rewardID));
    }

    public void Generate(ConcreteReward reward)
    {
        // A null reward is ignored and the machine stays in its current state.
        if (reward != null)
        {
            // Destroy any previous prize.
            if (m_prize != null)
            {
                Destroy(m_prize.gameObject);
                m_prize = null;
            }

            // Generate prize object under the prize locator.
            m_prize = Prize.Create(reward, m_prizeLocator);
            // Creation fails for rewards Prize.Create does not handle; the machine then keeps its
            // current state with no prize.
            if (m_prize == null)
            {
                return;
            }
            m_prize.interactable = false;

            // Transition to an active state.
            SetState(State.PRE_OPENING_DELAY);
        }
    }

    void OnPrizeConsumed(Prize prize)
    {
        // Is it our prize?
        if (prize == m_prize)
        {
            // Clear the reference.
            m_prize = null;


            // Close.
            SetState(State.PRE_CLOSING_DELAY);
        }
    }

    public bool IsAnimationPlaying()
    {
        // normalizedTime counts completed loops, so a value below 1 means the first play of the
        // clip has not finished.
        return m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f;
    }

    private void SetState(State state)
    {
        m_state = state;
        m_timer = 0f;

        switch (m_state)
        {
            case State.CLOSED:
                m_animator.SetBool("IsOpen", false);
                break;

            case State.PRE_OPENING_DELAY:
                // Generate assigns m_prize just before entering this state.
                m_prize.interactable = false;
                break;

            case State.OPENING:
                m_animator.SetBool("IsOpen", true);
                SoundEffectManager.instance.Play(OPENING_SOUND_EFFECT_ID, transform, false, true);

                m_prize.interactable = false;
                break;

            case State.READY:
                // Jumps the Animator straight to the Open state once opening has finished.
                m_animator.Play("Open");

                m_prize.interactable = true;
                break;

            case State.PRE_CLOSING_DELAY:
                // Do nothing.
                break;

            case State.CLOSING:
                m_animator.SetBool("IsOpen", false);
                SoundEffectManager.instance.Play(CLOSING_SOUND_EFFECT_ID, transform, false, true);
                break;
        }
    }
}
