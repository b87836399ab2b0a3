/*
 * Shows a sequence of dialog entries one at a time, each with three portraits, a speaker name and
 * text, and destroys itself after the last entry. LoadAndDisplaySequence looks up the sequence in
 * CDialogDataStorage by ID, records it as played for the main player, and calls _Display at index
 * 0. _Display sets the backgrounds, portraits and text. The text appears through a typewriter
 * component or all at once, and then a blinking notifier sprite starts. A Next click moves to the
 * following entry only while the notifier is active; otherwise it finishes the typewriter. A
 * static reference set in the awake step lets CreateControl, ShowAVG and the handler reuse one
 * instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Game.UtilityExtension;
using Game.AVGDialogDefines;

[RequireComponent(typeof(UIAVGDialoggerProperty))]
public class UIAVGDialoggerControl : NGUIVisibleControlExBase
{
    /// <summary>
    /// Invoked from the dispose step with a null parameter. ShowAVG assigns it only after
    /// LoadAndDisplaySequence has run.
    /// </summary>
    public delegate void DelegateEvent(UIAVGDialoggerControl sender, object parameter);
    public DelegateEvent OnDialogFinish;



    [SerializeField]
    private UIAVGDialoggerProperty m_UIProperty;

    #region FOR CUTTED SCENE
    /// <summary>
    /// Active only while the middle portrait is treated as an item icon, meaning both scale axes
    /// are under 300.
    /// </summary>
    public GameObject ItemFrame;
    /// <summary>
    /// The property check requires at least three entries here, or the control destroys itself.
    /// </summary>
    public Vector3[] DialogPositions;
    public Shader OriginalShader;
    public Shader GrayShader;
    #endregion


    /// <summary>
    /// A null list and a sequence ID of -1 mean nothing is loaded. The index may reach Count after
    /// a skip, and _Display treats that as the end.
    /// </summary>
    private List<CAVGDialogInfo> m_DialogSequenceList;
    private int m_iDialogSequenceID;

    private int m_iDialogIndex;

    [SerializeField]
    private bool m_EnableTypewriterEffect = true;
    /// <summary>
    /// The typewriter on the text label for the current entry. It is cleared in
    /// _OnTypewriterFinish, so null means the text is fully shown.
    /// </summary>
    private UIAVGDialogTypewriterEffect m_ActivatedEffect;

    /// <summary>
    /// Set in the awake step and cleared on dispose. CreateControl returns it instead of building a
    /// second control.
    /// </summary>
    private static UIAVGDialoggerControl m_Inst;

    /// <summary>
    /// Alternates between 0 and 1 to pick one of the two names in m_NotifySpriteName.
    /// </summary>
    private int m_iNotifyIndex = 0;
    [SerializeField]
    private float m_MouseNotifyGap = 0.5f;
    /// <summary>
    /// Time at which the notifier routine acts next: first the delayed show, then each swap.
    /// </summary>
    private float m_fNotifyTime;
    /// <summary>
    /// True from the end of an entry's text until the next click. It decides what _ToNext does and
    /// keeps the notifier coroutine looping.
    /// </summary>
    private bool m_bNotifying;
    private string[] m_NotifySpriteName = {
                                              "M09_p4_2",
                                              "M09_p4_1"
                                          };
    /// <summary>
    /// Cached main player; its Sex value selects portrait names and speaker names.
    /// </summary>
    private CMainPlayer m_PC;
    #region FUN : Unity Use

    /// <summary>
    /// The static reference is assigned before any check. If dialog storage is not ready, or the
    /// property or event setup fails, the object is destroyed and false is returned. Otherwise the
    /// state is reset to "nothing loaded".
    /// </summary>
    protected override bool _OnControlAwake()
    {
        base._OnControlAwake();

        // static reference
        m_Inst = this;

        if (CDialogDataStorage.Instance == null || !CDialogDataStorage.Instance.IsInitialize)
        {
            Debug.LogError("uninitialize CDialogDataStorage, self destroy");

            Destroy(this.gameObject);
            return false;
        }
        // Properties are validated first because event setup uses the NextButton and SkipButton
        // references that validation reads.
        if (!_UIPropertyInitialize() || !_EventInitialize())
        {
            Destroy(this.gameObject);
            return false;
        }

        m_DialogSequenceList = null;
        m_iDialogSequenceID = -1;

        m_iDialogIndex = -1;

        m_PC = CDaemon<GameApp>.Instance.GetMainPlayer();

        return true;
    }

    /// <summary>
    /// Checks every required reference, and that images, backgrounds and positions have at least
    /// three entries each. It then puts the UI in an idle state: panel and anchors off, notifier
    /// hidden, labels empty, backgrounds sized.
    /// </summary>
    bool _UIPropertyInitialize()
    {
        // UIProperty
        if (m_UIProperty == null)
        {
            m_UIProperty = gameObject.GetComponent<UIAVGDialoggerProperty>();
        }
        if (m_UIProperty == null)
        {
            Debug.LogError("unassign UIProperty, self destroy");
            return false;
        }

        if (m_UIProperty.MainPanel == null)
        {
            Debug.LogError("unassign UIProperty.MainPanel, self destroy");
            return false;
        }

        if (m_UIProperty.UI2DAnchors == null)
        {
            Debug.LogError("unassign UIProperty.UI2DAnchors, self destroy");
            return false;
        }

        if (m_UIProperty.DialogImages == null)
        {
            Debug.LogError("unassign UIProperty.DialogImages, self destroy");
            return false;
        }
        if (m_UIProperty.DialogImages.Length < 3)
        {
            Debug.LogError("inappropriate UIProperty.DialogImages count" + string.Format("(at least {0}), self destroy", 3));
            return false;
        }

        if (m_UIProperty.Backgrounds == null)
        {
            Debug.LogError("unassign UIProperty.Backgrounds, self destroy");
            return false;
        }
        if (m_UIProperty.Backgrounds.Length < 3)
        {
            Debug.LogError("inappropriate UIProperty.Backgrounds count" + string.Format("(at least {0}), self destroy", 3));
            return false;
        }

        if (m_UIProperty.NotifiSprite == null)
        {
            Debug.LogError("unassign UIProperty.NotifiSprite, self destroy");
            return false;
        }

        if (m_UIProperty.NextButton == null)
        {
            Debug.LogError("unassign UIProperty.NextButton, self destroy");
            return false;
        }

        if (DialogPositions == null)
        {
            Debug.LogError("unassign DialogPositions, self destroy");
            return false;
        }
        if (DialogPositions.Length < 3)
        {
            Debug.LogError("inappropriate DialogPositions count" + string.Format("(at least {0}), self destroy", 3));
            return false;
        }

        // Turned back on in _OnControlStart, so the panel and anchors stay disabled from awake
        // until Start.
        m_UIProperty.MainPanel.enabled = false;
        foreach (UIAnchor anchor in m_UIProperty.UI2DAnchors)
        {
            if (anchor == null) continue;
            anchor.enabled = false;
        }

        m_UIProperty.NotifiSprite.gameObject.SetActive(false);
        m_UIProperty.DialogName = string.Empty;
        m_UIProperty.DialogContext = string.Empty;

        _SetBackground();

        return true;
    }

    /// <summary>
    /// Next gets _ToNext and the optional Skip button gets _ToSkip. It returns true even when no
    /// event unit could be acquired.
    /// </summary>
    bool _EventInitialize()
    {
        NGUIEventUnit eventUnit = NGUIEventUnit.AccquireComponent(m_UIProperty.NextButton);
        if (eventUnit != null)
        {
            eventUnit.onClick = new NGUIEventUnit.DelegateEvent(_ToNext);
        }
        if (m_UIProperty.SkipButton != null)
        {
            eventUnit = NGUIEventUnit.AccquireComponent(m_UIProperty.SkipButton);
            if (eventUnit != null)
            {
                eventUnit.onClick = new NGUIEventUnit.DelegateEvent(_ToSkip);
            }
        }

        return true;
    }

    /// <summary>
    /// Fires OnDialogFinish, then clears the effect, the sequence state and the static reference,
    /// so the next CreateControl builds a new control.
    /// </summary>
    protected override bool _OnControlDespose()
    {
        base._OnControlDespose();

        // event
        if (OnDialogFinish != null)
        {
            OnDialogFinish(this, null);
        }

        // effect
        m_ActivatedEffect = null;

        // data
        m_DialogSequenceList = null;
        m_iDialogSequenceID = -1;
        m_iDialogIndex = -1;

        // static reference
        m_Inst = null;

        return true;
    }

    void Start()
    {
        _OnControlStart();
    }

    /// <summary>
    /// Reverses the disabling done during property setup, so anchors are re-enabled before the main
    /// panel.
    /// </summary>
    protected override bool _OnControlStart()
    {
        base._OnControlStart();

        foreach (UIAnchor anchor in m_UIProperty.UI2DAnchors)
        {
            if (anchor == null) continue;
            anchor.enabled = true;
        }
        m_UIProperty.MainPanel.enabled = true;

        return true;
    }

    #endregion
    #region FUN : Interface

    public UIAVGDialoggerProperty UIProperty { get { return m_UIProperty; } }

    /// <summary>
    /// display AVG dialog
    /// command : ${int}, display the DialogContext which from CAVGDialogInfoSequence 
    /// </summary>
    public override bool ToProcessCommand(string[] commands, ref string[] results)
    {
        if (commands == null || commands.Length < 1)
        {
            return false;
        }

        string[] paramList = commands[0].Split(new string[] { " " }, System.StringSplitOptions.RemoveEmptyEntries);
        if (paramList.Length < 1)
        {
            results = new string[]{
                "not enough args"
            };
            return false;
        }

        int iID = (int)0;
        if (!int.TryParse(paramList[0], out iID))
        {
            results = new string[]{
                "unparsable args"
            };
            return false;
        }

        LoadAndDisplaySequence(iID);
        return true;
    }

    public int CurrentSequenceID { get { return m_iDialogSequenceID; } }

    public static UIAVGDialoggerControl Instance { get { return m_Inst; } }

    public UIAVGDialogTypewriterEffect ActivatedTypewriter { get { return m_ActivatedEffect; } }

    public bool EnableTypewriterEffect
    {
        get
        {
            return m_EnableTypewriterEffect;
        }

        set
        {
            // Setting the same value does nothing. Turning the effect off while text is typing
            // calls ToEnd on the running typewriter.
            if (m_EnableTypewriterEffect == value) return;

            if (m_EnableTypewriterEffect && m_ActivatedEffect != null)
            {
                m_ActivatedEffect.ToEnd();
            }

            m_EnableTypewriterEffect = value;
        }
    }

    #endregion
    #region FUN : Utility

    /// <summary>
    /// A sequence plays if a new-player guide is active, if the replay option is on, or if the
    /// player has not seen it yet. A missing ID or an already-seen sequence resets the state,
    /// deactivates the object and destroys it after one second.
    /// </summary>
    public void LoadAndDisplaySequence(int DialogSequenceID)
    {
        var localPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();

        CAVGDialogInfoSequence sequence;
        if (CDialogDataStorage.Instance.DialogInfoSequences.TryGetValue(DialogSequenceID, out sequence))
        {
            //增加「略過AVG記錄」，讓玩家可以重複看
            if (null != CDaemon<GameApp>.Instance.GetNewGuide() ||
                CDaemon<OptionSetting>.Instance.AVGReplay ||
                !localPlayer.IsAVGPlayed(DialogSequenceID))
            {
                // The record is added before display, including on replays.
                localPlayer.AddAVGRecord(DialogSequenceID);
                m_DialogSequenceList = sequence.ToList();
                m_iDialogSequenceID = sequence.DialogSequenceID;
                m_iDialogIndex = 0;


                // display
                _Display();

                return;
            }
        }

        // hide and destroy if no avg display or after played
        m_DialogSequenceList = null;
        m_iDialogSequenceID = -1;
        m_iDialogIndex = -1;

        gameObject.SetActive(false);
        Destroy(this.gameObject, 1.0f);
    }

    /// <summary>
    /// When the notifier is active, a click clears it, which also ends the notifier coroutine and
    /// hides the sprite, then shows the next entry. Otherwise a click only completes the running
    /// typewriter; with no typewriter it does nothing.
    /// </summary>
    void _ToNext(NGUIEventUnit sender, object parameter)
    {
        if (m_bNotifying)
        {
            m_bNotifying = false;
            m_iDialogIndex++;
            _Display();
        }
        else
        {
            if (m_ActivatedEffect != null)
            {
                m_ActivatedEffect.ToEnd();
            }
        }
    }

    /// <summary>
    /// The Skip button's handler is removed so it acts once. Setting the index to Count makes
    /// _Display destroy the control.
    /// </summary>
    void _ToSkip(NGUIEventUnit sender, object parameter)
    {
        sender.onClick = null;

        m_iDialogIndex = m_DialogSequenceList.Count;
        _Display();
    }

    void _ActivateNotifier()
    {
        // The guard keeps a second coroutine from starting while one is already blinking.
        if (m_bNotifying) return;

        m_bNotifying = true;
        m_iNotifyIndex = 0;
        // The sprite appears three seconds after the text is complete.
        m_fNotifyTime = Time.time + 3;

        StartCoroutine(_NotifierRoutine());
    }

    /// <summary>
    /// Waits until m_fNotifyTime, shows the sprite, and then swaps its image every m_MouseNotifyGap
    /// seconds while m_bNotifying holds. For example, text done at t=10 with a gap of 0.5: shown at
    /// 13, swaps after 13.5, then after 14. If the flag is cleared during the wait, the sprite is
    /// shown and then hidden in the same frame.
    /// </summary>
    IEnumerator _NotifierRoutine()
    {
        while (Time.time < m_fNotifyTime)
        {
            yield return null;
        }
        m_UIProperty.NotifiSprite.gameObject.SetActive(true);
        m_UIProperty.NotifiSprite.spriteName = m_NotifySpriteName[m_iNotifyIndex];
        m_fNotifyTime = Time.time + m_MouseNotifyGap;

        while (m_bNotifying)
        {
            if (Time.time > m_fNotifyTime)
            {
                m_iNotifyIndex = (m_iNotifyIndex == 0) ? 1 : 0;

                m_UIProperty.NotifiSprite.spriteName = m_NotifySpriteName[m_iNotifyIndex];
                m_fNotifyTime = Time.time + m_MouseNotifyGap;
            }
            yield return null;
        }
        m_UIProperty.NotifiSprite.gameObject.SetActive(false);
    }

    void _Display()
    {
        // A missing list or an index past the last entry destroys the control. For example, with 3
        // entries, index 3 is greater than 2.
        if (m_DialogSequenceList == null || m_iDialogIndex > m_DialogSequenceList.Count - 1)
        {
            Destroy(gameObject);

            return;
        }


        CAVGDialogInfo info = m_DialogSequenceList[m_iDialogIndex];

        _SetBackground();
        _SetImage(info);
        _SetContext(info);
        _PlayOGG(info);
    }

    /// <summary>
    /// All three backgrounds get a width of screen width plus 300; only the main background also
    /// takes the screen height. For example, at 1280x720: x=1580 for all three, and y=720 for index
    /// 0 only.
    /// </summary>
    void _SetBackground()
    {
        Vector3 localScale = m_UIProperty.Backgrounds[0].transform.localScale;
        localScale.x = Screen.width + 300;
        localScale.y = Screen.height;
        m_UIProperty.Backgrounds[0].transform.localScale = localScale;

        localScale = m_UIProperty.Backgrounds[1].transform.localScale;
        localScale.x = Screen.width + 300;
        m_UIProperty.Backgrounds[1].transform.localScale = localScale;

        localScale = m_UIProperty.Backgrounds[2].transform.localScale;
        localScale.x = Screen.width + 300;
        m_UIProperty.Backgrounds[2].transform.localScale = localScale;
    }

    /// <summary>
    /// Each slot name may contain "%SEX", which becomes "_" plus the player's Sex as an int. For
    /// example, "npc%SEX" with Sex 1 becomes "npc_1". A name of "0" hides the slot, an empty name
    /// grays it, and any other name loads that icon.
    /// </summary>
    void _SetImage(CAVGDialogInfo info)
    {
        if (info == null) return;

        string[] displayNames = new string[3];
        if (info.DialogImageLName.IndexOf("%SEX") == -1)
            displayNames[0] = info.DialogImageLName;
        else
            displayNames[0] = info.DialogImageLName.Replace("%SEX", "_" + ((int)m_PC.Sex).ToString());

        if (info.DialogImageMName.IndexOf("%SEX") == -1)
            displayNames[1] = info.DialogImageMName;
        else
            displayNames[1] = info.DialogImageMName.Replace("%SEX", "_" + ((int)m_PC.Sex).ToString());

        if (info.DialogImageRName.IndexOf("%SEX") == -1)
            displayNames[2] = info.DialogImageRName;
        else
            displayNames[2] = info.DialogImageRName.Replace("%SEX", "_" + ((int)m_PC.Sex).ToString());

        for (int iLoop = 0; iLoop < 3; ++iLoop)
        {
            // no display
            if (displayNames[iLoop] == "0")
            {
                // hide image object
                m_UIProperty.DialogImages[iLoop].gameObject.SetActive(false);
                // The middle slot carries the item frame, so the frame is hidden whenever that
                // slot is not showing an icon.
                if (iLoop == 1)
                {
                    ItemFrame.SetActive(false);
                }
                continue;
            }

            // gray image
            if (string.IsNullOrEmpty(displayNames[iLoop]))
            {
                _SetImageOff(iLoop);
                if (iLoop == 1)
                {
                    ItemFrame.SetActive(false);
                }
                continue;
            }

            // display colored image
            _SetImageOn(iLoop, displayNames[iLoop]);
        }
    }

    /// <summary>
    /// Adds a new loader component for each call. When the icon loads, the slot is shown with the
    /// original shader. A middle-slot texture under 300 on both axes is treated as an item: it is
    /// rescaled to 160x160 and framed. Larger textures are left unframed.
    /// </summary>
    void _SetImageOn(int index, string ID)
    {
        UIIconTextureLoader loader = m_UIProperty.DialogImages[index].gameObject.AddComponent<UIIconTextureLoader>();
        loader.OnIconLoaded = (UIIconTextureLoader a) =>
            {
                m_UIProperty.DialogImages[index].gameObject.SetActive(true);
                var uitexture = m_UIProperty.DialogImages[index].gameObject.GetComponent<UITexture>();
                uitexture.shader = OriginalShader;
                if (index == 1)
                {
                    if (uitexture.transform.localScale.x < 300 && uitexture.transform.localScale.y < 300)
                    {
                        uitexture.transform.localScale = new Vector3(160, 160, 1);
                        ItemFrame.SetActive(true);
                    }
                    else
                    {
                        ItemFrame.SetActive(false);
                    }
                }
            };
        loader.UIIconID = ID;
    }

    /// <summary>
    /// Side slots switch to the gray shader, or are hidden when they have no UITexture. The middle
    /// slot is always hidden, so items are never grayed.
    /// </summary>
    void _SetImageOff(int index)
    {
        if (index != 1) // items not gray
        {
            var uitexture = m_UIProperty.DialogImages[index].gameObject.GetComponent<UITexture>();
            if (uitexture != null)
            {
                uitexture.shader = GrayShader;
            }
            else
            {
                m_UIProperty.DialogImages[index].gameObject.SetActive(false);
            }
        }
        else
        {
            m_UIProperty.DialogImages[index].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Speaker IDs of 10000 and above are offset by the player's Sex, so 10000 with Sex 1 looks up
    /// name 10001. "%MainPC" and "%SubPC" in the text become the names at 10000+Sex and 20000+Sex.
    /// With the typewriter on, a new effect is added per entry and its finish starts the notifier.
    /// Without it, the notifier starts at once.
    /// </summary>
    void _SetContext(CAVGDialogInfo info)
    {
        if (info == null) return;
        if (info.DialoggerNameID >= 10000)
        {
            m_UIProperty.DialogName = CDialogDataStorage.Instance.DialogName(info.DialoggerNameID + (int)m_PC.Sex);
        }
        else
        {
            m_UIProperty.DialogName = CDialogDataStorage.Instance.DialogName(info.DialoggerNameID);
        }
        string Tempstring = CDialogDataStorage.Instance.DialogConversation(info.DialogContextID);
        if (Tempstring.IndexOf("%MainPC") != -1)
        {
            Tempstring = Tempstring.Replace("%MainPC", CDialogDataStorage.Instance.DialogName(10000 + (int)m_PC.Sex));
        }
        if (Tempstring.IndexOf("%SubPC") != -1)
        {
            Tempstring = Tempstring.Replace("%SubPC", CDialogDataStorage.Instance.DialogName(20000 + (int)m_PC.Sex));
        }
        m_UIProperty.DialogContext = Tempstring;
        // start typewriter effect
        m_UIProperty.DialogContextTextField.enabled = false;
        if (m_EnableTypewriterEffect)
        {
            m_ActivatedEffect = m_UIProperty.DialogContextTextField.gameObject.AddComponent<UIAVGDialogTypewriterEffect>();
            m_UIProperty.DialogContextTextField.enabled = true;
            m_ActivatedEffect.supportEncoding = true;

            m_ActivatedEffect.onFinish = _OnTypewriterFinish;
        }
        else
        {
            m_UIProperty.DialogContextTextField.enabled = true;
            _ActivateNotifier();
        }
    }

    void _PlayOGG(CAVGDialogInfo info)
    {
        if (info == null) return;
    }

    /// <summary>
    /// Callbacks from an effect that is no longer current are ignored. Clearing the reference
    /// afterwards stops later Next clicks from calling ToEnd on a finished effect.
    /// </summary>
    void _OnTypewriterFinish(UIAVGDialogTypewriterEffect sender)
    {
        if (m_ActivatedEffect != sender) return;

        _ActivateNotifier();

        m_ActivatedEffect = null;
    }
    #endregion

    #region FUN : static

    /// <summary>
    /// Returns null for a null parent and the existing instance if there is one. Otherwise it adds
    /// the prefab under the parent and returns whatever the new control's awake step stored in the
    /// static reference.
    /// </summary>
    public static UIAVGDialoggerControl CreateControl(GameObject parent)
    {
        if (parent == null) return null;

        if (m_Inst != null)
        {
            return m_Inst;
        }

        GameObject UIPerfab = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/AVGDialogger/AVGDialoggerMainUI");

        NGUITools.AddChild(parent, UIPerfab);

        return m_Inst;
    }

    /// <summary>
    /// Places the control at local z -400 before loading the sequence. The callback is attached
    /// after loading, so it is set only if the control still exists for a later dispose.
    /// </summary>
    public static UIAVGDialoggerControl ShowAVG(GameObject parent, int iEventID, DelegateEvent callback)
    {
        UIAVGDialoggerControl cdControl = CreateControl(parent);
        var localPos = cdControl.transform.localPosition;
        localPos.z = -400;
        cdControl.transform.localPosition = localPos;
        cdControl.LoadAndDisplaySequence(iEventID);
        cdControl.OnDialogFinish = callback;

        return cdControl;
    }

    /// <summary>
    /// Adds the handler prefab under the parent and returns its handler component. Returns null for
    /// a null parent.
    /// </summary>
    public static CAVGDialoggerUIControlHandler CreateHandler(GameObject parent)
    {
        if (parent == null)
        {
            return null;
        }

        GameObject UIPrefab = CDaemon<CUITool>.Instance.GetUIAsset("AVGDialogger/AVGDialoggerUIHandler");
        GameObject newHandler = NGUITools.AddChild(parent, UIPrefab);

        return newHandler.GetComponent<CAVGDialoggerUIControlHandler>();
    }
    #endregion
}
