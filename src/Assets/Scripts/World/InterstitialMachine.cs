/*
 * Drives a button that leads to the InterstitialProxy room, gated by a saved progress gate and by
 * video readiness. While the gate is closed, the first press opens the gate, saves and starts the
 * glow. After that, the button is enabled only while it hasn't been pressed and the placement
 * control reports its video as ready. Readiness is rechecked each frame and again at click time.
 */
using Quarafen.Interface;


using UnityEngine;

public class InterstitialMachine : TeleporterActivatedMachine
{
	public const string PROGRESS_GATE_ID = "interstitial-machine";

	private PhysicalButton m_interstitialButton;

	private InterstitialPlacement m_interstitialPlacementControl;

	private bool m_buttonPressed;

	private bool m_intro;

	protected override void OnInit()
	{
		base.OnInit();

		Utils.BindComponent<PhysicalButton>(ref m_interstitialButton, "InterstitialButton", transform);

		// Looked up by object name once at init.
		m_interstitialPlacementControl = GameObject.Find("HubInterstitial").GetComponent<InterstitialPlacement>();

		m_buttonPressed = false;

		m_intro = !Profile.instance.progressGates.IsOpen(PROGRESS_GATE_ID);

		if (m_intro)
		{
			m_interstitialButton.isEnabled = true;
			m_interstitialButton.animateEmissive = false;
		}
		else
		{
			// m_buttonPressed was just cleared above, so here only video readiness decides.
			m_interstitialButton.isEnabled = !m_buttonPressed && m_interstitialPlacementControl != null && m_interstitialPlacementControl.VideoIsReady == true;
			m_interstitialButton.animateEmissive = true;
		}
	}

	public override void Update()
	{
		if (!m_initialized)
		{
			return;
		}

		base.Update();

		if (!m_intro)
		{
			// Re-evaluated every frame, so the button follows changes in video readiness until it
			// has been pressed.
			m_interstitialButton.isEnabled = !m_buttonPressed && m_interstitialPlacementControl != null && m_interstitialPlacementControl.VideoIsReady == true;
		}
	}

	protected override void OnButtonClicked(string name)
	{
		switch (name)
		{
			case "InterstitialButton":
				{
					if (m_intro)
					{
						m_intro = false;
						Profile.instance.progressGates.SetOpen(PROGRESS_GATE_ID, true);
						Profile.instance.Save();
						m_interstitialButton.animateEmissive = true;
					}
					else
					{
						// Readiness is checked again at click time. A click while the video isn't
						// ready does nothing.
						if (m_interstitialPlacementControl != null && m_interstitialPlacementControl.VideoIsReady == true)
						{
							// The pressed flag keeps Update from re-enabling the button while the
							// room changes.
							m_buttonPressed = true;
							RoomManager.instance.SetRoom("InterstitialProxy", 0.5f);
						}
					}
				}
				break;
		}
	}
}
