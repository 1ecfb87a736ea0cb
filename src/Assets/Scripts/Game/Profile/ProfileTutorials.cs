/*
 * Tracks the status of each tutorial sequence by id and saves the map under "tutorials" as
 * lower-case status names, which Load parses back ignoring case. Reset creates the map, and Load
 * needs it to exist before it clears and refills it.
 */
using UnityEngine;
using System.Collections.Generic;

using SimpleJSON;

public class ProfileTutorials : ProfileEntry {
  public enum Status {
    NONE,
    ACTIVE,
    COMPLETE
  }

  public ProfileTutorials() : base() {
  }

  private Dictionary<string, ProfileTutorials.Status> m_sequences;

  //
  // ProfileEntry
  //
  public override string key {
    get {
      return "tutorials";
    }
  }

  public override void Reset() {
    m_sequences = new Dictionary<string, ProfileTutorials.Status>();
  }

  public override void Load(JSONNode data, int version) {
    m_sequences.Clear();
    if(data == null || (data as JSONClass) == null) {
      return;
    }
    foreach(KeyValuePair<string, JSONNode> item in (data as JSONClass)) {
      // A value that names no Status member makes Enum.Parse throw and stops the load part-way.
      m_sequences[item.Key] = (Status)System.Enum.Parse(typeof(Status), item.Value.Value, true);
    }
  }

  public override JSONNode Save(System.DateTime timestamp = default(System.DateTime)) {
    JSONClass json = new JSONClass();
    foreach(KeyValuePair<string, Status> item in m_sequences) {
      json.Add(item.Key, new JSONData(item.Value.ToString().ToLower()));
    }
    return json;
  }

  /// <summary>
  /// An id that was never set reads as NONE.
  /// </summary>
  public Status GetStatus(string id) {
    if(m_sequences.ContainsKey(id) == true) {
      return m_sequences[id];
    }
    return Status.NONE;
  }

  public void SetStatus(string id, Status status) {
    // Adds the id or overwrites its earlier status.
    m_sequences[id] = status;
  }
}
