/*
 * Plays the closing animation after a mech level-up or a mech merge. One of two Init overloads
 * records the inputs and spawns a separate 3D view. Start hides the 2D UI root and lays out one
 * animated card per material, and Update counts down two timers. When the first timer runs out,
 * OnShowNewModel switches the 3D view to the resulting character and arms the second timer. When
 * that timer expires, or OnSkip is called, OnClose fires closeEventHandler and destroys the
 * spawned objects, and OnDestroy frees the cloned clips, shows the 2D root again and sends
 * OnNewCard to the parent.
 */
using System.Collections.Generic;
using UnityEngine;

public class CUIMechLevelUpAnimation : MonoBehaviour
{
    #region Type
    /// <summary>
    /// Set only by the chosen Init overload; Start, OnShowNewModel and the close delay all branch
    /// on it.
    /// </summary>
    private enum DialogMode
    {
        MechMerge,
        MechLevelUp,
    }

    public delegate void CloseEventHandler();
    #endregion

    public GameObject m_UIAnimation;
    public CloseEventHandler closeEventHandler;

    private GameObject m_parent;
    private GameObject m_instance;
    private GameObject m_goNGUIRoot;
    /// <summary>
    /// The key is the number of materials in the row (1 to 5) and the list holds one clip per slot,
    /// so a row of 3 cards plays levelup03_1 to levelup03_3 by slot index.
    /// </summary>
    private Dictionary<int, List<AnimationClip>> m_mapCardAnimation;
    private Transform m_tfMaterial;
    private UIGrid m_gdGrid;
    private UIPanel m_plFinishText;
    private GameObject m_goUI3D;
    private CUIMechLevelUp3D m_ui3D;
    private CCardData m_selectCard;
    private List<CMaterialData> m_materialList;
    private CCardData m_mainMech;
    private List<CCardData> m_materialMechList;
    private DialogMode m_dialogMode;
    /// <summary>
    /// Seconds left before the resulting model is shown; zero or less means this countdown is idle.
    /// </summary>
    private float m_fShowNewModelTimer;
    /// <summary>
    /// Seconds left before OnClose runs; it stays 0 until OnShowNewModel arms it, so the dialog
    /// cannot close on its own before the new model appears.
    /// </summary>
    private float m_fCloseTimer;
    
    #region Initialize
    void Awake()
    {
        // The 2D UI root is looked up by name so Start can hide it and OnDestroy can show it
        // again.
        m_goNGUIRoot = GameObject.Find("UI_Root(2D)");
        m_tfMaterial = gameObject.transform.Find("Camera/Anchor/UIAnimation/0Material");
        m_gdGrid = m_tfMaterial.GetComponent<UIGrid>();
        m_plFinishText = gameObject.transform.Find("Camera/Anchor/UIAnimation/1FinishText").GetComponent<UIPanel>();

        // Start indexes a group by material count and then by slot, so every group from 1 to 5
        // needs all of its clips to load.
        m_mapCardAnimation = new Dictionary<int, List<AnimationClip>>();
        AddAnimationClip(1, "levelup01_1", "ScenePageData/UIMechLevelUp/animation/");
        AddAnimationClip(2, "levelup02_1", "ScenePageData/UIMechLevelUp/animation/");
        AddAnimationClip(2, "levelup02_2", "ScenePageData/UIMechLevelUp/animation/");
        AddAnimationClip(3, "levelup03_1", "ScenePageData/UIMechLevelUp/animation/");
        AddAnimationClip(3, "levelup03_2", "ScenePageData/UIMechLevelUp/animation/");
        AddAnimationClip(3, "levelup03_3", "ScenePageData/UIMechLevelUp/animation/");
        AddAnimationClip(4, "levelup04_1", "ScenePageData/UIMechLevelUp/animation/");
        AddAnimationClip(4, "levelup04_2", "ScenePageData/UIMechLevelUp/animation/");
        AddAnimationClip(4, "levelup04_3", "ScenePageData/UIMechLevelUp/animation/");
        AddAnimationClip(4, "levelup04_4", "ScenePageData/UIMechLevelUp/animation/");
        AddAnimationClip(5, "levelup05_1", "ScenePageData/UIMechLevelUp/animation/");
        AddAnimationClip(5, "levelup05_2", "ScenePageData/UIMechLevelUp/animation/");
        AddAnimationClip(5, "levelup05_3", "ScenePageData/UIMechLevelUp/animation/");
        AddAnimationClip(5, "levelup05_4", "ScenePageData/UIMechLevelUp/animation/");
        AddAnimationClip(5, "levelup05_5", "ScenePageData/UIMechLevelUp/animation/");

        // This is the delay the merge Init keeps, since that overload does not set one. The
        // level-up Init raises it to 4, so Awake must run before Init or the level-up delay falls
        // back to 3.
        m_fShowNewModelTimer = 3f;
        m_fCloseTimer = 0f;
    }

