using UnityEngine;

public class IntroRoom : Room {
  private IntroController m_controller;

  // The progress gate associated with this room
  public const string PROGRESS_GATE_ID = "intro";

  public IntroRoom() : base() {
  }

  protected override void OnLoad(string[] param) {
    // Find sceme root object
    m_controller = GameObject.FindObjectOfType<IntroController>();
    // Update reads m_controller every frame, so it must be found here.
    m_controller.Init();

    // Force a save so the intro scene can be restarted
    Profile.instance.Save();

    MoveAvatarToInitialTeleporter();
  }

  protected override void OnUnload() {
  }

  public void Update() {
    if(m_controller.done == true) {
      RoomManager.instance.SetRoom("Hub", "reset", 0.5f);

      // Saving after opening the gate writes the open gate to the profile.
      Profile.instance.progressGates.SetOpen(PROGRESS_GATE_ID, true);
      Profile.instance.Save();

      // Only once: the room is switching.
      enabled = false;
    }
  }
}
