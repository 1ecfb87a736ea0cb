/*
 * Fills the info text with build, engine, device, VR, OS, memory and language details, rebuilt
 * from current system values each time the page is activated.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.VR;

public class DebugPanelInfoDisplay : DebugPanelDisplayBase
{
private UnityEngine.UI.Text m_infoText;

protected override void OnInit()
{
Utils.BindComponent(ref m_infoText, "InfoText", transform);
base.OnInit();
}

protected override void OnActivated()
{
Refresh();
base.OnActivated();
}

protected override void OnButtonClicked(string name)
{
}

private void Refresh()
{
var sb = new StringBuilder();
// Each entry ends with a newline, and the bare newline entries leave blank lines between the
// version and device groups.
sb.AppendFormat("Binary version: {0}\n", "1.0.15");
sb.AppendFormat("\n");
sb.AppendFormat("Unity version: {0}\n", Application.unityVersion);
sb.AppendFormat("Quarafen version: {0}\n", "1.3.0");
sb.AppendFormat("\n");
sb.AppendFormat("Device: {0}\n", SystemInfo.deviceModel);
sb.AppendFormat("VR device: {0}\n", VRSettings.loadedDeviceName);
sb.AppendFormat("OS: {0}\n", SystemInfo.operatingSystem);
sb.AppendFormat("System mem (MB): {0}\n", SystemInfo.systemMemorySize);
sb.AppendFormat("Graphics mem (MB): {0}\n", SystemInfo.graphicsMemorySize);
sb.AppendFormat("System language: {0}\n", Application.systemLanguage);
m_infoText.text = sb.ToString();
}
}
