/*
 * Counts sessions and keeps the time of the last save. Save overwrites modifiedTimestamp with the
 * timestamp that Profile passes in, so the written value is that save's time.
 */
using System;

using SimpleJSON;

public class ProfileMeta : ProfileEntry {
  public ProfileMeta() : base() {
  }

  public int sessions {
    get; set;
  }

  public DateTime modifiedTimestamp {
    get; private set;
  }

  //
  // ProfileEntry
  //
  public override string key {
    get {
      return "meta";
    }
  }

  public override void Reset() {
    sessions = 0;
    // A new profile counts as modified at the moment it is reset.
    modifiedTimestamp = DateTime.UtcNow;
  }

  public override void Load(JSONNode data, int version) {
    sessions = data["sessions"].AsInt;
    modifiedTimestamp = DecodeDateTime(data["modifiedTimestamp"]);
  }

  public override JSONNode Save(DateTime timestamp = default(DateTime)) {
    modifiedTimestamp = timestamp;

    JSONClass json = new JSONClass();
    json.Add("sessions", new JSONData(sessions));
    json.Add("modifiedTimestamp", EncodeDateTime(modifiedTimestamp));
    return json;
  }
}
