/*
 * Loads room definitions from an XML resource into a table keyed by name, then runs room changes
 * through a state machine that advances each frame on unscaled time. SetRoom stores the requested
 * room, its parameters and a fade duration. If a room is already loaded, it fades that room out
 * first (PRE_UNLOAD_FADE, then UNLOADING, then LOADING); otherwise it goes straight to LOADING.
 * LOADING starts an async single-mode scene load. When the load finishes, Update finds the new
 * Room, gives it its properties and parameters, fades in and returns to IDLE, where VR input is
 * turned back on. Init must succeed before SetRoom can accept any name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine.SceneManagement;

public class RoomManager : ManagerBase
{
	// global ///
	public static RoomManager instance
	{
		get { return m_instance; }
	}

	public void Awake()
	{
		// Only the first instance registers itself; any later one still runs but can't be reached
		// through instance.
		if (m_instance == null)
		{
			m_instance = this;
		}

		SetState(State.INITIAL);
	}

	public void OnEnable()
	{
	}

	public void OnDisable()
	{
	}

	public override void Init()
	{
		m_properties = new Dictionary<string, RoomProperties>();

		XmlDocument data = null;

		try
		{
			data = XMLHelper.LoadResource(XML_PATH);
		}
		catch (Exception)
		{
			// On a load failure the table stays empty and the state stays INITIAL, so every
			// SetRoom call fails its name check and returns.
			return;
		}

		foreach (XmlNode node in data.SelectNodes("Rooms/Room"))
		{
			RoomProperties properties = new RoomProperties(node);

			// Dictionary.Add throws on a repeated room name, which ends the loop before
			// m_initialized is set.
			m_properties.Add(properties.name, properties);
		}

		m_initialized = true;

		SetState(State.IDLE);
	}

	public void Update()
	{
		// Unscaled time lets fades finish even when Time.timeScale is 0.
		m_timer += Time.unscaledDeltaTime;

		switch (m_state)
		{
			case State.INITIAL:
				break;

			case State.IDLE:
				break;

			case State.LOADING:

				if (m_loadingStatus != null && m_loadingStatus.isDone)
				{
					// The Room found in the newly loaded scene receives the stored properties and
					// parameters.
					m_currentRoom = FindObjectOfType<Room>();
					m_currentRoom.Load(m_properties[m_selectedName], m_selectedParam);

					GC.Collect();

					SetState(State.POST_LOAD_FADE);
				}

				break;

			case State.POST_LOAD_FADE:

				// SetState resets m_timer on entry, so with the default 0.5 the fade state ends
				// after half a second.
				if (m_timer >= m_selectedFadeDuration)
				{
					SetState(State.IDLE);
				}

				break;

			case State.PRE_UNLOAD_FADE:

				if (m_timer >= m_selectedFadeDuration)
				{
					SetState(State.UNLOADING);
				}

				break;

			case State.UNLOADING:

				// UNLOADING lasts a single frame: Room.Unload ran when the state was entered, and
				// this frame starts the next scene load.
				GC.Collect();
				SetState(State.LOADING);

				break;
		}
	}
	
	public Room currentRoom
	{
		get { return m_currentRoom; }
	}
	
	public void SetRoom(string name, string[] param, float fadeDuration = DEFAULT_FADE_DURATION)
	{
		// Requests made during a transition are dropped, not queued.
		if (m_state != State.INITIAL && m_state != State.IDLE)
		{
			return;
		}
		
		if (string.IsNullOrEmpty(name) || !m_properties.ContainsKey(name))
		{
			return;
		}
		
		m_selectedName	   	= name;
		m_selectedParam	   	= param;
		m_selectedFadeDuration 	= fadeDuration;
		
		// The first call has no room to fade out, so it loads at once; later calls fade the
		// current room out first.
		if (m_currentRoom != null)
		{
			SetState(State.PRE_UNLOAD_FADE);
		}
		else
		{
			SetState(State.LOADING);
		}
	}
	
	public void SetRoom(string name, string param, float fadeDuration = DEFAULT_FADE_DURATION)
	{
		// A null or empty single parameter becomes a null array, not a one-element array.
		SetRoom(name, string.IsNullOrEmpty(param) ? null : (new string[] { param }), fadeDuration);
	}
	
	public void SetRoom(string name, float fadeDuration = DEFAULT_FADE_DURATION)
	{
		SetRoom(name, string.Empty, fadeDuration);
	}
	
	public RoomProperties GetProperties(string name)
	{
		if (string.IsNullOrEmpty(name) || !m_properties.ContainsKey(name))
		{
			return null;
		}
		
		return m_properties[name];
	}

	// private ///
	private static RoomManager m_instance = null;

	private enum State
	{
		INITIAL = 0,
		IDLE,
		LOADING,
		POST_LOAD_FADE,
		PRE_UNLOAD_FADE,
		UNLOADING
	}

	private State m_state;
	private float m_timer;

	private Dictionary<string, RoomProperties> m_properties;

	private Room m_currentRoom;

	private string 	m_selectedName;
	private string[] 	m_selectedParam;
	private float	m_selectedFadeDuration;

	private AsyncOperation m_loadingStatus;

	private void SetState(State state)
	{
		m_state = state;
		// Resetting the timer on every transition is what lets the fade states measure their
		// duration.
		m_timer = 0f;

		switch (m_state)
		{
			case State.INITIAL:
				break;

			case State.IDLE:
				VRInputController.instance.active = true;
				break;

			case State.LOADING:
				VRInputController.instance.active = false;
				Fader.instance.Show();
				// Single mode replaces all loaded scenes with the room's scene.
				m_loadingStatus = SceneManager.LoadSceneAsync(m_properties[m_selectedName].scene, LoadSceneMode.Single);
				break;

			case State.POST_LOAD_FADE:
				VRInputController.instance.active = false;
				Fader.instance.FadeIn(m_selectedFadeDuration, null);
				break;

			case State.PRE_UNLOAD_FADE:
				VRInputController.instance.active = false;
				Fader.instance.FadeOut(m_selectedFadeDuration, null);
				break;

			case State.UNLOADING:
				VRInputController.instance.active = false;
				Fader.instance.Show();
				m_currentRoom.Unload();
				break;
		}
	}

	private const float DEFAULT_FADE_DURATION = 0.5f;
	private const string XML_PATH = "XML/Rooms.xml";
}
