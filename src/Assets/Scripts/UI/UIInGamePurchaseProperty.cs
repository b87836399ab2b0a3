/*
 * Holds the in-game purchase window's widgets and hands them out through read-only properties,
 * with UIControl the only reference that can be replaced. Start fills the tab and sequence titles
 * with localized text, and the crystal and amount setters skip their labels when unassigned.
 */
using UnityEngine;

public class UIInGamePurchaseProperty : MonoBehaviour
{
	#region UI Components
    [SerializeField] private UIInGamePurchaseControl   m_UIControl;
    [SerializeField] private GameObject   m_OverLay;
    [SerializeField] private GameObject   m_UIWindow;
    [SerializeField] private GameObject   m_ExitButton;
    [SerializeField] private GameObject[] m_TabButtons;
    [SerializeField] private UILabel[]    m_TabButtonLabels;
    [SerializeField] private UILabel    m_CrystalTextField;
    [SerializeField] private UILabel    m_AmountTextField;
    [SerializeField] private GameObject   m_PrevButton;
    [SerializeField] private GameObject   m_NextButton;
	[SerializeField] private UIInGamePurchaseCardManager   m_CardManager;
	[SerializeField] private UILabel	m_SequenceLabel;
	#endregion
	
	#region Public Property
	#region Custom MonoBehaviour

    void Start()
    {
        // m_TabButtonLabels needs at least three entries, in the order package, gem, card; with
        // fewer entries the indexing here throws.
        m_TabButtonLabels[0].text = CDaemon<CommonData>.Instance.UIContent((int)EUIContentID.IAP_TAB_PACKAGE);
        m_TabButtonLabels[1].text = CDaemon<CommonData>.Instance.UIContent((int)EUIContentID.IAP_TAB_GEM);
        m_TabButtonLabels[2].text = CDaemon<CommonData>.Instance.UIContent((int)EUIContentID.IAP_TAB_CARD);
        m_SequenceLabel.text 	  = CDaemon<CommonData>.Instance.UIContent((int)EUIContentID.IAP_TITLE_SEQUENCE);
    }
    
    void OnDestroy()
    {
        m_UIControl = null;
        m_OverLay = null;
        m_UIWindow = null;
        m_ExitButton = null;
        m_TabButtons = null;
        m_CardManager = null;
        MRelease.ClearAllObjectPoint(this);
    }
	#endregion

    /// <summary>
    /// Unlike the other widget references, UIControl can be replaced at runtime through this
    /// setter.
    /// </summary>
    public UIInGamePurchaseControl UIControl { get { return m_UIControl; } set { m_UIControl = value; } } 
	public GameObject OverLay { get { return m_OverLay; } }
	public GameObject UIWindow { get { return m_UIWindow; } }
	public UIInGamePurchaseCardManager CardManager { get { return m_CardManager; } }
	
	public GameObject ExitButton { get { return m_ExitButton; } }
	/// <summary>
	/// Returns the array itself, so callers see and can change the same elements the component
	/// holds.
	/// </summary>
	public GameObject[] TabButtons { get { return m_TabButtons; } }

    /// <summary>
    /// Writes are silently dropped when the label is unassigned; AmountText follows the same rule.
    /// </summary>
    public string CrystalText
    {
        set
        {
            if (m_CrystalTextField != null)
            {
                m_CrystalTextField.text = value;
            }
        }
    }

    public string AmountText
    {
        set
        {
            if (m_AmountTextField != null)
            {
                m_AmountTextField.text = value;
            }
        }
    }
	
	public GameObject PrevButton { get { return m_PrevButton; } }
	public GameObject NextButton { get { return m_NextButton; } }
    #endregion    
}
