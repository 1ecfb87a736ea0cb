/*
 * Keeps an open or closed flag for each gate ID and saves it under the profile key "progressGates"
 * as one JSON boolean per ID. Reset creates the dictionary, so Reset must run before Load, IsOpen
 * or SetOpen. A change raises the static OnChanged event.
 */
using System.Collections.Generic;

using SimpleJSON;

// The parts of the game the player has opened, by gate ID.
public class ProfileProgressGates : ProfileEntry {
  public delegate void ChangedEventHandler(string gateID, bool open);

  public static event ChangedEventHandler OnChanged;

  private Dictionary<string, bool> m_gates;

  public ProfileProgressGates() : base() {
  }

  public bool IsOpen(string id) {
    bool open;
    // An ID that was never set counts as closed.
    return m_gates.TryGetValue(id, out open) && open;
  }

  public void SetOpen(string id, bool open) {
    // OnChanged fires only on a real change. Closing an ID that was never stored writes nothing
    // and raises nothing.
    if(IsOpen(id) == open) {
      return;
    }
    m_gates[id] = open;
    if(OnChanged != null) {
      OnChanged(id, open);
    }
  }

  //
  // ProfileEntry
  //
  public override string key {
    get {
      return "progressGates";
    }
  }

  public override void Reset() {
    m_gates = new Dictionary<string, bool>();
  }

  public override void Load(JSONNode data, int version) {
    // Merges into the current dictionary: IDs missing from the data keep whatever they already
    // held.
    foreach(KeyValuePair<string, JSONNode> item in (data as JSONClass)) {
      m_gates[item.Key] = item.Value.AsBool;
    }
  }

  public override JSONNode Save(System.DateTime timestamp = default(System.DateTime)) {
    JSONClass json = new JSONClass();
    // Closed gates that were stored are saved too, as false.
    foreach(KeyValuePair<string, bool> item in m_gates) {
      json.Add(item.Key, new JSONData(item.Value));
    }
    return json;
  }
}
