/*
 * Fills one row of an NGUI friend list with player and robot data. Its properties write values
 * into labels and sprites, and some of them also keep a backing field. On Start it asks the web
 * service for the contact state and adds a matching friend button. It also makes the robot quality
 * sprite open a character attribute panel and registers the row with the new-guide system. During
 * a guided step, ForceClick raises a screen-sized modal collider and brings the named sibling
 * controls in front of it, and OnReleaseNewGuide tears that setup down again.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIFriendSlot : MonoBehaviour, INewGuideListener
{
    /// <summary>
    /// Guided controls get a collider depth of ModalColliderZOrder - 1, which is -11, one step in
    /// front of the modal collider at -10; OnReleaseNewGuide later puts the control back at -0.75.
    /// </summary>
    private const int ModalColliderZOrder = -10;
    
    // Component
	[SerializeField]
	private UILabel uiPlayerName;
    [SerializeField]
    private UILabel uiPlayerLevel;

    [SerializeField]
    private UITexture uiRobotIcon;
    [SerializeField]
    private UISprite uiRobotType;
	[SerializeField]
    private UISprite uiRobotJob;
    [SerializeField]
    private UISprite uiRobotQuality;
    [SerializeField]
    private UILabel uiRobotName;
    [SerializeField]
    private UILabel uiRobotLevel;
    [SerializeField]
    private UILabel uiRobotSkill;
    [SerializeField]
    private UILabel uiSkillLevel;

    [SerializeField]
    private UILabel uiRelation;
    [SerializeField]
    private UILabel uiReward;

    public UIPilotSlot	uiRobotPilot;
    
    public int			playerID;
    public int			robotInfoID;

    [SerializeField]
    private int m_iRobotType;
    [SerializeField]
    private int m_iRobotQuality;
    [SerializeField]
    private int m_iRobotLevel;
    private string m_sRobotJob = string.Empty;

    [SerializeField]
    private int m_iRewardValue;
    [SerializeField]
    private bool m_bIsFriend;
	
	/// <summary>
	/// ForceClick creates both of these and OnReleaseNewGuide removes them. The collider sits on
	/// the slot's grandparent, not on this object.
	/// </summary>
	BoxCollider m_modalCollider;
	GameObject m_goArrowSFX;
    
    public string playerName
    {
        get { return uiPlayerName ? uiPlayerName.text : string.Empty; }
        set { if (uiPlayerName) uiPlayerName.text = value; }
    }
    public int playerLevel
    {
        // int.Parse throws a FormatException if the label holds anything but an integer, such as
        // empty text.
        get { return uiPlayerLevel ? int.Parse(uiPlayerLevel.text) : 0; }
        set { if (uiPlayerLevel) uiPlayerLevel.text = value.ToString(); }
    }

    public string robotIcon
    {
        get { return uiRobotIcon && uiRobotIcon.mainTexture ? uiRobotIcon.mainTexture.name : string.Empty; }
        set
        {
            if (uiRobotIcon != null)
            {
                // The scale is captured now so the load callback can put it back once the icon
                // texture has arrived.
                Vector3 scale = uiRobotIcon.transform.localScale;
                UIIconTextureLoader loader = uiRobotIcon.GetComponent<UIIconTextureLoader>();
                if (loader == null)
                {
                    loader = uiRobotIcon.gameObject.AddComponent<UIIconTextureLoader>();
                }
                if (loader != null)
                {
                	// The callback is assigned before the ID so that it is already in place if
                	// setting the ID starts the load.
                	loader.OnIconLoaded = (_ => uiRobotIcon.transform.localScale = scale);
                	loader.UIIconID = value;
                }
            }
        }
    }
    public int robotType
    {
        get { return m_iRobotType; }
        set
		{ 
			if (uiRobotType != null) 
			{
				uiRobotType.gameObject.SetActive(true);
				// The backing field is only updated when the sprite exists. Values 1 to 3 pick a
				// sprite, and any other value (0, for example) hides it.
				switch(m_iRobotType = value)
				{
				case 1: uiRobotType.spriteName = "M04_p22"; break;
				case 2: uiRobotType.spriteName = "M04_p21"; break;
				case 3: uiRobotType.spriteName = "M04_p20"; break;
				default:
					uiRobotType.gameObject.SetActive(false); break;
				}
		    } 
		}
    }
	public string robotJob
	{
		get { return m_sRobotJob; }
		set
		{ 
		    if (uiRobotJob != null) 
		    { 
		        uiRobotJob.gameObject.SetActive(true);
		    	// The sprite name is the value with "_s" appended, so "x" becomes "x_s".
		    	uiRobotJob.spriteName = value + "_s";
		    } 
		}
	}
    public int robotQuality
    {
        get { return m_iRobotQuality; }
        set
		{ 
		    if (uiRobotQuality != null) 
		    { 
		        uiRobotQuality.gameObject.SetActive(true);
				// Values 1 to 5 map to the five quality sprites, and any other value hides the
				// sprite; as with robotType, the field is untouched if the sprite is missing.
				switch(m_iRobotQuality = value)
				{
				case 1: uiRobotQuality.spriteName = "M04_p32"; break;
				case 2: uiRobotQuality.spriteName = "M04_p33"; break;
				case 3: uiRobotQuality.spriteName = "M04_p34"; break;
				case 4: uiRobotQuality.spriteName = "M04_p35"; break;
				case 5: uiRobotQuality.spriteName = "M04_p36"; break;
				default:
					uiRobotQuality.gameObject.SetActive(false); break;
				}
		    } 
		}
    }
    public string robotName
    {
        get { return uiRobotName ? uiRobotName.text : string.Empty; }
        set { if (uiRobotName) uiRobotName.text = value; }
    }
    public int robotLevel
    {
        get { return m_iRobotLevel; }
        set 
        { 
        	// The level is clamped only when the label exists and robotInfoID is found in the
        	// character table, so robotInfoID must be set first. With a max of 60, setting 75
        	// stores 60 and shows "MAX", setting 60 also shows "MAX", and setting 59 shows "59".
        	m_iRobotLevel = value;
        	if (uiRobotLevel)
        	{
        			// While CommonData is shutting down, the table lookup is skipped and the plain
        			// number is shown.
        			Dictionary<int, CCharacterDataEntry> mapCharacters = CDaemon<CommonData>.isQuitting ? null : CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry;
			        if (mapCharacters != null && mapCharacters.ContainsKey(robotInfoID))
			        {
			            CCharacterDataEntry pCharacter = mapCharacters[robotInfoID];
			            if (m_iRobotLevel >= pCharacter.m_iMaxLevel)
					    {
					    	m_iRobotLevel = pCharacter.m_iMaxLevel;
			            	uiRobotLevel.text = "MAX";
			                return;
			            }
			        }
				uiRobotLevel.text = m_iRobotLevel.ToString();
        	}
        }
    }
    public string robotSkill
    {
        get { return uiRobotSkill ? uiRobotSkill.text : string.Empty; }
        set { if (uiRobotSkill) uiRobotSkill.text = value; }
    }
    public int skillLevel
    {
        get { return uiSkillLevel ? int.Parse(uiSkillLevel.text) : 0; }
        set { if (uiSkillLevel) uiSkillLevel.text = value.ToString(); }
    }

    public bool isFriend
    {
        get { return m_bIsFriend; }
        set
        {
            // While CommonData is shutting down, neither the field nor the label changes.
            // Otherwise the label text comes from one of two UI content entries, chosen by the
            // value.
            if (!CDaemon<CommonData>.isQuitting)
                uiRelation.text = (m_bIsFriend = value) ? CDaemon<CommonData>.Instance.UIContent(3020) : CDaemon<CommonData>.Instance.UIContent(3021);
        }
    }
    public string reward
    {
        get { return uiReward != null ? uiReward.text : string.Empty; }
        set { if (uiReward != null) uiReward.text = value; }
    }
    public int rewardValue
    {
        get { return m_iRewardValue; }
        set { m_iRewardValue = value; }
    }
    public float rewardDelay
    {
        get
        {
            // This reads the delay of the TweenAlpha on the reward label, and returns 0 when
            // either the label or the tween is absent.
            return uiReward != null && uiReward.GetComponent<TweenAlpha>() != null
                ? uiReward.GetComponent<TweenAlpha>().delay
                : 0.0f;
        }
        set
        {
            if (uiReward != null && uiReward.GetComponent<TweenAlpha>() != null)
            {
                uiReward.GetComponent<TweenAlpha>().delay = value;
            }
        }
    }
    private void Start()
    {
        // The contact state is requested only when no friend button exists yet, so a button added
        // earlier is not duplicated.
        if (GetComponentInChildren<UIFriendButton>() == null)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("playerID", playerID);
            WebService.CWebService.RequestWithConnectUI("contact/contactstate", MiniJSON.Json.Serialize(data), false, result =>
            {
                int Count = result.jsonValue.Get<int>("Count");
                int state = result.jsonValue.Get<int>("State");
                // A Count of 99 or more gives an Invalid button whatever the state. Otherwise
                // state 1 gives Friended, 2 gives Invited, 0 or 3 gives Invite, and 4 or any other
                // value adds no button.
                if (Count >= 99)
                    AddButton(UIFriendButton.Behavior.Invalid);
                else
                {
                    switch ((int)state)
                    {
                        case 1:
							AddButton(UIFriendButton.Behavior.Friended);
							break;
							
                        case 2:
							AddButton(UIFriendButton.Behavior.Invited);
							break;
							
                        case 0:
                        case 3:
							AddButton(UIFriendButton.Behavior.Invite);
							break;
							
                        case 4:
                            break;
                    }
                }
            });
        }

        // The quality sprite acts as the touch target that opens this robot's attribute panel.
        NGUIEventUnit touchComponent = NGUIEventUnit.AccquireComponent(uiRobotQuality.gameObject);
        if (touchComponent)
        {
            touchComponent.onClick = (sender, arg) =>
            {
				// An attribute panel already found in the scene is destroyed before a new one is
				// built.
				UICharacterAttr uiCharInfo = FindObjectOfType(typeof(UICharacterAttr)) as UICharacterAttr; 
            	if (uiCharInfo)
                    Destroy(uiCharInfo.gameObject);

				GameObject goUICharAttr = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UICharacterAttr/UICharacterAttr");
				if (goUICharAttr)
				{
					UIFriend uiFriend = FindObjectOfType(typeof(UIFriend)) as UIFriend; 
					if (uiFriend)
					{
						// The panel is added under UIFriend's parent, placed at UIFriend's local
						// position, and given the asset's scale.
						GameObject goChild = NGUITools.AddChild(uiFriend.transform.parent.gameObject, goUICharAttr);
						if (goChild)
						{
							if(uiCharInfo = goChild.GetComponent<UICharacterAttr>())
							{
								// robotLevel is the possibly clamped stored level, while
								// skillLevel is parsed from its label.
								uiCharInfo.ShowRobot(robotInfoID, robotLevel, skillLevel);
					
								goChild.transform.localPosition = uiFriend.transform.localPosition;
								goChild.transform.localScale = goUICharAttr.transform.localScale;
							}
						}
					}
				}
            };
        }

        // Registering here is paired with RemoveListener in OnDestroy.
        if ( CDaemon<GameApp>.Instance.GetNewGuide() != null )
        {
        	CDaemon<GameApp>.Instance.GetNewGuide().AddListener(this);
        }
        
    }

    private void OnDestroy()
    {
    	// Reposition runs first, while this object still has its parent chain to find the
    	// enclosing UIFriend.
    	Reposition();
    
        uiPlayerName = null;
        uiPlayerLevel = null;

        uiRobotIcon = null;
        uiRobotType = null;
        uiRobotJob = null;
        uiRobotQuality = null;
        uiRobotName = null;
        uiRobotLevel = null;
        uiRobotSkill = null;
        uiSkillLevel = null;

        uiRelation = null;
        uiReward = null;

        uiRobotPilot = null;

        MRelease.ClearAllObjectPoint(this);

        // GameApp may already be gone during shutdown, so isQuitting is checked before Instance is
        // touched.
        if (!CDaemon<GameApp>.isQuitting && CDaemon<GameApp>.Instance)
        {
            if ( CDaemon<GameApp>.Instance.GetNewGuide() != null )
            {
            	CDaemon<GameApp>.Instance.GetNewGuide().RemoveListener(this);
            }
        }
    }

    public void Reposition()
    {
    	// The loop walks up through the ancestors, and only the nearest UIFriend repositions; if
    	// there is none, nothing happens.
    	for( Transform tParent = transform.parent; tParent; tParent = tParent.parent)
    	{
    		UIFriend uiFriend = tParent.GetComponent<UIFriend>();
    		if(uiFriend)
    		{
    			uiFriend.Reposition();
    			break;
    		}
    	}
    }

    public UIPilotSlot AddPilot()
    {
        // The pilot is created once, and later calls return the same one. If creation fails,
        // uiRobotPilot stays null, so a later call tries again.
        if (uiRobotPilot == null)
        {
            try
            {
                GameObject goAsset = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIFriend/Slots/UIPilotSlot");
                GameObject goChild = NGUITools.AddChild(gameObject, goAsset);
                goChild.name = "Pilot";
                goChild.transform.localPosition = goAsset.transform.position;
                uiRobotPilot = goChild.GetComponent<UIPilotSlot>();
            }
            catch (System.Exception e)
            {
                Debug.LogWarning("add pilot failed\n" + e.ToString());
                return null;
            }
        }
        return uiRobotPilot;
    }
    public UIFriendButton AddButton(UIFriendButton.Behavior behavior)
    {
        try
        {
            GameObject goAsset = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIFriend/UIFriendButton");
            GameObject goChild = NGUITools.AddChild(gameObject, goAsset);
            // The child is named after its behavior, for example "Invite".
            goChild.name = behavior.ToString();
            goChild.transform.localPosition = goAsset.transform.position;
            UIFriendButton button = goChild.GetComponent<UIFriendButton>();
			button.behavior = behavior;
			if(button == null)
				DestroyImmediate(goChild);
			return button;
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("add button failed\nbehavior: " + behavior + "\n" + e.ToString());
            return null;
        }
    }
    public void RemoveButtons()
    {
        // Destroy is deferred to the end of the frame, so these buttons still exist for the rest
        // of the current frame.
        UIFriendButton[] ubtns = GetComponentsInChildren<UIFriendButton>();
        foreach (UIFriendButton button in ubtns)
        {
            Destroy(button.gameObject);
        }
    }


    #region Implement INewGuideListener

    /// <summary>
    /// This is the name the new-guide system knows this listener by.
    /// </summary>
    public string GetInterfaceName()
    {
        return "UIFriendSlot";
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }
    
    public void BeforePlayAVG()
    {
		// Do Nothing
    }	
    public void AfterPlayAVG()
    {
		// Do Nothing
    }

    public void EnableUI(int iUIID)
    {
		// Do Nothing
    }

    public void ForceClick(List<string> lstUIComponentName, 
    					   Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize, 
    					   TriggerClickHandler triggerHandler,
    					   HookClickHandler hookHandler)
    {
    	// An empty list returns before any modal collider is created.
    	if (lstUIComponentName.Count == 0)
    		return;	
		
		GameObject		firstGameObject = null;
		
		// The modal collider goes on the grandparent, while the control names are looked up among
		// the children of the parent.
		CreateModalCollider(gameObject.transform.parent.parent.gameObject);
		
		// This first pass moves every found control's BoxCollider to depth -11, in front of the
		// modal collider.
		for (int i = 0; i < lstUIComponentName.Count; ++i)
		{
			Transform tran = gameObject.transform.parent.Find(lstUIComponentName[i]);
			if (tran != null)
			{
				firstGameObject = tran.gameObject;
				
				BoxCollider boxCollider = firstGameObject.GetComponent<BoxCollider>();
				
				boxCollider.center = new Vector3(boxCollider.center.x,
												 boxCollider.center.y,
												 ModalColliderZOrder - 1);
			}
		}
		
		// Only the first name decides whether the arrow and handlers are set up; if it is not
		// found, the method stops here.
		Transform firstTransform = gameObject.transform.parent.Find(lstUIComponentName[0]);
		firstGameObject = firstTransform != null ? firstTransform.gameObject : null;

		if(firstGameObject == null)
		{
			return;
		}
	
		GameObject prefabArrowSFX = Assets.Load<GameObject>("SFX/arrow_UI");
		if (prefabArrowSFX == true)
		{
		 	m_goArrowSFX = Instantiate(prefabArrowSFX) as GameObject;	
		    if (m_goArrowSFX != null)
			{
		    	// The arrow is placed under the first control's great-grandparent, so
		    	// arrowPosition, arrowRotation and arrowSize are applied in that space.
		    	m_goArrowSFX.transform.parent = firstGameObject.transform.parent.parent.parent.transform;     

		    	m_goArrowSFX.transform.localPosition    = arrowPosition;
		    	m_goArrowSFX.transform.localRotation    = Quaternion.Euler(arrowRotation);
		    	m_goArrowSFX.transform.localScale       = arrowSize;
			}

		}		
		
		// This second pass gives each found UIFriendButton the guide's handlers, plus
		// OnReleaseNewGuide to undo this setup.
		for (int i = 0; i < lstUIComponentName.Count; ++i)
		{
			Transform tran = gameObject.transform.parent.Find(lstUIComponentName[i]);
			if (tran != null)
			{
				firstGameObject = tran.gameObject;
				
				UIFriendButton		clickNewGuide	  = firstGameObject.GetComponent<UIFriendButton>();

				if( clickNewGuide != null )
				{
		            clickNewGuide.triggerClickHandler   = triggerHandler;
		            clickNewGuide.hookClickHandler      = hookHandler;
					clickNewGuide.releaseNewGuideHandler= OnReleaseNewGuide;
				}					
			}
		}		    	
    }
    
	       
    public void AddPrefab(List<string> lstUIComponentName, string prefabName, 
    								Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize)
    {
		// Do Nothing
    }
    
    /// <summary>
    /// The sender's collider goes back to depth -0.75, the arrow is destroyed and the modal
    /// collider is removed. All of this happens only while a new-guide object exists.
    /// </summary>
    void OnReleaseNewGuide( GameObject sender )
    {
    	if( CDaemon<GameApp>.Instance.GetNewGuide() != null )
    	{
			BoxCollider boxCollider = sender.GetComponent<BoxCollider>();
																	
			boxCollider.center		= new Vector3(boxCollider.center.x,
												  boxCollider.center.y,
											 	 -0.75f);			
			
			Destroy(m_goArrowSFX);
			m_goArrowSFX = null;
			
			DestroyModalCollider();
    	}
    }
    
    /// <summary>
    /// The collider is only created when none exists. It covers 1366 by 768 units with no depth, at
    /// z -10, so only controls pulled to -11 sit in front of it.
    /// </summary>
    void CreateModalCollider(GameObject parent)
    {
    	if (m_modalCollider == null)
    	{
			m_modalCollider = parent.AddComponent<BoxCollider>();
			
			m_modalCollider.size = new Vector3(1366.0f, 768.0f, 0.0f);
			m_modalCollider.center = new Vector3(0.0f, 0.0f, ModalColliderZOrder);		
    	}
    }
    
    void DestroyModalCollider()
    {
        if (m_modalCollider != null)
        {
	        // The collider is removed at once and the field is cleared, so the next ForceClick
	        // builds a fresh one.
	        DestroyImmediate(m_modalCollider);
			m_modalCollider = null;
        }
    }

    #endregion
}
