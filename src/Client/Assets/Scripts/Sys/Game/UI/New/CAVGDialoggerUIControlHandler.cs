/*
 * Passes UI command lines to the one dialog control, creating the control from the assigned prefab
 * if needed. Initialization succeeds only when a prefab is assigned. Each command brings this
 * handler to the top, parses the line and hands the parameters to the control.
 */
using UnityEngine;

using Game.UtilityExtension;

/// <summary>
/// AVG 劇情特效 UIControlHandler, 管理劇情對話特效與動畫的Handler
/// </summary>
public class CAVGDialoggerUIControlHandler : CUIControlHandler
{
    public UIAVGDialoggerControl HandlerControlPerfab;

    protected override bool _OnInitializeHandler()
    {
        return HandlerControlPerfab != null;
    }

    protected override bool _OnUnInitializeHandler()
    {
        HandlerControlPerfab = null;

        return true;
    }

    public override bool ProcessCommandLine(string commandLine, ref string[] results)
    {
        if (UIAVGDialoggerControl.Instance == null)
        {
            NGUITools.AddChild(this.gameObject, HandlerControlPerfab.gameObject);
        }
        // Checked again after instantiation. If the prefab still gave no control instance, the
        // command fails and nothing is parsed.
        if (UIAVGDialoggerControl.Instance == null)
        {
            return false;
        }

        CUIControlHandlerManager.Instance.BringToTop(HandlerID);

        var paramList = CUICommandParser.Parse(commandLine);
        return UIAVGDialoggerControl.Instance.ToProcessCommand(paramList, ref results);
    }
}