    // 從UIMechLevelUp呼叫的Init
    public void Init(GameObject parent, GameObject instance, CCardData cardData, List<CMaterialData> materialList)
    {
        // Switches to level-up mode and clears the merge fields, so only m_selectCard and
        // m_materialList drive Start and OnShowNewModel. cardData must be non-null, since its card
        // id is read here and again as a table key in OnShowNewModel.
        m_parent = parent;
        m_instance = instance;
        m_selectCard = cardData;
        m_materialList = materialList;
        m_mainMech = null;
        m_materialMechList = null;
        m_dialogMode = DialogMode.MechLevelUp;
        // Level-up waits 4 seconds before the new model appears, and OnShowNewModel then adds 4
        // more before closing: 8 seconds in all unless skipped.
        m_fShowNewModelTimer = 4f;

        // 製作3D模型
        GameObject goModelAssets = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIMechLevelUp/UIMechLevelUp3D");
        if (goModelAssets != null)
        {
            m_goUI3D = Instantiate(goModelAssets) as GameObject;

            if (m_goUI3D != null)
            {
                // With no parent, the local position is the world position, so the 3D view sits at
                // x = 20, apart from the UI.
                m_goUI3D.transform.parent = null;
                m_goUI3D.transform.localPosition = new Vector3(20f, 0f, 0f);
                m_goUI3D.transform.localScale = Vector3.one;
                m_ui3D = m_goUI3D.GetComponent<CUIMechLevelUp3D>();
                if (m_ui3D != null)
                {
                    // m_dialogMode was just set to MechLevelUp, so the 3D view starts on the
                    // original card with skill effects off.
                    if (m_dialogMode == DialogMode.MechLevelUp)
                    {
                        m_ui3D.Mode = CUIMechLevelUp3D.DialogMode.MechLevelUp;
                        m_ui3D.PlaySkill = false;
                        m_ui3D.CardID = m_selectCard.m_iCardID;
                    }
                    else if (m_dialogMode == DialogMode.MechMerge)
                    {
                        m_ui3D.Mode = CUIMechLevelUp3D.DialogMode.MechMerge;
                        m_ui3D.CardID = m_mainMech.m_iCardID;
                    }
                }
            }
        }
    }

    // 從UIMechMerge呼叫的Init
    public void Init(GameObject parent, GameObject instance, CCardData mainMechData, List<CCardData> materialMechData)
    {
        // Switches to merge mode and clears the level-up fields. mainMechData supplies the card id
        // shown in 3D, and materialMechData supplies the cards laid out by Start.
        m_parent = parent;
        m_instance = instance;
        m_selectCard = null;
        m_mainMech = mainMechData;
        m_materialMechList = materialMechData;
        m_dialogMode = DialogMode.MechMerge;

        // 製作3D模型
        GameObject goModelAssets = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIMechLevelUp/UIMechLevelUp3D");
        if (goModelAssets != null)
        {
            m_goUI3D = Instantiate(goModelAssets) as GameObject;

            if (m_goUI3D != null)
            {
                m_goUI3D.transform.parent = null;
                m_goUI3D.transform.localPosition = new Vector3(20f, 0f, 0f);
                m_goUI3D.transform.localScale = Vector3.one;
                m_ui3D = m_goUI3D.GetComponent<CUIMechLevelUp3D>();
                if (m_ui3D != null)
                {
                    // Only the merge branch runs here, so the 3D view shows the main mech, and
                    // OnShowNewModel never changes it in this mode.
                    if (m_dialogMode == DialogMode.MechLevelUp)
                    {
                        m_ui3D.Mode = CUIMechLevelUp3D.DialogMode.MechLevelUp;
                        m_ui3D.PlaySkill = false;
                        m_ui3D.CardID = m_selectCard.m_iCardID;
                    }
                    else if (m_dialogMode == DialogMode.MechMerge)
                    {
                        m_ui3D.Mode = CUIMechLevelUp3D.DialogMode.MechMerge;
                        m_ui3D.CardID = m_mainMech.m_iCardID;
                    }
                }
            }
        }
    }

