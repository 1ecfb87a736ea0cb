/*
 * Shows a spinning, bobbing collectible at intervals, scheduled by a timestamp kept in the
 * profile, and runs it as a state machine driven each frame by Update. Start reads the placement
 * and countdown settings and, if the stored time has already passed, moves it forward by the
 * initial interval. INITIAL becomes OFFLINE when there is no placement or no internet, otherwise
 * HIDDEN. HIDDEN waits for the timestamp and an open "time-machine" gate, then PENDING asks the
 * placement for an ad and waits for AssetReady, which starts APPEARING and then ACTIVE. A gaze
 * submit claims it, otherwise it times out. Both outcomes reschedule the timestamp, save the
 * profile, raise a static event and shrink back to HIDDEN.
 */
using UnityEngine;
using System;
using Quarafen.Interface;

public class AdObjectController : MonoBehaviour
{
	public delegate void ObjectAppearedEventHandler(AdObjectController controller);
	
	/// <summary>
	/// Static, so listeners hear every controller; SetState raises these when it enters APPEARING,
	/// CLAIMING and TIMING_OUT.
	/// </summary>
	public static event ObjectAppearedEventHandler OnObjectAppeared;
	public static event ObjectClaimedEventHandler OnObjectClaimed;
	public static event ObjectTimedOutEventHandler OnObjectTimedOut;

	// Constants.
	private static readonly Vector3 VISUAL_ROTATION_SPEED = new Vector3(0.0f, -45.0f, 0.0f);
	private static readonly Vector3 VISUAL_POSITION_MIN = new Vector3(0.0f, 0.55f, 0.0f);
	private static readonly Vector3 VISUAL_POSITION_MAX = new Vector3(0.0f, 0.65f, 0.0f);
	private const float VISUAL_FLOAT_CYCLE_DURATION = 2.0f;

	/// <summary>
	/// Indexed by (int)State, so entries must follow the enum order; only APPEARING (1.25 s),
	/// CLAIMING (0.5 s) and TIMING_OUT (0.5 s) are read.
	/// </summary>
	private static readonly float[] STATE_DURATION = { 0.0f, 0.0f, 0.0f, 1.25f, 0.0f, 0.5f, 0.5f, 0.0f };

	private const string APPEAR_VISUAL_EFFECT_ID = "";
	private const string CLAIMED_VISUAL_EFFECT_ID = "ad-object-collected";
	private const string TIMED_OUT_VISUAL_EFFECT_ID = "";

	private const string APPEAR_SOUND_EFFECT_ID = "time-machine-appear";
	private const string CLAIMED_SOUND_EFFECT_ID = "collect-prize";
	private const string TIMED_OUT_SOUND_EFFECT_ID = "time-machine-disappear";
	private const string COUNTDOWN_SOUND_EFFECT_ID = "time-machine-countdown";

	/// <summary>
	/// The order of these values matters because they index STATE_DURATION.
	/// </summary>
	private enum State
	{
		INITIAL,
		HIDDEN,
		PENDING,
		APPEARING,
		ACTIVE,
		CLAIMING,
		TIMING_OUT,
		OFFLINE
	};

	// Cached variables
	private AdObjectController.State m_state;
	/// <summary>
	/// Seconds since the last SetState call, which resets it to zero.
	/// </summary>
	private float m_timer;
	private Transform m_visual;

	private GazeTargetDispatcher m_gazeTarget;

	private Object3dPlacement m_object3dPlacement;

	private float m_countdownDuration;
	/// <summary>
	/// Counts up during ACTIVE so the countdown sound plays about once a second.
	/// </summary>
	private float m_countdownSoundTimer;

	// Delegates.
	public delegate void ObjectClaimedEventHandler(AdObjectController controller, float happinessBonus);
	public delegate void ObjectTimedOutEventHandler(AdObjectController controller);

	public void Awake()
	{
		
	}

	// Use this for initialization
	public void Start () 
	{
		m_object3dPlacement = GetComponentInChildren<Object3dPlacement>();
		m_visual = Utils.FindTransform(transform, "Visual");
		m_countdownDuration = Config.instance.GetValue<float>("AdObject.CountdownDuration");

		// Without this push, a timestamp already in the past would make the object appear on the
		// first HIDDEN check after launch.
		if(DateTime.UtcNow > Profile.instance.hub.nextAdTimestamp)
		{
			Profile.instance.hub.nextAdTimestamp = DateTime.UtcNow + TimeSpan.FromSeconds(Config.instance.GetValue<float>("AdObject.InitialInterval"));
		}

		// INITIAL has no entry actions; the first Update chooses OFFLINE or HIDDEN.
		SetState(State.INITIAL);
	}
	
	public void OnEnable()
	{

	}
	
	public void OnDisable()
	{

	}

