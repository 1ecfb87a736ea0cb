/*
 * Holds the player's settings, for now only the music volume, saved under "settings" as a JSON
 * object with a "musicVolume" number.
 */
using SimpleJSON;

public class ProfileSettings : ProfileEntry {
  public ProfileSettings() : base() {
  }

  public float musicVolume {
    get; set;
  }

  //
  // ProfileEntry
  //
  public override string key {
    get {
      return "settings";
    }
  }

  public override void Reset() {
    // Full volume is the value before any saved data is loaded.
    musicVolume = 1.0f;
  }

  public override void Load(JSONNode data, int version) {
    musicVolume = data["musicVolume"].AsFloat;
  }

  public override JSONNode Save(System.DateTime timestamp = default(System.DateTime)) {
    JSONClass json = new JSONClass();
    json.Add("musicVolume", new JSONData(musicVolume));
    return json;
  }
}