    void Start()
    {
        // The 2D root stays hidden for the whole animation; OnDestroy reactivates it. Init must be
        // called before Start, because the mode and lists it sets are read below.
        m_goNGUIRoot.SetActive(false);

        if (m_dialogMode == DialogMode.MechLevelUp)
        {
            // The row shifts left by 75 per card beyond the first. For example, 3 materials give x
            // = -75 * 2 = -150. Counts above 4 keep the current position.
            switch (m_materialList.Count)
            {
                case 1:
                    m_tfMaterial.transform.localPosition = new Vector3(0f, -250f, 0f);
                    break;
                case 2:
                    m_tfMaterial.transform.localPosition = new Vector3(-75f, -250f, 0f);
                    break;
                case 3:
                    m_tfMaterial.transform.localPosition = new Vector3(-150f, -250f, 0f);
                    break;
                case 4:
                    m_tfMaterial.transform.localPosition = new Vector3(-225f, -250f, 0f);
                    break;
            }

            for (int i = 0; i < m_materialList.Count; i++)
            {
                GameObject goCardAssets = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIMechLevelUp/UIMechLevelUpCardItem");
                GameObject goNewCard = Instantiate(goCardAssets) as GameObject;

                Transform tfNewCard = goNewCard.transform;
                tfNewCard.parent = m_tfMaterial;
                tfNewCard.localPosition = Vector3.zero;
                tfNewCard.localScale = Vector3.one;

                // Animation is attached only inside this check, so a prefab without
                // CUIMechLevelUpCardItem yields a static, unfilled card. Otherwise its script is
                // swapped for CUIMechLevelUpMaterialCard.
                CUIMechLevelUpCardItem script = tfNewCard.GetComponent<CUIMechLevelUpCardItem>();
                if (script != null)
                {
                    Destroy(script);
                    script = null;
                    CUIMechLevelUpMaterialCard newScript = tfNewCard.gameObject.AddComponent<CUIMechLevelUpMaterialCard>();
                    // A card id above 0 makes the slot a character; failing that, an item id above
                    // 0 makes it an item. A slot with neither shows as a character with CardID and
                    // LV of -1, and HasMaterial is left unset.
                    if (m_materialList[i].m_cardData.m_iCardID > 0)
                    {
                        newScript.Type = CUIMechLevelUpMaterialCard.MaterialType.Character;
                        newScript.HasMaterial = true;
                        newScript.UUID = m_materialList[i].m_cardData.m_sUUID;
                        newScript.CardID = m_materialList[i].m_cardData.m_iCardID;
                        newScript.LV = m_materialList[i].m_cardData.m_iLV;
                        newScript.SkillLV = m_materialList[i].m_cardData.m_iSkillLV;
                        newScript.Exp = m_materialList[i].m_cardData.m_iExp;
                    }
                    else if (m_materialList[i].m_itemData.m_iItemID > 0)
                    {
                        newScript.Type = CUIMechLevelUpMaterialCard.MaterialType.Item;
                        newScript.HasMaterial = true;
                        newScript.SerialID = m_materialList[i].m_itemData.m_ulSerialID;
                        newScript.ItemID = m_materialList[i].m_itemData.m_iItemID;
                        newScript.Amount = m_materialList[i].m_itemData.m_iAmount;
                        newScript.NowType = m_materialList[i].m_itemData.m_iNowType;
                    }
                    else
                    {
                        newScript.Type = CUIMechLevelUpMaterialCard.MaterialType.Character;
                        newScript.CardID = -1;
                        newScript.LV = -1;
                    }

                    // 加入動畫功能
                    tfNewCard.gameObject.AddComponent("Animation");
                    tfNewCard.animation.AddClip(m_mapCardAnimation[m_materialList.Count][i], m_mapCardAnimation[m_materialList.Count][i].name);
                    tfNewCard.animation.clip = m_mapCardAnimation[m_materialList.Count][i];
                    tfNewCard.animation.Play();
                }
            }
        }
        else if (m_dialogMode == DialogMode.MechMerge)
        {
            switch (m_materialMechList.Count)
            {
                case 1:
                    m_tfMaterial.transform.localPosition = new Vector3(0f, -250f, 0f);
                    break;
                case 2:
                    m_tfMaterial.transform.localPosition = new Vector3(-75f, -250f, 0f);
                    break;
                case 3:
                    m_tfMaterial.transform.localPosition = new Vector3(-150f, -250f, 0f);
                    break;
                case 4:
                    m_tfMaterial.transform.localPosition = new Vector3(-225f, -250f, 0f);
                    break;
            }

            for (int i = 0; i < m_materialMechList.Count; i++)
            {
                GameObject goCardAssets = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIMechMerge/UICardItem");
                GameObject goNewCard = Instantiate(goCardAssets) as GameObject;

                Transform tfNewCard = goNewCard.transform;
                tfNewCard.parent = m_tfMaterial;
                tfNewCard.localPosition = Vector3.zero;
                tfNewCard.localScale = Vector3.one;

                // Unlike the level-up branch, the prefab's own card script is filled in place, and
                // the animation is attached whether or not that script exists.
                CUICardItem script = tfNewCard.GetComponent<CUICardItem>();
                if (script != null)
                {
                    script.UUID = m_materialMechList[i].m_sUUID;
                    script.CardID = m_materialMechList[i].m_iCardID;
                    script.LV = m_materialMechList[i].m_iLV;
                    script.SkillLV = m_materialMechList[i].m_iSkillLV;
                    script.Exp = m_materialMechList[i].m_iExp;
                }

                // 加入動畫功能
                tfNewCard.gameObject.AddComponent("Animation");
                tfNewCard.animation.AddClip(m_mapCardAnimation[m_materialMechList.Count][i], m_mapCardAnimation[m_materialMechList.Count][i].name);
                tfNewCard.animation.clip = m_mapCardAnimation[m_materialMechList.Count][i];
                tfNewCard.animation.Play();
            }
        }

        // Every card was placed at local zero, so the grid is asked to lay them out on its next
        // update.
        m_gdGrid.repositionNow = true;

        CDaemon<GameSoundManager>.Instance.PlaySound("Sound_Trans");
    }
    #endregion

