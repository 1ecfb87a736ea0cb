/*
 * Debug panel display that enables its two button groups based on the current room's name. Offline
 * buttons are enabled only when the name contains "Hub", online buttons only when it contains
 * "Battle". It refreshes on activation and, while the component is enabled, on each Room.OnLoaded
 * event.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class DebugPanelBattleDisplay : DebugPanelDisplayBase
{
    //FIELDS
    private GameObject m_offlineContainer;
    private GameObject m_onlineContainer;

    //METHODS
    protected override void OnInit()
    {
        // Both containers are found by child name under this transform before the base init runs.
        Utils.BindGameObject(ref m_offlineContainer, "OfflineContainer", transform);
        Utils.BindGameObject(ref m_onlineContainer, "OnlineContainer", transform);

        base.OnInit();
    }

    protected override void OnActivated()
    {
        Refresh();
        base.OnActivated();
    }

    private void OnEnable()
    {
        // Subscribed only while enabled and removed in OnDisable, so a disabled panel ignores room
        // loads.
        Room.OnLoaded += OnRoomLoaded;
    }

    private void OnDisable()
    {
        Room.OnLoaded -= OnRoomLoaded;
    }

    private void OnRoomLoaded(Room room)
    {
        Refresh();
    }

    protected override void OnButtonClicked(string name)
    {

    }

    private void Refresh()
    {
        Button[] offlineButtons = m_offlineContainer.GetComponentsInChildren<Button>();
        for(int i = 0; i < offlineButtons.Length; ++i)
        {
            offlineButtons[i].interactable = RoomManager.instance.currentRoom.properties.name.Contains("Hub");
        }

        Button[] onlineButtons = m_onlineContainer.GetComponentsInChildren<Button>();
        for (int i = 0; i < onlineButtons.Length; ++i)
        {
            onlineButtons[i].interactable = RoomManager.instance.currentRoom.properties.name.Contains("Battle");
        }
    }
}
