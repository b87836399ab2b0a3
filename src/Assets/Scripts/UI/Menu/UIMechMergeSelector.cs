/*
 * Links a main card slot and a CUIMechMergeMaterial child in Awake and forwards their main-click,
 * add and remove callbacks to its own public handlers. Check enables the OK button only when the
 * main slot holds a card and at least one material slot is occupied. Start leaves the button
 * disabled, and nothing in this class calls Check, so owners must call it after changing either
 * slot.
 */
using UnityEngine;

public class CUIMechMergeSelector : MonoBehaviour
{
    public MainMechClickHandler fpMainMechClickHandler;
    public AddMaterialHandler fpAddMaterialHandler;
    public RemoveMaterialHandler fpRemoveMaterialHandler;

    private UIImageButton   m_btnOK;
    private UILabel         m_lblOK;

    private CUICardItem         m_mainMech;
    private CUIMechMergeMaterial   m_materialMech;

    private void Awake()
    {
        // Child paths 1MainMech/UICardItem, 2MaterialMech, 3OK and 3OK/Text must exist, or
        // GetComponent throws.
        m_mainMech = gameObject.transform.Find("1MainMech/UICardItem").GetComponent<CUICardItem>();
        m_mainMech.fpCardItemClickHandler = OnMainMechClick;

        m_materialMech = gameObject.transform.Find("2MaterialMech").GetComponent<CUIMechMergeMaterial>();
        // Overwrites the material component's handlers, so its add and remove events reach outside
        // code only through this selector's handlers.
        m_materialMech.fpAddMaterialHandler = OnAddMaterial;
        m_materialMech.fpRemoveMaterialHandler = OnRemoveMaterial;

        m_btnOK = gameObject.transform.Find("3OK").GetComponent<UIImageButton>();
        m_lblOK = gameObject.transform.Find("3OK/Text").GetComponent<UILabel>();
    }

    private void Start()
    {
        // EdgeFlash is set before Clear runs so the cleared main slot starts with that flag on.
        m_mainMech.EdgeFlash = true;
        m_mainMech.Clear();

        m_lblOK.text = CDaemon<CommonData>.Instance.UIContent(5025);
        m_btnOK.isEnabled = false;
    }

    public void Check()
    {
        bool bResult = true;

        // A main card ID below 1 fails the check, and the material slots are then not examined.
        if (m_mainMech.CardID < 1)
            bResult = false;

        // Evaluated only when the main slot passed; HasCard then needs one material slot with
        // CardID above zero.
        if (bResult != false)
            bResult = m_materialMech.HasCard();

        if (bResult != false)
            m_btnOK.isEnabled = true;
        else
            m_btnOK.isEnabled = false;
    }

    public CUICardItem MainMech { get { return m_mainMech; } }
    public CUIMechMergeMaterial MaterialMech { get { return m_materialMech; } }

    private void OnMainMechClick(GameObject sender)
    {
		if (fpMainMechClickHandler != null)
			fpMainMechClickHandler(sender);
    }

    private void OnAddMaterial()
    {
		if (fpAddMaterialHandler != null)
			fpAddMaterialHandler();
    }

    private void OnRemoveMaterial(CCardData cardData)
    {
		if (fpRemoveMaterialHandler != null)
			fpRemoveMaterialHandler(cardData);
    }

    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    public delegate void AddMaterialHandler();
    public delegate void MainMechClickHandler(GameObject sender);
    public delegate void RemoveMaterialHandler(CCardData cardData);
}
