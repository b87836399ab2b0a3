/*
 * Measures the depth range of a UI object's panels and widgets, either on construction or through
 * Calculate. It starts both bounds at the z of the object's world-to-local translation. It then
 * sorts each panel's widgets by the same matrix z and negates the values of the first and last
 * widget. Across panels, MinimumZ keeps the greatest first-widget value and MaximumZ the least
 * last-widget value. The manager reads these bounds to stack handlers.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary> 运算Z值 </summary>
public class CUIControlOrderer {
	private GameObject m_UIObject = null;
	
	private float m_fMinimumZ = 0.0f;
	private float m_fMaximumZ = 0.0f;
	
	public CUIControlOrderer(CUIControlHandler handler) {
		if (handler != null) {
			m_UIObject = handler.gameObject;
		}
		Calculate();
	}

	public CUIControlOrderer(GameObject UIObject) {
		m_UIObject = UIObject;
		Calculate();
	}
	
	public bool Calculate() {
		m_fMaximumZ = 0.0f;
		m_fMinimumZ = 0.0f;

		// With no object, both bounds stay 0 and false is returned.
		if (m_UIObject == null)
			return false;
			
		// If there are no panels, or no panel has widgets, both bounds keep this starting value.
		Vector3 position = m_UIObject.transform.worldToLocalMatrix.GetColumn(3);
		m_fMinimumZ = m_fMaximumZ = position.z;

		UIPanel[] panels = m_UIObject.gameObject.GetComponentsInChildren<UIPanel>();
		if (panels == null || panels.Length == 0)
			return true;
		
		bool bElementInMinimum = false;
		foreach (UIPanel panel in panels) {
			position = m_UIObject.transform.worldToLocalMatrix.GetColumn(3);
			float minShift = position.z;
			float maxShift = position.z;

			if (panel.widgets.size > 0)
			{
				List<UIWidget> widgets = new List<UIWidget>();
				widgets.AddRange(panel.widgets.ToArray());

				if (widgets != null && widgets.Count > 0) {
					// Sorted ascending by raw matrix z, so the first widget holds the smallest
					// value before negation.
					widgets.Sort(_WidgetSortComparsion);

					Transform _ctf = widgets[0].cachedTransform;
					position = _ctf.worldToLocalMatrix.GetColumn(3);
					position.z *= -1.0f; // change world-z to local-z
					minShift = position.z;

					// Minimum Z 最小
					if (!bElementInMinimum) {
						m_fMinimumZ = minShift;
					} else if (m_fMinimumZ < minShift) {
						m_fMinimumZ = minShift;
					}

					_ctf = widgets[widgets.Count - 1].cachedTransform;
					position = _ctf.worldToLocalMatrix.GetColumn(3);
					position.z *= -1.0f; // change world-z to local-z
					maxShift = position.z;

					// Maximum Z 最大
					if (!bElementInMinimum) {
						m_fMaximumZ = maxShift;
					} else if (m_fMaximumZ > maxShift) {
						m_fMaximumZ = maxShift;
					}

					// first-element in minimum
					bElementInMinimum = true;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Nulls sort first; otherwise widgets compare by the z of their world-to-local translation
	/// column.
	/// </summary>
	protected int _WidgetSortComparsion(UIWidget widgetL, UIWidget widgetR) {
		if (widgetL == widgetR)
			return 0;
		
		if (widgetL == null) {
			if (widgetR == null)
				return 0;
			else
				return -1;
		}
		
		if (widgetR == null) {
			return 1;
		}

		Vector3 lposition = widgetL.cachedTransform.worldToLocalMatrix.GetColumn(3);
		Vector3 rposition = widgetR.cachedTransform.worldToLocalMatrix.GetColumn(3);

		return lposition.z.CompareTo(rposition.z);
	}

	public float MinimumZ { get { return m_fMinimumZ; } }
	public float MaximumZ { get { return m_fMaximumZ; } }
	/// <summary>
	/// The difference of the two bounds, for example -20 - 5 = -25.
	/// </summary>
	public float ShiftZ { get { return m_fMaximumZ - m_fMinimumZ; } }
}
