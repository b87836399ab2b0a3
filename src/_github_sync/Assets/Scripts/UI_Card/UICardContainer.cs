/*
 * A UI slot shows a card image and can be a drag source, a drop target or both, as set by the
 * CardContainerType flags. Pressing a draggable slot spawns a drag card through UIDragCardRoot and
 * hands it the touch. When that card is dropped, it calls back into _CardDragTo on this slot. From
 * there, either the OnMovingCard listener handles the move, or the icon and Parameter are copied
 * into the destination and the move-out and move-in events are raised. The image widget is
 * resolved as a UISprite, then a UITexture, and a UITexture is added if neither exists; IconID
 * drives that widget.
 */
using UnityEngine;
using System;

public class UICardContainer : MonoBehaviour
{
	public delegate void DelegateEvent( UICardContainer sender );
	
	/// <summary>
	/// These are bit flags: DragAndDrop (3) is Drag (1) OR Drop (2), so AllowDrag and AllowDrop
	/// each test a single bit.
	/// </summary>
	public enum ContainerType
	{
		None = 0x00,
		Drag = 0x01,
		Drop = 0x02,
		DragAndDrop = 0x03,
	}
	
	public DelegateEvent OnCardMoveIn;		//需要為每張牌設定「移進事件」
	public DelegateEvent OnCardMoveOut;		//需要為每張牌設定「移出事件」
	public DelegateEvent OnCardStartDrag;	//需要為每張牌設定「拖曳開始」
	
	//需要為每張牌設定「移動中事件」
	public delegate void MovingCardDelegate( UICardContainer fromContainer, UICardContainer toContainer );
	public MovingCardDelegate OnMovingCard;
	
	//需要為每張牌設定「拖曳牌事件」
	public delegate void CardDraggingDelegate( UICardContainer sender, Vector2 delta );
	public CardDraggingDelegate OnCardDragging;
	
	public GameObject CardItem;
	
	protected UIWidget mCardWidget;
	
	public ContainerType CardContainerType;
	
	protected string mIconID;
	
	/// <summary>
	/// These bit masks are filled in Awake, so the AllowDrag and AllowDrop results depend on Awake
	/// having already run.
	/// </summary>
	protected byte mDragByte;			//唯讀 / 運算用
	protected byte mDropByte;
	private object mParameter;
	
	void Awake()
	{
		if( CardItem == null )
		{
			Debug.LogError( "unassign CardItem, self destroy" );
			UnityEngine.Object.Destroy( this );
		}
		_GetCardImage();
		mDragByte = (byte)ContainerType.Drag;
		mDropByte = (byte)ContainerType.Drop;
	}
	
	void OnDestroy()
	{
		mCardWidget = null;
		CardItem = null;
		
		MRelease.ClearAllObjectPoint( this );
	}
	
	void Start()
	{
		// Only a draggable container needs the shared drag-card root; drop-only containers skip
		// this check.
		if( AllowDrag )
		{
			if( UIDragCardRoot.Instance == null )
			{
				Debug.LogError( "unassign UIDragCardRoot.Instance, self destroy" );
				UnityEngine.Object.Destroy( this );
				return;
			}
		}
	}
	
	void OnPress( bool bPress )
	{
		if( bPress && AllowDrag )
		{
			GameObject goDragCard = UIDragCardRoot.Instance.CreateDragCard();
			UIDragCard comp_dragCard = goDragCard.GetComponent<UIDragCard>();
			comp_dragCard.CardID = IconID;
			// NGUI sends the rest of this touch's press and drag events to these objects, so the
			// spawned card takes over from this container.
			UICamera.currentTouch.current = goDragCard;
			UICamera.currentTouch.pressed = goDragCard;
			UICamera.currentTouch.dragged = goDragCard;
			
			// When the drag card is released over a target, the callback returns to this source
			// container, which decides the move.
			comp_dragCard.OnCardDropTo = _CardDragTo;	//丟下事件
			
			//Start Drag
			comp_dragCard.OnPress( true );
			//強制被拖曳的卡片接收拖曳的介面, 不用伴著 Finger 移動
			
			if( OnCardStartDrag != null )
				OnCardStartDrag( this );	//開始拖曳某張卡片
		}
	}
	
	void OnDrag( Vector2 delta )
	{
		if( OnCardDragging != null )
		{
			OnCardDragging( this, delta );
		}
	}
	
	/// <summary>
	/// Looks for a UISprite first, then a UITexture, and adds a UITexture when neither exists, so a
	/// widget is always found.
	/// </summary>
	protected void _GetCardImage()
	{
		mCardWidget = CardItem.GetComponent<UISprite>();
		if( mCardWidget == null )
		{
			mCardWidget = CardItem.GetComponent<UITexture>();
			if( mCardWidget == null )
			{
				mCardWidget = CardItem.AddComponent<UITexture>();
			}
		}
	}
	
