/*
 * Drives a pet in the hub intro with a nav mesh agent and a small state machine. Init builds a
 * model child with PetVisual, adds the animation and agent components, and gathers tagged points
 * of interest. Init must run before SetAction, because state entry uses those components.
 * SetAction starts one of two sequences: a run to a fixed spot, a happy animation, then sitting;
 * or a yawn followed by an endless loop of walking to random points of interest and idling for 4.5
 * to 5 seconds. SetState does each state's entry work, while Update watches the agent, animation
 * and timer to pick the next state.
 */
using UnityEngine;
using UnityEngine.AI;

public class IntroPet : MonoBehaviour
{
    public enum Action
    {
        NONE = -1,
        MOVE_TO_PLAYER = 0,
        ROAM = 1
    }

    /// <summary>
    /// Pool for ROAMING_IDLE; one entry is picked at random on each entry to that state.
    /// </summary>
    private static readonly string[] ROMAING_IDLE_ANIMATIONS = new string[] {
        "Grabbing",
        "Idle",
        "Happy",
        "Victory",
        "Sitting",
        "Yawning"
    };
    /// <summary>
    /// World position used as the destination for MOVE_TO_PLAYER.
    /// </summary>
    private static readonly Vector3 PLAYER_POS = new Vector3(0, 0, 2.5f);

    private enum State
    {
        INITIAL,
        MOVING_TO_PLAYER,
        HAPPY_ANIMATION,
        SITTING,
        YAWNING,
        ROAMING_MOVING,
        ROAMING_IDLE
    }

    private State m_state;
    private float m_timer;
    private PetVisual m_visual;
    private PetAnimation m_animation;
    private NavMeshAgent m_navMeshAgent;
    private SoundEffect m_pantingSoundEffect;
    private GameObject[] m_pointsOfInterest;
    private bool m_initialized = false;
    /// <summary>
    /// Rolled on each entry to ROAMING_IDLE and compared with m_timer in Update.
    /// </summary>
    private float m_roamingIdleDuration;

    private const float ROAMING_IDLE_DURATION_MIN = 4.5f;
    private const float ROAMING_IDLE_DURATION_MAX = 5.0f;
        
    public void Init()
    {
        GameObject modelGO = new GameObject("Model");
        modelGO.transform.parent = transform;
        modelGO.transform.localScale = Vector3.one;
        modelGO.transform.localRotation = Quaternion.identity;
        modelGO.transform.localPosition = Vector3.zero;
        m_visual = modelGO.AddComponent<PetVisual>();
        m_visual.Init(Side.PLAYER, 0);

        m_animation = gameObject.AddComponent<PetAnimation>();
        m_animation.Init(0);

        m_navMeshAgent = gameObject.AddComponent<NavMeshAgent>();

        // Gathered once here, so objects tagged later are not roamed to.
        m_pointsOfInterest = GameObject.FindGameObjectsWithTag("PointOfInterest");

        SetState(State.INITIAL);

        m_initialized = true;
    }

    private void OnEnable()
    {
        PetAnimation.OnEvent += new PetAnimation.EventHandler(OnAnimationEvent);
    }

    private void OnDisable()
    {
        // Disabling stops a looping panting sound that might still be playing.
        SoundEffect.Clear(ref m_pantingSoundEffect);

        PetAnimation.OnEvent -= new PetAnimation.EventHandler(OnAnimationEvent);
    }

    /// <summary>
    /// NONE and any other value leave the current state unchanged.
    /// </summary>
    public void SetAction(Action action)
    {
        switch (action)
        {
            case Action.MOVE_TO_PLAYER:
                SetState(State.MOVING_TO_PLAYER);
                break;

            case Action.ROAM:
                SetState(State.YAWNING);
                break;
        }
    }

    public void Update()
    {
        m_timer += Time.deltaTime;

        switch (m_state)
        {
            case State.INITIAL:
                break;
            
            case State.MOVING_TO_PLAYER:
                // Arrival uses the running stopping distance that MoveTo set on entry.
                if (m_navMeshAgent.remainingDistance <= m_navMeshAgent.stoppingDistance)
                {
                    SetState(State.HAPPY_ANIMATION);
                }
                break;

            case State.HAPPY_ANIMATION:
                // The value is a Slerp fraction, not a rate. At 60 fps it is about 0.17, so each
                // frame closes roughly a sixth of the remaining angle toward the avatar.
                RotateToward(Avatar.instance.transform.position, Time.deltaTime * 10);
                // Once Happy2 finishes, the pet sits. SITTING has no exit here, so it stays seated
                // until SetAction is called again.
                if (!m_animation.IsPlayingOrTransitioning())
                {
                    SetState(State.SITTING);
                }
                break;

            case State.SITTING:
                break;

            case State.YAWNING:
                if (!m_animation.IsPlayingOrTransitioning())
                {
                    SetState(State.ROAMING_MOVING);
                }
                break;

            case State.ROAMING_MOVING:
                // Waits until the path is computed. Having no path also counts as arrival, so an
                // unreachable point does not hold the pet in this state.
                if (!m_navMeshAgent.pathPending && (m_navMeshAgent.remainingDistance <= m_navMeshAgent.stoppingDistance || !m_navMeshAgent.hasPath))
                {
                    SetState(State.ROAMING_IDLE);
                }
                break;

            case State.ROAMING_IDLE:
                // Replays Idle after the random idle animation ends, until the rolled duration
                // runs out.
                if (!m_animation.IsPlayingOrTransitioning())
                {
                    m_animation.CrossFade("Idle", 0.25f);
                }

                if (m_timer >= m_roamingIdleDuration)
                {
                    SetState(State.ROAMING_MOVING);
                }
                break;
        }
    }

