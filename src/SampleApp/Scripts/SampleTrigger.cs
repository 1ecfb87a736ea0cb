/*
 * Base for sample buttons: Awake caches the Button and has the subclass set its label; Reset
 * clears activated.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public abstract class SampleTrigger : MonoBehaviour
{
    public Text buttonText;

    protected Button _button;

    protected bool _activated;
    public bool activated
    {
        get { return _activated; }
    }    
       
    void Awake()
    {
        _button = GetComponent<Button>();
        // Runs after _button is cached, so subclasses can disable it here.
        SetButtonText();
    }

    public void Reset()
    {
        _activated = false;
    }

    protected abstract void SetButtonText();
    public abstract void ButtonPressed();
}
