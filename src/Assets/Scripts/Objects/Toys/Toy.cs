/*
 * Represents a gaze-selectable toy with four physics states: idle, easing toward an attach point,
 * locked to that point, and flying after a throw. Create instantiates the model prefab and calls
 * Init, which caches the rigidbody and colliders and enters IDLE. SetState then sets kinematics,
 * gravity, interactability and colliders for each state. A gaze submit marks a NEW profile entry
 * SEEN, attaches the toy to the avatar's toy locator and raises OnSelected. Throw gives the toy a
 * relative velocity kick and raises OnThrown. Before a profile save, the toy writes its pose into
 * its entry.
 */
using UnityEngine;
using System;

public class Toy : GazeTarget
{
	// global ///
	public delegate void SelectedEventHandler(Toy toy);

	/// <summary>
	/// These events are static, so they fire for every toy; listeners such as ToyRack compare the
	/// instance they receive.
	/// </summary>
	public static event SelectedEventHandler OnSelected;

	public delegate void ThrownEventHandler(Toy toy);

	public static event ThrownEventHandler OnThrown;

	public void Init(ToyProperties props)
	{
		m_properties = props;

		m_rigidbody = GetComponentInChildren<Rigidbody>();

		// Inactive colliders are included because SetState turns colliders on and off and must
		// reach all of them.
		m_colliders = GetComponentsInChildren<Collider>(true);

		// Cleared before entering IDLE, so attached reads false after Init.
		m_attachLocator = null;

		SetState(State.IDLE);
	}

	public void OnEnable()
	{
		Profile.OnPreSave += OnProfilePreSave;
	}

	public void OnDisable()
	{
		Profile.OnPreSave -= OnProfilePreSave;
	}

	/// <summary>
	/// Running in LateUpdate means the toy reads the locator's pose after this frame's Update calls
	/// have moved it.
	/// </summary>
	public void LateUpdate()
	{
		m_timer += Time.deltaTime;

		switch (m_state)
		{
			case State.IDLE:
				break;

			case State.ATTACHING:

				// Eases from the pose captured in Attach over 0.25 s with out-cubic easing. The
				// target is re-read each frame, so a moving locator is tracked.
				transform.position = Easing.Apply(m_attachingStartPosition, m_attachLocator.position, m_timer, ATTACHING_DURATION, EasingType.OUT_CUBIC);
				transform.rotation = Easing.Apply(m_attachingStartRotation, m_attachLocator.rotation, m_timer, ATTACHING_DURATION, EasingType.OUT_CUBIC);

				if (m_timer >= ATTACHING_DURATION)
				{
					SetState(State.ATTACHED);
				}

				break;

			case State.ATTACHED:

				transform.position = m_attachLocator.position;
				transform.rotation = m_attachLocator.rotation;

				break;

			case State.FLYING:

				// Once the body's speed drops to 0.25 units per second or less, the throw is over
				// and the toy becomes idle and interactable again.
				if (m_rigidbody.velocity.magnitude <= FLYING_SPEED_THRESHOLD)
				{
					SetState(State.IDLE);
				}

				break;

		}
	}

	/// <summary>
	/// remainInteractable affects only the ATTACHED state; while easing in, the toy is never
	/// interactable. A null locator simply makes the toy idle.
	/// </summary>
	public void Attach(Transform locator, bool remainInteractable=false, bool immediately=false)
	{
		m_attachLocator 			= locator;
		m_attachingStartPosition 	= transform.position;
		m_attachingStartRotation 	= transform.rotation;

		m_interactableWhenAttached = remainInteractable;

		if (m_attachLocator != null)
		{
			SetState(immediately ? State.ATTACHED : State.ATTACHING);
		}
		else
		{
			SetState(State.IDLE);
		}
	}

	public void Detach(Vector3 force=default(Vector3), Vector3 torque=default(Vector3))
	{
		m_attachLocator = null;

		// Entering IDLE first makes the body non-kinematic, since forces on a kinematic body have
		// no effect. The force is in world space and the torque in local space.
		SetState(State.IDLE);

		m_rigidbody.AddForce(force, ForceMode.VelocityChange);
		m_rigidbody.AddRelativeTorque(torque, ForceMode.VelocityChange);
	}

	public void Throw()
	{
		Throw(THROW_FORCE, THROW_TORQUE);
	}

	public void Throw(Vector3 force, Vector3 torque)
	{
		m_attachLocator = null;

		SetState(State.FLYING);

		SoundEffectManager.instance.Play("throw-toy", transform);

		// Both are in the toy's local axes, so the default throw is 5 units per second up and 5
		// forward, plus a spin about local x and y.
		m_rigidbody.AddRelativeForce(force, ForceMode.VelocityChange);
		m_rigidbody.AddRelativeTorque(torque, ForceMode.VelocityChange);

		// notify listeners
		if (OnThrown != null)
		{
			OnThrown(this);
		}
	}

