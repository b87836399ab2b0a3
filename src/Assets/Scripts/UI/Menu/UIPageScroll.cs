/*
 * Collects card or item data in lists and builds a UICardPageManager child that lays out pages.
 * Whenever the manager is about to show a page it calls OnPrePageShow. That method copies the
 * page's slice of the active list into the page's item components, updates the counter and the
 * Prev/Next buttons, and raises fpChangePageHandler. ContentType decides which list AddCard and
 * AddItem accept and which one is paged. Fill the list before CreateManager or InitPages, because
 * the page count is read from the list size at that moment.
 */
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using System;

public class CUIPageScroll : MonoBehaviour
{
	public UICardPageManager target;

	public GameObject CardPrefab		= null;				//! 카드 프리팹.
	public UIGrid CardAlignmentPref		= null;				//! 정렬 프리팹
	public int CardPerPage				= 0;				//! 페이지당 카드 총 수.

	public UILabel PageCounter			= null;				//! 좌우 버튼사이에 표시되는 라벨. (현재 페이지)
	public GameObject PrevButton		= null;				//! 좌우 버튼이 나타나지 않게 하기 위해선 부모 게임 오브젝트의 SetActive(false) 처리.
	public GameObject NextButton		= null;				//!

	public Type ContentType				= Type.Card;        //! 타입. 추후 확장을 고려했지만, 실제 장착 버튼 누를 때 카드에 대한 정보가 필요해서 구분죽.

	public Vector3 FirstCardPosition	= Vector3.zero;		//! 첫 번째 카드 로컬 위치 설정용.

	public CUICardItem.CardItemClickHandler fpCardItemClickHandler;                     //! 카드 설정을 더해주기 용이하게 하기 위해.
    public CUIBackpackItem.BackpackItemClickHandler fpBackpackItemClickHandler;         //! 아이템 설정을 더해주기 용이하게 하기 위해.
	public ShowCardItemHandler fpShowCardItemHandler;									//! 카드 설정을 더해주기 용이하게 하기 위해.
	public ShowBackpackItemHandler fpShowBackpackItemHandler;							//! 아이템 설정을 더해주기 용이하게 하기 위해.
	public ChangePageHandler fpChangePageHandler;                                       //! 페이지가 바뀌었을 때 다른 곳에서 이벤트 처리하려고.

	public UICardPageManager.UIDragColliderEvent fpCreateDragCollider;                  //! 원하는 드래그 콜리더를 만들어서 쓰고 싶었다. (CUIBackpackItem의 OnDrag에서 쓴다.)

	/// <summary>
	/// Last page passed to OnPrePageShow; Find searches only this page and returns null before any
	/// page has been shown.
	/// </summary>
	private UICardPage m_cardPage;
	private List<CCardData> m_cardList;                                                 //! 카드 리스트(장착에 사용)
	private List<CItemData> m_itemList;                                                 //! 아이템 리스트(사용에 사용)

	/// <summary>
	/// Reads target directly, so it needs CreateManager or an assigned target first.
	/// </summary>
	public bool Tweening { get { return target.bTween; } }

	private void Awake()
	{
		m_cardList = new List<CCardData>();
		m_itemList = new List<CItemData>();
		m_cardPage = null;

		if (PageCounter != null)
			PageCounter.text = "0 / 0";
	}

	/**
	 * @brief 카드 리스트에 카드 추가.
	 */
	public void AddCard(CCardData data)
	{
		// Cards are ignored unless ContentType is Card; AddItem does the same for Item.
		if (ContentType != Type.Card)
			return;

		m_cardList.Add(data);
	}

	public void AddItem(CItemData data)
	{
		if (ContentType != Type.Item)
			return;

		m_itemList.Add(data);
	}

	public void Clear()
	{
		m_cardList.Clear();
		m_itemList.Clear();

		if (PageCounter != null)
			PageCounter.text = "0 / 0";
	}

	/// <summary>
	/// Every call adds a new child and replaces target; children from earlier calls are not removed
	/// here.
	/// </summary>
	public void CreateManager()
	{
		GameObject go = NGUITools.AddChild(gameObject);

		target = go.AddComponent<UICardPageManager>();
		// The drag-collider callback is handed over before InitManager runs.
		target.OnCreateDragCollider = fpCreateDragCollider;

		InitCardManager();
		InitPages();
	}

	public void CreateManager(int showPage)
	{
		GameObject go = NGUITools.AddChild(gameObject);

		target = go.AddComponent<UICardPageManager>();
		target.OnCreateDragCollider = fpCreateDragCollider;

		InitCardManager();
		InitPages(showPage);
	}

