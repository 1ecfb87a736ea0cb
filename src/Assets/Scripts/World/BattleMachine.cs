/*
 * Drives a battle button gated by a saved progress gate. While the gate is closed, the button is
 * enabled but not glowing. The first press opens the gate, saves the profile and turns on the glow
 * without leaving the room. After that, the button is enabled only while it hasn't been pressed
 * and the current UTC time has reached the profile's battle date. A press then switches to the
 * BattleArena room.
 */
using System;

using UnityEngine;

public class BattleMachine : TeleporterActivatedMachine
{
	public const string PROGRESS_GATE_ID = "battle-machine";

	private PhysicalButton m_battleButton;

	private bool m_buttonPressed;

	private bool m_intro;

	protected override void OnInit()
	{
		base.OnInit();

		Utils.BindComponent<PhysicalButton>(ref m_battleButton, "BattleButton", transform);

		m_buttonPressed = false;

		// The gate is read once here. Later changes come only from this machine's own click
		// handler.
		m_intro = !Profile.instance.progressGates.IsOpen(PROGRESS_GATE_ID);

		if (m_intro)
		{
			m_battleButton.isEnabled = true;
			m_battleButton.animateEmissive = false;
		}
		else
		{
			m_battleButton.isEnabled = DateTime.UtcNow >= Profile.instance.battle.date;
			m_battleButton.animateEmissive = true;
		}
	}

	public override void Update()
	{
		// Skips the base timer and state updates until initialization has run.
		if (!m_initialized)
		{
			return;
		}

		base.Update();

		if (!m_intro)
		{
			// Rechecked every frame, so the button turns on once the battle date passes. It then
			// stays off after a press for the rest of this instance's life.
			m_battleButton.isEnabled = !m_buttonPressed && DateTime.UtcNow >= Profile.instance.battle.date;
		}
	}

	protected override void OnButtonClicked(string name)
	{
		switch (name)
		{
			case "BattleButton":
				{
					// The intro click only opens the gate. A later click is needed to enter the
					// arena.
					if (m_intro)
					{
						m_intro = false;
						Profile.instance.progressGates.SetOpen(PROGRESS_GATE_ID, true);
						Profile.instance.Save();
						m_battleButton.animateEmissive = true;
					}
					else
					{
						RoomManager.instance.SetRoom("BattleArena", 0.5f);
						m_battleButton.isEnabled = false;
						m_buttonPressed = true;
					}
				}
				break;
		}
	}
}
