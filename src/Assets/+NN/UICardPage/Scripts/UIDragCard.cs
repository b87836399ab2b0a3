/*
 * Lets the user drag a card widget across an NGUI screen and drop it onto a container.
 * OnPress(true) records the touch hit point, switches off the SpringPosition and builds a drag
 * plane. OnDrag then moves the transform by the raycast delta on that plane, and OnPress(false)
 * hands off to _Drop. _Drop reports the UICardContainer under the last hit, or null, through
 * OnCardDropTo and then destroys the card. LateUpdate keeps the spring off while pressed and
 * otherwise dampens any leftover momentum. Setting CardID attaches an icon loader to CardItem, and
 * the loader's completion raises OnCardLoad.
 */
using UnityEngine;

[RequireComponent(typeof(SpringPosition))]
[RequireComponent(typeof(UIRoot))]
[RequireComponent(typeof(UITexture))]
public class UIDragCard : IgnoreTimeScale {

    public delegate void DropDelegate(UIDragCard sender, UICardContainer DropTo);
    public DropDelegate OnCardDropTo;

    public delegate void OnCardLoadDelegate(UIDragCard sender);
    public OnCardLoadDelegate OnCardLoad = null;

    public Vector3 scale = Vector3.one;
    public GameObject CardItem;
    protected bool mGrayScale;
    public bool restrictWithinPanel = false;

    Transform target;
    Plane mPlane;
    Vector3 mLastPos;
    UIPanel mPanel;
    bool mPressed = false;
    Vector3 mMomentum = Vector3.zero;
    float mScroll = 0f;
    Bounds mBounds;

    UIWidget mCardWidget;
    string mCardID;

    void Awake()
    {
        if (CardItem == null)
        {
            Debug.LogError("unassign CardSprite, self destroy");
            Destroy(this);
        }
        target = transform;
        _GetCardWidget();
        mCardID = string.Empty;
    }

    void OnDestroy()
    {
        mCardWidget = null;
        MRelease.ClearAllObjectPoint(this);
    }

    /// <summary>
    /// Prefers a UISprite already on CardItem, then a UITexture, and adds a UITexture only when
    /// neither exists, so mCardWidget ends up non-null.
    /// </summary>
    void _GetCardWidget()
    {
        mCardWidget = CardItem.GetComponent<UISprite>();
        if (mCardWidget == null)
            mCardWidget = CardItem.GetComponent<UITexture>();

        if (mCardWidget == null)
            mCardWidget = CardItem.AddComponent<UITexture>();
    }
 
    /// <summary>
    /// When no ancestor panel is found, restricting is switched off, so the bounds code never runs
    /// against a null mPanel.
    /// </summary>
    void FindPanel ()
	{
		mPanel = (target != null) ? UIPanel.Find(target.transform, false) : null;

		if (mPanel == null)
		    restrictWithinPanel = false;
	}
 
    public void OnPress (bool pressed)
	{
		if (enabled && NGUITools.GetActive(gameObject) && target != null)
		{
			mPressed = pressed;
 
            if (pressed)
            {
                // The panel lookup is lazy; after it, restrictWithinPanel stays true only if a
                // panel was found, so the bounds call below has a panel to use.
                if (restrictWithinPanel && mPanel == null)
                    FindPanel();

                if (restrictWithinPanel)
                    mBounds = NGUIMath.CalculateRelativeWidgetBounds(mPanel.cachedTransform, target);
 
                // Remove all momentum on press
                mMomentum = Vector3.zero;
                mScroll = 0f;
 
                // Disable the spring movement
                SpringPosition sp = target.GetComponent<SpringPosition>();
 
                if (sp != null)
                    sp.enabled = false;
 
                // Remember the hit position
                mLastPos = UICamera.lastHit.point;

                // Create the plane to drag along
                Transform trans = UICamera.currentCamera.transform;
                // The plane passes through the hit point and faces back along the panel's
                // rotation, or the camera's when there is no panel. Later drag rays therefore land
                // at the card's own depth.
                mPlane = new Plane((mPanel != null ? mPanel.cachedTransform.rotation : trans.rotation) * Vector3.back, mLastPos);
            }
            else
            {
                // Every release ends in _Drop, which destroys the card whether or not it landed on
                // a container.
                _Drop();
            }
		}
	}
 
