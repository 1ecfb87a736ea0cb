/*
 * Plays the pet evolution scene as a timed state machine that runs from Update. It shows the pet
 * at its previous evolution level, flashes the screen white while swapping to the model for the
 * current level, plays the win sound for the current level and then returns to the hub. OnLoad
 * loads both pet visuals and adds their animators. SetState does the one-time work of each state
 * and restarts the timer. Update adds up the elapsed time, moves to the next state when the time
 * runs out and keeps the fallback animations going.
 */
using UnityEngine;

public class EvolutionRoom : Room {
  private enum State {
    INITIAL,
    FADING_IN,
    SHOWING_PREVIOUS,
    FLASH_APPEARING,
    FLASH_DISAPPEARING,
    SHOWING_CURRENT,
    DONE
  }

  private EvolutionRoom.State m_state;
  private float                m_timer;
  /// <summary>
  /// Seconds spent in each state, indexed by the State value, so the order of this array must match
  /// the enum. For example, FLASH_APPEARING ends once m_timer reaches 0.15.
  /// </summary>
  private static readonly float[] STATE_DURATION = new float[] {
    0,    // INITIAL
    1.5f, // FADING_IN
    3,    // SHOWING_PREVIOUS
    0.15f, // FLASH_APPEARING
    0.75f, // FLASH_DISAPPEARING
    5,    // SHOWING_CURRENT
    0     // DONE
  };

  private int                  m_prevEvolutionLevel;
  private PetVisual            m_prevEvolutionVisual;
  private PetAnimation         m_prevEvolutionAnimation;

  private int                  m_currentEvolutionLevel;
  private PetVisual            m_currentEvolutionVisual;
  private PetAnimation         m_currentEvolutionAnimation;

  private GameObject           m_evolutionMessage;

  private const string         CHARGE_SOUND_EFFECT_ID    = "evolution-charge";
  private const string         DISCHARGE_SOUND_EFFECT_ID = "evolution-discharge";

  public EvolutionRoom() : base() {
  }

  protected override void OnLoad(string[] param) {
     // Bind scene objects
    Utils.BindComponent<PetVisual>(ref m_prevEvolutionVisual, "PrevEvolution", transform);
    Utils.BindComponent<PetVisual>(ref m_currentEvolutionVisual, "CurrentEvolution", transform);
    Utils.BindGameObject(ref m_evolutionMessage, "EvolutionMessage", transform);

    PetSkinProperties skinProperties = PetVisualManager.instance.GetSkinProperties(Profile.instance.pet.skin);
    PetPatternProperties patternProperties = PetVisualManager.instance.GetPatternProperties(Profile.instance.pet.pattern);
    PetPatternColorProperties patternColor = PetVisualManager.instance.GetPatternColorProperties(Profile.instance.pet.patternColor);

    // The previous level is clamped at 0, so a pet at level 0 shows level 0 both before and after.
    m_prevEvolutionLevel = Mathf.Max(Profile.instance.pet.evolutionLevel - 1, 0);
    m_currentEvolutionLevel = Profile.instance.pet.evolutionLevel;

    m_prevEvolutionVisual.Load(m_prevEvolutionLevel, skinProperties, patternProperties, patternColor);
    m_currentEvolutionVisual.Load(m_currentEvolutionLevel, skinProperties, patternProperties, patternColor);

    // A PetAnimation is added to each visual at runtime and set up with that visual's level.
    m_prevEvolutionAnimation = m_prevEvolutionVisual.gameObject.AddComponent<PetAnimation>();
    m_prevEvolutionAnimation.Init(m_prevEvolutionLevel);

    m_currentEvolutionAnimation = m_currentEvolutionVisual.gameObject.AddComponent<PetAnimation>();
    m_currentEvolutionAnimation.Init(m_currentEvolutionLevel);

    MoveAvatarToInitialTeleporter();
  }

  protected override void OnUnload() {
  }

