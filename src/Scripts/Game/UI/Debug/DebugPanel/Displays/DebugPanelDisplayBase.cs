/*
 * Animates a debug panel's height. On init it squashes the y scale to 0.0001 of its original
 * value. Activation eases it back up along an out-cubic curve, deactivation eases it down, and
 * OnActivated restores the exact original scale.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;


public abstract class DebugPanelDisplayBase : ActivatedDisplay
{
    //FIELDS
    protected Vector3 m_originalScale;

    //METHODS
    protected override void OnInit()
    {
        // The original scale must be captured before squashing, because every later scale is
        // computed from it.
        m_originalScale = transform.localScale;
        transform.localScale = new Vector3(m_originalScale.x, m_originalScale.y * 0.0001f, m_originalScale.z);

        base.OnInit();
    }

    protected override void OnActivated()
    {
        transform.localScale = m_originalScale;
    }

    protected override void OnDeactivated()
    {

    }

    protected override void OnActivation(float progress)
    {
        transform.localScale = new Vector3(m_originalScale.x, m_originalScale.y * Easing.Apply(0.0001f, 1f, progress, 1f, EasingType.OUT_CUBIC, 1f), m_originalScale.z);
    }

    protected override void OnDeactivation(float progress)
    {
        transform.localScale = new Vector3(m_originalScale.x, m_originalScale.y * Easing.Apply(1f, 0.0001f, progress, 1f, EasingType.OUT_CUBIC, 1f), m_originalScale.z);
    }
}
