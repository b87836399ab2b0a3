/*
 * Holds one page of card items. NGUI TweenPosition and UIGrid components, added in Awake, slide
 * the page and lay out its children. Items are either cloned from the card prefab (Create) or
 * swapped in from the UICardPageManager pool (InsertCards), and each is named by its index.
 * TweenTo moves the page and raises OnTweenFinish when the tween completes. CardPrefab must be set
 * before Create, and CardPageManager before InsertCards.
 */
using System.Collections.Generic;
using UnityEngine;

public class UICardPage : MonoBehaviour
{
	public delegate void TweenFinishEvent( UICardPage sender );
	
	public TweenFinishEvent OnTweenFinish;
	
	public GameObject[] Items;
	
	private UICardPageManager m_Manager;
	private GameObject m_CardPrefabRef;
	private TweenPosition m_TP;
	private UIGrid m_Grid;
	
	private bool m_bFunctionEnable;
	
	void Awake()
	{
		// The tween and grid are added from code, so the page object needs no preset components.
		m_TP = gameObject.AddComponent<TweenPosition>();
		m_TP.Reset();
		
		m_Grid = gameObject.AddComponent<UIGrid>();
	}
	
	void OnDestroy()
	{
		CardPrefab = null;
		
		m_TP = null;
		m_Grid = null;
		
		MRelease.ClearAllObjectPoint( this );
	}
	
	public virtual void Create( int itemCount )
	{
		// Old items are destroyed first, so Create replaces the page contents rather than
		// appending; an itemCount of 0 or less stops after this step.
		if( Items != null )
		{
			foreach( GameObject item in Items )
				Destroy( item );
		}
		
		if( itemCount <= 0 )
			return;
		
		List<GameObject> list_item = new List<GameObject>();
		// The prefab is active only while cloning, so every clone starts active while the template
		// stays hidden.
		m_CardPrefabRef.SetActive( true );
		for( int i = 0 ;i < itemCount ;++i )
		{
			GameObject item = _CreateItem();
			if( item != null )
			{
				item.name = i.ToString();
				list_item.Add( item );
			}
		}
		m_CardPrefabRef.SetActive( false );
		
		Items = list_item.ToArray();
	}
	
	public virtual void InsertCards( int itemCount )
	{
		if( !CardPageManager )
			return;
		
		// Current items go back to the pool, and Items is replaced by itemCount borrowed ones; the
		// loop below indexes Items[0..itemCount-1].
		CardPageManager.ReturnPool( ref Items );
		CardPageManager.BorrowPool( itemCount, ref Items );
		
		int cur_page = CardPageManager.CurrentPageIndex;
		int cards_per_page = CardPageManager.CardPerPage;
		
		// Names continue across pages: page 2 with 6 cards per page gives "12" to "17".
		int base_no = cur_page * cards_per_page;
		for( int i = 0 ;i < itemCount ;++i )
		{
			GameObject item = Items[ i ];
			
			Transform item_tans = item.transform;
			item_tans.parent = transform;
			item_tans.localPosition = Vector3.zero;
			item_tans.localRotation = Quaternion.identity;
			item_tans.localScale = Vector3.one;
			
			item.name = ( i + base_no ).ToString();
			
			item.SetActive( true );
		}
	}
	
	private GameObject _CreateItem()
	{
		GameObject item = Instantiate( m_CardPrefabRef ) as GameObject;
		
		Transform item_tans = item.transform;
		item_tans.parent = transform;
		item_tans.localPosition = Vector3.zero;
		item_tans.localRotation = Quaternion.identity;
		item_tans.localScale = Vector3.one;
		
		return item;
	}
	
	public virtual void TweenTo( Vector3 v3, float duration )
	{
		// The tween starts from the current position, so an interrupted slide continues from where
		// it stopped.
		m_TP.from = transform.localPosition;
		m_TP.to = v3;
		
		m_TP.duration = duration;
		m_TP.method = UITweener.Method.EaseOut;
		m_TP.Reset();
		m_TP.Play( true );
		
		// The handler is set on each call and cleared in TweenFinish, so OnTweenFinish fires once
		// per TweenTo.
		m_TP.onFinished = TweenFinish;
	}
	
	private void TweenFinish( UITweener tweener )
	{
		m_TP.onFinished = null;
		
		if( OnTweenFinish != null )
			OnTweenFinish( this );
	}
	
	/// <summary>
	/// This flag is only stored here and is not read anywhere in this class.
	/// </summary>
	public bool FunctionEnable
	{
		get{ return m_bFunctionEnable; }
		set{ m_bFunctionEnable = value; }
	}
	
	public UIGrid AlignmentGrid
	{
		get{ return m_Grid; }
	}
	
	public GameObject CardPrefab
	{
		set{ m_CardPrefabRef = value; }
	}
	
	public UICardPageManager CardPageManager
	{
		get{ return m_Manager; }
		set{ m_Manager = value; }
	}
}
