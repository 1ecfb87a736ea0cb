/*
 * A gaze-activated teleport point. A gaze submit hides the reticle, plays the sound and fades out
 * for 0.15 s. It then fades in for 0.35 s while moving the avatar to this position and raising
 * OnActivated. When the fade-in ends, it shows the reticle and hides itself. Every other enabled
 * teleporter that is HIDDEN hears the event and becomes READY, so only the occupied teleporter
 * stays unusable. Activate moves the avatar at once with this rotation, without fading.
 */
#region Using Directives


using UnityEngine;

#endregion // Using Directives

public class Teleporter : GazeTarget
{
	#region Types

	public delegate void ActivatedEventHandler(Teleporter teleporter);
  
	#endregion // Types

	#region Static

	public static event ActivatedEventHandler OnActivated;

	#endregion // Static

	#region Fields

	private State m_state;
	private float m_timer;

	private Collider[] m_colliders;

	private const string ACTIVATION_SOUND_EFFECT = "teleport";
	private const string ACTIVATION_VISUAL_EFFECT = "";

	private static readonly float[] STATE_DURATION = new float[]{
		0.0f,	// HIDDEN
		0.0f,	// READY
		0.15f,	// TELEPORTING FADING OUT
		0.35f	// TELEPORTING FADING IN
	};

	private enum State
	{
		HIDDEN,
		READY,
		TELEPORTING_FADING_OUT,
		TELEPORTING_FADING_IN
	}

	#endregion // Fields

	#region Properties

	public bool ready
	{
		get
		{
			return m_state == State.READY;
		}
	}

	#endregion // Properties

	#region Methods

	public void Awake()
	{
		// Only colliders on active objects are cached here. HIDDEN and READY switch just these
		// colliders.
		m_colliders = GetComponentsInChildren<Collider>();
	}

	public void Start()
	{
		SetState(State.READY);
	}

	public void OnEnable()
	{
		OnActivated += OnTeleporterActivated;
		Room.OnLoaded += OnRoomLoaded;
	}

	public void OnDisable()
	{
		OnActivated -= OnTeleporterActivated;
		Room.OnLoaded -= OnRoomLoaded;
	}

	public void Update()
	{
		// Unscaled time keeps the fade timing the same when Time.timeScale changes.
		m_timer += Time.unscaledDeltaTime;

		switch (m_state)
		{
			case State.HIDDEN:
				{
				}
				break;
			case State.READY:
				{
				}
				break;
			case State.TELEPORTING_FADING_OUT:
				{
					if (m_timer >= STATE_DURATION[(int)m_state])
					{
						SetState(State.TELEPORTING_FADING_IN);
					}
				}
				break;
			case State.TELEPORTING_FADING_IN:
				{
					if (m_timer >= STATE_DURATION[(int)m_state])
					{
						GazeReticle.instance.Show();
						SetState(State.HIDDEN);
					}
				}
				break;
		}
	}

	protected override void OnGazeEnter()
	{
	}

	protected override void OnGazeExit()
	{
	}

	/// <summary>
	/// This sets interactable to false, so a second submit during the fades is not expected.
	/// </summary>
	protected override void OnGazeSubmit()
	{
		SetState(State.TELEPORTING_FADING_OUT);
	}

	protected override void OnGazeSelectionProgress(float progress)
	{
	}

	public void OnDrawGizmos()
	{
		Gizmos.color = Color.cyan;
		Gizmos.DrawWireSphere(transform.position, 0.5f);
	}

	public void OnDrawGizmosSelected()
	{
		if (!enabled)
		{
			return;
		}

		Gizmos.color = new Color32(0, 255, 255, 128);

		BoxCollider[] bcs = GetComponents<BoxCollider>();
		foreach (BoxCollider bc in bcs)
		{
			// The matrix puts collider center and size in local space. Only colliders on this
			// object are drawn, not those on its children.
			Gizmos.matrix = transform.localToWorldMatrix;
			Gizmos.DrawLine(Vector3.zero, bc.center);
			Gizmos.DrawCube(bc.center, bc.size);
		}

		SphereCollider[] sphs = GetComponents<SphereCollider>();
		foreach (SphereCollider sph in sphs)
		{
			Gizmos.matrix = transform.localToWorldMatrix;
			Gizmos.DrawLine(Vector3.zero, sph.center);
			Gizmos.DrawSphere(sph.center, sph.radius);
		}
	}

	public void Activate()
	{
		Avatar.instance.Move(transform.position, transform.rotation);
		SetState(State.HIDDEN);
		if (OnActivated != null)
		{
			OnActivated(this);
		}
	}

	/// <summary>
	/// The sender is skipped by the identity check. Teleporters that are already READY or mid-fade
	/// keep their state.
	/// </summary>
	private void OnTeleporterActivated(Teleporter teleporter)
	{
		if (teleporter != this && m_state == State.HIDDEN)
		{
			SetState(State.READY);
		}
	}

	private void OnRoomLoaded(Room room)
	{
	}

	private void SetState(State state)
	{
		m_state = state;
		m_timer = 0.0f;

		switch (m_state)
		{
			case State.HIDDEN:
				{
					interactable = false;

					foreach (Collider c in m_colliders)
					{
						c.enabled = false;
					}
				}
				break;
			case State.READY:
				{
					interactable = true;

					foreach (Collider c in m_colliders)
					{
						c.enabled = true;
					}
				}
				break;
			case State.TELEPORTING_FADING_OUT:
				{
					interactable = false;
					GazeReticle.instance.Hide();
					SoundEffectManager.instance.Play(ACTIVATION_SOUND_EFFECT);
					Fader.instance.FadeOut(STATE_DURATION[(int)m_state]);
				}
				break;
			case State.TELEPORTING_FADING_IN:
				{
					Fader.instance.FadeIn(STATE_DURATION[(int)m_state]);
					VisualEffectManager.instance.Play(ACTIVATION_VISUAL_EFFECT, transform.position, transform.rotation);
					// Only the position is set here. Activate also applies the teleporter's
					// rotation.
					Avatar.instance.Move(transform.position);

					if (OnActivated != null)
					{
						OnActivated(this);
					}
				}
				break;
		}
	}
	#endregion // Methods
}
