/*
 * Hosts the mission UI inside the handler framework. Each command line sent to this handler first
 * spawns the main mission control from the prefab as a child if no instance exists yet, then
 * parses the line into arguments and hands them to that control. Initializing succeeds only when
 * the prefab is assigned, and each debug toggle resets itself after one frame's use.
 */
using UnityEngine;

public class CMissionUIControlHandler : CUIControlHandler
{
    public UIMissionMainControl HandlerControlPerfab;
    [SerializeField]
    bool Debug_Show = false;
    ////////////////////////////////////////////////////////////////

    protected override bool _OnInitializeHandler()
    {
        return HandlerControlPerfab != null;
    }

    protected override bool _OnUnInitializeHandler()
    {
        HandlerControlPerfab = null;
        return true;
    }

    void LateUpdate()
    {
        // debug
        if (Debug_ToTop)
        {
            Debug_ToTop = false;
            CUIControlHandlerManager.Instance.BringToTop(HandlerID);
        }

        // debug
        if(Debug_Show)
        {
            Debug_Show = false;
            string[] results = null;
            ProcessCommandLine("test", ref results);
        }
    }

    /// <summary>
    /// Instance is checked twice because spawning the child is what is expected to set it; if it is
    /// still null afterwards the command returns false and results stays as passed in.
    /// </summary>
    public override bool ProcessCommandLine(string commandLine, ref string[] results)
    {
        // add control
        if (UIMissionMainControl.Instance == null)
            NGUITools.AddChild(gameObject, HandlerControlPerfab.gameObject);

        // failure
        if (UIMissionMainControl.Instance == null)
            return false;
            
        string[] args = Game.UtilityExtension.CUICommandParser.Parse(commandLine);

        return UIMissionMainControl.Instance.ToProcessCommand(args, ref results);
    }

}
