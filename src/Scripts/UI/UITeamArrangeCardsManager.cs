/*
 * Drives the team arrangement screen's card browser. It splits the player's card album into robot
 * and human lists and gives each card a state: 0 free, 1 placed in a strike slot, 2 marked for
 * sale. It shows one of those lists through a child UICardPageManager that it creates, and keeps
 * two rows of five strike slots in step with a working team dictionary shared with
 * UITeamArrangeMainControl. Awake builds the lists and copies the player's saved pairs into that
 * shared dictionary, Start draws the strike slots from it, and setting ManagerKind rebuilds the
 * paged list for the current control mode, Arrange or Sale. In Arrange mode, clicking or dropping
 * stored cards fills the selected strike slot; in Sale mode, clicks toggle sale marks that are
 * read back through SaleCardUUIDs and AbleSaleID.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITeamArrangeCardsManager : MonoBehaviour
{
	#region public definition
	/// <summary>
	/// Which card list the page manager shows; None means no page manager exists.
	/// </summary>
	public enum ArrangeKind
	{
		None = 0,
		Robot,
		Human
	}

	public delegate void DelegateEvent(UITeamArrangeCardsManager sender);

	/// <summary>
	/// Raised at the end of every page fill, after CurrentPageIndex and TotalPageCount have been
	/// copied from the page manager and the page buttons updated.
	/// </summary>
	public DelegateEvent onPageRefresh;
	#endregion

	#region public interface
	public ArrangeKind ManagerKind
	{
		get
		{
			return CurrentKind;
		}
		// Setting the same kind is ignored, so a forced rebuild must pass through None first, as
		// ReloadData does.
		set
		{
			if(CurrentKind==value)
				return;

			_CreateManager(value);
		}
	}

	/// <summary>
	/// Becomes true only when Awake runs to its end; it stays false if the strike slot check
	/// removes the component.
	/// </summary>
	public bool ManagerReady
	{
		get
		{
			return m_bManagerReady;
		}
	}

	/// <summary>
	/// Copied from the page manager in each page fill handler, so both change only when a page is
	/// filled.
	/// </summary>
	public int CurrentPageIndex
	{
		get
		{
			return m_CurrentPageIndex;
		}
	}

	public int TotalPageCount
	{
		get
		{
			return m_TotalPageCount;
		}
	}

	public UITeamArrangeCardContainer SelectedStrikeCard
	{
		get
		{
			return m_SelectedStrikeCard;
		}
		// Besides storing the slot, the setter switches the main control's remove mode: Delete
		// when nothing is selected, Back when a slot is selected. The switch is skipped if the
		// main control instance is gone.
		set
		{
			if(value == null)
			{
				if(UITeamArrangeMainControl.Instance != null)
				{
					UITeamArrangeMainControl.Instance.RemoveMode = (int)UITeamArrangeMainControl.RemoveModeType.Delete;
				}
			}
			else
			{
				if(UITeamArrangeMainControl.Instance != null)
				{
					UITeamArrangeMainControl.Instance.RemoveMode = (int)UITeamArrangeMainControl.RemoveModeType.Back;
				}
			}

			m_SelectedStrikeCard = value;
		}
	}

	public List<string> SaleCardUUIDs
	{
		get
		{
			// Builds a new list on each read, robot uuids before human ones, holding every uuid in
			// state 2. The sale click handlers count it against the MaxCardSell setting.
			List<string> SaleList = new List<string>();

			foreach(KeyValuePair<string, int> Pair in m_RobotCardStates)
			{
				if(Pair.Value == 2)
					SaleList.Add(Pair.Key);
			}

			foreach(KeyValuePair<string, int> Pair in m_HumanCardStates)
			{
				if(Pair.Value == 2)
					SaleList.Add(Pair.Key);
			}

			return SaleList;
		}
	}

	public int AbleSaleID
	{
		get
		{
			// Returns a two-bit value: 1 when every human card is marked for sale, plus 2 when
			// every robot card is. Example: 3 humans all in state 2 and 2 of 4 robots marked gives
			// 1. An empty dictionary counts as fully marked, so with no cards at all the result is
			// 3.
			int Result = 0;
			int Count = 0;

			foreach(int State in m_HumanCardStates.Values)
			{
				if(State == 2)
					Count++;
			}

			if(Count==m_HumanCardStates.Count)
				Result += 1;

			Count = 0;

			foreach(int State in m_RobotCardStates.Values)
			{
				if(State == 2)
					Count++;
			}

			if(Count==m_RobotCardStates.Count)
				Result += 2;

			return Result;
		}
	}
	#endregion

	#region private & protected definition
	/// <summary>
	/// Distinct single-bit values 1, 2, 4, 8, 16 and 32, so any set of them can be combined with
	/// bitwise OR into one int.
	/// </summary>
	private const int SORT_MAIN_ELEMENT1 = 1		;
	private const int SORT_MAIN_ELEMENT2 = 2		;
	private const int SORT_MAIN_ELEMENT3 = 4		;
	private const int SORT_LAND = 1<<3		;
	private const int SORT_SEA = 1<<4		;
	private const int SORT_SKY = 1<<5		;

	#endregion

	#region private variables & properties
	/// <summary>
	/// Local positions given to ManagerRoot when the robot list or the human list is built.
	/// </summary>
	[SerializeField] private Vector3 RobotModePosition = Vector3.zero;
	[SerializeField] private Vector3 HumanModePosition = Vector3.zero;
	
	/// <summary>
	/// Parent of the created page manager object; Awake falls back to this GameObject when none is
	/// assigned.
	/// </summary>
	[SerializeField] private GameObject ManagerRoot;
	
	/// <summary>
	/// The page manager for the list now shown. _CreateManager destroys it and makes a new one on
	/// each kind change, and none is created while the kind is None.
	/// </summary>
	public UICardPageManager target;
	
	/// <summary>
	/// Grid templates handed to the page manager; the robot one is forced to 4 per line.
	/// </summary>
	[SerializeField] private UIGrid RobotModeAlignmentPref;
	[SerializeField] private UIGrid HumanModeAlignmentPref;
	
	/// <summary>
	/// The five robot and five human strike slots. Index i in either array is key i of the working
	/// team dictionary, and Awake requires exactly five of each.
	/// </summary>
	[SerializeField] private UITeamArrangeCardContainer[] StrikeRobotCards;
	[SerializeField] private UITeamArrangeCardContainer[] StrikeHumanCards;
	
	[SerializeField] private GameObject PrevPageButton;
	[SerializeField] private GameObject NextPageButton;

	[SerializeField] private int m_CurrentPageIndex = 0;
	private int m_TotalPageCount = 0;
	protected UITeamArrangeCardContainer m_SelectedStrikeCard = null;
	
	protected ArrangeKind CurrentKind = ArrangeKind.None;
	
	protected bool m_bManagerReady = false;
		

	/// <summary>
	/// Scale for the full card picture in a strike slot, and for the item of a stored card shown
	/// grayed as already placed.
	/// </summary>
	public Vector2 m_CardIconScale = new Vector2( 150,150 );
	public Vector2 m_HeadIconScale = new Vector2( 95,95 );

	
	/// <summary>
	/// Robot cards from the album. HP, ATK and LEAD sorting reorders this list in place, so its
	/// order carries into later rebuilds and into ResetAll.
	/// </summary>
	private List<CCard> m_robotList					;
	private List<string> m_HumanUUIDs				;
	/// <summary>
	/// Per-uuid state: 0 free, 1 placed in a strike slot, 2 marked for sale; keys are exactly the
	/// uuids put in by _LoadCardStates.
	/// </summary>
	private Dictionary<string, int> m_RobotCardStates	;
	private Dictionary<string, int> m_HumanCardStates	;
	/// <summary>
	/// Robot uuids the robot pages show, rebuilt by _CreateManager from m_robotList through the
	/// current sort or filter.
	/// </summary>
	private List<string> m_DisplayRobotUUIDs			;
	private CMainPlayer m_MainPlayerRef						;
	private Dictionary<string, CCard> m_MainPlayerCardAlbum ;
	/// <summary>
	/// Character data keyed by infoID; every card lookup in this class goes through the card's
	/// infoID.
	/// </summary>
	private Dictionary<int, CCharacterDataEntry> m_CharacterDataMap;
	
	//cardPairGroup descript own of main player
	private Dictionary<int, CPairRobotInfo> m_MainPlayerCardPairGroup ;
	//cardPairGroup descript what will be own of main player
	private Dictionary<int, CPairRobotInfo> m_TeamArrangeCardPairGroup;

	#endregion

	#region private & protected method
	/// <summary>
	/// Wires the page buttons and strike slot clicks, builds the empty collections and fills them
	/// from the main player's album. The collections must exist before _LoadCardStates runs.
	/// UITeamArrangeMainControl.Instance must already exist, because _LoadCardStates takes its
	/// shared team dictionary.
	/// </summary>
	void Awake()
	{
		if (ManagerRoot == null)
		{
			ManagerRoot = gameObject;
		}

		if (PrevPageButton == null)
		{
			Debug.LogError("unassigned PrevPageButton, self destroy");
		}
		if (NextPageButton == null)
		{
			Debug.LogError("unassigned NextPageButton, self destroy");
		}
		
		NGUIEventUnit tempEU = null;
		tempEU = NGUIEventUnit.AccquireComponent(PrevPageButton);
		tempEU.onClick = delegate(NGUIEventUnit eventunit, System.Object param)
		{
			_OnPrevPageClick();
		};
		tempEU = NGUIEventUnit.AccquireComponent(NextPageButton);
		tempEU.onClick = delegate(NGUIEventUnit eventunit, System.Object param)
		{
			_OnNextPageClick();
		};
		
		// A wrong slot count removes this component and returns before ManagerReady is set, so the
		// rest of the class can index slots 0 to 4.
		if(StrikeRobotCards == null || StrikeRobotCards.Length != 5)
		{
			Debug.LogError("unassigned RobotCards, self destroy");
			Destroy(this);
			return;
		}
		if(StrikeHumanCards == null || StrikeHumanCards.Length != 5)
		{
			Debug.LogError("unassigned HumanCards, self destroy");
			Destroy(this);
			return;
		}

		// Strike slot clicks are bound once here and stay for the component's life; _CreateManager
		// only clears and resets the drop and move hooks.
		foreach(UITeamArrangeCardContainer Container in StrikeRobotCards)
		{
			Container.OnCardClick = _OnStrikeRobotCardClick;
		}
		foreach(UITeamArrangeCardContainer Container in StrikeHumanCards)
		{
			Container.OnCardClick = _OnStrikeHumanCardClick;
		}
		
		m_RobotCardStates = new Dictionary<string, int>();
		
		m_HumanCardStates = new Dictionary<string, int>();
		
		m_robotList = new List<CCard>();
		
		m_HumanUUIDs = new List<string>();
		
		m_DisplayRobotUUIDs = new List<string>();

		m_MainPlayerRef = CDaemon<GameApp>.Instance.GetMainPlayer();
		m_MainPlayerCardAlbum = m_MainPlayerRef.m_CardAlbum;
		m_CharacterDataMap = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry;

		m_MainPlayerCardPairGroup = m_MainPlayerRef.m_CardPairGroup;

		// false makes it copy the player's saved pairs into the shared team dictionary instead of
		// keeping the current one.
		_LoadCardStates(false);

		m_bManagerReady = true;
	}
	
	/// <summary>
	/// Clears callbacks and references held by this component, then hands it to
	/// MRelease.ClearAllObjectPoint.
	/// </summary>
	void OnDestroy()
	{
		onPageRefresh = null;
		ManagerRoot = null;
		target = null;
		RobotModeAlignmentPref = null;
		HumanModeAlignmentPref = null;
		StrikeRobotCards = null;
		StrikeHumanCards = null;
		m_CharacterDataMap = null;
		m_RobotCardStates = null;
		m_HumanCardStates = null;
		m_robotList = null;
		m_HumanUUIDs = null;
		m_DisplayRobotUUIDs = null;
		MRelease.ClearAllObjectPoint(this);
	}
	#endregion

	#region Reset Data

	/// <summary>
	/// Runs after Awake, so the shared team dictionary and the card states exist when the strike
	/// slots are drawn from them.
	/// </summary>
	private void Start()
	{
		_LoadCardPairGroup();
	}

	/// <summary>
	/// Rebuilds both lists and resets every state to 0. Cards with no character data entry, or with
	/// a character type other than 1 (robot) or 2 (human), are left out. Placed cards return to
	/// state 1 only when _LoadCardPairGroup runs afterwards.
	/// </summary>
	private void _LoadCardStates(bool reload)
	{
		m_robotList.Clear();
		m_RobotCardStates.Clear();
		m_HumanUUIDs.Clear();
		m_HumanCardStates.Clear();
		
		foreach(CCard _Card in m_MainPlayerCardAlbum.Values)
		{
			int InfoID = _Card.infoID;
			CCharacterDataEntry Entry;
			if(!m_CharacterDataMap.TryGetValue(InfoID, out Entry))
				continue;
			
			if(Entry.m_iCharacterType == 1)
			{
				m_robotList.Add(_Card);
				// Dictionary.Add throws on a repeated key, so each album card must carry its own
				// uuid.
				m_RobotCardStates.Add(_Card.uuid, 0);
			}
			else if(Entry.m_iCharacterType == 2)
			{
				m_HumanUUIDs.Add(_Card.uuid);
				m_HumanCardStates.Add(_Card.uuid, 0);
			}
		}

		// When reload is true the working team dictionary is kept as it is, so unsaved placements
		// survive a reload.
		if(!reload)
		{
			m_TeamArrangeCardPairGroup = UITeamArrangeMainControl.Instance.TeamArrangeCardPairGroup;
			m_TeamArrangeCardPairGroup.Clear();
			foreach(KeyValuePair<int, CPairRobotInfo> _Item in m_MainPlayerCardPairGroup)
			{
				// Each pair is copied into a new object, so edits to the working team never change
				// the player's saved pairs.
				CPairRobotInfo Data = new CPairRobotInfo();
				CPairRobotInfo Value = _Item.Value;
				Data.position = Value.position;
				Data.pilotCard = Value.pilotCard;
				Data.robotCard = Value.robotCard;
				m_TeamArrangeCardPairGroup.Add(_Item.Key, Data);
			}
		}
		UITeamArrangeMainControl.Instance.RefreshLeadingValue(m_TeamArrangeCardPairGroup);
	}

	/// <summary>
	/// Marks every card in the working team as placed (state 1) and draws it in the strike slot
	/// whose index is its pair key. A robot or pilot uuid not in the state dictionaries is skipped,
	/// and that slot is left as it was.
	/// </summary>
	private void _LoadCardPairGroup()
	{
		foreach(KeyValuePair<int, CPairRobotInfo> PairInfo in m_TeamArrangeCardPairGroup)
		{
			int Index = PairInfo.Key;
			CPairRobotInfo Data = PairInfo.Value;
			if(!string.IsNullOrEmpty(Data.robotCard))
			{
				if(m_RobotCardStates.ContainsKey(Data.robotCard))
				{
					m_RobotCardStates[Data.robotCard] = 1;
					CCard _Card;
					m_MainPlayerCardAlbum.TryGetValue(Data.robotCard, out _Card);
					CCharacterDataEntry Entry;
					m_CharacterDataMap.TryGetValue(_Card.infoID, out Entry);
					
					UITeamArrangeCardContainer container = StrikeRobotCards[Index];
					container.m_CardScale = m_CardIconScale;
					// Robot slots show MAX at the entry's maximum level; pilot slots below always
					// show the number.
					if(_Card.level == Entry.m_iMaxLevel)
					{
						container.LevelText = "MAX";
					}
					else
						container.Level = _Card.level;

					container.QualityID = Entry.m_iQuality;
					container.ElementID = Entry.m_iMainElement;
					container.Job = Entry.m_sJobTypeString;
					container.Parameter = Data.robotCard;
					// When the card picture loads, it is pivoted at its bottom, scaled to
					// m_CardIconScale and placed at (0, -30) inside the slot. The callback is
					// attached before IconID is set.
					container.OnCardLoaded = delegate(UITeamArrangeCardContainer sender)
					{
						container.CardWidget.pivot = UIWidget.Pivot.Bottom;
						container.CardWidget.cachedTransform.localScale = m_CardIconScale;
						Vector3 pos = container.CardWidget.cachedTransform.localPosition;
						pos.x = 0;
						pos.y = -30;
						container.CardWidget.cachedTransform.localPosition = pos;
					};
					container.IconID = Entry.CardPic;
				}
			}
			if(!string.IsNullOrEmpty(Data.pilotCard))
			{
				if(m_HumanCardStates.ContainsKey(Data.pilotCard))
				{
					m_HumanCardStates[Data.pilotCard] = 1;
					CCard _Card;
					m_MainPlayerCardAlbum.TryGetValue(Data.pilotCard, out _Card);
					CCharacterDataEntry Entry;
					m_CharacterDataMap.TryGetValue(_Card.infoID, out Entry);
					
					UITeamArrangeCardContainer container = StrikeHumanCards[Index];
					container.m_CardScale = m_CardIconScale;
					container.Level = _Card.level;
					container.QualityID = Entry.m_iQuality;
					container.ElementID = Entry.m_iMainElement;
					container.Job = Entry.m_sJobTypeString;
					container.Parameter = Data.pilotCard;
					container.OnCardLoaded = delegate(UITeamArrangeCardContainer sender)
					{
						container.CardWidget.pivot = UIWidget.Pivot.Bottom;
						container.CardWidget.cachedTransform.localScale = m_CardIconScale;
						Vector3 pos = container.CardWidget.cachedTransform.localPosition;
						pos.x = 0;
						pos.y = -30;
						container.CardWidget.cachedTransform.localPosition = pos;
					};
					container.IconID = Entry.CardPic;
				}
			}
		}
	}
	#endregion

	#region Manager
	/// <summary>
	/// Tears down the current page manager and slot hooks, then, unless mode is None, builds a new
	/// manager for that kind and the current control mode. The display list is built first, then
	/// the states are adjusted, then the manager is configured, and only then are pages made,
	/// because page filling reads all three.
	/// </summary>
	private void _CreateManager(ArrangeKind mode)
	{
		if(mode == CurrentKind)
			return;
		
		if(target)
		{
			Destroy(target.gameObject);
		}
		
		CurrentKind = mode;

		// All ten slots lose their drop and move hooks here. Only the arrange setup for the new
		// kind gives them back, so in Sale mode, and for the other kind's slots, nothing can be
		// dropped.
		foreach(UITeamArrangeCardContainer Container in StrikeRobotCards)
		{
			Container.AllowDrop = false;
			Container.OnCardMoveIn = null;
			Container.OnCardMoveOut = null;
			Container.OnCardStartDrag = null;
		}
		foreach(UITeamArrangeCardContainer Container in StrikeHumanCards)
		{
			Container.AllowDrop = false;
			Container.OnCardMoveIn = null;
			Container.OnCardMoveOut = null;
			Container.OnCardStartDrag = null;
		}
		
		// Deselecting through the property also resets the main control's remove mode to Delete.
		if(SelectedStrikeCard)
			SelectedStrikeCard.IsFlagged = false;
		
		SelectedStrikeCard = null;
		
		if(CurrentKind == ArrangeKind.None)
			return;
		
		GameObject go = NGUITools.AddChild(ManagerRoot);
		target = go.AddComponent<UICardPageManager>();
		
		// Only robots are sorted or filtered; the human pages always show m_HumanUUIDs in album
		// order.
		m_DisplayRobotUUIDs.Clear();
		CUISort.SortKind _SortKind = UITeamArrangeMainControl.Instance.SortKind;

		
		// Default keeps album order. HP, ATK and LEAD sort in descending order, and the element,
		// job and terrain kinds filter on the character entry. A sort kind with no branch here
		// leaves the robot display list empty.
		if(_SortKind == CUISort.SortKind.SK_DEFAULT)
		{
			for(int i = 0; i < m_robotList.Count; i++)
			{
				m_DisplayRobotUUIDs.Add(m_robotList[i].uuid);
			}
		}
		else if((_SortKind == CUISort.SortKind.SK_HP) || (_SortKind == CUISort.SortKind.SK_ATK) || (_SortKind == CUISort.SortKind.SK_LEAD))
		{
			QuickSort(0, m_robotList.Count -1, m_robotList, _SortKind);
			for(int i = 0; i < m_robotList.Count; i++)
			{
				m_DisplayRobotUUIDs.Add(m_robotList[i].uuid);
			}
		}
		else if(_SortKind == CUISort.SortKind.SK_MAINELEMENT1)
		{
			// Keeps only robots whose main element is 1; the next two branches do the same for
			// elements 2 and 3.
			for(int i = 0; i < m_robotList.Count; i++)
			{
				if(CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_robotList[i].infoID].m_iCharacterType != 1
					|| CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_robotList[i].infoID].m_iMainElement != 1)
				{
					continue;	
				}
				m_DisplayRobotUUIDs.Add(m_robotList[i].uuid);
			}
		}
		else if(_SortKind == CUISort.SortKind.SK_MAINELEMENT2)
		{
			for(int i = 0; i < m_robotList.Count; i++)
			{
				if(CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_robotList[i].infoID].m_iCharacterType != 1
					|| CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_robotList[i].infoID].m_iMainElement != 2)
				{
					continue;	
				}
				m_DisplayRobotUUIDs.Add(m_robotList[i].uuid);
			}
		}
		else if(_SortKind == CUISort.SortKind.SK_MAINELEMENT3)
		{
			for(int i = 0; i < m_robotList.Count; i++)
			{
				if(CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_robotList[i].infoID].m_iCharacterType != 1
					|| CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_robotList[i].infoID].m_iMainElement != 3)
				{
					continue;	
				}
				m_DisplayRobotUUIDs.Add(m_robotList[i].uuid);
			}
		}
		else if(_SortKind == CUISort.SortKind.SK_JOB1)
		{
			// Job filters: keep robots whose job type is 1, then 2 to 6 in the branches that
			// follow.
			for(int i = 0; i < m_robotList.Count; i++)
			{
				if(CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_robotList[i].infoID].m_iCharacterType != 1
					|| CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_robotList[i].infoID].m_iJobType != 1)
				{
					continue;	
				}
				m_DisplayRobotUUIDs.Add(m_robotList[i].uuid);
			}
		}
		else if(_SortKind == CUISort.SortKind.SK_JOB2)
		{
			for(int i = 0; i < m_robotList.Count; i++)
			{
				if(CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_robotList[i].infoID].m_iCharacterType != 1
					|| CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_robotList[i].infoID].m_iJobType != 2)
				{
					continue;	
				}
				m_DisplayRobotUUIDs.Add(m_robotList[i].uuid);
			}
		}
		else if(_SortKind == CUISort.SortKind.SK_JOB3)
		{
			for(int i = 0; i < m_robotList.Count; i++)
			{
				if(CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_robotList[i].infoID].m_iCharacterType != 1
					|| CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_robotList[i].infoID].m_iJobType != 3)
				{
					continue;	
				}
				m_DisplayRobotUUIDs.Add(m_robotList[i].uuid);
			}
		}
		else if(_SortKind == CUISort.SortKind.SK_JOB4)
		{
			for(int i = 0; i < m_robotList.Count; i++)
			{
				if(CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_robotList[i].infoID].m_iCharacterType != 1
					|| CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_robotList[i].infoID].m_iJobType != 4)
				{
					continue;	
				}
				m_DisplayRobotUUIDs.Add(m_robotList[i].uuid);
			}
		}
		else if(_SortKind == CUISort.SortKind.SK_JOB5)
		{
			for(int i = 0; i < m_robotList.Count; i++)
			{
				if(CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_robotList[i].infoID].m_iCharacterType != 1
					|| CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_robotList[i].infoID].m_iJobType != 5)
				{
					continue;	
				}
				m_DisplayRobotUUIDs.Add(m_robotList[i].uuid);
			}
		}
		else if(_SortKind == CUISort.SortKind.SK_JOB6)
		{
			for(int i = 0; i < m_robotList.Count; i++)
			{
				if(CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_robotList[i].infoID].m_iCharacterType != 1
					|| CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_robotList[i].infoID].m_iJobType != 6)
				{
					continue;	
				}
				m_DisplayRobotUUIDs.Add(m_robotList[i].uuid);
			}
		}
		else if(_SortKind == CUISort.SortKind.SK_LAND)
		{
			// Terrain filters: keep robots flagged for land, sea or air in turn.
			for(int i = 0; i < m_robotList.Count; i++)
			{
				if(CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_robotList[i].infoID].m_iCharacterType != 1
					|| CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_robotList[i].infoID].m_bLand == false)
				{
					continue;	
				}
				m_DisplayRobotUUIDs.Add(m_robotList[i].uuid);
			}
		}
		else if(_SortKind == CUISort.SortKind.SK_SEA)
		{
			for(int i = 0; i < m_robotList.Count; i++)
			{
				if(CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_robotList[i].infoID].m_iCharacterType != 1
					|| CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_robotList[i].infoID].m_bSea == false)
				{
					continue;	
				}
				m_DisplayRobotUUIDs.Add(m_robotList[i].uuid);
			}
		}
		else if(_SortKind == CUISort.SortKind.SK_SKY)
		{
			for(int i = 0; i < m_robotList.Count; i++)
			{
				if(CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_robotList[i].infoID].m_iCharacterType != 1
					|| CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_robotList[i].infoID].m_bAir == false)
				{
					continue;	
				}
				m_DisplayRobotUUIDs.Add(m_robotList[i].uuid);
			}
		}
		
		// Entering Arrange mode clears every sale mark (2 back to 0) for both kinds. Sale mode
		// keeps them, so marks survive switching between the robot and human lists.
		if(UITeamArrangeMainControl.Instance.ControlMode == UITeamArrangeMainControl.ControlModeType.Arrange)
		{
			// Keys are copied to a list first because assigning through the indexer while
			// enumerating the dictionary's own Keys invalidates the enumerator and throws.
			List<string> KeyList = new List<string>();
			KeyList.AddRange(m_HumanCardStates.Keys);
			foreach(string key in KeyList)
			{
				if(m_HumanCardStates[key] == 2)
					m_HumanCardStates[key]= 0;
			}
			KeyList.Clear();
			KeyList.AddRange(m_RobotCardStates.Keys);
			foreach(string key in KeyList)
			{
				if(m_RobotCardStates[key] == 2)
					m_RobotCardStates[key]= 0;
			}
			
			if (CurrentKind == ArrangeKind.Robot)
			{
				_InitRobotArrangeManager();
			}
			else if (CurrentKind == ArrangeKind.Human)
			{
				_InitHumanArrangeManager();
			}
		}
		else if(UITeamArrangeMainControl.Instance.ControlMode == UITeamArrangeMainControl.ControlModeType.Sale)
		{
			if (CurrentKind == ArrangeKind.Robot)
			{
				_InitRobotSaleManager();
			}
			else if (CurrentKind == ArrangeKind.Human)
			{
				_InitHumanSaleManager();
			}
		}

		_InitManagerPages();
	}
	
	/// <summary>
	/// Sorts cardList[low..high] in place, in descending order of the chosen stat, using the first
	/// element as pivot and moving values into the hole it leaves. Example with HP values [2, 5,
	/// 1]: the pivot is 2; the right scan skips 1 and stops at 5, which fills index 0; the scans
	/// then meet at index 1, where the pivot goes, giving [5, 2, 1]. Equal values may change order.
	/// </summary>
	private void QuickSort(int low, int high, List<CCard> cardList, CUISort.SortKind sortKind)
	{
		if(low < high)
		{
			int leftPos;
			int rightPos;
			CCard pivot = null;
			leftPos = low;
			rightPos = high;
			pivot = cardList[low];
			while(leftPos < rightPos)
			{
				// Right scan: skip cards no greater than the pivot, so a larger card moves left
				// into the hole.
				if(sortKind == CUISort.SortKind.SK_HP)
				{
					while(leftPos < rightPos && GetHP(cardList[rightPos]) <= GetHP(pivot))
						rightPos--;
				}
				else if(sortKind == CUISort.SortKind.SK_ATK)
				{
					while(leftPos < rightPos && GetATK(cardList[rightPos]) <= GetATK(pivot))
						rightPos--;
				}
				else if(sortKind == CUISort.SortKind.SK_LEAD)
				{
					while(leftPos < rightPos && GetLead(cardList[rightPos]) <= GetLead(pivot))
						rightPos--;
				}

				if(leftPos < rightPos)
				{
					cardList[leftPos] = cardList[rightPos];
					leftPos ++;
				}

				// Left scan: skip cards no smaller than the pivot, so a smaller card moves right
				// into the hole.
				if(sortKind == CUISort.SortKind.SK_HP)
				{
					while(leftPos < rightPos && GetHP(cardList[leftPos]) >= GetHP(pivot))
						leftPos ++;
				}
				else if(sortKind == CUISort.SortKind.SK_ATK)
				{
					while(leftPos < rightPos && GetATK(cardList[leftPos]) >= GetATK(pivot))
						leftPos ++;
				}
				else if(sortKind == CUISort.SortKind.SK_LEAD)
				{
					while(leftPos < rightPos && GetLead(cardList[leftPos]) >= GetLead(pivot))
						leftPos ++;
				}

				if(leftPos < rightPos)
				{
					cardList[rightPos] = cardList[leftPos];
					rightPos --;
				}
			}
			// leftPos equals rightPos here, which is the pivot's final place; the two sides are
			// then sorted separately.
			cardList[leftPos] = pivot;
			QuickSort(low, leftPos - 1, cardList, sortKind);
			QuickSort(leftPos+1, high, cardList, sortKind);
		}
	}

	private int GetHP(CCard cardData)
	{
		// Looks up the attribute row for the card's level through its character entry. GetATK and
		// GetLead read attack and m_iInitiative from the same row.
		int nAttrID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[cardData.infoID].GetAttrID(cardData.level);
		return CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[nAttrID].m_iHP;
	}

	private int GetATK(CCard cardData)
	{
		int nAttrID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[cardData.infoID].GetAttrID(cardData.level);
		return CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[nAttrID].m_iAttack;
	}

	private int GetLead(CCard cardData)
	{
		int nAttrID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[cardData.infoID].GetAttrID(cardData.level);
		return CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[nAttrID].m_iInitiative;
	}

	/// <summary>
	/// Creates pages for the list being shown, picking the fill handler by control mode and kind;
	/// for any other control mode no pages are made.
	/// </summary>
	private void _InitManagerPages()
	{
		if (CurrentKind == ArrangeKind.None)
			return;

		if(UITeamArrangeMainControl.Instance.ControlMode == UITeamArrangeMainControl.ControlModeType.Arrange)
		{
			if (CurrentKind == ArrangeKind.Robot)
			{
				_InitRobotArrangePages();
			}
			else
			{
				_InitHumanArrangePages();
			}
		}
		else if(UITeamArrangeMainControl.Instance.ControlMode == UITeamArrangeMainControl.ControlModeType.Sale)
		{
			if (CurrentKind == ArrangeKind.Robot)
			{
				_InitRobotSalePages();
			}
			else
			{
				_InitHumanSalePages();
			}
		}
	}
	#endregion

	#region Team Arrange Mode
	/// <summary>
	/// Twelve stored cards per page at four per line gives three rows. The robot strike slots
	/// accept drops and free their old occupant on each move-in.
	/// </summary>
	private void _InitRobotArrangeManager()
	{
		target.name = "_RobotArrangeCardsManager";
		
		target.CardPrefabRef = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UITeamArrange/UITeamStoredCardContainer");
		
		target.AlignmentPref = RobotModeAlignmentPref;
		target.AlignmentPref.maxPerLine = 4;
		
		target.PageRange = new Vector2( -800, 800 );
		
		target.CardPerPage = 12;
		
		target.InitManager();
		
		ManagerRoot.transform.localPosition = RobotModePosition;
		
		foreach(UITeamArrangeCardContainer Container in StrikeRobotCards)
		{
			Container.AllowDrop = true;
			Container.OnCardMoveIn =  _OnStrikeRobotCardMoveIn;
		}
	}
	/// <summary>
	/// Called on a strike slot just before its Parameter is replaced, so Parameter still holds the
	/// card being displaced. That card returns to state 0 and the page is redrawn to ungray it. An
	/// empty slot has a null Parameter, and nothing changes.
	/// </summary>
	private void _OnStrikeRobotCardMoveIn(UITeamArrangeCardContainer _container)
	{
		if(_container == null)
			return;
		
		if(_container.Parameter != null)
		{
			string _uuid = (string)_container.Parameter;
			if(_uuid != null)
			{
				m_RobotCardStates[_uuid] = 0;
				target.RefreshPage();
			}
		}
	}
	/// <summary>
	/// Selects or deselects a robot strike slot. If the human list is showing, it first switches to
	/// robots, which rebuilds the manager and clears any previous selection. Afterwards at most one
	/// robot slot stays flagged.
	/// </summary>
	private void _OnStrikeRobotCardClick(UITeamArrangeCardContainer _container)
	{
		if(_container == null)
			return;
		
		if(ManagerKind != ArrangeKind.Robot)
		{
			UITeamArrangeMainControl.Instance.CardManagerKindUI = ArrangeKind.Robot;
			ManagerKind = ArrangeKind.Robot;
		}
		
		_container.IsFlagged = !_container.IsFlagged;
		if(_container.IsFlagged)
		{
			int count = StrikeRobotCards.Length;
			for(int i = 0; i < count; i++)
				if(!StrikeRobotCards[i].Equals(_container))
					StrikeRobotCards[i].IsFlagged = false;
			
			SelectedStrikeCard = _container;
		}
		else
		{
			SelectedStrikeCard = null;
		}
		
	}
	private void _InitRobotArrangePages()
	{
		// The handler is assigned before InitPages. The item count adds AvailableCardCapacity
		// empty places after the real cards, so 20 robots with a capacity of 10 asks for 30 items.
		target.OnPrePageShow = _PreRobotArrangePageShow;
		if(target)
		{
			target.InitPages(m_DisplayRobotUUIDs.Count + UITeamArrangeMainControl.Instance.AvailableCardCapacity);
		}
	}
	/// <summary>
	/// Lets a swipe that starts on a card scroll the page manager. Empty places keep this hook too,
	/// so any part of the page can be dragged.
	/// </summary>
	private void _OnStoredCardDrag(UICardContainer sender, Vector2 delta)
	{
		if(sender == null)
			return;
		if(target == null)
			return;
		
		target.OnDrag(delta);
	}
	/// <summary>
	/// Fills one page of stored robot cards from m_DisplayRobotUUIDs and updates the page buttons.
	/// Slice example at 12 per page with 15 uuids: page 1 starts at 12, and 24 is not below 15, so
	/// it takes uuids 12 to 14 and pads 9 blanks; page 2 starts at 24, takes nothing, and shows 12
	/// blanks.
	/// </summary>
	private void _PreRobotArrangePageShow(int index, UICardPage page, UICardPageManager manager)
	{
		if(page == null || page.Items == null || manager == null)
		{
			return;
		}
		
		int CardPerPage = manager.CardPerPage;
		int StartIndex = index * CardPerPage;
		
		int ItemCount = page.Items.Length;
		List<string> UUIDList = null;
		if(StartIndex < m_DisplayRobotUUIDs.Count)
		{
			if((StartIndex+ItemCount) < m_DisplayRobotUUIDs.Count)
			{
				UUIDList = m_DisplayRobotUUIDs.GetRange(StartIndex, ItemCount);
			}
			else
			{
				UUIDList = m_DisplayRobotUUIDs.GetRange(StartIndex, m_DisplayRobotUUIDs.Count - StartIndex);
			}
		}

		if(UUIDList == null)
			UUIDList = new List<string>();
		
		int DifFill = ItemCount - UUIDList.Count;
		for(int i=0; i<DifFill; i++)
		{
			UUIDList.Add(string.Empty);
		}
		
		for(int i = 0; i < ItemCount; i++)
		{
			UITeamArrangeCardContainer container = page.Items[i].GetComponent<UITeamArrangeCardContainer>();
			if(container == null)
				continue;
			
			string _uuid = UUIDList[i];
			
			// Real cards get drag, move-out and click hooks. A placed card (state 1) is grayed,
			// labeled with UI text 9024, and scaled to m_HeadIconScale when its item loads.
			if(!string.IsNullOrEmpty(_uuid))
			{
				container.AllowDrag = true;
				container.OnCardMoveOut = _OnStoredRobotCardMoveOut;
				container.OnCardClick = _OnStoredRobotCardClick;
				container.OnCardDragging = _OnStoredCardDrag;
				
				if(m_RobotCardStates[_uuid] == 1)
				{
					container.StateText = CDaemon<CommonData>.Instance.UIContent(9024);
					container.CardGrayScaled = true;
					container.OnCardLoaded = delegate(UITeamArrangeCardContainer sender)
					{
						container.CardItem.transform.localScale = m_HeadIconScale;
					};
				}
				else
				{
					container.StateText = string.Empty;
					container.CardColor = Color.white;
					container.CardGrayScaled = false;
				}
				
				CCard _Card;
				m_MainPlayerCardAlbum.TryGetValue(_uuid, out _Card);
				
				CCharacterDataEntry Entry;
				m_CharacterDataMap.TryGetValue(_Card.infoID, out Entry);
				
				container.IconID = Entry.HeadIcon;
				
				if(_Card.level == Entry.m_iMaxLevel)
				{
					container.LevelText = "MAX";
				}
				else
					container.Level = _Card.level;

				container.QualityID = Entry.m_iQuality;
				container.ElementID = Entry.m_iMainElement;
				container.Job = Entry.m_sJobTypeString;
				container.Parameter = _Card.uuid;
			}
			else
			{
				// Blank places keep only the drag hook and reset every visual and the Parameter,
				// so nothing from an earlier fill stays on the item.
				container.AllowDrag = false;
				container.OnCardMoveOut = null;
				container.OnCardClick = null;
				container.OnCardDragging = _OnStoredCardDrag;
				
				container.StateText = string.Empty;
				container.CardColor = Color.white;
				container.CardGrayScaled = false;
				
				container.IconID = null;
				container.LevelText = string.Empty;
				container.QualityID = 0;
				container.ElementID = 0;
				container.Job = string.Empty;
				container.Parameter = string.Empty;
			}
		}
		
		UUIDList = null;
		
		m_CurrentPageIndex = manager.CurrentPageIndex;
		m_TotalPageCount = manager.TotalPageCount;
		
		// Prev hides on the first page. Next shows only when there is more than one page and this
		// is not the last, so with 3 pages it hides on index 2.
		if(m_CurrentPageIndex == 0)
		{
			NGUITools.SetActive(PrevPageButton, false);
		}
		else
		{
			NGUITools.SetActive(PrevPageButton, true);
		}
		
		if((m_TotalPageCount > 1) && (m_CurrentPageIndex != (m_TotalPageCount - 1)))
		{
			NGUITools.SetActive(NextPageButton, true);
		}
		else
		{
			NGUITools.SetActive(NextPageButton, false);
		}

		if(onPageRefresh != null)
			onPageRefresh(this);
	}
	/// <summary>
	/// Runs when a stored card leaves for a strike slot: marks it placed and grays it in place
	/// without redrawing the page.
	/// </summary>
	private void _OnStoredRobotCardMoveOut(UITeamArrangeCardContainer _StoredCardContainer)
	{
		if(_StoredCardContainer.Parameter != null)
		{
			string _uuid = (string)_StoredCardContainer.Parameter;
			if(_uuid != null)
			{
				m_RobotCardStates[_uuid] = 1;
				_StoredCardContainer.StateText = CDaemon<CommonData>.Instance.UIContent(9024);
				_StoredCardContainer.CardGrayScaled = true;
			}
		}
	}
	/// <summary>
	/// With a strike slot selected, a free card goes into it and a placed card is ignored. With
	/// none selected, the click opens the card's attributes in the main control.
	/// </summary>
	private void _OnStoredRobotCardClick(UITeamArrangeCardContainer _StoredCardContainer)
	{
		if(_StoredCardContainer == null)
			return;
		
		string _uuid = (string)_StoredCardContainer.Parameter;
		
		if(SelectedStrikeCard != null)
		{
			if(m_RobotCardStates[_uuid] == 1)
				return;
			
			_OnRobotStoredToStrike(_StoredCardContainer, SelectedStrikeCard);
		}
		else
		{
			UITeamArrangeMainControl.Instance.ShowCardAttribute(_uuid);
		}
	}
	/// <summary>
	/// Puts a stored robot into the selected strike slot. The slot's index in StrikeRobotCards is
	/// the pair key, and a pair is created for that position if none exists.
	/// </summary>
	private void _OnRobotStoredToStrike(UITeamArrangeCardContainer storedCard, UITeamArrangeCardContainer strikeCard)
	{
		if(storedCard == null || strikeCard == null || storedCard == strikeCard)
			return;
		
		// IndexOf over a copy of the slot array gives the slot's position; -1 means it is not a
		// robot slot, and nothing happens.
		List<UITeamArrangeCardContainer> TempList = new List<UITeamArrangeCardContainer>();
		TempList.AddRange(StrikeRobotCards);
		int Pos = TempList.IndexOf(strikeCard);
		TempList.Clear();
		TempList = null;
		
		if(Pos == -1)
			return;
		
		CPairRobotInfo PairInfo;
		if(!m_TeamArrangeCardPairGroup.TryGetValue(Pos, out PairInfo))
		{
			PairInfo = new CPairRobotInfo();
			m_TeamArrangeCardPairGroup.Add(Pos, PairInfo);
		}
		
		string _uuid = (string)storedCard.Parameter;
		PairInfo.robotCard = _uuid;
		
		// The order matters. Move-in reads the old Parameter to free the displaced card before it
		// is overwritten, and move-out then marks the new card as placed; reversed, the new card
		// would be the one freed.
		if(strikeCard.OnCardMoveIn != null)
			strikeCard.OnCardMoveIn(strikeCard);

		strikeCard.Parameter = storedCard.Parameter;
		
		if(storedCard.OnCardMoveOut != null)
			storedCard.OnCardMoveOut(storedCard);

		CCard _Card;
		m_MainPlayerCardAlbum.TryGetValue(_uuid, out _Card);
		CCharacterDataEntry Entry;
		m_CharacterDataMap.TryGetValue(_Card.infoID, out Entry);
		
		strikeCard.m_CardScale = m_CardIconScale;
		strikeCard.OnCardLoaded = delegate(UITeamArrangeCardContainer sender)
		{
			strikeCard.CardWidget.pivot = UIWidget.Pivot.Bottom;
			strikeCard.CardWidget.cachedTransform.localScale = m_CardIconScale;
			Vector3 pos = strikeCard.CardWidget.cachedTransform.localPosition;
			pos.x = 0;
			pos.y = -30;
			strikeCard.CardWidget.cachedTransform.localPosition = pos;
		};
		strikeCard.IconID = Entry.CardPic;
		
		
		// Clicking the still-flagged slot toggles it off, which clears the selection once the card
		// is placed.
		_OnStrikeRobotCardClick(strikeCard);
		
		
		UITeamArrangeMainControl.Instance.RefreshLeadingValue(m_TeamArrangeCardPairGroup);
		
	}
	private void _OnPrevPageClick()
	{
		if(target != null)
		{
			target.PrevPage();
		}
	}
	private void _OnNextPageClick()
	{
		if(target != null)
		{
			target.NextPage();
		}
	}
	#endregion

	#region Team Sale Mode
	/// <summary>
	/// Same layout as Arrange mode but with the sold card prefab. No strike slot gets its drop
	/// hooks back, so cards cannot be placed in Sale mode.
	/// </summary>
	private void _InitRobotSaleManager()
	{
		target.name = "_RobotSaleCardsManager";
		
		target.CardPrefabRef = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UITeamArrange/UISoldCardContainer");
		
		target.AlignmentPref = RobotModeAlignmentPref;
		target.AlignmentPref.maxPerLine = 4;
		
		target.PageRange = new Vector2( -800, 800 );
		
		target.CardPerPage = 12;
		
		target.InitManager();
		
		ManagerRoot.transform.localPosition = RobotModePosition;
	}
	
	private void _InitRobotSalePages()
	{
		// Only real cards are paged here; no empty places are added.
		target.OnPrePageShow = _PreRobotSalePageShow;
		if(target)
		{
			target.InitPages(m_DisplayRobotUUIDs.Count);
		}
	}
	/// <summary>
	/// Fills a page of robot cards for sale. The slice is exactly page.Items.Length long, so
	/// GetRange needs the page to hold no more items than there are uuids left from StartIndex.
	/// </summary>
	private void _PreRobotSalePageShow(int index, UICardPage page, UICardPageManager manager)
	{
		if(page == null || page.Items == null || manager == null)
		{
			return;
		}
		
		int CardPerPage = manager.CardPerPage;
		int StartIndex = index * CardPerPage;
		
		int ItemCount = page.Items.Length;
		
		List<string> UUIDList = m_DisplayRobotUUIDs.GetRange(StartIndex, ItemCount);
		
		for(int i = 0; i < ItemCount; i++)
		{
			UISoldCardContainer container = page.Items[i].GetComponent<UISoldCardContainer>();
			if(container == null)
				continue;
			
			container.AllowDrag = true;
			container.OnCardClick = _OnSaleRobotCardClick;
			container.OnCardDragging = _OnStoredCardDrag;
			
			string _uuid = UUIDList[i];
			// CardCondition resets to 0 on each fill and becomes 1 only for placed cards.
			container.CardCondition = 0;
			// State 0 shows the card normally, 1 grays it with text 9024, and 2 tints it gray with
			// text 9004 as marked for sale.
			if(m_RobotCardStates[_uuid] == 0)
			{
				container.CardColor = Color.white;
				container.CardGrayScaled = false;
				container.SoldText = string.Empty;
			}
			else if(m_RobotCardStates[_uuid] == 1)
			{
				container.CardGrayScaled = true;
				container.OnCardLoaded = delegate(UISoldCardContainer sender)
				{
					container.CardItem.transform.localScale = m_HeadIconScale;
				};
				container.SoldText = CDaemon<CommonData>.Instance.UIContent(9024);
				container.CardCondition = 1;// not available
			}
			else
			{
				container.CardColor = Color.gray;
				container.SoldText = CDaemon<CommonData>.Instance.UIContent(9004);
			}
			
			CCard _Card;
			m_MainPlayerCardAlbum.TryGetValue(_uuid, out _Card);
			
			CCharacterDataEntry Entry;
			m_CharacterDataMap.TryGetValue(_Card.infoID, out Entry);
			
			container.IconID = Entry.HeadIcon;
			
			if(_Card.level == Entry.m_iMaxLevel)
			{
				container.LevelText = "MAX";
			}
			else
				container.Level = _Card.level;

			container.QualityID = Entry.m_iQuality;
			container.ElementID = Entry.m_iMainElement;
			container.Job = Entry.m_sJobTypeString;
			container.Parameter = _Card.uuid;
		}
		
		UUIDList = null;
		
		m_CurrentPageIndex = manager.CurrentPageIndex;
		m_TotalPageCount = manager.TotalPageCount;
		
		if(m_CurrentPageIndex == 0)
		{
			NGUITools.SetActive(PrevPageButton, false);
		}
		else
		{
			NGUITools.SetActive(PrevPageButton, true);
		}
		
		if((m_TotalPageCount > 1) && (m_CurrentPageIndex != (m_TotalPageCount - 1)))
		{
			NGUITools.SetActive(NextPageButton, true);
		}
		else
		{
			NGUITools.SetActive(NextPageButton, false);
		}
		
		
		if(onPageRefresh != null)
			onPageRefresh(this);
	}
	
	/// <summary>
	/// Toggles a robot's sale mark between 0 and 2; placed cards are ignored. New marks stop once
	/// the marks over both kinds reach the MaxCardSell setting, which must parse as an integer.
	/// With a limit of 10 and 10 marked, free cards do nothing, but marked ones can still be
	/// unmarked.
	/// </summary>
	private void _OnSaleRobotCardClick(UISoldCardContainer _SaleCardContainer)
	{
		string _uuid = (string)_SaleCardContainer.Parameter;
		
		if(m_RobotCardStates[_uuid] == 1)
			return;
		
		if((m_RobotCardStates[_uuid] == 0)&&SaleCardUUIDs.Count>= int.Parse(CDaemon<CommonData>.Instance.GetSetting("MaxCardSell")))
			return;
		
		if(m_RobotCardStates[_uuid] == 0)
		{
			m_RobotCardStates[_uuid] = 2;
			_SaleCardContainer.CardColor = Color.gray;
			_SaleCardContainer.SoldText = CDaemon<CommonData>.Instance.UIContent(9004);
		}
		else
		{
			m_RobotCardStates[_uuid] = 0;
			_SaleCardContainer.CardColor = Color.white;
			_SaleCardContainer.SoldText = string.Empty;
		}
	}
	#endregion
	
	#region Team Arrange Mode
	/// <summary>
	/// Like the robot arrange setup, but the human grid keeps its own per-line count and
	/// ManagerRoot moves to HumanModePosition.
	/// </summary>
	private void _InitHumanArrangeManager()
	{
		target.name = "_HumanArrangeCardsManager";
		
		target.CardPrefabRef = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UITeamArrange/UITeamStoredCardContainer");
		
		target.AlignmentPref = HumanModeAlignmentPref;
		
		target.PageRange = new Vector2( -800, 800 );
		
		target.CardPerPage = 12;

		
		target.InitManager();
		
		ManagerRoot.transform.localPosition = HumanModePosition;
		
		foreach(UITeamArrangeCardContainer Container in StrikeHumanCards)
		{
			Container.AllowDrop = true;
			Container.OnCardMoveIn =  _OnStrikeHumanCardMoveIn;
		}
	}
	/// <summary>
	/// Human counterpart of the robot move-in: the displaced pilot returns to state 0 and the page
	/// is redrawn.
	/// </summary>
	private void _OnStrikeHumanCardMoveIn(UITeamArrangeCardContainer _container)
	{
		if(_container == null)
			return;
		
		if(_container.Parameter != null)
		{
			string _uuid = (string)_container.Parameter;
			m_HumanCardStates[_uuid] = 0;
			target.RefreshPage();
		}
	}
	/// <summary>
	/// Human counterpart of the robot slot click. Switching from the robot list rebuilds the
	/// manager and clears the previous robot selection first.
	/// </summary>
	private void _OnStrikeHumanCardClick(UITeamArrangeCardContainer _container)
	{
		if(_container == null)
			return;
		
		if(ManagerKind != ArrangeKind.Human)
		{
			UITeamArrangeMainControl.Instance.CardManagerKindUI = ArrangeKind.Human;
			ManagerKind = ArrangeKind.Human;
		}
		
		_container.IsFlagged = !_container.IsFlagged;
		if(_container.IsFlagged)
		{
			int count = StrikeHumanCards.Length;
			for(int i = 0; i < count; i++)
				if(!StrikeHumanCards[i].Equals(_container))
					StrikeHumanCards[i].IsFlagged = false;
			
			SelectedStrikeCard = _container;
		}
		else
		{
			SelectedStrikeCard = null;
		}
		
	}
	private void _InitHumanArrangePages()
	{
		// Like the robot arrange pages, this adds AvailableCardCapacity empty places after the
		// human cards.
		target.OnPrePageShow = _PreHumanArrangePageShow;
		if(target)
		{
			target.InitPages(m_HumanUUIDs.Count + UITeamArrangeMainControl.Instance.AvailableCardCapacity);
		}
	}
	/// <summary>
	/// Same slicing, blank padding and button logic as the robot arrange page, over m_HumanUUIDs.
	/// </summary>
	private void _PreHumanArrangePageShow(int index, UICardPage page, UICardPageManager manager)
	{
		if(page == null || page.Items == null || manager == null)
		{
			return;
		}
		
		int CardPerPage = manager.CardPerPage;
		int StartIndex = index * CardPerPage;
		
		int ItemCount = page.Items.Length;
		List<string> UUIDList = null;
		if(StartIndex < m_HumanUUIDs.Count)
		{
			if((StartIndex + ItemCount) < m_HumanUUIDs.Count)
			{
				UUIDList = m_HumanUUIDs.GetRange(StartIndex, ItemCount);
			}
			else
			{
				UUIDList = m_HumanUUIDs.GetRange(StartIndex, m_HumanUUIDs.Count - StartIndex);
			}
		}

		if(UUIDList == null)
			UUIDList = new List<string>();

		int DifFill = ItemCount - UUIDList.Count;

		for(int i= 0; i < DifFill; i++)
		{
			UUIDList.Add(string.Empty);
		}
		
		for(int i = 0; i < ItemCount; i++)
		{
			UITeamArrangeCardContainer container = page.Items[i].GetComponent<UITeamArrangeCardContainer>();
			if(container == null)
				continue;
			
			string _uuid = UUIDList[i];
			
			if(!string.IsNullOrEmpty(_uuid))
			{
				container.AllowDrag = true;
				container.OnCardMoveOut = _OnStoredHumanCardMoveOut;
				container.OnCardClick = _OnStoredHumanCardClick;
				container.OnCardDragging = _OnStoredCardDrag;
				
				
				
				if(m_HumanCardStates[_uuid] == 1)
				{
					container.StateText = CDaemon<CommonData>.Instance.UIContent(9024);
					container.CardGrayScaled = true;
					container.OnCardLoaded = delegate(UITeamArrangeCardContainer sender)
					{
						container.CardItem.transform.localScale = m_HeadIconScale;
					};
				}
				else
				{
					container.StateText = string.Empty;
					container.CardColor = Color.white;
					container.CardGrayScaled = false;
				}
				
				CCard _Card;
				m_MainPlayerCardAlbum.TryGetValue(_uuid, out _Card);
				
				CCharacterDataEntry Entry;
				m_CharacterDataMap.TryGetValue(_Card.infoID, out Entry);
				
				container.IconID = Entry.HeadIcon;
				// Human stored cards show level 0 and the darkness element, whatever the entry
				// holds.
				container.Level = 0;
				container.QualityID = Entry.m_iQuality;
				container.ElementID = (int)CCharacterDataEntry.ElementType.Element_Darkness;
				container.Job = Entry.m_sJobTypeString;
				container.Parameter = _Card.uuid;
			}
			else
			{
				container.AllowDrag = false;
				container.OnCardMoveOut = null;
				container.OnCardClick = null;
				container.OnCardDragging = _OnStoredCardDrag;

				container.StateText = string.Empty;
				container.CardColor = Color.white;
				container.CardGrayScaled = false;

				container.IconID = null;
				container.LevelText = string.Empty;
				container.QualityID = 0;
				container.ElementID = 0;
				container.Job = string.Empty;
				container.Parameter = string.Empty;
			}
		}
		
		UUIDList = null;
		
		m_CurrentPageIndex = manager.CurrentPageIndex;
		m_TotalPageCount = manager.TotalPageCount;
		
		if(m_CurrentPageIndex == 0)
		{
			NGUITools.SetActive(PrevPageButton, false);
		}
		else
		{
			NGUITools.SetActive(PrevPageButton, true);
		}
		
		if((m_TotalPageCount > 1) && (m_CurrentPageIndex != (m_TotalPageCount - 1)))
		{
			NGUITools.SetActive(NextPageButton, true);
		}
		else
		{
			NGUITools.SetActive(NextPageButton, false);
		}

		if(onPageRefresh != null)
			onPageRefresh(this);
	}
	private void _OnStoredHumanCardMoveOut(UITeamArrangeCardContainer _StoredCardContainer)
	{
		if(_StoredCardContainer.Parameter != null)
		{
			string _uuid = (string)_StoredCardContainer.Parameter;
			if(_uuid != null)
			{
				m_HumanCardStates[_uuid] = 1;
				_StoredCardContainer.StateText = CDaemon<CommonData>.Instance.UIContent(9024);
				_StoredCardContainer.CardGrayScaled = true;
			}
		}
	}
	/// <summary>
	/// Same rule as robot stored clicks: fill the selected slot with a free pilot, or show
	/// attributes when no slot is selected.
	/// </summary>
	private void _OnStoredHumanCardClick(UITeamArrangeCardContainer _StoredCardContainer)
	{
		if(_StoredCardContainer == null)
			return;
		
		string _uuid = (string)_StoredCardContainer.Parameter;
		
		if(SelectedStrikeCard != null)
		{
			if(m_HumanCardStates[_uuid] == 1)
				return;
			
			_OnHumanStoredToStrike(_StoredCardContainer, SelectedStrikeCard);
		}
		else
		{
			UITeamArrangeMainControl.Instance.ShowCardAttribute(_uuid);
		}
	}
	/// <summary>
	/// Human version of stored-to-strike. It sets the pair's pilotCard at the slot's index in
	/// StrikeHumanCards, with the same move-in, Parameter, move-out order as robots.
	/// </summary>
	private void _OnHumanStoredToStrike(UITeamArrangeCardContainer storedCard, UITeamArrangeCardContainer strikeCard)
	{
		if(storedCard == null || strikeCard == null || storedCard == strikeCard)
			return;
		
		List<UITeamArrangeCardContainer> TempList = new List<UITeamArrangeCardContainer>();
		TempList.AddRange(StrikeHumanCards);
		int Pos = TempList.IndexOf(strikeCard);
		TempList.Clear();
		TempList = null;
		
		if(Pos == -1)
			return;
		
		CPairRobotInfo PairInfo;
		if(!m_TeamArrangeCardPairGroup.TryGetValue(Pos, out PairInfo))
		{
			PairInfo = new CPairRobotInfo();
			m_TeamArrangeCardPairGroup.Add(Pos, PairInfo);
		}
		
		string _uuid = (string)storedCard.Parameter;
		PairInfo.pilotCard = _uuid;
		
		if(strikeCard.OnCardMoveIn != null)
			strikeCard.OnCardMoveIn(strikeCard);

		strikeCard.Parameter = storedCard.Parameter;
		
		if(storedCard.OnCardMoveOut != null)
			storedCard.OnCardMoveOut(storedCard);

		CCard _Card;
		m_MainPlayerCardAlbum.TryGetValue(_uuid, out _Card);
		CCharacterDataEntry Entry;
		m_CharacterDataMap.TryGetValue(_Card.infoID, out Entry);
		
		strikeCard.m_CardScale = m_CardIconScale;
		strikeCard.OnCardLoaded = delegate(UITeamArrangeCardContainer sender)
		{
			strikeCard.CardWidget.pivot = UIWidget.Pivot.Bottom;
			strikeCard.CardWidget.cachedTransform.localScale = m_CardIconScale;
			Vector3 pos = strikeCard.CardWidget.cachedTransform.localPosition;
			pos.x = 0;
			pos.y = -30;
			strikeCard.CardWidget.cachedTransform.localPosition = pos;
		};
		strikeCard.IconID = Entry.CardPic;
		
		_OnStrikeHumanCardClick(strikeCard);
		
		UITeamArrangeMainControl.Instance.RefreshLeadingValue(m_TeamArrangeCardPairGroup);
	}
	#endregion

	#region Team Sale Mode
	/// <summary>
	/// Sale setup for humans; as with robots, the strike slots keep no drop hooks.
	/// </summary>
	private void _InitHumanSaleManager()
	{
		target.name = "_HumanSaleCardsManager";
		
		target.CardPrefabRef = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UITeamArrange/UISoldCardContainer");
		
		target.AlignmentPref = HumanModeAlignmentPref;
		
		target.PageRange = new Vector2( -800, 800 );
		
		target.CardPerPage = 12;
		target.InitManager();
		
		ManagerRoot.transform.localPosition = HumanModePosition;
	}
	
	private void _InitHumanSalePages()
	{
		target.OnPrePageShow = _PreHumanSalePageShow;
		if(target)
		{
			target.InitPages(m_HumanUUIDs.Count);
		}
	}
	
	/// <summary>
	/// Human sale page. Unlike the human arrange page it shows the entry's main element, and the
	/// level is still 0. The same exact-length GetRange requirement applies.
	/// </summary>
	private void _PreHumanSalePageShow(int index, UICardPage page, UICardPageManager manager)
	{
		if(page == null || page.Items == null || manager == null)
		{
			return;
		}
		
		int CardPerPage = manager.CardPerPage;
		int StartIndex = index * CardPerPage;
		
		int ItemCount = page.Items.Length;
		
		List<string> UUIDList = m_HumanUUIDs.GetRange(StartIndex, ItemCount);
		
		for(int i = 0; i < ItemCount; i++)
		{
			UISoldCardContainer container = page.Items[i].GetComponent<UISoldCardContainer>();
			if(container == null)
				continue;
			
			container.AllowDrag = true;
			container.OnCardClick = _OnSaleHumanCardClick;
			container.OnCardDragging = _OnStoredCardDrag;
			
			string _uuid = UUIDList[i];
			container.CardCondition = 0;
			if(m_HumanCardStates[_uuid] == 0)
			{
				container.CardColor = Color.white;
				container.CardGrayScaled = false;
				container.SoldText = string.Empty;
			}
			else if(m_HumanCardStates[_uuid] == 1)
			{
				container.CardGrayScaled = true;
				container.OnCardLoaded = delegate(UISoldCardContainer sender)
				{
					container.CardItem.transform.localScale = m_HeadIconScale;
				};
				container.SoldText = CDaemon<CommonData>.Instance.UIContent(9024);
				container.CardCondition = 1;// not available
			}
			else
			{
				container.CardColor = Color.gray;
				container.SoldText = CDaemon<CommonData>.Instance.UIContent(9004);
			}
			
			CCard _Card;
			m_MainPlayerCardAlbum.TryGetValue(_uuid, out _Card);
			
			CCharacterDataEntry Entry;
			m_CharacterDataMap.TryGetValue(_Card.infoID, out Entry);
			
			container.IconID = Entry.HeadIcon;
			container.Level = 0;
			container.QualityID = Entry.m_iQuality;
			container.ElementID = Entry.m_iMainElement;
			container.Job = Entry.m_sJobTypeString;
			container.Parameter = _Card.uuid;
		}
		
		UUIDList = null;
		
		m_CurrentPageIndex = manager.CurrentPageIndex;
		
		m_TotalPageCount = manager.TotalPageCount;
		
		if(m_CurrentPageIndex == 0)
		{
			NGUITools.SetActive(PrevPageButton, false);
		}
		else
		{
			NGUITools.SetActive(PrevPageButton, true);
		}
		
		if((m_TotalPageCount > 1) && (m_CurrentPageIndex != (m_TotalPageCount - 1)))
		{
			NGUITools.SetActive(NextPageButton, true);
		}
		else
		{
			NGUITools.SetActive(NextPageButton, false);
		}
		
		if(onPageRefresh != null)
			onPageRefresh(this);
	}
	
	/// <summary>
	/// Same toggle and MaxCardSell limit as robot sale clicks, with the limit counted over both
	/// kinds.
	/// </summary>
	private void _OnSaleHumanCardClick(UISoldCardContainer _SaleCardContainer)
	{
		string _uuid = (string)_SaleCardContainer.Parameter;
		
		if(m_HumanCardStates[_uuid] == 1)
			return;
		
		if((m_HumanCardStates[_uuid] == 0)&&SaleCardUUIDs.Count>= int.Parse( CDaemon<CommonData>.Instance.GetSetting("MaxCardSell")))
		{
			return;
		}
		
		if(m_HumanCardStates[_uuid] == 0)
		{
			m_HumanCardStates[_uuid] = 2;
			_SaleCardContainer.CardColor = Color.gray;
			_SaleCardContainer.SoldText = CDaemon<CommonData>.Instance.UIContent(9004);
		}
		else
		{
			m_HumanCardStates[_uuid] = 0;
			_SaleCardContainer.CardColor = Color.white;
			_SaleCardContainer.SoldText = string.Empty;
		}
	}

	#endregion

	#region Misc
	/// <summary>
	/// Reloads the album while keeping the working team, then marks and redraws its strike slots.
	/// It then sets ManagerKind to None and back, because the setter ignores an unchanged value and
	/// the list needs a rebuild.
	/// </summary>
	public void ReloadData()
	{
		_LoadCardStates(true);
		_LoadCardPairGroup();
		ArrangeKind Curent = ManagerKind;
		ManagerKind = ArrangeKind.None;
		ManagerKind = Curent;
	}
	#endregion

	#region Reset
	/// <summary>
	/// With a strike slot selected, only that slot is emptied; otherwise the whole team goes back
	/// to the player's saved pair at position 0. Either way the working team dictionary is
	/// returned.
	/// </summary>
	public Dictionary<int, CPairRobotInfo> Reset()
	{
		if(SelectedStrikeCard == null)
			return ResetAll();
		else
		{
			_OnStrikeToStored();
			return m_TeamArrangeCardPairGroup;
		}
	}

	/// <summary>
	/// Frees every card and blanks all ten slots, then restores only key 0 of the player's saved
	/// pairs and marks its robot and pilot as placed; that key must exist. Assigning through the
	/// indexer adds a uuid to a state dictionary if it is missing.
	/// </summary>
	protected Dictionary<int, CPairRobotInfo> ResetAll()
	{
		for(int i = 0; i < m_robotList.Count; i++)
		{
			m_RobotCardStates[m_robotList[i].uuid] = 0;
		}
		foreach(string uuid in m_HumanUUIDs)
		{
			m_HumanCardStates[uuid] = 0;
		}
		
		foreach(UITeamArrangeCardContainer _StrikeRobotCard in StrikeRobotCards)
		{
			_StrikeRobotCard.IconID = string.Empty;
			_StrikeRobotCard.Parameter = null;
		}
		foreach(UITeamArrangeCardContainer _StrikeHumanCard in StrikeHumanCards)
		{
			_StrikeHumanCard.IconID = string.Empty;
			_StrikeHumanCard.Parameter = null;
		}
		
		m_TeamArrangeCardPairGroup.Clear();
		CPairRobotInfo Value = new CPairRobotInfo();
		CPairRobotInfo NKnightCard = m_MainPlayerCardPairGroup[0];
		Value.position = NKnightCard.position;
		Value.pilotCard = NKnightCard.pilotCard;
		Value.robotCard = NKnightCard.robotCard;
		m_TeamArrangeCardPairGroup.Add(0, Value);
		
		m_RobotCardStates[NKnightCard.robotCard] = 1;
		m_HumanCardStates[NKnightCard.pilotCard] = 1;
		
		UITeamArrangeMainControl.Instance.RefreshLeadingValue(m_TeamArrangeCardPairGroup);
		
		if(target != null)
			target.RefreshPage();
		
		// Redraws slot 0 from the restored pair and marks its cards placed again.
		_LoadCardPairGroup();
		
		return m_TeamArrangeCardPairGroup;
	}

	/// <summary>
	/// Empties the selected strike slot. It looks for the slot first among the human slots (kind
	/// 0), then among the robot slots (kind 1), and uses its index as the pair key. The card in
	/// that half of the pair goes back to state 0 and the field is set to null, leaving the other
	/// half untouched. If there is no pair at that index, nothing changes.
	/// </summary>
	private void _OnStrikeToStored()
	{
		if(SelectedStrikeCard == null)
			return;

		List<UITeamArrangeCardContainer> TempList = new List<UITeamArrangeCardContainer>();
		TempList.AddRange(StrikeHumanCards);
		int Pos = -1;
		int StrikeKind = 0;		// 0 = Human		1 = Robot
		Pos = TempList.IndexOf(SelectedStrikeCard);
		if(Pos == -1)
		{
			TempList.Clear();
			TempList.AddRange(StrikeRobotCards);
			Pos = TempList.IndexOf(SelectedStrikeCard);
			StrikeKind = 1;
		}
		
		if(Pos == -1)
			return;
		
		TempList.Clear();
		TempList = null;
		
		CPairRobotInfo PairInfo;
		if(!m_TeamArrangeCardPairGroup.TryGetValue(Pos, out PairInfo))
			return;
		
		string _uuid = string.Empty;
		if(StrikeKind == 0)
		{
			_uuid = PairInfo.pilotCard;
			if(!string.IsNullOrEmpty(_uuid) && m_HumanCardStates.ContainsKey(_uuid))
				m_HumanCardStates[_uuid] = 0;
			
			PairInfo.pilotCard = null;
		}
		else if(StrikeKind == 1)
		{
			_uuid = PairInfo.robotCard;
			if(!string.IsNullOrEmpty(_uuid) && m_RobotCardStates.ContainsKey(_uuid))
				m_RobotCardStates[_uuid] = 0;
			
			PairInfo.robotCard = null;
		}

		SelectedStrikeCard.Parameter = null;
		SelectedStrikeCard.IconID = string.Empty;
		
		UITeamArrangeMainControl.Instance.RefreshLeadingValue(m_TeamArrangeCardPairGroup);

		if(target != null)
			target.RefreshPage();
	}
	#endregion
}
