using UnityEngine;
using UnityEngine.UI;

using Quarafen.Interface;

/// <summary>
/// Sample button that marks itself activated and revolves the 3D ad when pressed.
/// </summary>
public class AdRevolveSampleTrigger : SampleTrigger
{
    public Object3dPlacement object3dControl;

    protected override void SetButtonText()
    {
        buttonText.text = "Look Here To\nRevolve Ad";
    }

    public override void ButtonPressed()
    {
        _activated = true;
        object3dControl.RevolveAd();
    }
}
