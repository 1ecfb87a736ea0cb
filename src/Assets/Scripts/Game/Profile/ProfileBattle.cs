/*
 * Holds the battle state as one profile entry under the key "battle": Reset gives the starting
 * values, Load overlays whatever keys the saved JSON holds, and Save writes all six back, with the
 * date going through the base class's date encoding.
 */
using SimpleJSON;

// The battles: the last one's result, when the next can be fought, and the enemy's power and looks.
public class ProfileBattle : ProfileEntry {
  public ProfileBattle() : base() {
  }

  // When the next battle can be fought; a new pet's is ready at once.
  public System.DateTime date { get; set; }
  public bool victory { get; set; }
  public float enemyPower { get; set; }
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
    victory = false;
    // The enemy's power starts at the configured initial value; 0 is passed as the default for
    // when the config has none.
    enemyPower = Config.instance.GetValue<float>("Stats.Power.InitialValue", 0.0f);
    enemySkin = string.Empty;
    enemyPattern = string.Empty;
    enemyPatternColor = string.Empty;
  }

  /// <summary>
  /// Each key is read only when present, so a save that lacks one keeps the value Reset or an
  /// earlier load gave it. A save holding only "victory" changes just that flag.
  /// </summary>
  public override void Load(JSONNode data, int version) {
    if(data["date"] != null) {
      date = DecodeDateTime(data["date"]);
    }
    if(data["victory"] != null) {
      victory = data["victory"].AsBool;
    }
    if(data["enemyPower"] != null) {
      enemyPower = data["enemyPower"].AsFloat;
    }
    if(data["enemySkin"] != null) {
      enemySkin = data["enemySkin"];
    }
    if(data["enemyPattern"] != null) {
      enemyPattern = data["enemyPattern"];
    }
    if(data["enemyPatternColor"] != null) {
      enemyPatternColor = data["enemyPatternColor"];
    }
  }

  public override JSONNode Save(System.DateTime timestamp = default(System.DateTime)) {
    JSONClass json = new JSONClass();
    json.Add("date", EncodeDateTime(date));
    json.Add("victory", new JSONData(victory));
    json.Add("enemyPower", new JSONData(enemyPower));
    json.Add("enemySkin", new JSONData(enemySkin));
    json.Add("enemyPattern", new JSONData(enemyPattern));
    json.Add("enemyPatternColor", new JSONData(enemyPatternColor));
    return json;
  }
}
