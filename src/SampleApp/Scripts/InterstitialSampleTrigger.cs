/*
 * Sample button that stays disabled behind a loading label until the interstitial video is ready,
 * then plays the video when pressed.
 */
using UnityEngine;
using UnityEngine.UI;

using Quarafen.Internal;
using Quarafen.Interface;

public class InterstitialSampleTrigger : SampleTrigger
{
    public InterstitialPlacement interstitialControl;

    private string _buttonMessage;

    void Start()
    {
        // If the video is already ready, enable at once; otherwise wait for AssetReady.
        if (interstitialControl.VideoIsReady)
        {
            HandleVideoReady();
        }
        else
        {
            interstitialControl.AssetReady += HandleVideoReady;
        }
    }

    private void HandleVideoReady()
    {
        // Removing a handler that was never added has no effect, so this also works for the direct
        // call from Start.
        interstitialControl.AssetReady -= HandleVideoReady;

        buttonText.text = _buttonMessage;
        _button.interactable = true;
    }

    protected override void SetButtonText()
    {
        buttonText.text = "Video is loading...";
        _button.interactable = false;
        _buttonMessage = "Look Here To\nPlay Video";
    }

    public override void ButtonPressed()
    {
        if (interstitialControl.VideoIsReady)
        {
            interstitialControl.PlayVideo();
        }
    }
}