	/**
	 * @uuid로 card item을 찾는다.
	 * 매니저, 사용자에 의한 변경 사항을 보고 return 한다.
	 */
	public CUICardItem Find(String uuid)
	{
		// Only the currently shown page is searched, so a card that sits on another page returns
		// null.
		if (ContentType == Type.Card && m_cardPage != null)
		{
			int childCount = m_cardPage.Items.Length;
			for (int i = 0; i < childCount; ++i)
			{
				CUICardItem temp = m_cardPage.Items[i].GetComponent<CUICardItem>();
				if (temp == null)
					continue;

				if (temp.UUID == uuid)
					return temp;
			}
		}

		return null;
	}

	public CUIBackpackItem Find(ulong serialID)
	{
		if (ContentType == Type.Item && m_cardPage != null)
		{
			int childCount = m_cardPage.Items.Length;
			for (int i = 0; i < childCount; ++i)
			{
				CUIBackpackItem temp = m_cardPage.Items[i].GetComponent<CUIBackpackItem>();
				if (temp == null)
					continue;

				if (temp.SerialID == serialID)
					return temp;
			}
		}

		return null;
	}

	private void InitCardManager()
	{
		target.name = "_ArrangeCardsManager";
		target.CardPrefabRef = CardPrefab;
		target.AlignmentPref = CardAlignmentPref;

        // 페이지 삼분할 (테스트 하면서 조정해야 한다면 이 부분 조정)
		target.PageRange = new Vector2(-800, 800);
		target.CardPerPage = CardPerPage;
		target.InitManager();

		// Moves this scroll object itself, not the manager child, to FirstCardPosition.
		transform.localPosition = FirstCardPosition;
	}

	public void InitPages()
	{
		target.OnPrePageShow = OnPrePageShow;

		if (target)
		{
			if( ContentType == Type.Card)
				target.InitPages(m_cardList.Count);
			else if( ContentType == Type.Item)
				target.InitPages(m_itemList.Count);
		}
	}

    /// <summary>
    /// Rebuilds pages for the current list size while keeping the page index the manager is already
    /// on.
    /// </summary>
    public void InitPagesToCurrentPage()
    {
        target.OnPrePageShow = OnPrePageShow;

        if (target)
        {
            if (ContentType == Type.Card)
                target.InitPages(m_cardList.Count, target.CurrentPageIndex);
            else if (ContentType == Type.Item)
                target.InitPages(m_itemList.Count, target.CurrentPageIndex);
        }
    }

	public void InitPages(int showPage)
	{
		target.OnPrePageShow = OnPrePageShow;

		if (target)
		{
			if (ContentType == Type.Card)
				target.InitPages(m_cardList.Count, showPage);
			else if (ContentType == Type.Item)
				target.InitPages(m_itemList.Count, showPage);
		}
	}

	public int CurrentPageIndex { get { return target.CurrentPageIndex; } }

