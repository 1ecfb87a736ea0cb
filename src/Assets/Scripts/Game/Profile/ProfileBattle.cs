using SimpleJSON;

// The next battle: when it can be fought and the enemy pet's looks.
public class ProfileBattle : ProfileEntry {
  public ProfileBattle() : base() {
  }

  // When the next battle can be fought; a new pet's is ready at once.
  public System.DateTime date { get; set; }
  public string enemySkin { get; set; }
  public string enemyPattern { get; set; }
  public string enemyPatternColor { get; set; }

  //
  // ProfileEntry
  //
  public override string key {
    get {
      return "battle";
    }
  }

  public override void Reset() {
    date = System.DateTime.UtcNow;
    enemySkin = string.Empty;
    enemyPattern = string.Empty;
    enemyPatternColor = string.Empty;
  }

  public override void Load(JSONNode data, int version) {
    if(data["date"] != null) {
      date = DecodeDateTime(data["date"]);
    }
    enemySkin = data["enemySkin"];
    enemyPattern = data["enemyPattern"];
    enemyPatternColor = data["enemyPatternColor"];
  }

  public override JSONNode Save(System.DateTime timestamp = default(System.DateTime)) {
    JSONClass json = new JSONClass();
    json.Add("date", EncodeDateTime(date));
    json.Add("enemySkin", new JSONData(enemySkin));
    json.Add("enemyPattern", new JSONData(enemyPattern));
    json.Add("enemyPatternColor", new JSONData(enemyPatternColor));
    return json;
  }
}
