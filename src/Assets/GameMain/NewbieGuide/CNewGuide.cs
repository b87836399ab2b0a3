/*
 * Runs a scripted tutorial as a per-frame state machine. Its position is a guide ID, a step index
 * in that guide's step list, and a sub-index in the step's action list, all read from CommonData
 * tables. Each Update takes the current step and performs the first kind of action that step has
 * set: play an AVG dialogue, enable UI, force a click, wait, jump, and so on. These actions go
 * through listeners that registered by interface name. Messages given to OnEvent are queued for
 * the steps that wait on them. While a dialogue or forced click is pending, m_bRunGuide holds
 * Update still until the AVG callback or OnForceClick moves the position on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CNewGuide : MonoBehaviour {
	/// <summary>
	/// Each flag is a distinct bit, from 1&lt;&lt;0 to 1&lt;&lt;15, so several screens can be
	/// combined into one mask with | and tested with &amp;.
	/// </summary>
	public const int ID_WORLDMAP_UI = 1 << 0;
	public const int ID_GARAGE_UI = 1 << 1;
	public const int ID_REWARD_UI = 1 << 2;
	public const int ID_MISSION_UI = 1 << 3;
	public const int ID_BACKPACK_UI = 1 << 4;
	public const int ID_GACHA_UI = 1 << 5;
	public const int ID_COMMUNITY_UI = 1 << 6;
	public const int ID_MAIL_UI = 1 << 7;
	public const int ID_SETTING_UI = 1 << 8;
	public const int ID_SHOPPINGMALL_UI = 1 << 9;
	public const int ID_GROUP_UI = 1 << 10;
	public const int ID_TEAM_UI = 1 << 11;
	public const int ID_MECHMERGE_UI = 1 << 12;
	public const int ID_MECHLEVELUP_UI = 1 << 13;
	public const int ID_ACTIVITY_UI = 1 << 14;
	public const int ID_FACEBOOK_UI = 1 << 15;

	public CMainMenuController m_mainMenuController;

	/// <summary>
	/// Keyed by the name from GetInterfaceName, which is how table rows name their listener. A step
	/// whose listener is absent changes nothing and is retried on the next frame.
	/// </summary>
	private Dictionary<string, INewGuideListener> m_listenerMap;
	/// <summary>
	/// Holds boxed NewGuideMessage values in arrival order. AVG, wait and goto steps each dequeue
	/// at most one per frame.
	/// </summary>
	private Queue m_msgQueue;

	/// <summary>
	/// A value of -1 means idle, and an ID missing from the guide table also leaves Update doing
	/// nothing. Guides advance by ++, so the sequence runs through consecutive IDs.
	/// </summary>
	private int m_iGuideID;
	private int m_iStep;
	/// <summary>
	/// Index into the current step's AVG, EnableUI, ForceClick or Prefab list. It stays 0 for steps
	/// that have no list, and the goto-return checks rely on that.
	/// </summary>
	private int m_iNextLevelStep;
	/// <summary>
	/// After-action of the AVG that is playing, read by its completion callback.
	/// </summary>
	private NewGuideMessage m_playAVGAfterAction;
	/// <summary>
	/// True while an AVG or a forced click is pending; Update returns at once until it is cleared.
	/// </summary>
	private bool m_bRunGuide;
	/// <summary>
	/// Seconds left in a delay step. A value of 0 means no countdown has started, so the next delay
	/// step loads its own duration.
	/// </summary>
	private float m_fDelay;
	/// <summary>
	/// Set by a goto step. After a later step advance in the AVG, EnableUI, ForceClick, delay,
	/// level, wait or prefab paths, if the sub-index is back at 0, the position jumps to the stored
	/// return guide and step and these fields reset.
	/// </summary>
	private bool m_bGoto;
	private int m_iGotoReturnGuideID;
	private int m_iGotoReturnStep;
	/// <summary>
	/// Listener of the AVG in progress, used by the callback for AfterPlayAVG.
	/// </summary>
	private INewGuideListener m_listener;
	/// <summary>
	/// Last sender reported to OnCheckTrigger; starts null.
	/// </summary>
	private GameObject m_goTriggerSender;

	void Awake()
	{
		m_listenerMap = new Dictionary<string, INewGuideListener>();
		m_msgQueue = new Queue();

		// Keeps Update idle until Begin or an NGM_CONTINUE message sets a guide.
		m_iGuideID = -1;
		m_iStep = 0;
		m_iNextLevelStep = 0;
		m_playAVGAfterAction = NewGuideMessage.NGM_NULL;
		m_bRunGuide = false;
		m_fDelay = 0f;
		m_bGoto = false;
		m_iGotoReturnGuideID = -1;
		m_iGotoReturnStep = 0;
		m_listener = null;
	}

	/// <summary>
	/// Step and sub-index keep their current values, which are 0 after Awake.
	/// </summary>
	public void Begin()
	{
		m_iGuideID = 1;
	}

	void Update()
	{
		if(m_iGuideID < 0)
		{
			return;
		}

		// 執行行動中
		if(m_bRunGuide)
		{
			return;
		}

		// An ID not in the table, such as one past the last guide, leaves all state unchanged
		// every frame.
		if(CDaemon<CommonData>.Instance.m_pNewGuideTable.m_mapEntry.ContainsKey(m_iGuideID))
		{
			//action
			List<Func> stepList = CDaemon<CommonData>.Instance.m_pNewGuideTable.m_mapEntry[m_iGuideID].m_stepList;
			// The branches are tested in this order and only the first field that is set runs. A
			// step with none of them set never advances.
			if(stepList[m_iStep].m_iPlayAVGID > 0)
			{
				// 找不到AVG
				if(!CDaemon<CommonData>.Instance.m_pNewGuidePlayAVGTable.m_mapEntry.ContainsKey(stepList[m_iStep].m_iPlayAVGID))
				{
					return;
				}

				// 檢查有不符合的訊息進入, 有則 Dequeue
				NewGuideMessage inMessage = NewGuideMessage.NGM_NULL;
				// One message is taken per frame even if it does not match, so a non-matching
				// message is dropped. With an empty queue the input is NGM_NULL, which matches
				// entries whose trigger is NGM_NULL, so those play at once.
				if(m_msgQueue.Count > 0)
				{
					inMessage = (NewGuideMessage)m_msgQueue.Dequeue();
				}
				List<CAVG> avgList = CDaemon<CommonData>.Instance.m_pNewGuidePlayAVGTable.m_mapEntry[stepList[m_iStep].m_iPlayAVGID].m_avgList;
				// Both a matching trigger and a registered listener are needed; otherwise nothing
				// changes and the check repeats next frame.
				if(avgList[m_iNextLevelStep].m_triggerEvent == inMessage 
					&& m_listenerMap.ContainsKey(avgList[m_iNextLevelStep].m_sInterfaceName))
				{
					// 執行行動中
					m_bRunGuide = true;

					// 取得 INewGuideListener 的物件
					m_listener = m_listenerMap[avgList[m_iNextLevelStep].m_sInterfaceName];

					m_playAVGAfterAction = avgList[m_iNextLevelStep].m_afterAction;

					// 呼叫該物件進入本次AVG所需做的事
					m_listener.BeforePlayAVG();
					// The callback fires when the dialogue ends. It uses the captured avgList and
					// stepList and carries overflow from sub-index to step to guide. Example: with
					// 2 AVG entries and 3 steps, finishing entry 1 of step 2 gives sub-index 0,
					// step 0 of the next guide ID.
					UIAVGDialoggerControl.ShowAVG(m_listener.GetGameObject(), avgList[m_iNextLevelStep].m_iEventID, 
						delegate(UIAVGDialoggerControl sender, object parameter)
						{
							m_iNextLevelStep ++;
							if(m_iNextLevelStep >= avgList.Count)
							{
								m_iNextLevelStep = 0;
								m_iStep ++;
								if(m_iStep >= stepList.Count)
								{
									m_iStep = 0;
									m_iGuideID ++;
								}
							}
							// Runs before the after-action, so AfterPlayAVG or the scene load sees
							// the restored position.
							if(m_bGoto && m_iNextLevelStep == 0)
							{
								m_bGoto = false;
								m_iGuideID = m_iGotoReturnGuideID;
								m_iStep = m_iGotoReturnStep;
								m_iNextLevelStep = 0;
								m_iGotoReturnGuideID = -1;
								m_iGotoReturnStep = 0;
							}

							// AVG後要進入新手引導或者離開
							if(m_playAVGAfterAction == NewGuideMessage.NGM_TO_MAIN_MENU)
							{
								CDaemon<CommonData>.Instance.LoadScene("MainMenu");
							}
							else if(m_playAVGAfterAction == NewGuideMessage.NGM_AFTER_PLAYAVG)
							{		
								// 呼叫該物件做後續處理
								m_listener.AfterPlayAVG();
							}

							// 執行行動結束
							m_bRunGuide = false;
						}
					);
				}
			}
			else if(stepList[m_iStep].m_iEnableUIID > 0)
			{
				// 找不到EnableUI
				if(!CDaemon<CommonData>.Instance.m_pNewGuideEnableUITable.m_mapEntry.ContainsKey(stepList[m_iStep].m_iEnableUIID))
				{
					return;
				}

				List<CEnableUI> lstEnableUI = CDaemon<CommonData>.Instance.m_pNewGuideEnableUITable.m_mapEntry[stepList[m_iStep].m_iEnableUIID].m_enableUIList;
				if(m_listenerMap.ContainsKey(lstEnableUI[m_iNextLevelStep].m_sInterfaceName))
				{
					// 取得 INewGuideListener 的物件
					INewGuideListener listener = m_listenerMap[lstEnableUI[m_iNextLevelStep].m_sInterfaceName];
					if(listener != null)
					{
						// 呼叫該物件進入本次EnableUI所需做的事
						listener.EnableUI(lstEnableUI[m_iNextLevelStep].m_iUIID);

						// One entry is handled per frame, so a list of n entries takes n frames.
						m_iNextLevelStep ++;
						if(m_iNextLevelStep >= lstEnableUI.Count)
						{
							m_iNextLevelStep = 0;
							m_iStep ++;
							if(m_iStep >= stepList.Count)
							{
								m_iStep = 0;
								m_iGuideID ++;
							}
						}
						if(m_bGoto && m_iNextLevelStep == 0)
						{
							m_bGoto = false;
							m_iGuideID = m_iGotoReturnGuideID;
							m_iStep = m_iGotoReturnStep;
							m_iNextLevelStep = 0;
							m_iGotoReturnGuideID = -1;
							m_iGotoReturnStep = 0;
						}
					}
				}
			}
			else if(stepList[m_iStep].m_iForceClickID > 0)
			{
				// 找不到ForceClickID
				if(!CDaemon<CommonData>.Instance.m_pNewGuideForceClickTable.m_mapEntry.ContainsKey(stepList[m_iStep].m_iForceClickID))
				{
					return;
				}

				List<CForceUI> lstForce = CDaemon<CommonData>.Instance.m_pNewGuideForceClickTable.m_mapEntry[stepList[m_iStep].m_iForceClickID].m_forceList;
				if(m_listenerMap.ContainsKey(lstForce[m_iNextLevelStep].m_sInterfaceName))
				{
					// 取得 INewGuideListener 的物件
					INewGuideListener listener = m_listenerMap[lstForce[m_iNextLevelStep].m_sInterfaceName];
					if(listener != null)
					{
						// 執行行動中
						m_bRunGuide = true;

						// A UIRoot with manualHeight 640 uses the 640 arrow position. Any other
						// height, or no root found under either name, uses the 768 position.
						Vector3 v3ArrowPosition = Vector3.zero;
						GameObject goUIRoot = GameObject.Find("UI Root (2D)");
						if(goUIRoot == null)
						{
							goUIRoot = GameObject.Find("UI_Root(2D)");
						}
						if(goUIRoot != null)
						{
							UIRoot uiRoot = goUIRoot.GetComponent<UIRoot>();
							if(uiRoot.manualHeight == 640)
							{
								v3ArrowPosition = lstForce[m_iNextLevelStep].m_v3ArrowPosition640;
							}
							else
							{
								v3ArrowPosition = lstForce[m_iNextLevelStep].m_v3ArrowPosition768;
							}
						}
						else
						{
							v3ArrowPosition = lstForce[m_iNextLevelStep].m_v3ArrowPosition768;
						}


						// 呼叫該物件進入本次Force所需做的事
						if(!lstForce[m_iNextLevelStep].m_bForce)
						{
							// Not forced: no completion callback is passed and OnForceClick runs
							// right away, so the pointer is shown and the position advances at
							// once. A non-reentrant entry passes OnCheckTrigger to the listener; a
							// reentrant one passes null.
							if(!lstForce[m_iNextLevelStep].m_bReentrant)
							{
								listener.ForceClick(lstForce[m_iNextLevelStep].m_lstUIComponent,
									v3ArrowPosition, 
									lstForce[m_iNextLevelStep].m_v3ArrowRotation, 
									lstForce[m_iNextLevelStep].m_v3ArrowSize, 
									OnCheckTrigger,
									null
								);
							}
							else
							{
								listener.ForceClick(lstForce[m_iNextLevelStep].m_lstUIComponent,
									v3ArrowPosition, 
									lstForce[m_iNextLevelStep].m_v3ArrowRotation, 
									lstForce[m_iNextLevelStep].m_v3ArrowSize, 
									null,
									null
								);
							}

							OnForceClick();
						}
						else
						{
							// Forced: OnForceClick is the completion callback, so m_bRunGuide
							// stays set and the guide waits until the listener invokes it.
							if(!lstForce[m_iNextLevelStep].m_bReentrant)
							{
								listener.ForceClick(lstForce[m_iNextLevelStep].m_lstUIComponent,
									v3ArrowPosition, 
									lstForce[m_iNextLevelStep].m_v3ArrowRotation, 
									lstForce[m_iNextLevelStep].m_v3ArrowSize, 
									OnCheckTrigger,
									OnForceClick
								);
							}
							else
							{
								listener.ForceClick(lstForce[m_iNextLevelStep].m_lstUIComponent,
									v3ArrowPosition, 
									lstForce[m_iNextLevelStep].m_v3ArrowRotation, 
									lstForce[m_iNextLevelStep].m_v3ArrowSize, 
									null,
									OnForceClick
								);
							}
						}

					}
				}
			}
			else if(stepList[m_iStep].m_delay != null)
			{
				// A zero value marks a fresh step. Example: 1.5 s at about 60 fps counts down over
				// roughly 90 frames.
				if(m_fDelay == 0)
				{
					m_fDelay = stepList[m_iStep].m_delay.m_fDelaySec;
				}

				if(m_fDelay > 0)
				{
					m_fDelay -= Time.deltaTime;
					if(m_fDelay <= 0f)
					{
						// Reset to 0 so the next delay step loads its own duration instead of
						// keeping a leftover negative value.
						m_fDelay = 0;
						m_iStep ++;
						if(m_iStep >= stepList.Count)
						{
							m_iStep = 0;
							m_iGuideID ++;
						}
						if(m_bGoto && m_iNextLevelStep == 0)
						{
							m_bGoto = false;
							m_iGuideID = m_iGotoReturnGuideID;
							m_iStep = m_iGotoReturnStep;
							m_iNextLevelStep = 0;
							m_iGotoReturnGuideID = -1;
							m_iGotoReturnStep = 0;
						}
					}
				}
			}
			else if(stepList[m_iStep].m_level != null)
			{
				// Writes the world and stage into the main player and advances in the same frame
				// without waiting.
				CMainPlayer mainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
				mainPlayer.currentWorldID = stepList[m_iStep].m_level.m_iWorldID;
				mainPlayer.currentStageID = stepList[m_iStep].m_level.m_iStageID;

				m_iStep ++;
				if(m_iStep >= stepList.Count)
				{
					m_iStep = 0;
					m_iGuideID ++;
				}

				if(m_bGoto && m_iNextLevelStep == 0)
				{
					m_bGoto = false;
					m_iGuideID = m_iGotoReturnGuideID;
					m_iStep = m_iGotoReturnStep;
					m_iNextLevelStep = 0;
					m_iGotoReturnGuideID = -1;
					m_iGotoReturnStep = 0;
				}
			}
			else if(stepList[m_iStep].m_waitMsg != NewGuideMessage.NGM_NULL)
			{
				// 檢查有不符合的訊息進入, 有則 Dequeue
				NewGuideMessage inMessage = NewGuideMessage.NGM_NULL;
				// Non-matching messages are dequeued and discarded; only a match advances the
				// step.
				if(m_msgQueue.Count > 0)
				{
					inMessage = (NewGuideMessage)m_msgQueue.Dequeue();
					if(inMessage == stepList[m_iStep].m_waitMsg)
					{
						m_iStep ++;
						if(m_iStep >= stepList.Count)
						{
							m_iStep = 0;
							m_iGuideID ++;
						}
						if(m_bGoto && m_iNextLevelStep == 0)
						{
							m_bGoto = false;
							m_iGuideID = m_iGotoReturnGuideID;
							m_iStep = m_iGotoReturnStep;
							m_iNextLevelStep = 0;
							m_iGotoReturnGuideID = -1;
							m_iGotoReturnStep = 0;
						}
					}
				}
			}
			else if(stepList[m_iStep].m_goto.Count > 0)
			{
				// 檢查有不符合的訊息進入, 有則 Dequeue
				NewGuideMessage inMessage = NewGuideMessage.NGM_NULL;
				if(m_msgQueue.Count > 0)
				{
					inMessage = (NewGuideMessage)m_msgQueue.Dequeue();

					// The first goto entry whose trigger matches wins.
					for(int iSeek=0;iSeek<stepList[m_iStep].m_goto.Count;iSeek++)
					{
						if(inMessage == stepList[m_iStep].m_goto[iSeek].m_triggerMsg)
						{
							m_bGoto = true;
							m_iGuideID = stepList[m_iStep].m_goto[iSeek].m_iGuideID;
							m_iGotoReturnGuideID = stepList[m_iStep].m_goto[iSeek].m_iEndGuideID;
							m_iGotoReturnStep = stepList[m_iStep].m_goto[iSeek].m_iEndIndex;
							// Assigned last because the lines above still index stepList[m_iStep].
							// The local stepList remains the old guide's list. The target guide
							// starts at m_iIndex, and the return point is m_iEndGuideID at
							// m_iEndIndex.
							m_iStep = stepList[m_iStep].m_goto[iSeek].m_iIndex;
							break;
						}
					}
				}
			}
			else if(stepList[m_iStep].m_bEndNewGuide == true)
			{
				// Moves past the current guide, sets the saved progress to -1, notifies the main
				// menu controller if one is set, and asks GameApp to release the guide.
				m_iGuideID ++;
				m_iStep = 0;
				m_iNextLevelStep = 0;

				CMainPlayer mainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
				if(mainPlayer != null)
				{
					mainPlayer.NewGuideID = -1;
				}

				if(m_mainMenuController != null)
				{
					m_mainMenuController.EndNewGuide();
				}

				CDaemon<GameApp>.Instance.ReleaseNewGuide();
			}
			else if(stepList[m_iStep].m_bWriteGuideID == true)
			{
				// With no main player the step does not advance and is retried next frame.
				CMainPlayer mainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
				if(mainPlayer != null)
				{
					// Saves the following guide so NGM_CONTINUE resumes there. Example: in guide 3
					// it saves 4 if guide 4 exists, otherwise -1.
					int newGuideID = m_iGuideID + 1;
					if(CDaemon<CommonData>.Instance.m_pNewGuideTable.m_mapEntry.ContainsKey(newGuideID))
					{
						mainPlayer.NewGuideID = newGuideID;
					}
					else
					{
						mainPlayer.NewGuideID = -1;
					}

					m_iStep ++;
					if(m_iStep >= stepList.Count)
					{
						m_iStep = 0;
						m_iGuideID ++;
					}
				}
			}
			else if(stepList[m_iStep].m_unlimiteGoto != null)
			{
				// Jumps without recording a return point and leaves the goto fields as they are.
				m_iGuideID = stepList[m_iStep].m_unlimiteGoto.m_iGuideID;
				m_iStep = stepList[m_iStep].m_unlimiteGoto.m_iIndex;
				m_iNextLevelStep = 0;
			}
			else if(stepList[m_iStep].m_iPrefabID > 0)
			{
				// 找不到Prefab
				if(!CDaemon<CommonData>.Instance.m_pNewGuidePrefabTable.m_mapEntry.ContainsKey(stepList[m_iStep].m_iPrefabID))
				{
					return;
				}

				List<CPrefabUI> lstPrefab = CDaemon<CommonData>.Instance.m_pNewGuidePrefabTable.m_mapEntry[stepList[m_iStep].m_iPrefabID].m_prefabList;
				// Handles one prefab entry per frame, using the same arrow-position rule as forced
				// clicks.
				if(m_listenerMap.ContainsKey(lstPrefab[m_iNextLevelStep].m_sInterfaceName))
				{
					// 取得 INewGuideListener 的物件
					INewGuideListener listener = m_listenerMap[lstPrefab[m_iNextLevelStep].m_sInterfaceName];
					if(listener != null)
					{
						Vector3 v3ArrowPosition = Vector3.zero;
						GameObject goUIRoot = GameObject.Find("UI Root (2D)");
						if(goUIRoot == null)
						{
							goUIRoot = GameObject.Find("UI_Root(2D)");
						}
						if(goUIRoot != null)
						{
							UIRoot uiRoot = goUIRoot.GetComponent<UIRoot>();
							if(uiRoot.manualHeight == 640)
							{
								v3ArrowPosition = lstPrefab[m_iNextLevelStep].m_v3ArrowPosition640;
							}
							else
							{
								v3ArrowPosition = lstPrefab[m_iNextLevelStep].m_v3ArrowPosition768;
							}
						}
						else
						{
							v3ArrowPosition = lstPrefab[m_iNextLevelStep].m_v3ArrowPosition768;
						}


						listener.AddPrefab(lstPrefab[m_iNextLevelStep].m_lstUIComponent, 
							lstPrefab[m_iNextLevelStep].m_sPrefabName,
							v3ArrowPosition, 
							lstPrefab[m_iNextLevelStep].m_v3ArrowRotation, 
							lstPrefab[m_iNextLevelStep].m_v3ArrowSize
						);

						m_iNextLevelStep ++;
						if(m_iNextLevelStep >= lstPrefab.Count)
						{
							m_iNextLevelStep = 0;
							m_iStep ++;
							if(m_iStep >= stepList.Count)
							{
								m_iStep = 0;
								m_iGuideID ++;
							}
						}
						if(m_bGoto && m_iNextLevelStep == 0)
						{
							m_bGoto = false;
							m_iGuideID = m_iGotoReturnGuideID;
							m_iStep = m_iGotoReturnStep;
							m_iNextLevelStep = 0;
							m_iGotoReturnGuideID = -1;
							m_iGotoReturnStep = 0;
						}
					}
				}
			}
		}
	}

	public void AddListener(INewGuideListener listener)
	{
		// A duplicate name is ignored and the first listener is kept.
		if(m_listenerMap.ContainsKey(listener.GetInterfaceName()))
		{
			return;
		}
		m_listenerMap.Add(listener.GetInterfaceName(), listener);
	}

	public void RemoveListener(INewGuideListener listener)
	{
		// Removes whichever object is registered under that name, even if it is not this listener.
		if(m_listenerMap.ContainsKey(listener.GetInterfaceName()))
		{
			m_listenerMap.Remove(listener.GetInterfaceName());
		}
	}

	public int GuideID
	{
		get { return m_iGuideID; }
	}

	public int Step
	{
		get { return m_iStep; }
	}

	/// <summary>
	/// NGM_CONTINUE restarts from the guide saved on the main player, at step 0, leaving
	/// m_bRunGuide and the goto fields unchanged. Every other message is queued for Update.
	/// </summary>
	private void OnEvent(NewGuideMessage msg)
	{
		if(msg == NewGuideMessage.NGM_CONTINUE)
		{
			CMainPlayer mainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
			m_iStep = 0;
			m_iNextLevelStep = 0;
			m_iGuideID = mainPlayer.NewGuideID;
		}
		else
		{
			m_msgQueue.Enqueue(msg);
		}
	}

	/// <summary>
	/// Returns true only when the same sender is reported twice in a row; a new sender is recorded
	/// and gets false. Example: A gives false, A again gives true, B gives false.
	/// </summary>
	private bool OnCheckTrigger(GameObject sender)
	{
		if(sender != m_goTriggerSender)
		{
			m_goTriggerSender = sender;
			return false;
		}
		return true;
	}

	/// <summary>
	/// Clears the run flag and looks up the current step's force list again. It advances sub-index,
	/// step and guide just as the AVG callback does, then does the goto-return check. If the guide
	/// or force-click ID is missing, only the flag reset and the goto check run.
	/// </summary>
	private void OnForceClick()
	{
		m_bRunGuide = false;

		if(CDaemon<CommonData>.Instance.m_pNewGuideTable.m_mapEntry.ContainsKey(m_iGuideID))
		{
			List<Func> stepList = CDaemon<CommonData>.Instance.m_pNewGuideTable.m_mapEntry[m_iGuideID].m_stepList;
			if(CDaemon<CommonData>.Instance.m_pNewGuideForceClickTable.m_mapEntry.ContainsKey(stepList[m_iStep].m_iForceClickID))
			{
				List<CForceUI> lstForce = CDaemon<CommonData>.Instance.m_pNewGuideForceClickTable.m_mapEntry[stepList[m_iStep].m_iForceClickID].m_forceList;

				m_iNextLevelStep ++;
				if(m_iNextLevelStep >= lstForce.Count)
				{
					m_iNextLevelStep = 0;
					m_iStep ++;
					if(m_iStep >= stepList.Count)
					{
						m_iStep = 0;
						m_iGuideID ++;
					}
				}
			}
		}

		if(m_bGoto && m_iNextLevelStep == 0)
		{
			m_bGoto = false;
			m_iGuideID = m_iGotoReturnGuideID;
			m_iStep = m_iGotoReturnStep;
			m_iNextLevelStep = 0;
			m_iGotoReturnGuideID = -1;
			m_iGotoReturnStep = 0;
		}
	}

	/// <summary>
	/// Empties and drops both collections when the object is destroyed.
	/// </summary>
	void OnDestroy()
	{
		m_listenerMap.Clear();
		m_listenerMap = null;

		m_msgQueue.Clear();
		m_msgQueue = null;
	}
}