	private void OnPrePageShow(int index, UICardPage page, UICardPageManager manager)
	{
		if (page == null || page.Items == null || manager == null)
			return;

		// The page's first list index is index times CardPerPage; for example page index 2 with 6
		// per page starts at entry 12.
		int nCardPerPage = manager.CardPerPage;
		int nCardPageIndex = index * nCardPerPage;
		int nChildCount = page.Items.Length;
		m_cardPage = page;

		if (ContentType == Type.Card)
		{
            // GetRange throws unless entries from the page's start index through nChildCount more
            // exist, so the page's Items length must not exceed the remaining data.
            List<CCardData> rTempList = m_cardList.GetRange(nCardPageIndex, nChildCount);

			for (int i = 0; i < nChildCount; ++i)
			{
				CUICardItem refCardItem = page.Items[i].GetComponent<CUICardItem>();
				if (refCardItem == null)
					continue;

				refCardItem.UUID        = rTempList[i].m_sUUID;
				refCardItem.CardID      = rTempList[i].m_iCardID;
				refCardItem.LV          = rTempList[i].m_iLV;
				refCardItem.SkillLV     = rTempList[i].m_iSkillLV;
				refCardItem.Exp         = rTempList[i].m_iExp;
				// Each item gets the manager so it can reach its pager.
				refCardItem.cardPageManager = manager;
				refCardItem.LoadIcon( );

                // A null handler leaves the item's existing click handler in place instead of
                // clearing it.
                if (fpCardItemClickHandler != null)
                    refCardItem.fpCardItemClickHandler = fpCardItemClickHandler;
                
                if (fpShowCardItemHandler != null)
                    fpShowCardItemHandler(refCardItem);
			}
            rTempList = null;
		}
		else if (ContentType == Type.Item)
		{
            List<CItemData> rTempList = m_itemList.GetRange(nCardPageIndex, nChildCount);

			for (int i = 0; i < nChildCount; ++i)
			{
				CUIBackpackItem refBackpackItem = page.Items[i].GetComponent<CUIBackpackItem>();
				if (refBackpackItem == null)
					continue;

				refBackpackItem.SerialID = rTempList[i].m_ulSerialID;
				refBackpackItem.ItemID = rTempList[i].m_iItemID;
				refBackpackItem.Amount = rTempList[i].m_iAmount;
				refBackpackItem.NowType = rTempList[i].m_iNowType;
				refBackpackItem.New = rTempList[i].m_bNew;
				refBackpackItem.cardPageManager = manager;

				if (fpBackpackItemClickHandler != null)
					refBackpackItem.fpBackpackItemClickHandler = fpBackpackItemClickHandler;
				
				if (fpShowBackpackItemHandler != null)
					fpShowBackpackItemHandler(refBackpackItem);
			}
            
            rTempList = null;
		}

		if (PageCounter != null)
		{
			StringBuilder strBuilder = new StringBuilder();
			int nTotalPage = 0;
			int nRest = 0;

			if (ContentType == Type.Card)
			{
				// Rounds up. For example, 13 cards at 6 per page give 2 with remainder 1, so 3
				// pages, and page index 1 then reads "02 / 03".
				nTotalPage = m_cardList.Count / nCardPerPage;
				nRest = m_cardList.Count % nCardPerPage;
			}
			else if (ContentType == Type.Item)
			{
				nTotalPage = m_itemList.Count / nCardPerPage;
				nRest = m_itemList.Count % nCardPerPage;
			}

			if (nRest != 0)
				++nTotalPage;

			// D2 pads both numbers to two digits; the index is zero-based, so one is added for
			// display.
			strBuilder.AppendFormat("{0:D2} / {1:D2}", index + 1, nTotalPage);
			PageCounter.text = strBuilder.ToString();
		}

		if (PrevButton != null)
		{
			// Prev is hidden only on the first page.
			if (index == 0)
				PrevButton.SetActive(false);
			else
				PrevButton.SetActive(true);
		}

		if (NextButton != null)
		{
			int nTotalPage = 0;
			int nRest = 0;

			if (ContentType == Type.Card)
			{
				nTotalPage = m_cardList.Count / nCardPerPage;
				nRest = m_cardList.Count % nCardPerPage;
			}
			else if (ContentType == Type.Item)
			{
				nTotalPage = m_itemList.Count / nCardPerPage;
				nRest = m_itemList.Count % nCardPerPage;
			}

			if (nRest != 0)
				++nTotalPage;

			// Next is hidden when this is the last page. With an empty list the total is 0, so
			// this match never happens.
			if (index + 1 == nTotalPage)
				NextButton.SetActive(false);
			else
				NextButton.SetActive(true);
		}

		if (fpChangePageHandler != null)
			fpChangePageHandler();
	}

	public void PrevPage()
	{
		// A positive x drag moves to the previous page and a negative one, in NextPage, to the
		// next.
		target.OnDrag(new Vector2(10, 0));
	}

	public void NextPage()
	{
		target.OnDrag(new Vector2(-10, 0));
	}

    public void RefreshPage()
    {
        target.RefreshPage();
    }

	private void OnDestroy()
	{
		// Each entry is set to null before the list is cleared and dropped; the item list is
		// handled the same way.
		if (m_cardList != null)
		{
			for (int i = 0; i < m_cardList.Count; ++i)
				m_cardList[i] = null;

			m_cardList.Clear();
			m_cardList = null;
		}

        
        if (m_itemList != null)
        {
            for (int i = 0; i < m_itemList.Count; ++i)
                m_itemList[i] = null;

            m_itemList.Clear();
            m_itemList = null;
        }

        MRelease.ClearAllObjectPoint(this);
	}

	public delegate void ChangePageHandler ();
	public delegate void ShowBackpackItemHandler(CUIBackpackItem backpackItem);
	public delegate void ShowCardItemHandler(CUICardItem cardItem);

	/// <summary>
	/// Card is 0 and Item implicitly 1. The value picks which list and which item component are
	/// used throughout.
	/// </summary>
	public enum Type
	{
		Card = 0,
		Item
	}
}