  private void Update() {
    // Unscaled time keeps the timing of the sequence independent of Time.timeScale, even when the
    // scale is 0.
    m_timer += Time.unscaledDeltaTime;
    
    switch(m_state) {
      case EvolutionRoom.State.INITIAL: {
        // m_state starts as INITIAL because that is the enum's default, so on the first frame
        // SetState enters FADING_IN and sets up which objects are visible.
        SetState(EvolutionRoom.State.FADING_IN);
        break;
      }

      case EvolutionRoom.State.FADING_IN: {
        if(m_timer >= STATE_DURATION[(int)m_state]) {
          SetState(EvolutionRoom.State.SHOWING_PREVIOUS);
        }
        break;
      }

      case EvolutionRoom.State.SHOWING_PREVIOUS: {
        // Crossfades to Idle whenever this check is false, so the Happy clip started in SetState
        // is followed by Idle.
        if(m_prevEvolutionAnimation.IsPlayingOrTransitioning() == false) {
          m_prevEvolutionAnimation.CrossFade("Idle", 0.25f);
        }

        if(m_timer >= STATE_DURATION[(int)m_state]) {
          SetState(EvolutionRoom.State.FLASH_APPEARING);
        }
        break;
      }

      case EvolutionRoom.State.FLASH_APPEARING: {
        if(m_timer >= STATE_DURATION[(int)m_state]) {
          SetState(EvolutionRoom.State.FLASH_DISAPPEARING);
        }
        break;
      }

      case EvolutionRoom.State.FLASH_DISAPPEARING: {
        if(m_timer >= STATE_DURATION[(int)m_state]) {
          SetState(EvolutionRoom.State.SHOWING_CURRENT);
        }
        break;
      }

      case EvolutionRoom.State.SHOWING_CURRENT: {
        // Sitting takes over once the Victory clip started in SetState no longer reports playing.
        if(m_currentEvolutionAnimation.IsPlayingOrTransitioning("Victory") == false) {
          m_currentEvolutionAnimation.CrossFade("Sitting", 0.25f);
        }

        if(m_timer >= STATE_DURATION[(int)m_state]) {
          SetState(EvolutionRoom.State.DONE);
        }
        break;
      }

      // DONE does nothing per frame, because SetState asked for the room change only once.
      case EvolutionRoom.State.DONE: {
        break;
      }
    }
  }

  /// <summary>
  /// SHOWING_PREVIOUS registers this as the charge sound's finish callback, so the discharge sound
  /// plays right after the charge sound.
  /// </summary>
  private void OnSoundFinished(SoundEffect effect) {
    SoundEffectManager.instance.Play(DISCHARGE_SOUND_EFFECT_ID, Vector3.zero);
  }

  private void SetState(EvolutionRoom.State state) {
    m_state = state;
    // Resetting the timer here makes each duration count from the moment its state began.
    m_timer = 0;

    switch(m_state) {
      case EvolutionRoom.State.INITIAL: {
        break;
      }

      case EvolutionRoom.State.FADING_IN: {
        // While the screen fades in, only the model for the previous level is visible and the
        // message is hidden.
        m_currentEvolutionVisual.gameObject.SetActive(false);   
        m_prevEvolutionVisual.gameObject.SetActive(true);

        m_evolutionMessage.gameObject.SetActive(false);
        break;
      }

      case EvolutionRoom.State.SHOWING_PREVIOUS: {
        m_prevEvolutionAnimation.CrossFade("Happy", 0.25f);

        SoundEffectManager.instance.Play(CHARGE_SOUND_EFFECT_ID, Vector3.zero, null, false, false, 1, 1, new SoundEffect.OnFinished(OnSoundFinished));
        break;
      }

      case EvolutionRoom.State.FLASH_APPEARING: {
        // The fader is tinted white and runs over the 0.15 s of this state to make the flash.
        Fader.instance.color = Color.white;
        Fader.instance.FadeOut(STATE_DURATION[(int)m_state]);
        break;
      }

      case EvolutionRoom.State.FLASH_DISAPPEARING: {
        // The models and the message are swapped as this state begins, so they are in place while
        // the fader clears over 0.75 s.
        m_evolutionMessage.gameObject.SetActive(true);
        m_currentEvolutionVisual.gameObject.SetActive(true);
        m_prevEvolutionVisual.gameObject.SetActive(false);
        
        Fader.instance.FadeIn(STATE_DURATION[(int)m_state]);
        break;
      }

      case EvolutionRoom.State.SHOWING_CURRENT: {
        // Puts back the fader's default color so that later fades are not white.
        Fader.instance.color = Fader.DEFAULT_COLOR;
        m_currentEvolutionAnimation.CrossFade("Victory", 0.25f);

        // The win sounds are indexed by the current evolution level, so the list needs an entry
        // for each level the pet can reach.
        SoundEffectManager.instance.Play(PetAudioManager.instance.GetProperties("win").sounds[m_currentEvolutionLevel], m_currentEvolutionVisual.transform, false, true);
        break;
      }

      case EvolutionRoom.State.DONE: {
        // HubRoom answers "reset" by starting the pet in RESET mode, placing the avatar at the
        // initial teleporter and attaching every toy to the rack.
        RoomManager.instance.SetRoom("Hub", "reset", 1.5f);
        break;
      }
    }
  }
}
