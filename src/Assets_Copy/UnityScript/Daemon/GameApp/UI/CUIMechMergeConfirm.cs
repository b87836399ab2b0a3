/*
 * Shows a confirmation dialog for merging material cards into a main card and previews the result.
 * Init must run before Start, because Start passes the main player to OnPlayerUpdate, which reads
 * the stored main card and material copies. OnPlayerUpdate builds the material widgets, adds up
 * the material experience and simulates level-ups. It then fills the level, attack, HP, cost,
 * experience bar and skill labels. Cancel, OK and the close tween each destroy the instance and
 * record the outcome, which OnDestroy passes to the parent through SendMessage. As a guide
 * listener, ForceClick blocks the screen with a modal collider, adds an arrow and hooks the button
 * handlers, and OnOK removes the arrow and modal collider again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CUIMechMergeConfirm : MonoBehaviour, INewGuideListener
{
       /// <summary>
       /// Caches widgets by hierarchy path, so every path must match the prefab. A missing child
       /// makes Find return null, and the GetComponent call on it then throws. The scale tween
       /// starts disabled so it plays only when OnCloseAnimation turns it on.
       /// </summary>
       private void Awake()
       {
              m_tweenScale = gameObject.GetComponent<TweenScale>();
              m_tweenScale.enabled = false;

              m_uiMainMech = gameObject.transform.Find("3MainMech/UICardItem").GetComponent<CUIBigCardItem>();

              m_tfMaterialMech = gameObject.transform.Find("4MaterialMech");
              m_uiMaterialMechList = new List<CUICardItem>();

              m_lblAfterLVLabel = gameObject.transform.Find("5MergeAfterInfo/1Right/1Lv/0Label").GetComponent<UILabel>();
              m_lblAfterLVOldValue = gameObject.transform.Find("5MergeAfterInfo/1Right/1Lv/1OldValue").GetComponent<UILabel>();
              m_lblAfterLVNewValue = gameObject.transform.Find("5MergeAfterInfo/1Right/1Lv/3NewValue").GetComponent<UILabel>();
              m_lblAfterATKLabel= gameObject.transform.Find("5MergeAfterInfo/1Right/2Atk/0Label").GetComponent<UILabel>();
              m_lblAfterATKValue = gameObject.transform.Find("5MergeAfterInfo/1Right/2Atk/1Value").GetComponent<UILabel>();
              m_lblAfterATKOffset = gameObject.transform.Find("5MergeAfterInfo/1Right/2Atk/2Offset").GetComponent<UILabel>();
              m_lblAfterHPLabel = gameObject.transform.Find("5MergeAfterInfo/1Right/3HP/0Label").GetComponent<UILabel>();
              m_lblAfterHPValue = gameObject.transform.Find("5MergeAfterInfo/1Right/3HP/1Value").GetComponent<UILabel>();
              m_lblAfterHPOffset = gameObject.transform.Find("5MergeAfterInfo/1Right/3HP/2Offset").GetComponent<UILabel>();
              m_lblAfterSkillLabel = gameObject.transform.Find("5MergeAfterInfo/1Right/4Skill/0Label").GetComponent<UILabel>();
              m_lblAfterSkillValue = gameObject.transform.Find("5MergeAfterInfo/1Right/4Skill/1Value").GetComponent<UILabel>();
              m_lblCost = gameObject.transform.Find("5MergeAfterInfo/0Left/1Cost").GetComponent<UILabel>();
              m_lblGetExpLabel = gameObject.transform.Find("5MergeAfterInfo/0Left/2GetExp/0Label").GetComponent<UILabel>();
              m_lblGetExpValue = gameObject.transform.Find("5MergeAfterInfo/0Left/2GetExp/1Value").GetComponent<UILabel>();
              m_lblSkillLevelUpRateLabel = gameObject.transform.Find("5MergeAfterInfo/0Left/3SkillLevelUpRate/0Label").GetComponent<UILabel>();
              m_lblSkillLevelUpRateValue = gameObject.transform.Find("5MergeAfterInfo/0Left/3SkillLevelUpRate/1Value").GetComponent<UILabel>();
              m_lblMoneyLabel = gameObject.transform.Find("5MergeAfterInfo/0Left/4Money/0Label").GetComponent<UILabel>();
              m_lblMoneyValue = gameObject.transform.Find("5MergeAfterInfo/0Left/4Money/1Value").GetComponent<UILabel>();
              m_lblActivityTip = gameObject.transform.Find("5MergeAfterInfo/0Left/5ActivityTip").GetComponent<UILabel>();

              m_lblCancel = gameObject.transform.Find("7Cancel/Text").GetComponent<UILabel>();
              m_lblOK = gameObject.transform.Find("8OK/Text").GetComponent<UILabel>();

              m_goExp = gameObject.transform.Find("9Exp").gameObject;
              m_goNowExp = gameObject.transform.Find("9Exp/2NowExp").gameObject;
              m_goGetExp = gameObject.transform.Find("9Exp/1GetExp").gameObject;
              m_lblLVMaxTip = gameObject.transform.Find("10Tip/LVMaxTip").GetComponent<UILabel>();

              // m_iMaterialExp is only ever increased with += in OnPlayerUpdate, so it has to
              // start at zero or the preview would add onto a stale total.
              m_iMainMechExp = 0;
              m_iMaterialExp = 0;
              m_dialogProcess = DialogProcess.None;
       }

       /// <summary>
       /// m_parent receives the outcome message in OnDestroy, and m_instance is the object each
       /// close path destroys. Each material is copied field by field (UUID, card ID, level, exp,
       /// skill level) into a new list, so clearing that list in OnDestroy leaves the caller's list
       /// untouched. Fields not listed here are not carried over. A null materialMechList throws at
       /// Count.
       /// </summary>
       public void Init(GameObject parent, GameObject instance, CCardData mainMech, List<CCardData> materialMechList)
       {
              m_parent = parent;
              m_instance = instance;

              m_mainMech = mainMech;
              m_materialMechList = new List<CCardData>();
              for (int i = 0; i < materialMechList.Count; i++)
              {
                     CCardData newCard = new CCardData();
                     newCard.m_sUUID = materialMechList[i].m_sUUID;
                     newCard.m_iCardID = materialMechList[i].m_iCardID;
                     newCard.m_iLV = materialMechList[i].m_iLV;
                     newCard.m_iExp = materialMechList[i].m_iExp;
                     newCard.m_iSkillLV = materialMechList[i].m_iSkillLV;
                     m_materialMechList.Add(newCard);
              }
       }

       /// <summary>
       /// Runs once, after Init has supplied the cards, and builds the whole preview from the main
       /// player's current data.
       /// </summary>
       private void Start()
       {
              OnPlayerUpdate(CDaemon<GameApp>.Instance.GetMainPlayer());
       }

       /// <summary>
       /// The cast throws if the player passed in is not a CMainPlayer, because the silver balance
       /// below is read from that type.
       /// </summary>
       private void OnPlayerUpdate(CPlayer player)
       {
              CMainPlayer mainPlayer = (CMainPlayer)player;

              System.Text.StringBuilder sBuilder = null;

              // 主ロボ
              if (m_mainMech != null)
              {
                     // Copies the main card's identity and progress into the large card widget.
                     m_uiMainMech.UUID = m_mainMech.m_sUUID;
                     m_uiMainMech.CardID = m_mainMech.m_iCardID;
                     m_uiMainMech.LV = m_mainMech.m_iLV;
                     m_uiMainMech.SkillLV = m_mainMech.m_iSkillLV;
                     m_uiMainMech.Exp = m_mainMech.m_iExp;

                     // m_iMainMechExp becomes the EXP index of the attribute row for the main
                     // card's current level. It is the first level-up threshold in the simulation
                     // below and the denominator of the experience bar.
                     int mainMechAttrID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_mainMech.m_iCardID].GetAttrID(m_mainMech.m_iLV);
                     m_iMainMechExp = CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[mainMechAttrID].m_iEXPIndex;
              }

              // 被合成のロボ
              if (m_materialMechList != null)
              {
                     // Moves the material row left by 60 units for each card after the first, so 1
                     // card sits at x 0 and 4 cards at x -180. Any other count leaves the position
                     // unchanged.
                     switch (m_materialMechList.Count)
                     {
                     case 1:
                            m_tfMaterialMech.localPosition = new Vector3(0.0f, -85.0f, 0.0f);
                            break;
                     case 2:
                            m_tfMaterialMech.localPosition = new Vector3(-60.0f, -85.0f, 0.0f);
                            break;
                     case 3:
                            m_tfMaterialMech.localPosition = new Vector3(-120.0f, -85.0f, 0.0f);
                            break;
                     case 4:
                            m_tfMaterialMech.localPosition = new Vector3(-180.0f, -85.0f, 0.0f);
                            break;
                     }

                     for (int i = 0; i < m_materialMechList.Count; i++)
                     {
                            // Each material gets its own widget, parented under the material row
                            // with its position and scale reset; the UIGrid below lays them out.
                            GameObject pPrefab = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIMechMerge/UICardItem");
                            GameObject pInstance = (GameObject)GameObject.Instantiate(pPrefab);

                            Transform pTransform = pInstance.transform;
                            pTransform.parent = m_tfMaterialMech;
                            pTransform.localPosition = Vector3.zero;
                            pTransform.localScale = Vector3.one;

                            CUICardItem uiCardItem = pTransform.GetComponent<CUICardItem>();
                            // The widget is tracked so OnDestroy can destroy it.
                            m_uiMaterialMechList.Add(uiCardItem);
                            uiCardItem.UUID = m_materialMechList[i].m_sUUID;
                            uiCardItem.CardID = m_materialMechList[i].m_iCardID;
                            uiCardItem.LV = m_materialMechList[i].m_iLV;
                            uiCardItem.SkillLV = m_materialMechList[i].m_iSkillLV;
                            uiCardItem.Exp = m_materialMechList[i].m_iExp;

                            // A material's base experience is the material EXP index of the
                            // attribute row for that material's card and level. It is held as a
                            // float so the element bonus can scale it.
                            int materialMechAttrID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_materialMechList[i].m_iCardID].GetAttrID(m_materialMechList[i].m_iLV);
                            float fMaterialExp = CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[materialMechAttrID].m_iMaterialEXPIndex;

                            // 同屬性 1.5倍で計算します
                            int mainMechElement = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_mainMech.m_iCardID].m_iMainElement;
                            int materialMechElement = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_materialMechList[i].m_iCardID].m_iMainElement;
                            // When the material's main element matches the main card's, its
                            // experience is multiplied by 1.5. Each card is truncated to int
                            // before it is added, so 75 becomes 112.5 and adds 112, while 100 adds
                            // 150.
                            if (mainMechElement == materialMechElement)
                            {
                                   fMaterialExp *= 1.5f;
                            }
                            m_iMaterialExp += (int)fMaterialExp;
                     }

                     // Setting repositionNow makes the grid arrange the newly added children.
                     UIGrid grid = m_tfMaterialMech.GetComponent<UIGrid>();
                     grid.repositionNow = true;
              }

              // 合成后の状態
              m_iMainMechAfterLV = m_mainMech.m_iLV;
              // Simulates the level reached after the merge, starting from the main card's current
              // level and the exp pool of material exp plus the main card's current exp.
              int mainMechMaxLV = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_mainMech.m_iCardID].m_iMaxLevel;
              int resExp = m_iMaterialExp + m_mainMech.m_iExp;
              int nextLVExp = m_iMainMechExp;
              // Each pass pays off the current threshold and moves to the next level's threshold,
              // and it stops at max level. Example: level 5 with exp 30, materials 200, threshold
              // 100 at level 5 and 120 at level 6. The pool of 230 becomes 130 at level 6, then 10
              // at level 7, and stops once 10 is not above level 7's threshold. The test is
              // strict, so a pool exactly equal to the threshold does not level up.
              while ((resExp > 0) && ((resExp > nextLVExp) && (m_iMainMechAfterLV < mainMechMaxLV)))
              {
                     resExp -= nextLVExp;
                     m_iMainMechAfterLV++;
                     if (m_iMainMechAfterLV >= mainMechMaxLV)
                     {
                            m_iMainMechAfterLV = mainMechMaxLV;
                     }
                     int nextAttrID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_mainMech.m_iCardID].GetAttrID(m_iMainMechAfterLV);
                     nextLVExp = CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[nextAttrID].m_iEXPIndex;
              }

              // 合成后のレベル
              m_lblAfterLVLabel.text = CDaemon<CommonData>.Instance.UIContent(7003);
              // At or above max level the old value shows UI text 5021 in place of a number; the
              // new value below follows the same rule.
              if (m_mainMech.m_iLV < mainMechMaxLV)
              {
                     m_lblAfterLVOldValue.text = Convert.ToString(m_mainMech.m_iLV);
              }
              else
              {
                     m_lblAfterLVOldValue.text = CDaemon<CommonData>.Instance.UIContent(5021);
              }
              if (m_iMainMechAfterLV < mainMechMaxLV)
              {
                     m_lblAfterLVNewValue.text = Convert.ToString(m_iMainMechAfterLV);
              }
              else
              {
                     m_lblAfterLVNewValue.text = CDaemon<CommonData>.Instance.UIContent(5021);
              }

              // 合成後の攻撃力
              int mainMechOldAttrID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_mainMech.m_iCardID].GetAttrID(m_mainMech.m_iLV);
              // Reads the attribute rows for the current level and the simulated level. The offset
              // text formats the gain with UI text 7017, so it is 0 when the level does not
              // change.
              int mainMechAfterAttrID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_mainMech.m_iCardID].GetAttrID(m_iMainMechAfterLV);
              int mainMechOldATK = CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[mainMechOldAttrID].m_iAttack;
              int mainMechAfterATK = CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[mainMechAfterAttrID].m_iAttack;
              m_lblAfterATKLabel.text = CDaemon<CommonData>.Instance.UIContent(7004);
              m_lblAfterATKValue.text = Convert.ToString(mainMechOldATK);
              sBuilder = new System.Text.StringBuilder();
              sBuilder.AppendFormat(CDaemon<CommonData>.Instance.UIContent(7017), (mainMechAfterATK - mainMechOldATK));
              m_lblAfterATKOffset.text = sBuilder.ToString();
              sBuilder = null;

              // 合成後のHP
              int mainMechOldHP = CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[mainMechOldAttrID].m_iHP;
              // HP uses the same two attribute rows and the same offset format as attack.
              int mainMechAfterHP = CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[mainMechAfterAttrID].m_iHP;
              m_lblAfterHPLabel.text = CDaemon<CommonData>.Instance.UIContent(7005);
              m_lblAfterHPValue.text = Convert.ToString(mainMechOldHP);
              sBuilder = new System.Text.StringBuilder();
              sBuilder.AppendFormat(CDaemon<CommonData>.Instance.UIContent(7017), (mainMechAfterHP - mainMechOldHP));
              m_lblAfterHPOffset.text = sBuilder.ToString();
              sBuilder = null;

              // 消費
              m_lblMoneyLabel.text = CDaemon<CommonData>.Instance.UIContent(7019);
              // Shows the player's current silver balance.
              m_lblMoneyValue.text = Convert.ToString(mainPlayer.Silver);
              // The cost is the cost money index of the current-level attribute row times the
              // number of materials, so 50 with 3 materials costs 150. OnOK checks it against the
              // player's silver.
              m_iCost = CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[mainMechOldAttrID].m_iCostMoneyIndex * m_materialMechList.Count;
              sBuilder = new System.Text.StringBuilder();
              sBuilder.AppendFormat(CDaemon<CommonData>.Instance.UIContent(7007), m_iCost);
              m_lblCost.text = sBuilder.ToString();
              sBuilder = null;

              // 合成後の経験値
              if (m_mainMech.m_iLV >= mainMechMaxLV)
              {
                     // At max level the material exp is zeroed, which changes both the label and
                     // the value GetMaterialExp returns. The level simulation above has already
                     // used the original total.
                     m_iMaterialExp = 0;
              }
              m_lblGetExpLabel.text = CDaemon<CommonData>.Instance.UIContent(7008);
              m_lblGetExpValue.text = Convert.ToString(m_iMaterialExp);
              if (m_mainMech.m_iLV < mainMechMaxLV)
              {
                     // The bar scales in integer arithmetic, exp × 618 / threshold, so 30 exp
                     // against a threshold of 100 gives 18540 / 100 = 185.
                     m_goNowExp.transform.localScale = new Vector3(m_mainMech.m_iExp * 618 / m_iMainMechExp,
                            m_goNowExp.transform.localScale.y,
                            m_goNowExp.transform.localScale.z);
                     // The gain bar covers current plus material exp, clamped to the current
                     // threshold so its scale never goes past 618 even when the merge crosses
                     // several levels.
                     resExp = m_iMaterialExp + m_mainMech.m_iExp;
                     if (resExp > m_iMainMechExp)
                     {
                            resExp = m_iMainMechExp;
                     }
                     m_goGetExp.transform.localScale = new Vector3(resExp * 618 / m_iMainMechExp,
                            m_goGetExp.transform.localScale.y,
                            m_goGetExp.transform.localScale.z);
              }
              else
              {
                     // At max level the experience bar group is hidden and a max-level tip is
                     // shown.
                     m_goExp.SetActive(false);
                     m_lblLVMaxTip.text = CDaemon<CommonData>.Instance.UIContent(7020);
              }

              // 合成後スキルの説明
              int mainMechSkillID = CDaemon<CommonData>.Instance.GetActiveSkillID(m_mainMech.m_iCardID, m_mainMech.m_iSkillLV);
              // The main card's active skill comes from its card ID and skill level, and its type
              // decides which materials can raise that skill. The main skill's ID is looked up
              // without a ContainsKey check, unlike the materials below.
              int mainMechSkillType = CDaemon<CommonData>.Instance.m_pSkillTable.m_mapEntry[mainMechSkillID].m_iType;
              int mainMechSkillMaxLV = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_mainMech.m_iCardID].m_iMaxSkillLevel;
              int mainMechSkillTipID = CDaemon<CommonData>.Instance.m_pSkillTable.m_mapEntry[mainMechSkillID].m_iTipID;
              string mainMechSkillName = CDaemon<CommonData>.Instance.m_pSkillTipTable.m_mapEntry[mainMechSkillTipID].m_sName;
              int skillAddLV = 0;
              if (m_materialMechList != null)
              {
                     for (int i = 0; i < m_materialMechList.Count; i++)
                     {
                            // Counts each material whose active skill has the same type as the
                            // main skill, one level per match. Materials whose skill ID is not in
                            // the table are skipped.
                            int materialMechSkillID = CDaemon<CommonData>.Instance.GetActiveSkillID(m_materialMechList[i].m_iCardID, m_materialMechList[i].m_iSkillLV);
                            if (CDaemon<CommonData>.Instance.m_pSkillTable.m_mapEntry.ContainsKey(materialMechSkillID))
                            {
                                   int materialMechSkillType = CDaemon<CommonData>.Instance.m_pSkillTable.m_mapEntry[materialMechSkillID].m_iType;
                                   if (materialMechSkillType == mainMechSkillType)
                                   {
                                          skillAddLV++;
                                   }
                            }
                     }
              }

              // Clamps the gain to the levels still open. With max 5, current 4 and 3 matches, the
              // gain becomes 1; at max skill level it becomes 0 and the else branch below runs.
              // All three branches fill the same labels. The only difference is the rate text:
              // 7026 when the skill can still rise, 7027 otherwise.
              if (skillAddLV > 0)
              {
                     if (mainMechSkillMaxLV - m_mainMech.m_iSkillLV < skillAddLV)
                     {
                            skillAddLV = mainMechSkillMaxLV - m_mainMech.m_iSkillLV;
                     }
                     if (skillAddLV > 0)
                     {
                            sBuilder = new System.Text.StringBuilder();
                            sBuilder.AppendFormat(CDaemon<CommonData>.Instance.UIContent(7006), mainMechSkillName);
                            m_lblAfterSkillLabel.text = sBuilder.ToString();
                            sBuilder = null;

                            sBuilder = new System.Text.StringBuilder();
                            sBuilder.AppendFormat(CDaemon<CommonData>.Instance.UIContent(7018),
                                   (m_mainMech.m_iSkillLV + skillAddLV), mainMechSkillMaxLV);
                            m_lblAfterSkillValue.text = sBuilder.ToString();
                            sBuilder = null;

                            m_lblSkillLevelUpRateLabel.text = CDaemon<CommonData>.Instance.UIContent(7009);
                            // The activity tip appears only while ActivitySkillUpRate is positive;
                            // otherwise it is cleared.
                            if (CDaemon<GameApp>.Instance.ActivitySkillUpRate <= 0)
                            {
                                   m_lblActivityTip.text = string.Empty;
                            }
                            else
                            {
                                   m_lblActivityTip.text = CDaemon<CommonData>.Instance.UIContent(7024);
                            }
                            m_lblSkillLevelUpRateValue.text = CDaemon<CommonData>.Instance.UIContent(7026);
                     }
                     else
                     {
                            sBuilder = new System.Text.StringBuilder();
                            sBuilder.AppendFormat(CDaemon<CommonData>.Instance.UIContent(7006), mainMechSkillName);
                            m_lblAfterSkillLabel.text = sBuilder.ToString();
                            sBuilder = null;

                            sBuilder = new System.Text.StringBuilder();
                            sBuilder.AppendFormat(CDaemon<CommonData>.Instance.UIContent(7018),
                                   (m_mainMech.m_iSkillLV + skillAddLV), mainMechSkillMaxLV);
                            m_lblAfterSkillValue.text = sBuilder.ToString();
                            sBuilder = null;

                            m_lblSkillLevelUpRateLabel.text = CDaemon<CommonData>.Instance.UIContent(7009);
                            if (CDaemon<GameApp>.Instance.ActivitySkillUpRate <= 0)
                            {
                                   m_lblActivityTip.text = string.Empty;
                            }
                            else
                            {
                                   m_lblActivityTip.text = CDaemon<CommonData>.Instance.UIContent(7024);
                            }
                            m_lblSkillLevelUpRateValue.text = CDaemon<CommonData>.Instance.UIContent(7027);
                     }
              }
              else
              {
                     sBuilder = new System.Text.StringBuilder();
                     sBuilder.AppendFormat(CDaemon<CommonData>.Instance.UIContent(7006), mainMechSkillName);
                     m_lblAfterSkillLabel.text = sBuilder.ToString();
                     sBuilder = null;

                     sBuilder = new System.Text.StringBuilder();
                     sBuilder.AppendFormat(CDaemon<CommonData>.Instance.UIContent(7018),
                            (m_mainMech.m_iSkillLV + skillAddLV), mainMechSkillMaxLV);
                     m_lblAfterSkillValue.text = sBuilder.ToString();
                     sBuilder = null;

                     m_lblSkillLevelUpRateLabel.text = CDaemon<CommonData>.Instance.UIContent(7009);
                     if (CDaemon<GameApp>.Instance.ActivitySkillUpRate <= 0)
                     {
                            m_lblActivityTip.text = string.Empty;
                     }
                     else
                     {
                            m_lblActivityTip.text = CDaemon<CommonData>.Instance.UIContent(7024);
                     }
                     m_lblSkillLevelUpRateValue.text = CDaemon<CommonData>.Instance.UIContent(7027);
              }

              // ボタン
              m_lblCancel.text = CDaemon<CommonData>.Instance.UIContent(5024);
              m_lblOK.text = CDaemon<CommonData>.Instance.UIContent(5025);

              // 必要な情報を処理した後、ForceClickを行う
              if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
              {
                     CDaemon<GameApp>.Instance.GetNewGuide().AddListener(this);
              }
       }

       /// <summary>
       /// The m_instance check makes this run once: the handler fires, the instance is queued for
       /// destruction and the Cancel outcome is stored. Unity's Destroy is deferred to the end of
       /// the frame, so setting m_dialogProcess afterwards is still in time for OnDestroy, which
       /// then sends OnBackToMain to the parent.
       /// </summary>
       private void OnCancel()
       {
              if (m_instance != null)
              {
                     if (closeEventHandler != null)
                     {
                            closeEventHandler();
                     }

                     GameObject.Destroy(m_instance);
                     m_instance = null;
                     m_dialogProcess = DialogProcess.Cancel;
              }
       }

       /// <summary>
       /// The player data is refreshed before the silver is compared with m_iCost. With enough
       /// silver the dialog closes with the OK outcome, and OnDestroy then sends OnAnimation with
       /// this component, from which GetMaterialExp can be read. Otherwise a message box with text
       /// 7011 opens and the dialog stays open. The guide cleanup at the end runs in both cases.
       /// </summary>
       private void OnOK()
       {
              CMainPlayer mainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();

              mainPlayer.UpdateData(null);
              if (mainPlayer.Silver >= m_iCost)
              {
                     if (m_instance != null)
                     {
                            if (closeEventHandler != null)
                            {
                                   closeEventHandler();
                            }

                            Destroy(m_instance);
                            m_instance = null;
                            m_dialogProcess = DialogProcess.OK;
                     }
              }
              else
              {
                     // The message box is opened with this dialog's object as owner and an OK
                     // button only. If OpenWindow returns null, the method returns early and the
                     // guide cleanup below is skipped.
                     GameObject goMessageBox = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UICommon/UIMessageBox", gameObject,
                            CUITool.WindowType.WT_MESSAGEBOX, Vector2.zero, Vector3.one);
                     if (goMessageBox == null)
                     {
                            return;
                     }
                     CUIMessageBox messageBox = goMessageBox.GetComponent<CUIMessageBox>();
                     if (messageBox != null)
                     {
                            messageBox.Init(gameObject, goMessageBox, (int)CUIMessageBox.MessageBoxButton.MBB_OK);
                            messageBox.Message = CDaemon<CommonData>.Instance.UIContent(7011);
                     }
              }

              if (CDaemon<GameApp>.Instance.GetNewGuide() != null && m_goArrowSFX != null)
              {
                     // The arrow's parent is the first component ForceClick moved to
                     // ModalColliderZOrder - 1. Its collider's center z is set to -0.75, and the
                     // other components ForceClick moved keep their changed z.
                     BoxCollider objCollider = m_goArrowSFX.gameObject.transform.parent.GetComponent<BoxCollider>();
                     objCollider.center = new Vector3(objCollider.center.x, objCollider.center.y, -0.75f);

                     // DestroyImmediate removes the arrow and the modal collider at once, so the
                     // screen accepts input again in the same frame.
                     DestroyImmediate(m_goArrowSFX);
                     m_goArrowSFX = null;
                     DestroyForceClickModalCollider();
              }
       }

       /// <summary>
       /// Reset rewinds the tween before it plays forward, so it starts from its beginning each
       /// time this is called.
       /// </summary>
       private void OnCloseAnimation()
       {
              m_tweenScale.enabled = true;
              m_tweenScale.Reset();
              m_tweenScale.Play(true);
       }

       /// <summary>
       /// Same close pattern as OnCancel, but it records Close, so the parent receives OnClose.
       /// </summary>
       private void OnCloseTweeningEnd()
       {
              if (m_instance != null)
              {
                     if (closeEventHandler != null)
                     {
                            closeEventHandler();
                     }

                     GameObject.Destroy(m_instance);
                     m_instance = null;
                     m_dialogProcess = DialogProcess.Close;
              }
       }

       /// <summary>
       /// Destroys each material widget entry tracked in OnPlayerUpdate, then tells the parent how
       /// the dialog ended. With None no message is sent, and DontRequireReceiver keeps a parent
       /// without the handler from raising an error. The guide removal is wrapped in a try with an
       /// empty catch, so a failure there does not stop the final MRelease call.
       /// </summary>
       private void OnDestroy()
       {
              for (int i = 0; i < m_uiMaterialMechList.Count; i++)
              {
                     GameObject.Destroy(m_uiMaterialMechList[i]);
                     m_uiMaterialMechList[i] = null;
              }
              m_uiMaterialMechList.Clear();
              m_uiMaterialMechList = null;

              switch (m_dialogProcess)
              {
              case DialogProcess.Close:
                     m_parent.SendMessage("OnClose", SendMessageOptions.DontRequireReceiver);
                     break;
              case DialogProcess.Cancel:
                     m_parent.SendMessage("OnBackToMain", SendMessageOptions.DontRequireReceiver);
                     break;
              case DialogProcess.OK:
                     m_parent.SendMessage("OnAnimation", this, SendMessageOptions.DontRequireReceiver);
                     break;
              }

              if (m_materialMechList != null)
              {
                     for (int i = 0; i < m_materialMechList.Count; i++)
                     {
                            m_materialMechList[i] = null;
                     }
                     m_materialMechList.Clear();
                     m_materialMechList = null;
              }

              try
              {
                     if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
                     {
                            CDaemon<GameApp>.Instance.GetNewGuide().RemoveListener(this);
                     }
              }
              catch
              {

              }

              MRelease.ClearAllObjectPoint(this);
       }

       /// <summary>
       /// The total material exp, including the element bonus; it is 0 when the main card was
       /// already at max level. It is only meaningful after Start has run.
       /// </summary>
       public int GetMaterialExp
       {
              get
              {
                     return m_iMaterialExp;
              }
       }

       /// <summary>
       /// The fixed name this dialog reports as a guide listener.
       /// </summary>
       public string GetInterfaceName()
       {
              return "CUIMechMergeConfirm";
       }

       public GameObject GetGameObject()
       {
              return gameObject;
       }

       /// <summary>
       /// Empty guide hooks: this dialog does nothing before or after AVG playback, or on EnableUI.
       /// </summary>
       public void BeforePlayAVG()
       {

       }

       public void AfterPlayAVG()
       {

       }

       public void EnableUI(int iUIID)
       {

       }

       /// <summary>
       /// An empty list returns at once without adding the modal. Otherwise a modal collider goes
       /// on "0Background", and each named child's BoxCollider is moved to z ModalColliderZOrder -
       /// 1, one unit apart from the modal's z. Names that are not found are skipped, but a found
       /// child without a BoxCollider makes the center assignment throw. The arrow goes only on the
       /// first name; if that one is missing, the method returns before the arrow and before any
       /// click handlers are hooked.
       /// </summary>
       public void ForceClick(List<string> lstUIComponentName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize, TriggerClickHandler triggerHandler, HookClickHandler hookHandler)
       {
              if (lstUIComponentName.Count == 0)
              {
                     return;
              }

              GameObject solidify = null;

              // Solidify Background
              GameObject background = gameObject.transform.Find("0Background").gameObject;
              CreateForceClickModalCollider(background);

              // Solidify UI
              for (int i = 0; i < lstUIComponentName.Count; i++)
              {
                     Transform uiTransform = gameObject.transform.Find(lstUIComponentName[i]);
                     if (uiTransform != null)
                     {
                            solidify = uiTransform.gameObject;
                            BoxCollider uiCollider = solidify.GetComponent<BoxCollider>();
                            uiCollider.center = new Vector3(uiCollider.center.x, uiCollider.center.y, ModalColliderZOrder - 1);
                     }
              }

              // Arrow
              Transform firstTransform = gameObject.transform.Find(lstUIComponentName[0]);
              solidify = firstTransform != null ? firstTransform.gameObject : null;
              if (solidify == null)
              {
                     return;
              }

              // ArrowにSFXを追加
              GameObject arrow = Assets.Load<GameObject>("SFX/arrow_UI");
              if (arrow)
              {
                     m_goArrowSFX = GameObject.Instantiate(arrow) as GameObject;
                     if (m_goArrowSFX != null)
                     {
                            m_goArrowSFX.transform.parent = solidify.transform;
                            m_goArrowSFX.transform.localPosition = arrowPosition;
                            m_goArrowSFX.transform.localRotation = Quaternion.Euler(arrowRotation);
                            m_goArrowSFX.transform.localScale = arrowSize;
                     }
              }

              // ボタン陷阱
              for (int i = 0; i < lstUIComponentName.Count; i++)
              {
                     Transform uiTransform = gameObject.transform.Find(lstUIComponentName[i]);
                     if (uiTransform != null)
                     {
                            solidify = uiTransform.gameObject;
                            UIButtonMessage[] components = solidify.GetComponents<UIButtonMessage>();
                            foreach (UIButtonMessage component in components)
                            {
                                   if (component.trigger == UIButtonMessage.Trigger.OnClick)
                                   {
                                          component.triggerClickHandler = triggerHandler;
                                          component.hookClickHandler = hookHandler;
                                          break;
                                   }
                            }
                     }
              }
       }

       public void AddPrefab(List<string> lstUIComponentName, string prefabName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize)
       {
              // 何も行われていない
       }

       /// <summary>
       /// The collider is created once. Later calls keep the existing one, even if a different
       /// object is passed. Its size is 1366 × 768 × 0 and its center z is ModalColliderZOrder.
       /// </summary>
       private void CreateForceClickModalCollider(GameObject obj)
       {
              if (m_modalForceClickCollider == null)
              {
                     m_modalForceClickCollider = obj.AddComponent<BoxCollider>();
                     m_modalForceClickCollider.size = new Vector3(1366.0f, 768.0f, 0.0f);
                     m_modalForceClickCollider.center = new Vector3(0, 0, ModalColliderZOrder);
              }
       }

       /// <summary>
       /// DestroyImmediate removes the collider right away rather than at the end of the frame, and
       /// the field is cleared so a later ForceClick can create a new one.
       /// </summary>
       private void DestroyForceClickModalCollider()
       {
              if (m_modalForceClickCollider != null)
              {
                     DestroyImmediate(m_modalForceClickCollider);
                     m_modalForceClickCollider = null;
              }
       }

       // EVENT
       public delegate void CloseEventHandler();
       /// <summary>
       /// Optional callback. Each close path invokes it once, just before destroying the instance.
       /// </summary>
       public CUIMechMergeConfirm.CloseEventHandler closeEventHandler;

       // COMPONENT FIELD
       private GameObject m_parent;
       /// <summary>
       /// Non-null while the dialog is open. Each close path sets it to null, which stops a second
       /// close from running.
       /// </summary>
       private GameObject m_instance;

       // PRIVATE FIELD
       private TweenScale m_tweenScale;

       private Transform m_tfMaterialMech;
       private CUIBigCardItem m_uiMainMech;
       private List<CUICardItem> m_uiMaterialMechList;
       private UILabel m_lblAfterLVLabel;
       private UILabel m_lblAfterLVOldValue;
       private UILabel m_lblAfterLVNewValue;
       private UILabel m_lblAfterATKLabel;
       private UILabel m_lblAfterATKValue;
       private UILabel m_lblAfterATKOffset;
       private UILabel m_lblAfterHPLabel;
       private UILabel m_lblAfterHPValue;
       private UILabel m_lblAfterHPOffset;
       private UILabel m_lblAfterSkillLabel;
       private UILabel m_lblAfterSkillValue;
       private UILabel m_lblCost;
       private UILabel m_lblGetExpLabel;
       private UILabel m_lblGetExpValue;
       private UILabel m_lblSkillLevelUpRateLabel;
       private UILabel m_lblSkillLevelUpRateValue;
       private UILabel m_lblMoneyLabel;
       private UILabel m_lblMoneyValue;
       private UILabel m_lblCancel;
       private UILabel m_lblOK;
       private UILabel m_lblLVMaxTip;
       private UILabel m_lblActivityTip;

       private GameObject m_goExp;
       private GameObject m_goNowExp;
       private GameObject m_goGetExp;

       private CCardData m_mainMech;
       private List<CCardData> m_materialMechList;
       /// <summary>
       /// Records how the dialog was closed. None means no close path ran, and OnDestroy then sends
       /// nothing to the parent.
       /// </summary>
       private enum DialogProcess
       {
              None,
              Close,
              Cancel,
              OK
       };
       private DialogProcess m_dialogProcess;

       /// <summary>
       /// The level the main card is predicted to reach, capped at the card's max level.
       /// </summary>
       private int m_iMainMechAfterLV;
       /// <summary>
       /// The exp threshold at the main card's current level, which is both the first level-up cost
       /// and the experience bar's denominator.
       /// </summary>
       private int m_iMainMechExp;
       private int m_iMaterialExp;
       /// <summary>
       /// The silver needed for this merge, compared with the refreshed balance in OnOK.
       /// </summary>
       private int m_iCost;

       // Force Click Held
       private const int ModalColliderZOrder = -10;
       /// <summary>
       /// The full-screen collider added by ForceClick and removed in OnOK.
       /// </summary>
       private BoxCollider m_modalForceClickCollider;
       /// <summary>
       /// The guide arrow instance. OnOK does its guide cleanup only while this is set.
       /// </summary>
       private GameObject m_goArrowSFX;
};
