using SimpleJSON;

// The hub: where the player last stood, the food machine's choice and when the time machine's next ad is due.
public class ProfileHub : ProfileEntry {
  public ProfileHub() : base() {
  }

  // The teleporter the player last used; empty for the hub's initial one.
  public string teleporterID {
    get; set;
  }

  // The food selection machine's current item.
  public int foodSelectionMachine {
    get; set;
  }

  // When the time machine may show its next ad object.
  public System.DateTime nextAdTimestamp {
    get; set;
  }

  //
  // ProfileEntry
  //
  public override string key {
    get {
      return "hub";
    }
  }

  public override void Reset() {
    teleporterID = string.Empty;
    foodSelectionMachine = 0;
    nextAdTimestamp = System.DateTime.MinValue;
  }

  public override void Load(JSONNode data, int version) {
    if(data["teleporterID"] != null) {
      teleporterID = data["teleporterID"];
    }
    if(data["foodSelectionMachine"] != null) {
      foodSelectionMachine = data["foodSelectionMachine"].AsInt;
    }
    if(data["nextAdTimestamp"] != null) {
      nextAdTimestamp = DecodeDateTime(data["nextAdTimestamp"]);
    }
  }

  public override JSONNode Save(System.DateTime timestamp = default(System.DateTime)) {
    JSONClass json = new JSONClass();
    json.Add("teleporterID", new JSONData(teleporterID));
    json.Add("foodSelectionMachine", new JSONData(foodSelectionMachine));
    json.Add("nextAdTimestamp", EncodeDateTime(nextAdTimestamp));
    return json;
  }
}
