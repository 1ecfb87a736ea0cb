/*
 * Connects gaze input to the Unity UI Selectable on this object. Gaze enter, exit and submit are
 * sent to the Selectable as pointer-enter, pointer-exit and submit events through ExecuteEvents,
 * so its own handlers react. Start must run before any gaze callback, because it looks up the
 * Selectable and builds the event data shared by all three calls.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Selectable))]
public class GazeButton : GazeTarget
{
  private Selectable m_button;
  private UnityEngine.EventSystems.PointerEventData m_pointerEventData;
  private bool m_interactable;

  public void Start() {
    m_button = GetComponent<Selectable>();
    m_pointerEventData = new UnityEngine.EventSystems.PointerEventData(
        UnityEngine.EventSystems.EventSystem.current);
    m_interactable = true;
  }

  public override bool interactable {
    get {
      // Gaze interaction needs both this script's flag and the Selectable's own flag to be true;
      // the setter changes only the script's flag.
      return m_interactable && m_button.interactable;
    }
    set {
      m_interactable = value;
    }
  }

  protected override void OnGazeEnter() {
    ExecuteEvents.Execute(m_button.gameObject, m_pointerEventData, ExecuteEvents.pointerEnterHandler);
  }

  protected override void OnGazeExit() {
    ExecuteEvents.Execute(m_button.gameObject, m_pointerEventData, ExecuteEvents.pointerExitHandler);
  }

  protected override void OnGazeSubmit() {
    ExecuteEvents.Execute(m_button.gameObject, m_pointerEventData, ExecuteEvents.submitHandler);
  }

  protected override void OnGazeSelectionProgress(float progress) {
    // Unsupported
  }
}
