/*
 * Plays looping music tracks defined in an XML resource, with one child AudioSource per track,
 * switching tracks at once or by a timed cross-fade. Init builds the ID-to-source map and applies
 * the saved volume, Play and CrossFade choose the current track, and Update moves a fade along.
 * Pause and Resume halt and restart both tracks of a fade. Playing volume is always the master
 * volume times a config modifier, both clamped to 0..1.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;

public class MusicManager : ManagerBase
{
    // Constants.
    private const string PATH = "XML/Music.xml";
    private const string PLAYER_PREFS_KEY = "MusicVolume";

    private static MusicManager m_instance = null;

    // Cached variables.
    private Dictionary<string, AudioSource> m_tracks;

    private AudioSource m_currentTrack;
    private AudioSource m_previousTrack;

    private float m_crossFadeTimer;
    private float m_crossFadeDuration;
    private bool m_crossFadeActive;
    private bool m_crossFadePaused;

    /// <summary>
    /// User-facing level, also written to the profile settings; m_masterVolumeModifier scales it
    /// further.
    /// </summary>
    private float m_masterVolume;
    private float m_masterVolumeModifier;

    // Properties.
    public static MusicManager instance
    {
        get
        {
            return m_instance;
        }
    }

    public void Awake()
    {
        if(m_instance == null)
        {
            m_instance = this;
        }
        else
        {
            Debug.LogWarning("Multiple instances of MusicManager found");
        }
    }

    public override void Init()
    {
        m_tracks = new Dictionary<string, AudioSource>();

        XmlDocument document;

        try
        {
            document = XMLHelper.LoadResource(PATH);
        }
        catch (Exception e)
        {
            // On failure the track map stays empty and the saved volume is not applied, so Play
            // and CrossFade treat every ID as unknown.
            Debug.LogWarningFormat("Failed to load music definitions from '{0}' ({1})", PATH, e.Message);

            return;
        }

        XmlNode music = document.SelectSingleNode("Music");

        foreach(XmlNode track in music.ChildNodes)
	    {
            string id = XMLHelper.GetAttributeString(track, "id", string.Empty);
            string path = XMLHelper.GetAttributeString(track, "path", string.Empty);
            
            // Each track gets a child object named by its ID; the clip is null if nothing of
            // AudioClip type loads from the path.
            GameObject obj = new GameObject(id);
            obj.transform.parent = transform;
            obj.transform.localPosition = Vector3.zero;

            AudioSource source = obj.AddComponent<AudioSource>();
            source.loop = true;
            source.playOnAwake = false;
            source.clip = Resources.Load(path) as AudioClip;

            m_tracks.Add(id, source);
        }

        // Load settings.
        m_masterVolumeModifier = Mathf.Clamp01(Config.instance.GetValue<float>("Settings.MusicVolumeModifier"));

        // Uses the property setter, which clamps the value, writes it back to the profile and sets
        // every track's volume.
        volume = Profile.instance.settings.musicVolume;
	}

    public void Update()
    {
        if(m_crossFadeActive && !m_crossFadePaused)
        {
            // Unscaled time keeps fades running while the game's time scale is zero or reduced.
            m_crossFadeTimer += Time.unscaledDeltaTime;

            float volume = m_masterVolume * m_masterVolumeModifier;
            // Linear 0 to 1 over the fade; with a 1.5 s fade at 0.75 s, lerp is 0.5 and both
            // tracks play at half the effective volume.
            float lerp = Easing.Apply(0.0f, 1.0f, m_crossFadeTimer, m_crossFadeDuration, EasingType.LINEAR);

            if(m_currentTrack != null)
            {
                m_currentTrack.volume = lerp * volume;
            }
            
            if(m_previousTrack != null)
            {
                m_previousTrack.volume = (1.0f - lerp) * volume;
            }

            // When the fade ends the new track is set to full effective volume and the old one
            // stops.
            if(m_crossFadeTimer >= m_crossFadeDuration)
            {
                if(m_currentTrack != null)
                {
                    m_currentTrack.volume = 1.0f * volume;
                }
                
                if(m_previousTrack != null)
                {
                    m_previousTrack.Stop();
                    m_crossFadeActive = false;
                }
            }
        }
    }

    public void Play(string id)
    {
        AudioSource source = null;

        if(!string.IsNullOrEmpty(id) && m_tracks.ContainsKey(id))
        {
            source = m_tracks[id];
        }

        // Asking for the current track again does nothing, so it is not restarted; an unknown ID
        // gives a null source, which stops the current track.
        if(m_currentTrack == source)
        {
            return;
        }

        if(m_currentTrack != null)
        {
            m_currentTrack.Stop();
        }

        // Play leaves m_previousTrack and the fade flags alone.
        m_currentTrack = source;

        if(m_currentTrack != null)
        {
            m_currentTrack.volume = m_masterVolume * m_masterVolumeModifier;
            m_currentTrack.Play();
        }
    }

    public void Stop()
    {
        foreach(AudioSource track in m_tracks.Values)
        {
            // Volumes go to zero; Play and CrossFade set the volume again when a track starts.
            track.volume = 0.0f;
            track.Stop();
        }

        m_currentTrack = null;
        m_previousTrack = null;

        m_crossFadeActive = false;
    }

    public void Pause()
    {
        if(m_currentTrack != null)
        {
            m_currentTrack.Pause();
        }

        // Only a running fade pauses the old track, and m_crossFadePaused also stops Update
        // advancing the fade timer.
        if(m_crossFadeActive && m_previousTrack != null)
        {
            m_previousTrack.Pause();
            m_crossFadePaused = true;
        }
    }

    public void Resume()
    {
        if(m_currentTrack != null)
        {
            m_currentTrack.Play();
        }

        if(m_crossFadeActive && m_previousTrack != null)
        {
            m_previousTrack.Play();
            m_crossFadePaused = false;
        }
    }

    public void CrossFade(string id, float duration = 1.5f)
    {
        AudioSource source = null;

        if(!string.IsNullOrEmpty(id) && m_tracks.ContainsKey(id))
        {
            source = m_tracks[id];
        }

        // An unknown ID is not ignored: the current track fades out to silence over the duration.
        if(m_currentTrack == source)
        {
            return;
        }

        m_previousTrack = m_currentTrack;
        m_currentTrack = source;

        m_crossFadeActive = true;
        m_crossFadeTimer = 0.0f;
        m_crossFadeDuration = duration;
        m_crossFadePaused = false;

        if(m_currentTrack != null)
        {
            m_currentTrack.Play();
            // The new track starts silent, and Update raises it along the fade curve.
            m_currentTrack.volume = 0.0f;
        }
    }

    public float volume
    {
        set
        {
            // Written to the profile settings but not saved here; during a fade the next Update
            // overrides these per-track volumes.
            m_masterVolume = Mathf.Clamp01(value);
            Profile.instance.settings.musicVolume = m_masterVolume;

            foreach(AudioSource track in m_tracks.Values)
            {
                track.volume = m_masterVolume * m_masterVolumeModifier;
            }
        }
        get
        {
            return m_masterVolume;
        }
    }
}
