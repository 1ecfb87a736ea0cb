using UnityEngine;

// The root of a room's scene: RoomManager loads it with its properties once the scene is up.
public abstract class Room : MonoBehaviour {
  public delegate void LoadedEventHandler(Room room);

  public static event LoadedEventHandler OnLoaded;

  private RoomProperties m_properties;

  public RoomProperties properties {
    get {
      return m_properties;
    }
  }

  public void Load(RoomProperties properties, string[] param) {
    m_properties = properties;

    Debug.LogFormat("Room '{0}' loaded{1}", m_properties.name, (param != null) ? " (" + string.Join(", ", param) + ")" : string.Empty);

    MusicManager.instance.Play(m_properties.musicTrackID);

    // The room's machines and displays set themselves up before the room moves the avatar onto a teleporter.
    if(OnLoaded != null) {
      OnLoaded(this);
    }

    OnLoad(param);
  }

  public void Unload() {
    OnUnload();
  }

  protected abstract void OnLoad(string[] param);

  protected abstract void OnUnload();

  protected void MoveAvatarToInitialTeleporter() {
    MoveAvatarToTeleporter(m_properties.initialTeleporter);
  }

  protected void MoveAvatarToTeleporter(string name) {
    GameObject go = GameObject.Find(name);
    Teleporter teleporter = (go != null) ? go.GetComponent<Teleporter>() : null;
    if(teleporter == null) {
      Debug.LogWarningFormat("Room '{0}': no teleporter '{1}'", m_properties.name, name);
      return;
    }
    teleporter.Activate();
  }

  protected static bool CheckParam(string[] param, string value) {
    return param != null && System.Array.IndexOf(param, value) >= 0;
  }
}
