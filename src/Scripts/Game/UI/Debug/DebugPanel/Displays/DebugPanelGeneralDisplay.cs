/*
 * Drives the general debug page: it shows a frame rate averaged over half-second windows, sets
 * Time.timeScale from a row of preset buttons, and moves the saved battle date and profile save
 * time back by fixed offsets before restarting the game flow. It also shows the offline or online
 * battle controls depending on the current room's name. The preset buttons are matched to
 * TIME_SCALE_VALUES by index. Refresh runs on activation and on every Room.OnLoaded while the
 * component is enabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DebugPanelGeneralDisplay : DebugPanelDisplayBase
{
private UnityEngine.UI.Text m_fpsText;
private float m_fps;
private float m_fpsAccumulator;
private int m_fpsFrames;
private float m_fpsTimeLeft;

/// <summary>
/// Button i under the TimeScale object applies entry i; buttons beyond this array's length are
/// never read or changed.
/// </summary>
private static readonly float[] TIME_SCALE_VALUES = new float[] { 0.1f, 0.5f, 1f, 5f, 10f, 50f, 100f };

private UnityEngine.UI.Button[] m_timeScaleButtons;

private UnityEngine.UI.Toggle m_petStateDebugToggle;

private GameObject m_battleOfflineContainer;
private GameObject m_battleOnlineContainer;

private const float FPS_ACCUMULATION_DURATION = 0.5f;

protected override void OnInit()
{
Utils.BindComponent(ref m_fpsText, "FPSText", transform);
Utils.BindComponent(ref m_petStateDebugToggle, "PetDebugToggle", transform);
Utils.BindGameObject(ref m_battleOfflineContainer, "BattleOffline", transform);
Utils.BindGameObject(ref m_battleOnlineContainer, "BattleOnline", transform);

var timeScaleRoot = Utils.FindTransform(transform, "TimeScale", false);
// The order comes from the hierarchy, inactive children included, so reordering the children
// changes which scale each button sets.
m_timeScaleButtons = timeScaleRoot.GetComponentsInChildren<Button>(true);

for(int i = 0; i < TIME_SCALE_VALUES.Length; i++)
{
if(i >= m_timeScaleButtons.Length || m_timeScaleButtons[i] == null)
continue;

var text = m_timeScaleButtons[i].GetComponentInChildren<Text>(true);
// The format drops a zero fraction: 1 shows as x1, 0.5 as x0.5 and 100 as x100.
text.text = string.Format("x{0:##0.#}", TIME_SCALE_VALUES[i]);
// The button for the scale already in effect starts disabled.
m_timeScaleButtons[i].interactable = !Mathf.Approximately(Time.timeScale, TIME_SCALE_VALUES[i]);
}

base.OnInit();
}

void OnEnable()
{
Room.OnLoaded += OnRoomLoaded;
}

void OnDisable()
{
Room.OnLoaded -= OnRoomLoaded;
}

protected override void OnActivated()
{
Refresh();
}

protected override void OnDeactivated()
{
if(m_petStateDebugToggle != null)
{
m_petStateDebugToggle.onValueChanged.RemoveAllListeners();
}
}

public override void Update()
{
base.Update();

m_fpsTimeLeft -= Time.deltaTime;
// Time.deltaTime is scaled by Time.timeScale, so dividing the scale by it gives real frames per
// second; for example, scale 5 with a 0.1 s scaled step adds 50.
m_fpsAccumulator += Time.timeScale / Time.deltaTime;
++m_fpsFrames;

// The countdown starts at zero, so the first frame publishes a single-sample value; after that
// each average covers about 0.5 s of frames, for example 25 samples of 50 give 50.
if(m_fpsTimeLeft <= 0.0)
{
m_fps = m_fpsAccumulator / m_fpsFrames;
m_fpsTimeLeft = FPS_ACCUMULATION_DURATION;
m_fpsAccumulator = 0f;
m_fpsFrames = 0;
}

m_fpsText.text = string.Format("{0:0}", m_fps);
}

protected override void OnButtonClicked(string name)
{
// Any name not starting with OfflineTime goes to the time scale handler; a name that matches no
// preset button leaves the scale unchanged but re-enables every button.
if(name.StartsWith("OfflineTime")) HandleOfflineTimeButton(name); else HandleTimeScaleButtons(name);
}

private void HandleTimeScaleButtons(string name)
{
for(int i = 0; i < TIME_SCALE_VALUES.Length; i++)
{
if(i >= m_timeScaleButtons.Length || m_timeScaleButtons[i] == null)
continue;

if(m_timeScaleButtons[i].name == name)
{
Time.timeScale = TIME_SCALE_VALUES[i];
m_timeScaleButtons[i].interactable = false;
}
else
{
m_timeScaleButtons[i].interactable = true;
}
}
}

private void HandleOfflineTimeButton(string name)
{
TimeSpan offset = TimeSpan.Zero;
// An unrecognised name keeps a zero offset, yet the save, restart and hide below still run.
switch(name)
{
case "OfflineTimeOneHourButton":
offset = TimeSpan.FromHours(1.0);
break;

case "OfflineTimeFourHoursButton":
offset = TimeSpan.FromHours(4.0);
break;

case "OfflineTimeTwelveHoursButton":
offset = TimeSpan.FromHours(12.0);
break;

case "OfflineTimeOneDayButton":
offset = TimeSpan.FromDays(1.0);
break;

case "OfflineTimeTwoDaysButton":
offset = TimeSpan.FromDays(2.0);
break;

case "OfflineTimeOneWeekButton":
offset = TimeSpan.FromDays(7.0);
break;

case "OfflineTimeFourWeeksButton":
offset = TimeSpan.FromDays(28.0);
break;
}

// The battle date and the timestamp passed to Save are both moved back by the same offset before
// the flow restarts and the panel closes.
Profile.instance.battle.date -= offset;
Profile.instance.Save(DateTime.UtcNow - offset);
Game.StartFlow();
DebugPanelController.instance.Hide();
}

private void OnPetDebugValueChanged(bool val)
{
}

private void OnRoomLoaded(Room room)
{
Refresh();
}

void Refresh()
{
// A room name containing both words shows both containers, and one containing neither hides both.
m_battleOfflineContainer.SetActive(RoomManager.instance.currentRoom.properties.name.Contains("Hub"));
m_battleOnlineContainer.SetActive(RoomManager.instance.currentRoom.properties.name.Contains("Battle"));
}
}
