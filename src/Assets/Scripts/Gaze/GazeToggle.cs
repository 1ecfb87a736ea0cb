/*
 * Lets head gaze drive a UGUI Toggle by forwarding gaze enter, exit and submit as pointer events,
 * reusing one PointerEventData made in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Toggle))]
public class GazeToggle : GazeTarget
{
	private Toggle m_toggle;
	private PointerEventData m_pointerEventData;
	private bool m_interactable;

	public void Start()
	{
		m_toggle = GetComponent<Toggle>();
		m_pointerEventData = new PointerEventData(EventSystem.current);
		m_interactable = true;
	}

	public override bool interactable
	{
		get
		{
			// Gaze can pick it only when both this flag and the Toggle itself are interactable.
			return m_interactable && m_toggle.interactable;
		}

		set
		{
			m_interactable = value;
		}
	}

	protected override void OnGazeEnter()
	{
		m_toggle.OnPointerEnter(m_pointerEventData);
	}

	protected override void OnGazeExit()
	{
		m_toggle.OnPointerExit(m_pointerEventData);
	}

	protected override void OnGazeSubmit()
	{
		// Toggle ignores clicks from other buttons, so the event is marked as a left click.
		m_pointerEventData.button = PointerEventData.InputButton.Left;
		m_toggle.OnPointerClick(m_pointerEventData);
	}

	protected override void OnGazeSelectionProgress(float progress)
	{

	}
}
