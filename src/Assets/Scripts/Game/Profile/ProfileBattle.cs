using SimpleJSON;

// The next battle: the enemy pet's looks.
public class ProfileBattle : ProfileEntry {
  public ProfileBattle() : base() {
  }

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
    enemySkin = string.Empty;
    enemyPattern = string.Empty;
    enemyPatternColor = string.Empty;
  }

  public override void Load(JSONNode data, int version) {
    enemySkin = data["enemySkin"];
    enemyPattern = data["enemyPattern"];
    enemyPatternColor = data["enemyPatternColor"];
  }

  public override JSONNode Save(System.DateTime timestamp = default(System.DateTime)) {
    JSONClass json = new JSONClass();
    json.Add("enemySkin", new JSONData(enemySkin));
    json.Add("enemyPattern", new JSONData(enemyPattern));
    json.Add("enemyPatternColor", new JSONData(enemyPatternColor));
    return json;
  }
}
