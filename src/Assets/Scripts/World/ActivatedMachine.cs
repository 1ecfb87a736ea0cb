/*
 * Runs a timed activation state machine for a machine. Activate and Deactivate either jump
 * straight to ACTIVE or INACTIVE, or store a delay and an animation length and enter a delay
 * state. Update adds unscaled frame time to a timer and moves on once each stored duration
 * elapses, passing a 0–1 progress to OnActivation or OnDeactivation while animating.
 * SetActivationState resets the timer on every change, switches interactable, and fires the
 * OnActivated and OnDeactivated hooks.
 */
using UnityEngine;

public abstract class ActivatedMachine : Machine
{
	/// <summary>
	/// The non-immediate cycle is INACTIVE, PRE_ACTIVATION_DELAY, ACTIVATING, ACTIVE,
	/// PRE_DEACTIVATION_DELAY, DEACTIVATING, then back to INACTIVE.
	/// </summary>
	protected enum ActivationState
	{
		INACTIVE,
		PRE_ACTIVATION_DELAY,
		ACTIVATING,
		ACTIVE,

		PRE_DEACTIVATION_DELAY,
		DEACTIVATING
	}

	protected ActivationState m_activationState;
	/// <summary>
	/// Seconds spent in the current state. SetActivationState sets it back to zero.
	/// </summary>
	protected float m_activationTimer;

	/// <summary>
	/// Each Activate or Deactivate call overwrites these, even an immediate call that never uses
	/// them.
	/// </summary>
	protected float m_preActivationDelayDuration;
	protected float m_activatingDuration;
	protected float m_preDeactivationDelayDuration;
	protected float m_deactivatingDuration;

	public bool isActive
	{
		get
		{
			return m_activationState == ActivationState.ACTIVE;
		}
	}

	/// <summary>
	/// True in any delay or animation state, the four states between the two resting ones.
	/// </summary>
	public bool animating
	{
		get
		{
			return m_activationState != ActivationState.ACTIVE && m_activationState != ActivationState.INACTIVE;
		}
	}

	/// <summary>
	/// Starting inactive clears interactable and fires OnDeactivated once at init.
	/// </summary>
	protected override void OnInit()
	{
		SetActivationState(ActivationState.INACTIVE);
	}

	public virtual void Update()
	{
		// Unscaled time keeps transitions running even when Time.timeScale is zero.
		m_activationTimer += Time.unscaledDeltaTime;

		switch (m_activationState)
		{
			case ActivationState.INACTIVE:
				{					
				}
				break;
			case ActivationState.PRE_ACTIVATION_DELAY:
				{
					if (m_activationTimer >= m_preActivationDelayDuration)
					{
						SetActivationState(ActivationState.ACTIVATING);
					}
				}
				break;
			case ActivationState.ACTIVATING:
				{
					// Take an activating duration of 1.0 and a timer of 0.25: progress is 0.25. A
					// zero or negative duration gives 1 at once, and the check below then reaches
					// ACTIVE in the same frame.
					OnActivation(m_activatingDuration > 0.0f ? Mathf.Clamp01(m_activationTimer / m_activatingDuration) : 1.0f);

					// On the frame the duration is reached, the hook above has already received a
					// progress of 1. Only then does the state switch.
					if (m_activationTimer >= m_activatingDuration)
					{
						SetActivationState(ActivationState.ACTIVE);
					}
				}
				break;
			case ActivationState.ACTIVE:
				{
				}
				break;
			case ActivationState.PRE_DEACTIVATION_DELAY:
				{
					if (m_activationTimer >= m_preDeactivationDelayDuration)
					{
						SetActivationState(ActivationState.DEACTIVATING);
					}
				}
				break;
			case ActivationState.DEACTIVATING:
				{
					OnDeactivation(m_deactivatingDuration > 0.0f ? Mathf.Clamp01(m_activationTimer / m_deactivatingDuration) : 1.0f);

					if (m_activationTimer >= m_deactivatingDuration)
					{
						SetActivationState(ActivationState.INACTIVE);
					}
				}
				break;
		}
	}

	protected virtual void OnActivated()
	{		
	}

	protected virtual void OnDeactivated()
	{		
	}

	/// <summary>
	/// With immediately true, the delay and animation are skipped. Calling it while already ACTIVE
	/// re-enters ACTIVE and fires OnActivated again.
	/// </summary>
	public virtual void Activate(bool immediately = true, float delayDuration = 0.5f, float animationDuration = 1.0f)
	{
		m_preActivationDelayDuration = delayDuration;
		m_activatingDuration = animationDuration;
		SetActivationState(immediately ? ActivationState.ACTIVE : ActivationState.PRE_ACTIVATION_DELAY);
	}

	public virtual void Deactivate(bool immediately = true, float delayDuration = 0.5f, float animationDuration = 1.0f)
	{
		m_preDeactivationDelayDuration = delayDuration;
		m_deactivatingDuration = animationDuration;
		SetActivationState(immediately ? ActivationState.INACTIVE : ActivationState.PRE_DEACTIVATION_DELAY);
	}

	protected virtual void OnActivation(float progress)
	{
	}

	protected virtual void OnDeactivation(float progress)
	{
	}

	/// <summary>
	/// Entering any state resets the timer, even re-entering the current one.
	/// </summary>
	private void SetActivationState(ActivationState state)
	{
		m_activationState = state;
		m_activationTimer = 0.0f;

		switch (m_activationState)
		{
			case ActivationState.INACTIVE:
				{
					// Interactable is set only on entering INACTIVE, ACTIVE or
					// PRE_DEACTIVATION_DELAY. The other states leave it as it was.
					interactable = false;
					OnDeactivated();
				}				
				break;
			case ActivationState.PRE_ACTIVATION_DELAY:
				{
				}
				break;
			case ActivationState.ACTIVATING:
				{
				}
				break;
			case ActivationState.ACTIVE:
				{					
					interactable = true;
					OnActivated();
				}
				break;

			case ActivationState.PRE_DEACTIVATION_DELAY:
				{
					interactable = false;
				}
				break;
			case ActivationState.DEACTIVATING:
				{
				}
				break;
		}
	}
}
