/*
 * Places and scales a reticle every frame after the regular updates, reading mode, target, hit
 * point and progress from the VRInputController singleton. In gaze mode the reticle sits on the
 * hit point, or a fixed distance ahead of the controller when nothing is targeted, and its fill
 * shows selection progress. In controller mode it is fully filled at the hit point, with its
 * center hidden when there is no target. Show and Hide change only the canvas group's alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class GazeReticle : MonoBehaviour
{
  private Vector3 m_originalScale;
  private CanvasGroup m_canvasGroup;

  private Image m_selectionProgressFill;
  private Image m_center;

  private const float DEFAULT_DISTANCE = 2;

  private static GazeReticle m_instance;

  public static GazeReticle instance
  {
    get
    {
      return m_instance;
    }
  }

  public void Awake()
  {
    // Only the first instance to wake is stored in the static reference; later instances are never
    // registered.
    if (m_instance == null)
    {
      m_instance = this;
    }
  }

  public void Start()
  {
    // The scale at Start counts as the size at one unit of distance; the updates below multiply it
    // by the current distance.
    m_originalScale = this.transform.localScale;
    m_canvasGroup = GetComponent<CanvasGroup>();

    Utils.BindComponent(ref m_selectionProgressFill, "SelectionFill", this.transform);
    Utils.BindComponent(ref m_center, "Center", this.transform);

    m_selectionProgressFill.fillAmount = 0;
  }

  public void Show()
  {
    m_canvasGroup.alpha = 1;
  }

  public void Hide()
  {
    m_canvasGroup.alpha = 0;
  }

  public void LateUpdate()
  {
    VRInputController inputController = VRInputController.instance;
    switch (inputController.mode)
    {
      case VRInputController.Mode.GAZE:
        {
          m_center.gameObject.SetActive(true);
          if (inputController.currentTarget != null)
          {
            this.transform.position = inputController.currentGazePoint;
            // The scale grows with distance, so the reticle keeps the same on-screen size; a hit
            // point 3 units away gives three times the original scale.
            this.transform.localScale =
                m_originalScale *
                (inputController.transform.position - inputController.currentGazePoint).magnitude;
            m_selectionProgressFill.fillAmount = inputController.selectionProgress;
          }
          else
          {
            this.transform.position = inputController.transform.position + inputController.transform.forward * DEFAULT_DISTANCE;
            this.transform.localScale = m_originalScale * DEFAULT_DISTANCE;
            m_selectionProgressFill.fillAmount = 0;
          }
          break;

        }
      case VRInputController.Mode.CONTROLLER:
        {
          if (inputController.currentTarget != null)
          {
            this.transform.position = inputController.currentGazePoint;
            this.transform.localScale = m_originalScale * (inputController.currentRay.origin - inputController.currentGazePoint).magnitude;

            m_center.gameObject.SetActive(true);
            m_selectionProgressFill.fillAmount = 1;
          }
          else
          {
            m_center.gameObject.SetActive(false);
            m_selectionProgressFill.fillAmount = 0;
          }
          break;
        }
    }
  }
}