    void OnDrag(Vector2 delta)
	{
		if (enabled && NGUITools.GetActive(gameObject) && target != null)
		{
			// With BasedOnDelta, NGUI can suppress the click when the touch has moved more than
			// its drag threshold.
			UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
 
		    Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);

			float dist = 0f;

            if (mPlane.Raycast(ray, out dist))
			{
				Vector3 currentPos = ray.GetPoint(dist);
				Vector3 offset = currentPos - mLastPos;
				mLastPos = currentPos;
                
				// Applies scale per axis in the target's local space. For example, scale (1,0,1)
				// turns a local offset of (2,3,0) into (2,0,0), which locks local-y movement.
				if (offset.x != 0f || offset.y != 0f)
				{
                    offset = target.InverseTransformDirection(offset);
                    offset.Scale(scale);
                    offset = target.TransformDirection(offset);
                }

                // Move the target directly by the delta
                if (restrictWithinPanel)
                {
                    Vector3 before = target.localPosition;
                    target.position += offset;
                    // Shifts the cached bounds by the same local move, so they keep matching the
                    // card's position.
                    mBounds.center = mBounds.center + (target.localPosition - before);
                }
                else
                {
                    target.position += offset;
                }
            }
        }
    }

    void LateUpdate ()
	{
        // 忽略倍速
        float delta = UpdateRealTimeDelta();

        if (target == null) return;

		// If we have a scroll value, continue it
		if (mPressed)
		{
			// Disable the spring movement
            SpringPosition sp = target.GetComponent<SpringPosition>();

            if (sp != null)
                sp.enabled = false;

			mScroll = 0f;
        }
        else
        {
		    // Momentum gains -mScroll×0.05 along each scale axis, while mScroll springs toward
		    // zero at strength 20.
		    mMomentum += scale * (-mScroll * 0.05f);
			mScroll = NGUIMath.SpringLerp(mScroll, 0f, 20f, delta);
		
 		    // Only momentum above 0.0001 moves the card; below it, the scroll value is cleared.
 		    if (mMomentum.magnitude > 0.0001f)
		    {
				if (mPanel == null) FindPanel();
 
				// Move the target

                if (mPanel != null)
                {
			        // SpringDampen returns this frame's step and decays mMomentum at strength 9.
			        target.position += NGUIMath.SpringDampen(ref mMomentum, 9f, delta);
    
                    // Restrict the target from leaving the panel's bounds
                    if (restrictWithinPanel && mPanel.clipping != UIDrawCall.Clipping.None)
                    {
                        mBounds = NGUIMath.CalculateRelativeWidgetBounds(mPanel.cachedTransform, target);

                        if (!mPanel.ConstrainTargetToBounds(target, ref mBounds, false))
                        {
                            SpringPosition sp = target.GetComponent<SpringPosition>();

                            if (sp != null)
                                sp.enabled = false;
                        }
                    }

                    // Returns early to skip the final dampening, because the move above has
                    // already decayed the momentum this frame.
                    return;
                }
            }
            else
            {
			    mScroll = 0f;
            }
        }

        // Dampen the momentum
        NGUIMath.SpringDampen(ref mMomentum, 9f, delta);
    }

    /// <summary>
    /// Each path calls OnCardDropTo before Destroy, passing null when the last hit has no collider
    /// or no UICardContainer. The GameObject is removed only at the end of the frame, so listeners
    /// can still read it during the callback.
    /// </summary>
    void _Drop()
    {
        var Hit = UICamera.lastHit;
        var Col = Hit.collider;
        if (Col == null)
        {
            if (OnCardDropTo != null) OnCardDropTo(this, null);
            Destroy(gameObject);
            return;
        }

        var container = Col.gameObject.GetComponent<UICardContainer>();
        if (container == null)
        {
            if (OnCardDropTo != null) OnCardDropTo(this, null);
            Destroy(gameObject);
            return;
        }

        if (OnCardDropTo != null) OnCardDropTo(this, container);
        Destroy(gameObject);
    }

    public bool CardGrayScaled
    {
        get { return mGrayScale; }
        set { mGrayScale = value; }
    }

    public string CardID
    {
        get { return mCardID; }
        set
        {
            mCardID = value;
            // Each assignment adds another UIIconTextureLoader to CardItem. GrayScaled is copied
            // from mGrayScale at this moment, so CardGrayScaled has to be set before CardID for it
            // to apply.
            UIIconTextureLoader IconLoader = CardItem.AddComponent<UIIconTextureLoader>();
            IconLoader.OnIconLoaded = (UIIconTextureLoader a) => 
            { 
                if (OnCardLoad != null)
                    OnCardLoad(this); 
            };
            IconLoader.GrayScaled = mGrayScale;
            IconLoader.UIIconID = value;
        }
    }

    public UIWidget CardWidget
    {
        get { 
            // OnDestroy clears the cached widget; this lookup repeats the search when the field is
            // null.
            if (mCardWidget == null)
                _GetCardWidget();
            return mCardWidget; }
    }

    public UISprite CardSprite
    {
        // Returns null when the widget is a UITexture rather than a sprite.
        get { return mCardWidget as UISprite; }
    }

    public UITexture CardTexture
    {
        // Returns null when the widget is a UISprite.
        get { return mCardWidget as UITexture; }
    }
}