	public bool attached
	{
		get { return m_attachLocator != null; }
	}
	
	public ToyProperties properties
	{
		get { return m_properties; }
	}

	public static Toy Create(ToyProperties props, Transform parent, Vector3 position, Quaternion rotation)
	{
		if (props == null || string.IsNullOrEmpty(props.model))
		{
			return null;
		}

		// The model path is a Resources path; the prefab is instantiated, not loaded in place.
		GameObject prefab = Instantiate<GameObject>(Resources.Load(props.model) as GameObject);

		// strip the model path to act the name of the GameObject for easy debugging
		prefab.name = props.model.Substring(props.model.LastIndexOf("/") + 1);

		// If the prefab has no Toy component, the new object is left unparented at its prefab pose
		// and null is returned.
		Toy toy = prefab.GetComponent<Toy>();
		
		if (toy != null)
		{
			toy.transform.SetParent(parent);
			toy.transform.position = position;
			toy.transform.rotation = rotation;
			toy.Init(props);
		}
		
		return toy;
		
	}

	// event handlers ///
	private void OnProfilePreSave()
	{
		// A toy whose id has no profile entry saves nothing.
		ProfileToys.Entry e = Profile.instance.toys.GetEntry(m_properties.id);

		if (e != null)
		{
			e.position = transform.position;
			e.rotation = transform.rotation;
		}
	}

	protected override void OnGazeSubmit()
	{
		// The first grab turns a NEW toy into SEEN; other statuses are left alone.
		if ((Profile.instance.toys.GetEntry(m_properties.id) != null) && (Profile.instance.toys.GetEntry(m_properties.id).status == ProfileToys.Status.NEW))
		{
			Profile.instance.toys.GetEntry(m_properties.id).status = ProfileToys.Status.SEEN;
		}

		SoundEffectManager.instance.Play("grab-toy", transform);

		// Default arguments: the toy eases into the avatar locator and is not interactable while
		// held.
		Attach(Avatar.instance.toyLocator);

		if (OnSelected != null)
		{
			OnSelected(this);
		}
	}

	private void OnCollisionEnter(Collision collision)
	{
		// Any nonzero relative speed plays the toy's impact sound at the contact object's
		// position.
		if (collision.relativeVelocity.magnitude > 0)
		{
			SoundEffectManager.instance.Play(m_properties.impactSoundID, transform.position);
		}
	}

	// private ///
	private enum State
	{
		IDLE = 0,
		ATTACHING,
		ATTACHED,
		FLYING
	}

	private State m_state;

	private float m_timer;

	private ToyProperties m_properties;

	private Rigidbody 	m_rigidbody;
	private Collider[] 	m_colliders;
	private Transform 	m_attachLocator;
	private Vector3 	m_attachingStartPosition;
	private Quaternion 	m_attachingStartRotation;
	private bool 		m_interactableWhenAttached;

	private static readonly Vector3 THROW_FORCE  = new Vector3(0f, 5f, 5f);
	private static readonly Vector3 THROW_TORQUE = new Vector3(5f, 5f, 0f);

	private const float ATTACHING_DURATION = 0.25f;

	private const float FLYING_SPEED_THRESHOLD = 0.25f;

	private void SetState(State state)
	{
		m_state = state;
		m_timer = 0f;

		switch(m_state)
		{
			case State.IDLE:

				m_rigidbody.isKinematic = false;
				m_rigidbody.useGravity  = true;

				interactable = true;

				for (int i = 0; i < m_colliders.Length; i++)
				{
					m_colliders[i].enabled = true;
				}

				break;

			case State.ATTACHING:

				m_rigidbody.isKinematic = true;
				m_rigidbody.useGravity  = false;

				interactable = false;

				for (int i = 0; i < m_colliders.Length; i++)
				{
					m_colliders[i].enabled = false;
				}

				break;

			case State.ATTACHED:

				m_rigidbody.isKinematic = true;
				m_rigidbody.useGravity  = false;

				// Callers that pass true, such as ToyRack, keep the toy gazeable and collidable
				// while it sits in place.
				interactable = m_interactableWhenAttached;

				for (int i = 0; i < m_colliders.Length; i++)
				{
					m_colliders[i].enabled = m_interactableWhenAttached;
				}
				
				break;

			case State.FLYING:

				m_rigidbody.isKinematic = false;
				m_rigidbody.useGravity  = true;

				interactable = false;

				for (int i = 0; i < m_colliders.Length; i++)
				{
					m_colliders[i].enabled = true;
				}
				
				break;
		}
	}
}