    #region Update
    void Update()
    {
        // Each timer counts down only while positive and calls its handler once, on the frame it
        // reaches zero or below. For example, 4 s at 60 fps fires at about frame 240.
        if (m_fShowNewModelTimer > 0f)
        {
            m_fShowNewModelTimer -= Time.deltaTime;
            if (m_fShowNewModelTimer <= 0f)
            {
                OnShowNewModel();
            }
        }
        // This is checked after the first timer, so a delay armed by OnShowNewModel starts
        // counting down in that same frame.
        if (m_fCloseTimer > 0f)
        {
            m_fCloseTimer -= Time.deltaTime;
            if (m_fCloseTimer <= 0f)
            {
                OnClose();
            }
        }
    }
    #endregion

    void AddAnimationClip(int groupID, string aniName, string aniPath)
    {
        // Loaded assets are cloned, so OnDestroy destroys only copies this component owns. A
        // failed load adds nothing to the group.
        Object aniClip = Assets.Load(aniPath + aniName);
        if (aniClip)
        {
            AnimationClip clipInst = Instantiate(aniClip) as AnimationClip;
            if (m_mapCardAnimation.ContainsKey(groupID))
            {
                m_mapCardAnimation[groupID].Add(clipInst);
            }
            else
            {
                List<AnimationClip> newAniList = new List<AnimationClip>();
                newAniList.Add(clipInst);
                m_mapCardAnimation.Add(groupID, newAniList);
            }
        }
    }

