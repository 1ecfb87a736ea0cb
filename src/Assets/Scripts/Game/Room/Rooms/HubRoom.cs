using UnityEngine;

public class HubRoom : Room {
  private HubPet m_pet;

  public HubRoom() : base() {
  }

  protected override void OnLoad(string[] param) {
    // Bind scene objects
    m_pet = GameObject.FindObjectOfType<HubPet>();

    // Create managed dynamic objects

    // NOTE: We need to create this before our pet does because the dynamic toys controller will
    // register all of the toys in the scene into the manager
    ToyManager.instance.Create();

    if(CheckParam(param, "reset")) {
      m_pet.Init(HubPet.InitMode.RESET);

      MoveAvatarToInitialTeleporter();

      ToyRack rack = GameObject.FindObjectOfType<ToyRack>();
      rack.AttachAll(true);
    }
    else {
      m_pet.Init(HubPet.InitMode.NORMAL);

      // The user has just finished the battle arena
      if(CheckParam(param, "victory")) {
        PrizeMachine.instance.Generate(Config.instance.GetValue<string>("Battle.Victory.RewardID", null));
        PrizeMachine.instance.teleporter.Activate();
      }
      // The user has just viewed an interstitial ad
      else if(CheckParam(param, "interstitial")) {
        PrizeMachine.instance.Generate("ad-reward-1");
        PrizeMachine.instance.teleporter.Activate();
      }
      // Move the avatar to the default starting point
      else if(string.IsNullOrEmpty(Profile.instance.hub.teleporterID) == true) {
        MoveAvatarToInitialTeleporter();
      }
      // Move the avatar to the location from where they last left
      else {
        MoveAvatarToTeleporter(Profile.instance.hub.teleporterID);
      }
    }

    Teleporter.OnActivated += OnTeleporterActivated;
  }

  protected override void OnUnload() {
    Teleporter.OnActivated -= OnTeleporterActivated;

    Profile.instance.Save(Profile.instance.meta.modifiedTimestamp);
    ToyManager.instance.Destroy();

    m_pet.Destroy();
  }

  private void OnApplicationPause(bool pauseStatus) {
    if(pauseStatus == true) {
      Profile.instance.Save();
    }
  }

  private void OnApplicationQuit() {
    Profile.instance.Save();
  }

  private void OnTeleporterActivated(Teleporter teleporter) {
    Profile.instance.hub.teleporterID = teleporter.gameObject.name;
  }
}
