/*
 * Runs the battle arena room. On load it starts the scene's battle controller; when the battle is
 * done it opens the arena's progress gate and sends the player to the hub with "victory" or
 * "defeat".
 */
using UnityEngine;

public class BattleArenaRoom : Room {
  private BattleController m_controller;

  // The progress gate associated with this room
  public const string PROGRESS_GATE_ID = "battle-arena";

  public BattleArenaRoom() : base() {
  }

  protected override void OnLoad(string[] param) {
    // Find sceme root object
    m_controller = GameObject.FindObjectOfType<BattleController>();
    m_controller.Init();

    MoveAvatarToInitialTeleporter();
  }

  protected override void OnUnload() {
  }

  public void Update() {
    if(m_controller.done == true) {
      // The save runs only the first time the gate opens, so later frames where done is still true
      // do not save again.
      if(Profile.instance.progressGates.IsOpen(PROGRESS_GATE_ID) == false) {
        Profile.instance.progressGates.SetOpen(PROGRESS_GATE_ID, true);
        Profile.instance.Save();
      }

      // HubRoom answers "victory" by generating the configured battle reward; "defeat" gets no
      // special handling there.
      RoomManager.instance.SetRoom("Hub", (m_controller.stats.victory == true ? "victory" : "defeat"), 0.5f);
    }
  }
}
