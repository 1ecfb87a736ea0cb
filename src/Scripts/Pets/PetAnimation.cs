using UnityEngine;

// Drives the animator of a pet's visual.
public class PetAnimation : MonoBehaviour
{
	public delegate void EventHandler(PetAnimation animation, string param);

	// Raised by the events of the animation clips (footsteps).
	public static event EventHandler OnEvent;

	private Animator m_animator;

	// What the pet's eyes follow.
	public Transform eyeTrackingTarget { get; set; }

	public void Init(int evolutionLevel)
	{
		m_animator = GetComponentInChildren<Animator>();
	}

	public void CrossFade(string stateName, float transitionDuration)
	{
		m_animator.CrossFade(stateName, transitionDuration);
	}

	public void Play(string stateName)
	{
		m_animator.Play(stateName);
	}

	public bool IsTransitioning(int layer = 0)
	{
		return m_animator.IsInTransition(layer);
	}

	// Whether that animation is the current one and has yet to finish.
	public bool IsPlaying(string stateName, int layer = 0)
	{
		AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(layer);
		return info.IsName(stateName) && info.normalizedTime < 1.0f;
	}

	// Whether the current animation (or the named one) has yet to finish.
	public bool IsPlayingOrTransitioning(string stateName = null)
	{
		if (m_animator.IsInTransition(0))
		{
			return true;
		}

		AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(0);
		return (stateName == null || info.IsName(stateName)) && info.normalizedTime < 1.0f;
	}

	// Called by name by the animation clips' events.
	public void AnimationEvent(string param)
	{
		if (OnEvent != null)
		{
			OnEvent(this, param);
		}
	}
}
