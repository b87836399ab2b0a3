/*
 * Wraps a UILabel so its position, scale, size, color and text can be read and set through one
 * control. Each accessor falls back to a neutral value, or ignores the write, when no label is
 * linked.
 */
using UnityEngine;

/// <summary> 带表现属性的Label 组件 </summary>
public class NGUIControlLabelEx : NGUIVisibleControlExBase
{
	public UILabel LabelReference = null;

	protected override bool _OnControlAwake()
	{
		// Stops early if the base hook fails, so no label lookup happens.
		if (!base._OnControlAwake())
			return false;

		// 遺失
		if (LabelReference == null) {
			LabelReference = GetComponent<UILabel>();
		}
		// 找不到
		if (LabelReference == null) {
			// Fails when neither the inspector nor this GameObject supplies a UILabel; the
			// accessors then return zeros, the empty color or null.
			return false;
		}
		return true;
	}

	protected override bool _OnControlDespose()
	{
		base._OnControlDespose();

		// Dropping the reference on destroy sends later accessor calls to their fallback branches.
		LabelReference = null;
		return true;
	}
	
	
	public virtual Vector3 LocalPosition { 
		get {
			if (LabelReference)
				return LabelReference.cachedTransform.localPosition; 
			else
				return Vector3.zero;
		}
		set {
			if (LabelReference)
				LabelReference.cachedTransform.localPosition = value;
		}
	}

	/// <summary>
	/// Font size is the label transform's x and y local scale; setting it converts the Vector2 to a
	/// Vector3 with z 0.
	/// </summary>
	public virtual Vector2 FontSize { 
		get {
			if (LabelReference) {
				Vector3 scale = LabelReference.cachedTransform.localScale;
				return new Vector2(scale.x, scale.y);
			} else
				return Vector2.zero;
		}
		set {
			if (LabelReference)
				LabelReference.cachedTransform.localScale = value;
		}
	}

	public virtual Vector2 RelativeSize {
		get {
			if (LabelReference) {
				return LabelReference.relativeSize;
			} else
				return Vector2.zero;
		}
	}

	// 颜色成份

	public Color color { 
		get {
			if (LabelReference) 
				return LabelReference.color;
			else
				return NGUIControlUitilityEx.EmptyColor;
		}
		set {
			if (LabelReference)
				LabelReference.color = value;
		}
	}

	// String content
	public virtual string text
	{
		get
		{
			if (LabelReference) {
				return LabelReference.text;
			} else
				return null;
		}
		set
		{
			if (LabelReference) {
				LabelReference.text = value;
			}
		}
	}
}