	protected virtual void _CardDragTo( UIDragCard sender, UICardContainer destinationContainer )
	{
		_MovingCardTo( destinationContainer );
	}
	
	protected virtual bool _MovingCardTo( UICardContainer toContainer )
	{
		// A drop with no target, onto itself, or onto a container that refuses drops only resets
		// the tint to white and returns false; no events fire.
		if( toContainer == null || toContainer == this || toContainer.AllowDrop == false )
		{
			CardColor = Color.white;
			return false;
		}
		// A set OnMovingCard listener takes over the whole move: no icon copy, no Parameter copy
		// and no OnCardMoveOut happen here.
		if( OnMovingCard != null )
			OnMovingCard( this, toContainer );
		else
		{
			// The default move copies the icon into the target, which raises the target's
			// OnCardMoveIn, then copies Parameter, then raises this slot's OnCardMoveOut; the
			// source keeps its own IconID.
			toContainer._DropCard( this );
			toContainer.Parameter = Parameter;
			
			if( OnCardMoveOut != null )
				OnCardMoveOut( this );
		}
		return true;
	}
	
	protected virtual bool _DropCard( UICardContainer fromContainer )
	{
		if( fromContainer == null || AllowDrop == false )
			return false;
		IconID = fromContainer.IconID;
		
		if( OnCardMoveIn != null )
			OnCardMoveIn( this );
		return true;
	}
	
	public virtual bool AllowDrag
	{
		// For example, Drop (2) & 1 gives 0, so false; DragAndDrop (3) & 1 gives 1, so true.
		get{ return ((byte)CardContainerType & mDragByte) == mDragByte; }
		set
		{
			// Clearing ANDs with the other mask: DragAndDrop (3) & Drop (2) leaves 2, so only Drop
			// stays.
			byte bt_container = (byte)CardContainerType;
			if( value )
				bt_container |= mDragByte;
			else
				bt_container &= mDropByte;
			
			CardContainerType = (ContainerType)bt_container;
		}
	}
	
	public virtual bool AllowDrop
	{
		get{ return ((byte)CardContainerType & mDropByte) == mDropByte; }
		set
		{
			byte bt_container = (byte)CardContainerType;
			if( value )
				bt_container |= mDropByte;
			else
				bt_container &= mDragByte;
			
			CardContainerType = (ContainerType)bt_container;
		}
	}
	
	public virtual UIWidget CardWidget
	{
		get
		{
			// Resolves the widget again if OnDestroy has cleared it, or if it is read before
			// Awake.
			if( mCardWidget == null )
			{
				_GetCardImage();
			}
			return mCardWidget;
		}
	}

	public virtual UISprite CardUISprite
	{
		get {
			// The widget is a single component, so at most one of CardUISprite and CardUITexture
			// is non-null.
			return CardWidget as UISprite;
		}
	}
	
	public virtual UITexture CardUITexture
	{
		get{
			return CardWidget as UITexture;
		}
	}
	
	public virtual Color CardColor
	{
		get{ return CardWidget.color; }
		set{ CardWidget.color = value; }
	}
	
	private bool mCardGrayScaled;
	public virtual bool CardGrayScaled
	{
		get{ return mCardGrayScaled; }
		set{
			// The colour is only recalculated on a change; gray or white overwrites any tint set
			// through CardColor.
			if( mCardGrayScaled == value )
				return;
			mCardGrayScaled = value;
			if( CardUISprite != null )
				CardUISprite.color = mCardGrayScaled ? Color.gray : Color.white;
			
			if( CardUITexture == null )
				return;
			CardUITexture.color = mCardGrayScaled ? Color.gray : Color.white;
		}
	}
	
	public virtual string IconID
	{
		get{ return mIconID; }
		set{
			// Skipping an unchanged ID also avoids adding another texture loader below.
			if( mIconID == value )
				return;
			mIconID = value;
			if( CardUISprite != null )
			{
				CardUISprite.spriteName = mIconID;
				
				// A null or empty ID hides the sprite instead of drawing nothing by name.
				if( string.IsNullOrEmpty( mIconID ) )	//不顯示圖片
					CardUISprite.enabled = false;
				else
					CardUISprite.enabled = true;
				
				CardUISprite.MakePixelPerfect();
			}
			else
			{
				// On the texture path, each ID change adds a new UIIconTextureLoader; the
				// gray-scale state is passed before the ID.
				UIIconTextureLoader comp_iconLoader = CardItem.AddComponent<UIIconTextureLoader>();
				comp_iconLoader.GrayScaled = CardGrayScaled;
				comp_iconLoader.UIIconID = value;
			}
		}
	}
	
	/// <summary>
	/// An opaque payload that travels with the card on default moves.
	/// </summary>
	public virtual object Parameter
	{
		get{ return mParameter;}
		set{ mParameter = value; }
	}
}
