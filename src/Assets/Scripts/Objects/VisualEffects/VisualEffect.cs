/*
 * Wraps one instantiated prefab as an effect that can be pooled, and plays all its particle
 * systems and animations together. Init loads the prefab from Resources as a child, gathers its
 * Animation and ParticleSystem components and enters READY. READY resets the transform, stops and
 * clears particles, rewinds animations and deactivates the object. Play places and activates a
 * READY instance and enters PLAYING. LateUpdate then follows the optional attach transform. Once
 * no particle is alive and no animation is playing, it calls the callback and returns to READY.
 */
using UnityEngine;

[SelectionBase]
public class VisualEffect : MonoBehaviour
{
	// public //
	public delegate void OnFinished(VisualEffect effect);

	public void Awake()
	{
	}

	public void Start()
	{
	}

	public void Init(string visualPath)
	{
		try
		{
			// Instantiate throws when Resources.Load finds nothing, which leads to the warning
			// below and an effect with no parts.
			GameObject child = Instantiate<GameObject>(Resources.Load(visualPath) as GameObject);
			
			child.transform.parent = transform;
			child.transform.localPosition = Vector3.zero;
		}
		catch
		{
			Debug.LogWarningFormat("Visual effect prefab not found: '{0}'. Make sure that the path:\n* Does not include a file extension\n* Does not start with a '/'", visualPath);
		}

		// Inactive children are included so components under disabled objects are still found.
		m_animations = gameObject.GetComponentsInChildren<Animation>(true);
		
		m_particles = gameObject.GetComponentsInChildren<ParticleSystem>(true);
		
		name = visualPath;
		
		SetState(State.READY);
	}

	private enum State
	{
		INITIAL = 0,
		READY,
		PLAYING
	}

	private State m_state;

	private Animation[] 	m_animations;
	private ParticleSystem[] 	m_particles;

	private Transform	m_attach;
	private bool	m_attached;
	private Vector3	m_scale;

	private OnFinished m_callback;

	public void LateUpdate()
	{
		switch (m_state)
		{
			case State.INITIAL:
				// An object that was never given Init deactivates itself here.
				gameObject.SetActive(false);
				break;
				
			case State.READY:
				break;
				
			case State.PLAYING:

				// check for destroyed attach
				if (m_attached && (m_attach == null || m_attach.gameObject == null || !m_attach.gameObject.activeInHierarchy))
				{
					SetState(State.READY);
					break;
				}

				// An effect with no particles or animations never finishes by itself; it only
				// follows its target until it is stopped or the target goes away.
				if ((m_particles.Length > 0 || m_animations.Length > 0))
				{
					// check particles
					bool finished = true;

					for (int i = 0; i < m_particles.Length; i++)
					{
						if (m_particles[i].IsAlive())
						{
							finished = false;

							break;
						}
					}

					// check animations
					if (finished)
					{
						for (int i = 0; i < m_animations.Length; i++)
						{
							if (m_animations[i].isPlaying)
							{
								finished = false;

								break;
							}
						}
					}

					// update status
					if (finished)
					{
						if (m_callback != null)
						{
							m_callback(this);
						}

						SetState(State.READY);
					}
					// update position
					else if (m_attach != null)
					{
						transform.position = m_attach.position;
						transform.rotation = m_attach.rotation;
						// The final scale is the target's local scale times Play's scale on each
						// axis: target (2,2,2) with Play scale (0.5,1,1) gives (1,2,2).
						transform.localScale = new Vector3(m_attach.localScale.x * m_scale.x, m_attach.localScale.y * m_scale.y, m_attach.localScale.z * m_scale.z);
					}
				}
				else
				{
					// update position
					if (m_attach != null)
					{
						transform.position = m_attach.position;
						transform.rotation = m_attach.rotation;
						transform.localScale = new Vector3(m_attach.localScale.x * m_scale.x, m_attach.localScale.y * m_scale.y, m_attach.localScale.z * m_scale.z);
					}


				}



				break;
		}
	}

	public bool ready
	{
		get { return m_state == State.READY; }
	}

	public void Play(Vector3 pos, Quaternion rotation=default(Quaternion), Vector3 scale=default(Vector3), Transform attach=null, OnFinished callback=null)
	{
		// A zero-length scale, which is the default, becomes (1,1,1); this happens before the
		// READY check.
		if (scale.magnitude <= 0f)
		{
			scale = Vector3.one;
		}

		// Play on an effect that is already playing is ignored.
		if (m_state != State.READY)
		{
			return;
		}

		transform.position   = pos;
		transform.rotation   = rotation;
		transform.localScale = scale;

		m_scale = scale;

		if (attach == null)
		{
			m_attach = null;
			m_attached = false;
		}
		else
		{
			m_attach = attach;
			m_attached = true;
		}

		m_callback = callback;

		// Activated before entering PLAYING so the particle and animation Play calls run on an
		// active object.
		gameObject.SetActive(true);
		
		SetState(State.PLAYING);
	}

	public void Stop()
	{
		if (m_state == State.PLAYING)
		{
			SetState(State.READY);
		}
	}

	/// <summary>
	/// Passing by ref lets the caller's own field be nulled in the same call.
	/// </summary>
	public static void Clear(ref VisualEffect effect)
	{
		if (effect != null)
		{
			effect.Stop();
			effect = null;
		}
	}



	// private ///
	private void SetState(State state)
	{
		m_state = state;

		switch(m_state)
		{
			case State.INITIAL:
				break;

			case State.READY:

				m_attach 		= null;
				m_attached 		= false;
				// Clearing the callback here means Stop never calls it; only a natural finish in
				// LateUpdate does.
				m_callback 		= null;

				// reset all transform info
				transform.position   = Vector3.zero;
				transform.rotation   = Quaternion.identity;
				transform.localScale = Vector3.one;

				// reset all particles
				for (int i = 0; i < m_particles.Length; i++)
				{
					m_particles[i].Stop();
					m_particles[i].Clear();
				}

				// reset all animations
				for (int i = 0; i < m_animations.Length; i++)
				{
					m_animations[i].Rewind();
				}

				gameObject.SetActive(false);

				break;

			case State.PLAYING:

				// start all particle emitters
				for (int i = 0; i < m_particles.Length; i++)
				{
					// Play(true) also starts child particle systems.
					m_particles[i].Play(true);
				}

				// start all animations
				for (int i = 0; i < m_animations.Length; i++)
				{
					m_animations[i].Play();
				}

				break;
		}
	}
}