    void OnShowNewModel()
    {
        if (m_dialogMode == DialogMode.MechLevelUp)
        {
            // The resulting character id comes from the composite table, keyed by the original
            // card id.
            int id = CDaemon<CommonData>.Instance.m_pCompositeTable.m_mapEntry[m_selectCard.m_iCardID].m_iCompositeCharacterID;
            if (m_ui3D != null)
            {
                // 此處判斷是否為step card, 若是做判斷不播放技能特效
                if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_selectCard.m_iCardID].m_iCharacterType == 2)
                {
                    m_ui3D.PlaySkill = false;
                }
                else
                {
                    m_ui3D.PlaySkill = true;
                }
                // Changing CardID swaps the 3D view to the resulting model.
                m_ui3D.CardID = id;
            }
        }
        // The close delay counts from the moment the new model appears: 3 s for merge, 4 s for
        // level-up.
        if (m_dialogMode == DialogMode.MechMerge)
        {
            m_fCloseTimer = 3f;
        }
        else if (m_dialogMode == DialogMode.MechLevelUp)
        {
            m_fCloseTimer = 4f;
        }
    }

    void OnSkip()
    {
        // Zeroing both timers keeps Update from firing OnShowNewModel or OnClose after the skip.
        m_fShowNewModelTimer = 0f;
        m_fCloseTimer = 0f;
        OnClose();
    }

    #region Close UI
    void OnClose()
    {
        // m_instance is nulled below, so later calls from the timer or OnSkip neither notify nor
        // destroy again.
        if (m_instance != null)
        {
            if (closeEventHandler != null)
            {
                closeEventHandler();
            }

            Destroy(m_goUI3D);
            Destroy(m_ui3D);
            Destroy(m_instance);
            m_goUI3D = null;
            m_ui3D = null;
            m_instance = null;
        }
    }
    #endregion

    #region Release
    /// <summary>
    /// Release resources.
    /// </summary>
    void OnDestroy()
    {
        // The clips were cloned in AddAnimationClip, so each copy is destroyed here.
        foreach (KeyValuePair<int, List<AnimationClip>> item in m_mapCardAnimation)
        {
            for (int i = 0; i < item.Value.Count; i++)
            {
                Destroy(item.Value[i]);
            }

            item.Value.Clear();
        }

        m_mapCardAnimation.Clear();
        m_mapCardAnimation = null;
        // Restores the 2D UI hidden in Start, then tells the parent through OnNewCard; the parent
        // needs no such handler.
        m_goNGUIRoot.SetActive(true);
        m_parent.SendMessage("OnNewCard", SendMessageOptions.DontRequireReceiver);

        m_parent = null;
        m_instance = null;
        m_goNGUIRoot = null;
        m_tfMaterial = null;
        m_gdGrid = null;
        m_plFinishText = null;
        m_goUI3D = null;
        m_ui3D = null;
        m_selectCard = null;
        // Each list is checked before it is emptied, because the Init overload that was not used
        // sets its list to null.
        if (m_materialList != null)
        {
            for (int i = 0; i < m_materialList.Count; i++)
            {
                m_materialList[i] = null;
            }
            m_materialList.Clear();
            m_materialList = null;
        }
        m_mainMech = null;
        if (m_materialMechList != null)
        {
            for (int i = 0; i < m_materialMechList.Count; i++)
            {
                m_materialMechList[i] = null;
            }
            m_materialMechList.Clear();
            m_materialMechList = null;
        }

        MRelease.ClearAllObjectPoint(this);
    }
    #endregion
}
