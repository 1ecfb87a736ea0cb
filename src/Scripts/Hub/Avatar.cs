/*
 * Keeps a single persistent player rig that survives scene loads and tracks which toy, if any, is
 * held. It moves through INITIAL, IDLE and HOLDING_TOY: a room-load event takes it out of INITIAL,
 * a toy-selection event puts it into HOLDING_TOY, and throw input in Update throws the toy and
 * returns it to IDLE. Once out of INITIAL, each LateUpdate places the interaction locator on the
 * floor in front of the VR controller, at a distance set by the pet's evolution level. That point
 * is snapped to the nav mesh when a nearby point is found.
 */
using UnityEngine;
using UnityEngine.AI;

public class Avatar : MonoBehaviour
{
    private enum State
    {
        INITIAL,
        IDLE,
        HOLDING_TOY
    }

    /// <summary>
    /// Indexed by the pet's evolution level, so level 0 places the locator 1.5 units ahead and
    /// level 2 places it 2.1 units ahead. The same value is the nav mesh search radius.
    /// </summary>
    private static readonly float[] INTERACTION_LOCATOR_RADIUS = new float[] {
        1.5f,
        1.8f,
        2.1f
    };

    private State m_state;
    /// <summary>
    /// Seconds since the last SetState, counted in unscaled time so time-scale changes do not slow
    /// it.
    /// </summary>
    private float m_timer;
    private Transform m_interactionLocator;
    private Transform m_controllerLocator;
    private Transform m_toyLocator;
    private Toy m_toy;
    private AudioListener m_audioListener;

	private static Avatar m_instance;

    public static Avatar instance
    {
    	get
    	{
    		return m_instance;
    	}
    }

	public void Awake()
    {
    	// Only the first Avatar to wake becomes the instance. Later ones still bind locators and
    	// persist across loads.
    	if (m_instance == null)
    	{
    		m_instance = this;
    	}

        // Locators are child transforms looked up by name, and LateUpdate writes to the
        // interaction locator every frame.
        Utils.BindTransform(ref m_toyLocator, "ToyLocator", transform);
        Utils.BindTransform(ref m_interactionLocator, "InteractionLocator", transform);
        Utils.BindTransform(ref m_controllerLocator, "ControllerLocator", transform);

        m_audioListener = GetComponentInChildren<AudioListener>();
            
        DontDestroyOnLoad(gameObject);

        SetState(State.INITIAL);
    }

    public void Start()
    {
    }

    public void OnEnable()
    {
    	// Removal with a new delegate works because C# matches delegates by target and method.
    	Toy.OnSelected += new Toy.SelectedEventHandler(OnToySelected);
        Room.OnLoaded += new Room.LoadedEventHandler(OnRoomLoaded);
    }

    public void OnDisable()
    {
    	Toy.OnSelected -= new Toy.SelectedEventHandler(OnToySelected);
        Room.OnLoaded -= new Room.LoadedEventHandler(OnRoomLoaded);
    }

    public void Update()
    {
    	m_timer += Time.unscaledDeltaTime;

    	switch (m_state)
    	{
    		case State.IDLE:
    			break;

    		case State.HOLDING_TOY:
                // The reference is cleared after Throw, so the toy getter returns null once the
                // toy has been thrown.
                if (VRInputController.instance.throwInput)
                {
                    m_toy.Throw();
                    m_toy = null;
                    SetState(State.IDLE);
                }
    			break;
    	}

    }

    public void LateUpdate()
    {
            // Nothing is placed until OnRoomLoaded moves the state out of INITIAL.
            if (m_state == State.INITIAL)
            {
                return;
            }

            // Set rotation of interaction locator.
            // Only need to consider y component of rotation.
            m_interactionLocator.rotation = Quaternion.Euler(0, VRInputController.instance.transform.rotation.eulerAngles.y, 0);

            // Set position of interaction locator.
            m_interactionLocator.position = VRInputController.instance.transform.position + INTERACTION_LOCATOR_RADIUS[Profile.instance.pet.evolutionLevel] * m_interactionLocator.forward;
            // Flattening to y = 0 puts the point at floor height before sampling. If no nav mesh
            // point lies within the radius, the flattened point is kept.
            m_interactionLocator.position = new Vector3(m_interactionLocator.position.x, 0, m_interactionLocator.position.z);
            NavMeshHit hit;
            // An area mask of -1 searches every nav mesh area.
            if (NavMesh.SamplePosition(m_interactionLocator.position, out hit, INTERACTION_LOCATOR_RADIUS[Profile.instance.pet.evolutionLevel], -1))
            {
                m_interactionLocator.position = hit.position;
            }
    }

    public void Move(Vector3 position)
    {
        transform.position = position;
    }

    public void Move(Vector3 position, Quaternion rotation)
    {
        transform.position = position;
        transform.rotation = rotation;
    }

    public Transform interactionLocator
    {
    	get
    	{
    		return m_interactionLocator;
    	}
    }
    
    public Transform controllerLocator
    {
        get
        {
            return m_controllerLocator;
        }
    }

    public Transform toyLocator
    {
    	get
    	{
    		return m_toyLocator;
    	}
    }

    public AudioListener audioListener
    {
    	get
    	{
    		return m_audioListener;
    	}
    }

    public Toy toy
    {
    	get
    	{
    		return m_toy;
    	}
    }

    /// <summary>
    /// A new selection replaces any held toy and resets the timer.
    /// </summary>
    private void OnToySelected(Toy toy)
    {
    	m_toy = toy;
    	SetState(State.HOLDING_TOY);
    }

    private void OnRoomLoaded(Room room)
    {
        // Only the first room load leaves INITIAL. Later loads keep the current state, including
        // HOLDING_TOY.
        if (m_state == State.INITIAL)
        {
            SetState(State.IDLE);
        }
    }

    private void SetState(State state)
    {
    	m_state = state;
    	m_timer = 0;
    	
    	switch (m_state)
    	{
    		case State.IDLE:
    			break;

    		case State.HOLDING_TOY:
                break;
    	}

    }
}
