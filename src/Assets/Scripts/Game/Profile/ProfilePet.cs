/*
 * Holds the pet's looks, evolution and stats; the five stat setters clamp into 0..1, so
 * out-of-range values, whether set in code or read from the file, are cut to the nearest end.
 * Reset sets up a new pet with full energy, happiness, health and hunger, weight halfway, and
 * birthdate and last interaction set to now. Load reads most fields without checking that they
 * exist, but birthdate, lastInteraction and power are read only when present; otherwise they keep
 * their reset values.
 */
using UnityEngine;

using SimpleJSON;

// The pet: its looks, its evolution and its stats, each stat from 0 to 1.
public class ProfilePet : ProfileEntry {
  /// <summary>
  /// These backing fields are written only through the clamping setters below.
  /// </summary>
  private float m_energy;
  private float m_happiness;
  private float m_health;
  private float m_hunger;
  private float m_weight;

  public ProfilePet() : base() {
  }

  public int evolutionLevel { get; set; }
  public int xp { get; set; }
  public string skin { get; set; }
  public string pattern { get; set; }
  public string patternColor { get; set; }
  public System.DateTime birthdate { get; set; }
  public System.DateTime lastInteraction { get; set; }

  // Worked out from the stats as the pet lives; not clamped.
  public float power { get; set; }

  public float energy {
    get { return m_energy; }
    // For example, setting 1.3 stores 1, and setting -0.2 stores 0.
    set { m_energy = Mathf.Clamp01(value); }
  }

  public float happiness {
    get { return m_happiness; }
    set { m_happiness = Mathf.Clamp01(value); }
  }

  public float health {
    get { return m_health; }
    set { m_health = Mathf.Clamp01(value); }
  }

  // 1 is full, 0 is starving.
  public float hunger {
    get { return m_hunger; }
    set { m_hunger = Mathf.Clamp01(value); }
  }

  public float weight {
    get { return m_weight; }
    set { m_weight = Mathf.Clamp01(value); }
  }

  //
  // ProfileEntry
  //
  public override string key {
    get {
      return "pet";
    }
  }

  public override void Reset() {
    evolutionLevel = 0;
    xp = 0;
    skin = string.Empty;
    pattern = string.Empty;
    patternColor = string.Empty;
    energy = 1.0f;
    happiness = 1.0f;
    health = 1.0f;
    hunger = 1.0f;
    // Weight starts at the middle of its range, not at the full end like the other stats.
    weight = 0.5f;
    birthdate = System.DateTime.UtcNow;
    lastInteraction = System.DateTime.UtcNow;
    power = 0.0f;
  }

  public override void Load(JSONNode data, int version) {
    evolutionLevel = data["evolutionLevel"].AsInt;
    xp = data["xp"].AsInt;
    skin = data["skin"];
    pattern = data["pattern"];
    patternColor = data["patternColor"];
    // Going through the properties clamps values read from the file as well.
    energy = data["energy"].AsFloat;
    happiness = data["happiness"].AsFloat;
    health = data["health"].AsFloat;
    hunger = data["hunger"].AsFloat;
    weight = data["weight"].AsFloat;
    // Without this check the birthdate would have to come from the file; when it is missing, it
    // stays at the "now" that Reset set.
    if(data["birthdate"] != null) {
      birthdate = DecodeDateTime(data["birthdate"]);
    }
    if(data["lastInteraction"] != null) {
      lastInteraction = DecodeDateTime(data["lastInteraction"]);
    }
    if(data["power"] != null) {
      power = data["power"].AsFloat;
    }
  }

  public override JSONNode Save(System.DateTime timestamp = default(System.DateTime)) {
    JSONClass json = new JSONClass();
    json.Add("evolutionLevel", new JSONData(evolutionLevel));
    json.Add("xp", new JSONData(xp));
    json.Add("skin", new JSONData(skin));
    json.Add("pattern", new JSONData(pattern));
    json.Add("patternColor", new JSONData(patternColor));
    // The stats are written already clamped, so a saved file always holds values in 0..1.
    json.Add("energy", new JSONData(energy));
    json.Add("happiness", new JSONData(happiness));
    json.Add("health", new JSONData(health));
    json.Add("hunger", new JSONData(hunger));
    json.Add("weight", new JSONData(weight));
    json.Add("birthdate", EncodeDateTime(birthdate));
    json.Add("lastInteraction", EncodeDateTime(lastInteraction));
    json.Add("power", new JSONData(power));
    return json;
  }
}