	private void Update()
	{
		m_timer += Time.deltaTime;

		// Spin (-45 degrees a second around Y) and bobbing run in every state, even while the
		// visual is inactive.
		m_visual.Rotate(Time.deltaTime * VISUAL_ROTATION_SPEED);
		m_visual.localPosition = Pulse.Apply(VISUAL_POSITION_MIN, VISUAL_POSITION_MAX, Time.time, VISUAL_FLOAT_CYCLE_DURATION, PulseType.QUADRATIC, PulseMode.PING_PONG);

		switch(m_state)
		{
			case State.INITIAL:
				
				// Checked only once; no code here leaves OFFLINE, so the object stays hidden for
				// this component's lifetime.
				if(m_object3dPlacement == null || Application.internetReachability == NetworkReachability.NotReachable)
				{
                    SetState(State.OFFLINE);
                }
                else
                {
					SetState(State.HIDDEN);
				}

				break;
			
			case State.HIDDEN:
				
				if(DateTime.UtcNow > Profile.instance.hub.nextAdTimestamp && Profile.instance.progressGates.IsOpen("time-machine"))
				{
                    SetState(State.PENDING);
                }

				break;

			// Leaves only through OnAdAssetReady, which SetState(PENDING) subscribed.
			case State.PENDING:

				// Handled by delegate.
				break;

			case State.APPEARING:
				
				// Scale eases from 0.001 to 1 with the overshoot of OUT_BACK, so it briefly grows
				// past full size before settling.
				m_visual.localScale = Vector3.one * Easing.Apply(0.001f, 1.0f, m_timer, STATE_DURATION[(int) m_state], EasingType.OUT_BACK);

				if(m_timer >= STATE_DURATION[(int) m_state])
				{
					SetState(State.ACTIVE);
				}
				
				break;

			case State.ACTIVE:

				// m_timer was reset on entering ACTIVE, so the whole active phase lasts
				// m_countdownDuration seconds.
				if(m_timer >= m_countdownDuration)
				{
					SetState(State.TIMING_OUT);
				}
				else
				{
					m_countdownSoundTimer += Time.deltaTime;
					
					if(m_countdownSoundTimer >= 1.0f)
					{
						// Subtracting keeps the leftover fraction: 1.02 becomes 0.02, so ticks
						// stay one second apart on average instead of drifting late.
						m_countdownSoundTimer -= 1.0f;

						SoundEffectManager.instance.Play(COUNTDOWN_SOUND_EFFECT_ID);
					}
				}

				break;

			case State.CLAIMING:
				
				// Shrinks to 0.001 over 0.5 s; HIDDEN then waits for the cooldown timestamp set on
				// entering CLAIMING.
				m_visual.localScale = Vector3.one * Easing.Apply(1.0f, 0.001f, m_timer, STATE_DURATION[(int) m_state], EasingType.IN_BACK);

				if(m_timer >= STATE_DURATION[(int) m_state])
				{
					SetState(State.HIDDEN);
				}

				break;

			case State.TIMING_OUT:
				
				m_visual.localScale = Vector3.one * Easing.Apply(1.0f, 0.001f, m_timer, STATE_DURATION[(int) m_state], EasingType.IN_BACK);

				if(m_timer >= STATE_DURATION[(int) m_state])
				{
					SetState(State.HIDDEN);
				}

				break;
			
			case State.OFFLINE:
				
				break;
		}
	}

	public bool ready
	{
		get
		{
			// True from the start of the appear animation until the claim animation ends; timing
			// out counts as not ready.
			return m_state == State.APPEARING || m_state == State.ACTIVE || m_state == State.CLAIMING;
		}
	}

	/// <summary>
	/// Full countdown before ACTIVE, time left during ACTIVE, zero afterwards; for example, a 10 s
	/// countdown at 3.5 s into ACTIVE gives 6.5. INITIAL hits no case and also returns 0.
	/// </summary>
	public float timeRemaining
	{
		get
		{
			float remaining = 0.0f;

			switch(m_state)
			{
				case State.HIDDEN:
				case State.PENDING:
				case State.APPEARING:
					
					remaining = m_countdownDuration;
					break;

				case State.ACTIVE:
					
					remaining = m_countdownDuration - m_timer;
					break;

				case State.CLAIMING:
				case State.TIMING_OUT:
				case State.OFFLINE:
					
					remaining = 0.0f;
					break;
			}

			return remaining;
		}
	}

	private void OnSubmitted(GazeTarget target)
	{
		// Comparing the target ignores submits from other gaze targets and submits outside ACTIVE.
		if(m_state == State.ACTIVE && target == m_gazeTarget)
		{
			SetState(State.CLAIMING);
		}
	}

