/*
 * Wraps one AudioSource as a reusable effect slot that plays one clip at a time, with a STOPPED,
 * PLAYING or PAUSED state. Init must run before Play because it caches the source. Play refuses
 * when the slot is busy, when any tag of the properties is at its limit, or when there is no clip.
 * On success it adds one to each tag, and Stop removes one, so tag counts follow the effects that
 * are playing. Update follows an attach transform and, when the source finishes, stops and calls
 * the callback.
 */
using UnityEngine;

public class SoundEffect : MonoBehaviour
{
	public delegate void OnFinished(SoundEffect effect);

	// Enumerations.
	public enum State
	{
		STOPPED,
		PLAYING,
		PAUSED
	}

	// Cached variables.
	private State m_state;
	private SoundEffectProperties m_properties;

	private AudioSource m_source;
	
	private Transform m_attach;

	private bool m_attached;
	private OnFinished m_callback;

	// Public methods.
	public void Init()
	{
		m_source = GetComponent<AudioSource>();

		// Linear rolloff: full volume within 1 unit, fading to silent at 30.
		m_source.minDistance = 1.0f;
		m_source.maxDistance = 30.0f;
		m_source.rolloffMode = AudioRolloffMode.Linear;
	}

	public void Update()
	{
		if(m_state != State.PLAYING)
		{
			return;
		}

		if(m_attached)
		{
			if(m_attach != null)
			{
				transform.position = m_attach.position;
			}
		}

		// A non-looping clip ending clears isPlaying, so the effect stops itself and notifies; a
		// looping clip plays until Stop.
		if(m_source == null || m_source.clip == null || !m_source.isPlaying)
		{
			Stop();

			if(m_callback != null)
			{
				m_callback(this);
			}
		}
	}

	public bool Play(SoundEffectProperties props, Vector3 pos, Transform attach, bool loop, bool is3DSound = false, float volume = 1.0f, float pitch = 1.0f, OnFinished callback = null)
	{
		if(m_state != State.STOPPED || props == null)
		{
			return false;
		}

		m_properties = props;
		bool play = true;

		if(m_properties.tags != null && m_properties.tags.Count > 0)
		{
			foreach(SoundEffectTag tag in m_properties.tags)
			{
				// A negative limit means unlimited; for example, limit 3 with count 3 blocks
				// playback, while limit -1 never does.
				if(tag.count >= tag.limit && tag.limit >= 0)
				{
					play = false;
					break;
				}
			}
		}

		if(!play)
		{
			return false;
		}

		AudioClip clip = m_properties.clip;

		if(clip == null)
		{
			return false;
		}

		// All tags are checked before any Add, so a refused play leaves every count unchanged.
		if(m_properties.tags != null && m_properties.tags.Count > 0)
		{
			foreach(SoundEffectTag tag in m_properties.tags)
			{
				tag.Add();
			}
		}

		transform.position = pos;

		m_source.spatialBlend = is3DSound ? 1.0f : 0.0f;

		if(attach == null)
		{
			m_attach = null;
			m_attached = false;
		}
		else
		{
			m_attach = attach;
			m_attached = true;

			// Attached sounds are always fully 3D, whatever is3DSound says.
			m_source.spatialBlend = 1.0f;
		}
		
		m_source.clip = clip;
		m_source.volume = volume;
		m_source.loop = loop;
		m_source.pitch = pitch;
		m_source.Play();

		m_callback = callback;

		m_state = State.PLAYING;

		return true;
	}
	
	public bool Stop()
	{
		if(m_state == State.STOPPED)
		{
			return false;
		}

		// Mirrors the Add calls in Play, returning each tag's count to its earlier value.
		if(m_properties.tags != null && m_properties.tags.Count > 0)
		{
			foreach(SoundEffectTag tag in m_properties.tags)
			{
				tag.Remove();
			}
		}

		m_source.Stop();
		
		m_state = State.STOPPED;
		
		return true;
	}

	public bool Pause()
	{
		if(m_state != State.PLAYING)
		{
			return false;
		}

		m_source.Pause();

		m_state = State.PAUSED;

		return true;
	}

	public bool Resume()
	{
		if(m_state != State.PAUSED)
		{
			return false;
		}

		m_source.Play();

		m_state = State.PLAYING;

		return true;
	}

	// Properties.
	public State state
	{
		get{ return m_state; }
	}

	public float volume
	{
		// Reports zero while paused; setting it has no effect while stopped.
		get{ return m_state != State.PAUSED ? m_source.volume : 0.0f; }
		set{ if(m_state != State.STOPPED){ m_source.volume = value; } }
	}

	// Static methods.
	public static void Clear(ref SoundEffect effect)
	{
		// Stops the effect, releasing its tag counts, and clears the caller's reference.
		if(effect != null)
		{
			effect.Stop();
			effect = null;
		}
	}
}
