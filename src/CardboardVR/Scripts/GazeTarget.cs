using UnityEngine;

// GazeTargets are objects that can receive VR input events.
public abstract class GazeTarget : MonoBehaviour
{
  // Implement the broadcast of the submit event here.
  protected abstract void OnGazeSubmit();

  protected virtual void OnGazeEnter() { }
  protected virtual void OnGazeExit() { }
  protected virtual void OnGazeSelectionProgress(float progress) { }

  public virtual bool interactable { get; set; }
  public virtual bool repeating { get; set; }
  public virtual bool isFocused { get; protected set; }

  public virtual void Enter()
  {
    isFocused = true;
    OnGazeEnter();
  }

  public virtual void Exit()
  {
    isFocused = false;
    OnGazeExit();
  }

  public virtual void Submit()
  {
    isFocused = true;
    OnGazeSubmit();
  }

  public virtual void SelectionProgress(float progress)
  {
    OnGazeSelectionProgress(progress);
  }
}
