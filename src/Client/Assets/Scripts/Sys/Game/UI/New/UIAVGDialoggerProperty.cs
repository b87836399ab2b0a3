/*
 * Holds the scene references the dialog control uses; the referenced objects may sit on other
 * GameObjects. The text setters write only when a label is assigned, so a missing label makes
 * setting the name or text do nothing. On destroy, every reference is dropped and
 * MRelease.ClearAllObjectPoint is called on this component.
 */
using UnityEngine;

/// <summary>
/// AVG Dialog 的 Property
/// breaf : 存放 UIAVGDialoggerControl 所使用到的物件(不一定要存放於這個 GameObject)
/// </summary>
public class UIAVGDialoggerProperty : MonoBehaviour
{
    [SerializeField]
    private GameObject[] m_Images;
    [SerializeField]
    private UILabel m_DialogNameLabel;
    [SerializeField]
    private UILabel m_DialogContextLabel;
    [SerializeField]
    private UISprite m_NotifySprite;
    [SerializeField]
    private GameObject m_NextButton;
    [SerializeField]
    private GameObject m_SkipButton;
    [SerializeField]
    private GameObject[] m_Backgrounds;
    [SerializeField]
    private UIAnchor[] m_UI2DAnchors;
    [SerializeField]
    private UIPanel m_MainPanel;

    /// <summary>
    /// Clears each serialized reference before handing the component to
    /// MRelease.ClearAllObjectPoint.
    /// </summary>
    void OnDestroy()
    {
        m_Images = null;
        m_DialogNameLabel = null;
        m_DialogContextLabel = null;
        m_NotifySprite = null;
        m_NextButton = null;
        m_SkipButton = null;
        m_Backgrounds = null;
        m_UI2DAnchors = null;
        m_MainPanel = null;

        MRelease.ClearAllObjectPoint(this);
    }

    #region FUN : Interface
    /// <summary>
    /// The control enables and disables this label and adds the typewriter effect to its
    /// GameObject.
    /// </summary>
    public UILabel DialogContextTextField
    { get { return m_DialogContextLabel; } }

    /// <summary>
    /// Write-only, and ignored when the context label is unassigned.
    /// </summary>
    public string DialogContext
    {
        set
        {
            if (m_DialogContextLabel)
            { m_DialogContextLabel.text = value; }
        }
    }

    /// <summary>
    /// Write-only, and ignored when the name label is unassigned.
    /// </summary>
    public string DialogName
    {
        set
        {
            if (m_DialogNameLabel)
            { m_DialogNameLabel.text = value; }
        }
    }

    /// <summary>
    /// 0(Left), 1(Middle), 2(Right)
    /// </summary>
    public GameObject[] DialogImages { get { return m_Images; } }
    /// <summary>
    /// The notifier sprite whose name the control alternates while waiting for a click.
    /// </summary>
    public UISprite NotifiSprite { get { return m_NotifySprite; } }
    public GameObject NextButton { get { return m_NextButton; } }
    public GameObject SkipButton { get { return m_SkipButton; } }

    /// <summary>
    /// 0(Background), 1(Left Shadow), 2(Right Shadow)
    /// </summary>
    public GameObject[] Backgrounds { get { return m_Backgrounds; } }
    public UIAnchor[] UI2DAnchors { get { return m_UI2DAnchors; } }
    public UIPanel MainPanel { get { return m_MainPanel; } }
    #endregion
}
