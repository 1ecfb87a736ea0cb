using SimpleJSON;

// The hub: where the player last stood and the food machine's choice.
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
  }

  public override void Load(JSONNode data, int version) {
    if(data["teleporterID"] != null) {
      teleporterID = data["teleporterID"];
    }
    if(data["foodSelectionMachine"] != null) {
      foodSelectionMachine = data["foodSelectionMachine"].AsInt;
    }
  }

  public override JSONNode Save(System.DateTime timestamp = default(System.DateTime)) {
    JSONClass json = new JSONClass();
    json.Add("teleporterID", new JSONData(teleporterID));
    json.Add("foodSelectionMachine", new JSONData(foodSelectionMachine));
    return json;
  }
}
