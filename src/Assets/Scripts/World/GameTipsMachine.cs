/*
 * Advances a tips display whenever any of this machine's buttons is clicked. The first click also
 * opens a progress gate and saves the profile.
 */
using UnityEngine;

public class GameTipsMachine : TeleporterActivatedMachine
{
	public const string PROGRESS_GATE_ID = "game-tips-machine";

	private HubGameTipsDisplay m_display;

	protected override void OnInit()
	{
		base.OnInit();

		m_display = FindObjectOfType<HubGameTipsDisplay>();
	}

	public override void Update()
	{
		if (!m_initialized)
		{
			return;
		}

		base.Update();
	}

	protected override void OnButtonClicked(string name)
	{
		// This check means the profile is saved only on the first click after the gate opens.
		if (!Profile.instance.progressGates.IsOpen(PROGRESS_GATE_ID))
		{
			Profile.instance.progressGates.SetOpen(PROGRESS_GATE_ID, true);
			Profile.instance.Save();
		}

		// m_display comes from a scene-wide search made once at init.
		m_display.NextTip();
	}
}
