/*
 * Runs a toolbar that opens and closes with a spring animation. Awake caches the draggable panel,
 * the stretch button and five item labels by fixed child paths. Start fills the labels with UI
 * text entries 1002 to 1006 and scales the toolbar up to 1.3 when the screen height is 640. Each
 * OnStretch call flips between open and closed, springs the panel to one of two fixed local
 * positions, swaps the button's three sprites and fires the matching public callback. m_bTrigger
 * blocks further toggles until the spring's finish callback removes the SpringPanel and clears the
 * flag.
 */
using UnityEngine;

public class CUIGeneralToolbar : MonoBehaviour
{
    private UIDraggablePanel m_dragPanel;
    private UIImageButton m_btnStretchControl;
    private UILabel m_lblBackpack;
    private UILabel m_lblGroup;
    private UILabel m_lblCommunity;
    private UILabel m_lblMail;
    private UILabel m_lblSetting;

    /// <summary>
    /// True while the toolbar is open; it starts false in Awake, so the first OnStretch opens it.
    /// </summary>
    private bool m_bStretch;  // 展开 / 收缩

    public delegate void StretchOpenHandler();
    public delegate void StretchCloseHandler();

    public StretchOpenHandler OnStretchOpenHandler;
    public StretchCloseHandler OnStretchCloseHandler;

    // 动画是否正在进行
    private bool m_bTrigger;
    //------------------------------------------------------
    private void Awake()
    {
        // Find returns null for a missing child path, so a renamed child makes GetComponent throw
        // here.
        m_dragPanel = gameObject.transform.Find("0DraggablePanel").GetComponent<UIDraggablePanel>();
        m_btnStretchControl = gameObject.transform.Find("1StretchControl").GetComponent<UIImageButton>();
        m_lblBackpack = gameObject.transform.Find("0DraggablePanel/Grid/0Backpack/Text").GetComponent<UILabel>();
        m_lblGroup = gameObject.transform.Find("0DraggablePanel/Grid/1Group/Text").GetComponent<UILabel>();
        m_lblCommunity = gameObject.transform.Find("0DraggablePanel/Grid/2Community/Text").GetComponent<UILabel>();
        m_lblMail = gameObject.transform.Find("0DraggablePanel/Grid/3Mail/Text").GetComponent<UILabel>();
        m_lblSetting = gameObject.transform.Find("0DraggablePanel/Grid/4Setting/Text").GetComponent<UILabel>();

        m_bStretch = false;
    }
    private void Start()
    {
        // Each label takes its text from a numeric UI text entry, so changing the wording means
        // editing those entries.
        m_lblBackpack.text = CDaemon<CommonData>.Instance.UIContent(1002);
        m_lblGroup.text = CDaemon<CommonData>.Instance.UIContent(1003);
        m_lblCommunity.text = CDaemon<CommonData>.Instance.UIContent(1004);
        m_lblMail.text = CDaemon<CommonData>.Instance.UIContent(1005);
        m_lblSetting.text = CDaemon<CommonData>.Instance.UIContent(1006);

        if (CDaemon<CommonData>.Instance.ScreenHeight == 640)
        {
            gameObject.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
        }
    }
    // 弹簧动画开始
    private SpringPanel StretchBegin(GameObject go, Vector3 pos, float strength, SpringPanel.OnFinished fpOnFinish)
    {
        // Reuses a SpringPanel already on the object or adds one. It sets the target, strength and
        // finish callback, then enables the component so the spring starts moving. Both finish
        // handlers destroy the component, so a new one is usually added on each toggle.
        SpringPanel sp = go.GetComponent<SpringPanel>();

        if (sp == null)
        {
            sp = go.AddComponent<SpringPanel>();
        }
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = fpOnFinish;

        if (!sp.enabled)
        {
            sp.enabled = true;
        }
        return sp;
    }
    // 展开按钮的控制键
    private void OnStretch()
    {
        // While a spring is still moving, further presses are ignored, so the open state and the
        // panel position cannot drift apart.
        if (m_bTrigger)
        {
            return;
        }

        m_bTrigger = true;
        m_bStretch = !m_bStretch;
        if (m_bStretch)
        {
            // Opening moves the panel to x = -305 and closing moves it back to x = -36; y stays at
            // 36 in both cases.
            StretchBegin(m_dragPanel.gameObject, new Vector3(-305, 36, 0), 8f, OnStretchOpenFinished);
            m_btnStretchControl.normalSprite = "m02_button_p13";
            m_btnStretchControl.hoverSprite = "m02_button_p14";
            m_btnStretchControl.pressedSprite = "m02_button_p15";

            // 触发回调
            if (OnStretchOpenHandler != null)
            {
                OnStretchOpenHandler();
            }
        }
        else
        {
            StretchBegin(m_dragPanel.gameObject, new Vector3(-36, 36, 0), 8f, OnStretchCloseFinished);
            m_btnStretchControl.normalSprite = "m02_button_p10";
            m_btnStretchControl.hoverSprite = "m02_button_p11";
            m_btnStretchControl.pressedSprite = "m02_button_p12";

            // 触发回调
            if (OnStretchCloseHandler != null)
            {
                OnStretchCloseHandler();
            }
        }

        // Switching the button off and on again makes it run its enable handling once more with
        // the new sprite names.
        m_btnStretchControl.enabled = false;
        m_btnStretchControl.enabled = true;
    }
    // 伸展动画结束
    public void OnStretchOpenFinished()
    {
        // Removing the spring frees the panel for dragging, and clearing m_bTrigger lets the next
        // toggle through.
        SpringPanel sp = m_dragPanel.gameObject.GetComponent<SpringPanel>();

        if (sp != null)
        {
            Destroy(sp);
        }

        m_bTrigger = false;
    }
    /// <summary>
    /// Does the same as the open handler; a separate method is kept only so each direction has its
    /// own finish callback.
    /// </summary>
    public void OnStretchCloseFinished()
    {
        SpringPanel sp = m_dragPanel.gameObject.GetComponent<SpringPanel>();

        if (sp != null)
        {
            Destroy(sp);
        }

        m_bTrigger = false;
    }
    private void OnDestroy()
    {
        // Drops the cached widget references before handing the component to
        // MRelease.ClearAllObjectPoint.
        m_dragPanel = null;
        m_btnStretchControl = null;
        m_lblBackpack = null;
        m_lblGroup = null;
        m_lblCommunity = null;
        m_lblMail = null;
        m_lblSetting = null;

        MRelease.ClearAllObjectPoint(this);
    }
}
