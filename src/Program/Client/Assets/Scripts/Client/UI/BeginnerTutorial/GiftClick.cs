/*
 * Opens a detail popup when a gift entry is clicked, reading the entry's ID and kind from the
 * GameObject name in the form "id:Card" or "id:Item". A card ID found in the character table
 * spawns a character-attribute panel under ItemPoint and shows it as robot or human. An item ID
 * found in the item table spawns an item dialog and hands it the ID. m_bClicked blocks a second
 * popup until the close callback given to the panel clears it.
 */
using UnityEngine;

public class GiftClick : MonoBehaviour
{
    public GameObject ItemPoint;
    Transform m_tfUICharAttr = null;
    Transform m_tfUIItem = null;
    /// <summary>
    /// Set when a popup opens and cleared again by OnCardClose or OnItemClose.
    /// </summary>
    bool m_bClicked = false;               //是否已经点击

    void OnClick()
    {
        // For a name such as "1001:Card", iID is 1001 and strType[1] is "Card"; Convert.ToInt32
        // throws if the part before the colon is not a number.
        string[] strType = gameObject.name.Split(':');
        int iID = System.Convert.ToInt32(strType[0]);

        // An ID of 0 opens nothing.
        if (iID == 0)
            return;

        // 如果已经点击
        if (m_bClicked)
            return;

        GameObject goQualityBg = gameObject.transform.FindChild("3Quality").gameObject;
        UISprite uisQualityBg = goQualityBg.GetComponentInChildren<UISprite>();

        if (strType[1] == "Card")
        {
            if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry.ContainsKey(iID))
            {
                GameObject uiCharPrefab = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UICharacterAttr/UICharacterAttr");
                if (uiCharPrefab != null)
                {
                    GameObject go = Instantiate(uiCharPrefab) as GameObject;
                    m_tfUICharAttr = go.transform;
                    // 修改父节点
                    m_tfUICharAttr.parent = ItemPoint.transform;

                    // 修改位置
                    m_tfUICharAttr.localPosition = new Vector3(0, 0, 0);

                    // 修改缩放
                    m_tfUICharAttr.localScale = Vector3.one;

                    // UI角色属性脚本
                    UICharacterAttr uiCA = m_tfUICharAttr.GetComponent<UICharacterAttr>();
                    // The flag is only set when the panel has a UICharacterAttr, so without one
                    // the panel is still spawned but clicks are not blocked.
                    if (uiCA != null)
                    {
                        // 角色属性不可用卡牌
                        m_bClicked = true;

                        uiCA.onClose = OnCardClose;

                        // A character type other than 1 or 2 leaves the panel open without calling
                        // either Show method.
                        if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[iID].m_iCharacterType == 1) //机器人卡类型
                        {
                            uiCA.ShowRobot(iID);
                        }
                        else if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[iID].m_iCharacterType == 2)//人类卡类型
                        {
                            uiCA.ShowHuman(iID);
                        }
                    }
                }
            }
        }
        else if (strType[1] == "Item")
        {
            if (CDaemon<CommonData>.Instance.ItemTable.Entries.ContainsKey(iID))
            {

                GameObject uiItemPrefab = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIItem/UISubItemDialog");
                if (uiItemPrefab != null)
                {
                    // 角色属性不可用卡牌
                    m_bClicked = true;

                    // Here the flag is set before spawning, so it stays set even if the dialog has
                    // no controller and onUIEnd is never hooked up.
                    GameObject go = Instantiate(uiItemPrefab) as GameObject;
                    m_tfUIItem = go.transform;
                    // 修改父节点
                    m_tfUIItem.parent = ItemPoint.transform;

                    // 修改位置
                    m_tfUIItem.localPosition = new Vector3(0,0, 0);

                    // 修改缩放
                    m_tfUIItem.localScale = Vector3.one;

                    UISubItemDialogController uiItem = m_tfUIItem.GetComponent<UISubItemDialogController>();
                    if (uiItem != null)
                    {
                        // Init runs before the callback and ItemID are assigned.
                        uiItem.Init();
                        uiItem.onUIEnd = OnItemClose;

						if (uiItem.m_uiDetailItem != null)
							uiItem.m_uiDetailItem.ItemID = iID;
                    }
                }
            }


        }
    }

    // 卡牌角色属性的关闭按钮
    void OnCardClose()
    {
        if (m_tfUICharAttr != null)
        {
            m_bClicked = false;

            // The card panel is destroyed here, but OnItemClose only drops its reference and
            // leaves the dialog object alone.
            Destroy(m_tfUICharAttr.gameObject);
            m_tfUICharAttr = null;
        }
    }
    void OnItemClose()
    {
        m_bClicked = false;
        m_tfUIItem = null;

    }


    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