    private SoundEffect PlaySound(string eventID, bool loop = false)
    {
        PetAudioEventProperties properties = PetAudioManager.instance.GetProperties(eventID);
        // Only the first configured sound is played. When the event has no sounds, null is
        // returned, and Clear later receives that null.
        if (properties != null && properties.sounds != null && properties.sounds.Length > 0)
        {
            return SoundEffectManager.instance.Play(properties.sounds[0], transform, loop: loop, addToDistortionListeners: true);
        }
        return null;
    }

    private void MoveTo(Vector3 pos, bool run = false)
    {
        // Fixed at 0, so the first element of every motion config array is used.
        int evolutionLevel = 0;
        if (run)
        {
            m_navMeshAgent.speed = Config.instance.GetArray<float>("HubPet.Motion.Running.Speed")[evolutionLevel];
            m_navMeshAgent.angularSpeed = Config.instance.GetArray<float>("HubPet.Motion.Running.AngularSpeed")[evolutionLevel];
            m_navMeshAgent.acceleration = Config.instance.GetArray<float>("HubPet.Motion.Running.Acceleration")[evolutionLevel];
            m_navMeshAgent.stoppingDistance = Config.instance.GetArray<float>("HubPet.Motion.Running.StoppingDistance")[evolutionLevel];
        }
        else
        {
            m_navMeshAgent.speed = Config.instance.GetArray<float>("HubPet.Motion.Walking.Speed")[evolutionLevel];
            m_navMeshAgent.angularSpeed = Config.instance.GetArray<float>("HubPet.Motion.Walking.AngularSpeed")[evolutionLevel];
            m_navMeshAgent.acceleration = Config.instance.GetArray<float>("HubPet.Motion.Walking.Acceleration")[evolutionLevel];
            m_navMeshAgent.stoppingDistance = Config.instance.GetArray<float>("HubPet.Motion.Walking.StoppingDistance")[evolutionLevel];
        }
        // Clearing isStopped undoes the stops made on entry to SITTING and ROAMING_IDLE.
        m_navMeshAgent.destination = pos;
        m_navMeshAgent.isStopped = false;
    }

    protected void RotateToward(Vector3 pos, float speed)
    {
                Vector3 dir = pos - transform.position;
                
                // Zeroing the height difference limits the turn to yaw, so the pet never tilts up
                // or down.
                dir.y = 0;

                Quaternion rotation = Quaternion.LookRotation(dir);
                transform.rotation = Quaternion.Slerp(transform.rotation, rotation, speed);
    }

    private void OnAnimationEvent(PetAnimation anim, string param)
    {
        // OnEvent is static and raised for every PetAnimation, so events from other pets are
        // ignored.
        if (anim != m_animation)
        {
            return;
        }

        switch (param)
        {
            case "footstep":
                PlaySound("footstep");
                break;

            default:
                break;
        }
    }

    private void SetState(State state)
    {
        m_state = state;
        m_timer = 0;
        
        switch (m_state)
        {
            case State.INITIAL:
                break;

            case State.MOVING_TO_PLAYER:
                MoveTo(PLAYER_POS, run: true);
                break;

            case State.HAPPY_ANIMATION:
                // Kept so that later states and OnDisable can stop the loop.
                m_pantingSoundEffect = PlaySound("panting", loop: true);
                    m_animation.CrossFade("Happy2", 0.25f);
                break;

            case State.SITTING:
                // Zeroing velocity as well as stopping halts the pet at once instead of letting it
                // coast.
                m_navMeshAgent.isStopped = true;
                m_navMeshAgent.velocity = Vector3.zero;
                SoundEffect.Clear(ref m_pantingSoundEffect);
                m_animation.eyeTrackingTarget = Avatar.instance.toyLocator;
                m_animation.CrossFade("Sitting", 0.25f);
                break;

            case State.YAWNING:
                SoundEffect.Clear(ref m_pantingSoundEffect);
                m_animation.eyeTrackingTarget = Camera.main.transform;
                PlaySound("yawn");
                m_animation.CrossFade("Yawning", 0.25f);
                break;

            case State.ROAMING_MOVING:
                SoundEffect.Clear(ref m_pantingSoundEffect);
                Vector3 poi;
                // Rerolls while the pick lies within 2 units of the pet. For example, with three
                // points and one 1.5 units away, that one is rejected. With a single point, it is
                // accepted wherever it is.
                do
                {
                    poi = m_pointsOfInterest[UnityEngine.Random.Range(0, m_pointsOfInterest.Length)].transform.position;
                } while (m_pointsOfInterest.Length > 1 && Vector3.Distance(poi, transform.position) < 2.0f);

                m_animation.CrossFade("Idle", 0.25f);
                // Random.value exceeds 0.75 about a quarter of the time, so roughly one trip in
                // four is a run.
                MoveTo(poi, run: (UnityEngine.Random.value > 0.75f));
                break;

            case State.ROAMING_IDLE:
                m_navMeshAgent.isStopped = true;
                m_navMeshAgent.velocity = Vector3.zero;
                m_animation.CrossFade(Utils.GetRandomElement(ROMAING_IDLE_ANIMATIONS), 0.25f);
                // Float Range includes both ends, giving a duration between 4.5 and 5.0 seconds.
                m_roamingIdleDuration = UnityEngine.Random.Range(ROAMING_IDLE_DURATION_MIN, ROAMING_IDLE_DURATION_MAX);
                break;
        }
    }
}
