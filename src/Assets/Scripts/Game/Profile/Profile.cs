/*
 * Holds the single saved game as a fixed list of parts, each stored under its own key in one JSON
 * object that also carries a version number. Load resets every part, then lets each part whose key
 * is in the file read its data, passing the file's version. Save first raises OnPreSave so other
 * objects can write into the parts, then asks each part for its JSON and writes the whole file.
 * Parts read and write only their own keys and share no state.
 */
using UnityEngine;
using System;
using System.IO;

using SimpleJSON;

// The player's saved game: one JSON file under Application.persistentDataPath.
public class Profile {
  public delegate void PreSaveEventHandler();

  // Raised before saving, so objects can write their state into the profile.
  public static event PreSaveEventHandler OnPreSave;

  private const string FILE_NAME = "profile.json";
  private const int VERSION = 1;

  /// <summary>
  /// The instance is made when the type is first used, so the parts exist before anyone calls Load.
  /// </summary>
  private static Profile m_instance = new Profile();

  private ProfileEntry[] m_entries;

  public static Profile instance {
    get {
      return m_instance;
    }
  }

  private Profile() {
    meta          = new ProfileMeta();
    pet           = new ProfilePet();
    progressGates = new ProfileProgressGates();
    settings      = new ProfileSettings();
    battle        = new ProfileBattle();
    toys          = new ProfileToys();
    tutorials     = new ProfileTutorials();
    hub           = new ProfileHub();
    foodItems     = new ProfileFoodItems();
    decorations   = new ProfileCollection("decorations");
    attachments   = new ProfileCollection("attachments");
    // A part must be listed here as well as exposed as a property; otherwise it is never reset,
    // loaded or saved.
    m_entries = new ProfileEntry[] { meta, pet, progressGates, settings, battle, toys, tutorials, hub, foodItems, decorations, attachments };
  }

  public ProfileMeta meta { get; private set; }
  public ProfilePet pet { get; private set; }
  public ProfileProgressGates progressGates { get; private set; }
  public ProfileSettings settings { get; private set; }
  public ProfileBattle battle { get; private set; }
  public ProfileToys toys { get; private set; }
  public ProfileTutorials tutorials { get; private set; }
  public ProfileHub hub { get; private set; }
  public ProfileFoodItems foodItems { get; private set; }
  public ProfileCollection decorations { get; private set; }
  public ProfileCollection attachments { get; private set; }

  public string path {
    get {
      return Path.Combine(Application.persistentDataPath, FILE_NAME);
    }
  }

  // Reads the saved profile; where there is none, or it can't be read, a new pet starts.
  public void Load() {
    // Resetting first means keys missing from the file, or absent from an older file, keep their
    // starting values.
    foreach(ProfileEntry entry in m_entries) {
      entry.Reset();
    }

    if(File.Exists(path) == false) {
      Debug.LogFormat("Profile: none at '{0}', a new pet starts", path);
      return;
    }

    try {
      JSONNode data = JSONNode.Parse(File.ReadAllText(path));
      // The version is passed to every part so that each can read layouts written by earlier
      // versions.
      int version = data["version"].AsInt;
      foreach(ProfileEntry entry in m_entries) {
        if(data[entry.key] != null) {
          entry.Load(data[entry.key], version);
        }
      }
      Debug.LogFormat("Profile: loaded from '{0}' (sessions {1})", path, meta.sessions);
    }
    catch(Exception e) {
      Debug.LogWarningFormat("Profile: '{0}' can't be read ({1}), a new pet starts", path, e.Message);
      // An exception partway through may leave some parts loaded and others not, so all of them
      // start again from their reset values.
      foreach(ProfileEntry entry in m_entries) {
        entry.Reset();
      }
    }
  }

  // Writes the profile; the timestamp, now by default, is when it is marked as modified.
  public void Save(DateTime timestamp = default(DateTime)) {
    if(OnPreSave != null) {
      OnPreSave();
    }

    // The default value stands for "now", in UTC; a caller can pass an explicit time instead.
    if(timestamp == default(DateTime)) {
      timestamp = DateTime.UtcNow;
    }

    JSONClass json = new JSONClass();
    json.Add("version", new JSONData(VERSION));
    foreach(ProfileEntry entry in m_entries) {
      // ProfileMeta records this timestamp as its modified time while it saves.
      json.Add(entry.key, entry.Save(timestamp));
    }

    // Makes sure the folder exists before writing; the call does nothing if it already exists.
    Directory.CreateDirectory(Application.persistentDataPath);
    File.WriteAllText(path, json.ToString());
  }
}
