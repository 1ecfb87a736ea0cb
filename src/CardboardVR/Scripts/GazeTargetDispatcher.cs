/*
 * Turns gaze callbacks into C# events, so other scripts can subscribe instead of subclassing. Each
 * gaze hook raises its matching event with this dispatcher as the target, and does nothing when no
 * handler is attached.
 */
using UnityEngine;

public class GazeTargetDispatcher : GazeTarget
{
  public delegate void EnteredEventHandler(GazeTarget target);
  public delegate void ExitedEventHandler(GazeTarget target);
  public delegate void SubmittedEventHandler(GazeTarget target);
  public delegate void SelectionProgressEventHandler(GazeTarget target, float progress);

  public event EnteredEventHandler OnEntered;
  public event ExitedEventHandler OnExited;
  public event SubmittedEventHandler OnSubmitted;
  public event SelectionProgressEventHandler OnSelectionProgress;

  /// <summary>
  /// Public so it can be set per object; it is copied into interactable only in Start, so later
  /// changes to it have no effect.
  /// </summary>
  public bool m_interactableOnStart = true;

  public void Start() {
    interactable = m_interactableOnStart;
  }

  protected override void OnGazeEnter() {
    if (OnEntered != null) {
      OnEntered(this);
    }
  }

  protected override void OnGazeExit() {
    if (OnExited != null) {
      OnExited(this);
    }
  }

  protected override void OnGazeSubmit() {
    if (OnSubmitted != null) {
      OnSubmitted(this);
    }
  }

  protected override void OnGazeSelectionProgress(float progress) {
    if (OnSelectionProgress != null) {
      OnSelectionProgress(this, progress);
    }
  }

}
