/*
 * Holds the player in place while an interstitial video plays: on load it parks the avatar at the
 * origin, mutes its listener, hides the reticle, disables VR input, starts the video and waits on
 * sceneLoaded. When the proxy room's scene loads again, it restores those and returns to Hub with
 * the interstitial parameter.
 */
using UnityEngine;

public class InterstitialProxyRoom : Room {
  private Quarafen.Interface.InterstitialPlacement m_interstitialPlacementControl;

  public InterstitialProxyRoom() : base() {
  }

  protected override void OnLoad(string[] param) {
    // Find sceme root object
    m_interstitialPlacementControl = GameObject.Find("ProxyInterstitial").GetComponent<Quarafen.Interface.InterstitialPlacement>();

    UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;

    Avatar.instance.Move(Vector3.zero, Quaternion.identity);
    Avatar.instance.audioListener.enabled = false;
    GazeReticle.instance.Hide();
    VRInputController.instance.active = false;

    m_interstitialPlacementControl.PlayVideo(string.Empty);
  }

  protected override void OnUnload() {
  }

  private void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode) {
    // Any other scene only hides the fader, and the handler stays subscribed.
    if(scene.path.Contains(RoomManager.instance.GetProperties("InterstitialProxy").scene) == false) {
      Fader.instance.Hide();
    }
    else {
      GazeReticle.instance.Show();
      VRInputController.instance.active = true;
      Avatar.instance.audioListener.enabled = true;
      RoomManager.instance.SetRoom("Hub", "interstitial", 0.5f);
      UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
    }
  }
}
