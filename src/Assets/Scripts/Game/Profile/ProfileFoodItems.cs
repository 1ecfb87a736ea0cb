using System.Collections.Generic;

using SimpleJSON;

// The stock of each food the player owns; the default food is never counted.
public class ProfileFoodItems : ProfileEntry {
  private Dictionary<string, int> m_counts;

  public ProfileFoodItems() : base() {
  }

  public int GetCount(string id) {
    int count;
    return m_counts.TryGetValue(id, out count) ? count : 0;
  }

  public void Add(string id, int count) {
    m_counts[id] = GetCount(id) + count;
  }

  // Takes some of a food from the stock, never below none.
  public void Consume(string id, int count) {
    m_counts[id] = System.Math.Max(0, GetCount(id) - count);
  }

  //
  // ProfileEntry
  //
  public override string key {
    get {
      return "foodItems";
    }
  }

  public override void Reset() {
    m_counts = new Dictionary<string, int>();
  }

  public override void Load(JSONNode data, int version) {
    foreach(KeyValuePair<string, JSONNode> item in (data as JSONClass)) {
      m_counts[item.Key] = item.Value.AsInt;
    }
  }

  public override JSONNode Save(System.DateTime timestamp = default(System.DateTime)) {
    JSONClass json = new JSONClass();
    foreach(KeyValuePair<string, int> item in m_counts) {
      json.Add(item.Key, new JSONData(item.Value));
    }
    return json;
  }
}
