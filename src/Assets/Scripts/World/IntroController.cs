/*
 * Runs the intro as a timed state machine. Init binds the pet, machine and display, then Update
 * waits 1.5 s. For each entry in MESSAGES, it shows the text and sets the pet action. It waits for
 * the display to finish animating, then turns on the machine's button and waits for a click from
 * the static Machine.OnMachineButtonClicked event. It hides the text for 0.5 s and moves to the
 * next message. After the last message it stops sound effects, and done becomes true.
 */
using UnityEngine;

public class IntroController : MonoBehaviour
{
	private State m_state;
	private float m_timer;

	private IntroPet m_pet;
	private IntroMachine m_machine;
	private IntroDisplay m_display;

	private int m_currentMessageIndex;

	private struct Message
	{
		public string stringID;
		public IntroPet.Action petAction;

		public Message(string _stringID, IntroPet.Action _petAction)
		{
			stringID = _stringID;
			petAction = _petAction;
		}
	}

	/// <summary>
	/// Messages play in array order. SetState(INITIAL) sets the index to -1, so the first
	/// MESSAGE_ANIMATING step increments it to 0.
	/// </summary>
	private static readonly Message[] MESSAGES = new Message[]
	{
		new Message("INTRO_MESSAGE_00", IntroPet.Action.NONE),
		new Message("INTRO_MESSAGE_01", IntroPet.Action.MOVE_TO_PLAYER),
		new Message("INTRO_MESSAGE_02", IntroPet.Action.ROAM),
		new Message("INTRO_MESSAGE_03", IntroPet.Action.NONE),
		new Message("INTRO_MESSAGE_04", IntroPet.Action.NONE),
		new Message("INTRO_MESSAGE_05", IntroPet.Action.NONE),
		new Message("INTRO_MESSAGE_06", IntroPet.Action.NONE),
		new Message("INTRO_MESSAGE_07", IntroPet.Action.NONE),
		new Message("INTRO_MESSAGE_08", IntroPet.Action.MOVE_TO_PLAYER)
	};

	/// <summary>
	/// Indexed by (int)State, so entries must stay in enum order. A zero entry is never read,
	/// because those states end on an event rather than a timer.
	/// </summary>
	private static readonly float[] STATE_DURATION = new float[]{
		0.0f,	// INITIAL
		1.5f,	// INITIAL_DELAY
		0.0f,	// MESSAGE_ANIMATING
		0.0f,	// MESSAGE_SHOWING
		0.5f,	// MESSAGE_DELAY
		0.0f	// DONE
	};

	private enum State
	{
		INITIAL,
		INTIIAL_DELAY,
		MESSAGE_ANIMATING,
		MESSAGE_SHOWING,
		MESSAGE_DELAY,
		DONE
	}

	public bool done
	{
		get
		{
			return m_state == State.DONE;
		}
	}

	public void Init()
	{
		Utils.BindComponent<IntroPet>(ref m_pet, "IntroPet");
		Utils.BindComponent<IntroMachine>(ref m_machine, "IntroMachine");
		Utils.BindComponent<IntroDisplay>(ref m_display, "IntroDisplay");

		m_pet.Init();

		SetState(State.INITIAL);
	}

	public void OnEnable()
	{
		// This hears clicks from every machine, but OnMachineButtonClicked acts only in
		// MESSAGE_SHOWING. Clicks during animation or the delay are ignored.
		Machine.OnMachineButtonClicked += OnMachineButtonClicked;
	}

	public void OnDisable()
	{
		Machine.OnMachineButtonClicked -= OnMachineButtonClicked;
	}

	public void Update()
	{
		m_timer += Time.deltaTime;
		
		switch (m_state)
		{
			// INITIAL lasts one frame. SetState resets m_timer, so the 1.5 s delay counts from
			// that transition.
			case State.INITIAL:
				{
					SetState(State.INTIIAL_DELAY);
				}
				break;
			case State.INTIIAL_DELAY:
				{
					if (m_timer >= STATE_DURATION[(int)m_state])
					{
						SetState(State.MESSAGE_ANIMATING);
					}
				}
				break;
			case State.MESSAGE_ANIMATING:
				{
					if (!m_display.animating)
					{
						SetState(State.MESSAGE_SHOWING);
					}
				}
				break;
			case State.MESSAGE_SHOWING:
				{
				}
				break;
			case State.MESSAGE_DELAY:
				{
					if (m_timer >= STATE_DURATION[(int)m_state])
					{
						// With nine messages, the delay after index 8 ends in DONE. Any earlier
						// index moves on to the next message.
						if (m_currentMessageIndex >= MESSAGES.Length - 1)
						{
							SetState(State.DONE);
						}
						else
						{
							SetState(State.MESSAGE_ANIMATING);
						}
					}
				}
				break;
			case State.DONE:
				{
				}
				break;
		}
	}

	private void OnMachineButtonClicked(Machine machine, string buttonName)
	{
		if (m_state == State.MESSAGE_SHOWING)
		{
			SetState(State.MESSAGE_DELAY);
		}
	}

	private void SetState(State state)
	{
		m_state = state;
		m_timer = 0.0f;

		switch (m_state)
		{
			case State.INITIAL:
				{
					m_currentMessageIndex = -1;
				}
				break;
			case State.INTIIAL_DELAY:
				{
					m_machine.DeactivateButton();
					m_display.HideText();
				}
				break;
			case State.MESSAGE_ANIMATING:
				{
					++ m_currentMessageIndex;
					m_display.ShowText(MESSAGES[m_currentMessageIndex].stringID, true);
					m_pet.SetAction(MESSAGES[m_currentMessageIndex].petAction);
				}
				break;
			case State.MESSAGE_SHOWING:
				{
					m_machine.ActivateButton();
				}
				break;
			case State.MESSAGE_DELAY:
				{
					m_machine.DeactivateButton();
					m_display.HideText();
				}
				break;
			case State.DONE:
				{
					SoundEffectManager.instance.Stop();
				}
				break;
		}
	}
}
