/*
 * Debug panel display that uses its base class's scale animation and runs an empty refresh on
 * activation.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class DebugPanelAttachmentsDisplay : DebugPanelDisplayBase
{
    //METHODS
    protected override void OnInit()
    {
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

    }
}
