/*
 * Base for each part of the profile: Profile calls Reset, then Load with the part's JSON and the
 * file version, and later Save to get the JSON stored under key. The helpers store vectors and
 * quaternions as objects of named components, and dates as round-trip "o" strings in UTC.
 */
using UnityEngine;
using System;
using System.Globalization;

using SimpleJSON;

// A part of the profile, saved under its key.
public abstract class ProfileEntry {
  public abstract string key {
    get;
  }

  // Sets the values a new profile starts with.
  public abstract void Reset();

  public abstract void Load(JSONNode data, int version);

  public abstract JSONNode Save(DateTime timestamp = default(DateTime));

  protected static JSONNode EncodeVector3(Vector3 v) {
    JSONClass json = new JSONClass();
    json.Add("x", new JSONData(v.x));
    json.Add("y", new JSONData(v.y));
    json.Add("z", new JSONData(v.z));
    return json;
  }

  protected static Vector3 DecodeVector3(JSONNode data) {
    return new Vector3(data["x"].AsFloat, data["y"].AsFloat, data["z"].AsFloat);
  }

  protected static JSONNode EncodeQuaternion(Quaternion q) {
    JSONClass json = new JSONClass();
    json.Add("x", new JSONData(q.x));
    json.Add("y", new JSONData(q.y));
    json.Add("z", new JSONData(q.z));
    json.Add("w", new JSONData(q.w));
    return json;
  }

  protected static Quaternion DecodeQuaternion(JSONNode data) {
    return new Quaternion(data["x"].AsFloat, data["y"].AsFloat, data["z"].AsFloat, data["w"].AsFloat);
  }

  protected static JSONNode EncodeDateTime(DateTime dt) {
    // Converting to UTC before formatting makes the saved string carry a UTC offset, so it reads
    // back as the same moment on any machine.
    return new JSONData(dt.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture));
  }

  protected static DateTime DecodeDateTime(JSONNode data) {
    // AssumeUniversal together with AdjustToUniversal returns a UTC DateTime, matching what
    // EncodeDateTime wrote.
    return DateTime.Parse(data.Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
  }
}
