/*
 * Keeps the player's owned toys as a map from toy id to a status, a pose and a rack slot, and
 * turns that map into JSON and back under the "toys" key. Reset creates the map with only the
 * configured default toy in it. Load clears and refills the map, so Reset must run before Load to
 * create it. Add, Remove, Contains and GetEntry all treat a null or empty id as a toy that is not
 * there.
 */
using UnityEngine;
using System.Collections.Generic;

using SimpleJSON;

public class ProfileToys : ProfileEntry {
  public enum Status {
    NEW,
    SEEN
  }

  public class Entry {
    /// <summary>
    /// A new entry starts with rackSlot -1, which no slot index of 0 or more can match.
    /// </summary>
    public Entry(Status _status, Vector3 _position, Quaternion _rotation) {
      status   = _status;
      position = _position;
      rotation = _rotation;
      rackSlot = -1;
    }

    public Entry(JSONNode data, int version) {
      FromJSON(data, version);
    }

    public Status status {
      get; set;
    }

    public Vector3 position {
      get; set;
    }

    public Quaternion rotation {
      get; set;
    }

    public int rackSlot {
      get; set;
    }

    public void FromJSON(JSONNode data, int version) {
      // The parse ignores case so that it matches the lower-case names ToJSON writes; a status
      // string that names no Status member makes Enum.Parse throw.
      status   = (Status)System.Enum.Parse(typeof(Status), data["status"], true);
      position = DecodeVector3(data["position"]);
      rotation = DecodeQuaternion(data["rotation"]);
      rackSlot = data["rackSlot"].AsInt;
    }

    public JSONNode ToJSON() {
      JSONClass json = new JSONClass();
      json.Add("status", new JSONData(status.ToString().ToLower()));
      json.Add("position", EncodeVector3(position));
      json.Add("rotation", EncodeQuaternion(rotation));
      json.Add("rackSlot", new JSONData(rackSlot));
      return json;
    }
  }

  public ProfileToys() : base() {
  }

  private Dictionary<string, ProfileToys.Entry> m_toys;

  //
  // ProfileEntry
  //
  public override string key {
    get {
      return "toys";
    }
  }

  public override void Reset() {
    m_toys = new Dictionary<string, ProfileToys.Entry>();
    // If the config has no Toys.Default value, Add skips the null id and the map stays empty.
    Add(Config.instance.GetValue<string>("Toys.Default", null), ProfileToys.Status.NEW, Vector3.zero, Quaternion.identity);
  }

  public override void Load(JSONNode data, int version) {
    m_toys.Clear();
    // Data that is null or is not a JSON object leaves the map empty after the Clear.
    if(data == null || (data as JSONClass) == null) {
      return;
    }
    foreach(KeyValuePair<string, JSONNode> item in (data as JSONClass)) {
      m_toys[item.Key] = new Entry(item.Value, version);
    }
  }

  public override JSONNode Save(System.DateTime timestamp = default(System.DateTime)) {
    JSONClass json = new JSONClass();
    foreach(KeyValuePair<string, ProfileToys.Entry> item in m_toys) {
      json.Add(item.Key, item.Value.ToJSON());
    }
    return json;
  }

  /// <summary>
  /// This is the live dictionary, so any change a caller makes to it shows up in the next Save.
  /// </summary>
  public Dictionary<string, ProfileToys.Entry> toys {
    get {
      return m_toys;
    }
  }

  public void Add(string id, ProfileToys.Status status, Vector3 position, Quaternion rotation) {
    // Adding an id that is already present keeps its existing entry and its pose unchanged.
    if(string.IsNullOrEmpty(id) == false && m_toys.ContainsKey(id) == false) {
      m_toys.Add(id, new ProfileToys.Entry(status, position, rotation));
    }
  }

  public void Remove(string id) {
    if(string.IsNullOrEmpty(id) == false && m_toys.ContainsKey(id) == true) {
      m_toys.Remove(id);
    }
  }

  public bool Contains(string id) {
    return string.IsNullOrEmpty(id) == false && m_toys.ContainsKey(id) == true;
  }

  /// <summary>
  /// Returns null, instead of throwing, for an empty id or one that is not in the map.
  /// </summary>
  public ProfileToys.Entry GetEntry(string id) {
    if(string.IsNullOrEmpty(id) == true || m_toys.ContainsKey(id) == false) {
      return null;
    }
    return m_toys[id];
  }
}
