using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Quarafen.Internal;

public class SampleGazeSelection : MonoBehaviour
{
    /// <summary>
    /// Seconds of continuous gaze needed to press a trigger.
    /// </summary>
    private const float MAX_GAZE_TIME = 1.5f;

    // When clicked on, we get the details here.
    SampleTrigger _trigger;

    float _elapsedGazeTime = 0f;

    public Image reticle;

    public Image fillImage;

    void Awake()
    {
    }

    void Update()
    {
        RaycastHit hit;
        Ray ray = new Ray(transform.position, transform.forward);

        // Check down all bounds to determine which click occurred (if any)
        float maxDistance = 15;
        if (Physics.Raycast(ray, out hit, maxDistance))
        {
            // Only if is different new one. May be the same so don't bother
            if (_trigger == null || hit.collider.gameObject != _trigger.gameObject)
            {
                if (_trigger != null)
                {
                    _trigger.Reset();
                }
                _elapsedGazeTime = 0f;
                // A collider without SampleTrigger yields null, so no fill accumulates.
                _trigger = hit.collider.gameObject.GetComponent<SampleTrigger>();
            }
        }
        else
        {
            if (_trigger != null)
            {
                _trigger.Reset();
                _trigger = null;
            }
        }

        float ratio = 0;
        // Already activated triggers do not accumulate time; ratio stays 0 and the fill is hidden.
        if (_trigger != null && !_trigger.activated)
        {
            _elapsedGazeTime += Time.deltaTime;
            ratio = _elapsedGazeTime / MAX_GAZE_TIME;

            if (ratio >= 1f)
            {                
                // The timer restarts after a press; at 60 fps a press takes about 90 frames.
                _elapsedGazeTime = 0f;
                _trigger.ButtonPressed();
            }
        }
        else
        {
            _elapsedGazeTime = 0f;
        }

        fillImage.fillAmount = ratio;
    }
}
