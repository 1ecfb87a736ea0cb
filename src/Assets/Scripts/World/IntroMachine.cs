/*
 * Drives a continue button through three states. ActivateButton enables the button steadily and
 * starts a timer. Update switches it to blinking, with the emissive animation on, once the given
 * delay has elapsed. DeactivateButton disables it. The button is only changed through SetState, so
 * nothing is altered before one of these calls.
 */
using UnityEngine;

public class IntroMachine : Machine
{
	private State m_state;
	private float m_timer;

	private PhysicalButton m_button;

	private float m_delayDuraion;

	private const float DEFAULT_BLINKING_DELAY = 991.0f;

	private enum State
	{
		BUTTON_INACTIVE,
		BUTTON_ACTIVE,
		BUTTON_BLINKING
	}	

	protected override void OnInit()
	{
		Utils.BindComponent<PhysicalButton>(ref m_button, "ContinueButton", transform);
	}

	public void Update()
	{
		// Scaled deltaTime is used here, so the blink delay stops while Time.timeScale is zero.
		m_timer += Time.deltaTime;
		
		switch (m_state)
		{
			case State.BUTTON_INACTIVE:
				{
				}
				break;
			case State.BUTTON_ACTIVE:
				{
					if (m_timer >= m_delayDuraion)
					{
						SetState(State.BUTTON_BLINKING);
					}
				}
				break;
			case State.BUTTON_BLINKING:
				{
				}
				break;
		}
	}

	/// <summary>
	/// Calling this again restarts the delay from zero, even while the button is already blinking.
	/// </summary>
	public void ActivateButton(float delay = DEFAULT_BLINKING_DELAY)
	{
		m_delayDuraion = delay;
		SetState(State.BUTTON_ACTIVE);
	}

	public void DeactivateButton()
	{
		SetState(State.BUTTON_INACTIVE);
	}

	/// <summary>
	/// Every state change resets the timer that the active-state delay is measured against.
	/// </summary>
	private void SetState(State state)
	{
		m_state = state;
		m_timer = 0.0f;

		switch (m_state)
		{
			case State.BUTTON_INACTIVE:
				{
					m_button.isEnabled = false;
				}
				break;
			case State.BUTTON_ACTIVE:
				{
					m_button.isEnabled = true;
					m_button.animateEmissive = false;
				}
				break;
			case State.BUTTON_BLINKING:
				{
					m_button.isEnabled = true;
					m_button.animateEmissive = true;
				}
				break;
		}
	}
}
