/*
 * Keeps a set of owned ids and saves them as a JSON object that maps each id to true. Load adds
 * only the keys whose value reads as true, and an id added twice is stored once.
 */
using System.Collections.Generic;

using SimpleJSON;

// The ids of the things of one kind the player owns (hub decorations, pet attachments).
public class ProfileCollection : ProfileEntry {
  private string m_key;
  /// <summary>
  /// This stays null until Reset runs, so Profile.Load must be called before Add.
  /// </summary>
  private HashSet<string> m_ids;

  public ProfileCollection(string key) : base() {
    m_key = key;
  }

  public void Add(string id) {
    m_ids.Add(id);
  }

  //
  // ProfileEntry
  //
  public override string key {
    get {
      return m_key;
    }
  }

  public override void Reset() {
    m_ids = new HashSet<string>();
  }

  public override void Load(JSONNode data, int version) {
    // Adds to the set that Reset just created rather than replacing it.
    foreach(KeyValuePair<string, JSONNode> item in (data as JSONClass)) {
      if(item.Value.AsBool) {
        m_ids.Add(item.Key);
      }
    }
  }

  public override JSONNode Save(System.DateTime timestamp = default(System.DateTime)) {
    JSONClass json = new JSONClass();
    foreach(string id in m_ids) {
      json.Add(id, new JSONData(true));
    }
    return json;
  }
}