	private void OnAdAssetReady()
	{
		// Unsubscribing here means each PENDING entry adds exactly one handler, so a later
		// AssetReady cannot restart the appearance.
		m_object3dPlacement.AssetReady -= OnAdAssetReady;

		SetState(State.APPEARING);
	}

	private bool AddGazeTarget()
	{
		// Takes the last BoxCollider under the visual and reuses its dispatcher, or adds one if
		// none is present.
		Collider[] colliders = m_visual.GetComponentsInChildren<BoxCollider>();
		
		if(colliders == null || colliders.Length <= 0)
		{
			return false;
		}

		Collider collider = colliders[colliders.Length - 1];
		m_gazeTarget = collider.gameObject.GetComponent<GazeTargetDispatcher>();

		if(m_gazeTarget == null)
		{
			m_gazeTarget = collider.gameObject.AddComponent<GazeTargetDispatcher>();
		}

		// Subscribed on every APPEARING entry and removed on CLAIMING or TIMING_OUT, which keeps
		// one handler per cycle.
		m_gazeTarget.OnSubmitted += OnSubmitted;

		return true;
	}

	private void SetState(State state)
	{
		// Every transition resets the timer before the entry actions run, so each state's
		// durations count from here.
		m_state = state;
		m_timer = 0.0f;

		switch(m_state)
		{
			case State.HIDDEN:
				
				m_visual.gameObject.SetActive(false);
				break;

			case State.PENDING:

				// Restores full scale, because the last claim or timeout shrank the visual to
				// 0.001.
				m_visual.localScale = Vector3.one;
				m_visual.gameObject.SetActive(false);
				
				// Subscribing before RevolveAd means an AssetReady raised during that call is
				// still handled.
				m_object3dPlacement.AssetReady += OnAdAssetReady;
				m_object3dPlacement.RevolveAd();

				break;

			case State.APPEARING:

				m_visual.gameObject.SetActive(true);

				AddGazeTarget();

				// Stays unclickable during the appear animation; ACTIVE turns it on.
				m_gazeTarget.interactable = false;

				// Start size only; the APPEARING branch of Update overwrites it each frame.
				m_visual.localScale = Vector3.one * 0.00001f;
				
				VisualEffectManager.instance.Play(APPEAR_VISUAL_EFFECT_ID, m_visual.transform.position);
				SoundEffectManager.instance.Play(APPEAR_SOUND_EFFECT_ID, m_visual.transform.position);
				
				if(OnObjectAppeared != null)
				{
					OnObjectAppeared.Invoke(this);
				}

				break;

			case State.ACTIVE:

				m_visual.localScale = Vector3.one;

				m_gazeTarget.interactable = true;

				m_countdownSoundTimer = 0.0f;

				break;

			case State.CLAIMING:

				m_gazeTarget.interactable = false;
				m_gazeTarget.OnSubmitted -= OnSubmitted;

				// The success cooldown sets when HIDDEN may show the object again, and Save
				// persists it together with the happiness change.
				Profile.instance.hub.nextAdTimestamp = DateTime.UtcNow + TimeSpan.FromSeconds(Config.instance.GetValue<float>("AdObject.CooldownSuccess"));

				// The config value is a percentage: a HappinessBonus of 5 adds 0.05, and the same
				// 0.05 is sent to OnObjectClaimed.
				Profile.instance.pet.happiness += Config.instance.GetValue<float>("AdObject.HappinessBonus") / 100.0f;
				Profile.instance.Save();

				VisualEffectManager.instance.Play(CLAIMED_VISUAL_EFFECT_ID, m_visual.transform.position);
				SoundEffectManager.instance.Play(CLAIMED_SOUND_EFFECT_ID, m_visual.transform.position);

				if(OnObjectClaimed != null)
				{
					OnObjectClaimed(this, Config.instance.GetValue<float>("AdObject.HappinessBonus") / 100.0f);
				}

				break;

			case State.TIMING_OUT:
			
				m_gazeTarget.interactable = false;
				m_gazeTarget.OnSubmitted -= OnSubmitted;

				// A timeout uses the fail cooldown and gives no happiness.
				Profile.instance.hub.nextAdTimestamp = DateTime.UtcNow + TimeSpan.FromSeconds(Config.instance.GetValue<float>("AdObject.CooldownFail"));
				Profile.instance.Save();

				VisualEffectManager.instance.Play(TIMED_OUT_VISUAL_EFFECT_ID, m_visual.transform.position);
				SoundEffectManager.instance.Play(TIMED_OUT_SOUND_EFFECT_ID, m_visual.transform.position);
				
				if(OnObjectTimedOut != null)
				{
					OnObjectTimedOut(this);
				}

				break;

			case State.OFFLINE:

				m_visual.gameObject.SetActive(false);
				break;
		}
	}
}
