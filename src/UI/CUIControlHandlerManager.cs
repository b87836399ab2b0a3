/*
 * Singleton registry of UI handlers keyed by a nonzero HandlerID, which also keeps a per-handler
 * order number used to restack handlers along z. Handlers add themselves after initializing and
 * remove themselves when destroyed, and command lines are routed to them by ID. BringToTop raises
 * one handler's order, then _ArrangeUIOrder sorts handlers by order. It places each one's z after
 * the previous one using the range measured by CUIControlOrderer, and renumbers the orders to the
 * sorted index.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUIControlHandlerManager {
	/// <summary>
	/// A static readonly field yields a single instance, created when the class is first used.
	/// </summary>
	private static readonly CUIControlHandlerManager instance = new CUIControlHandlerManager();

	private Dictionary<int, CUIControlHandler> m_Handlers;
	private Dictionary<int, int> m_HandleOrders;

	private CUIControlHandlerManager() {
		m_Handlers = new Dictionary<int, CUIControlHandler>();
		m_HandleOrders = new Dictionary<int, int>();
	}

	public bool Add(CUIControlHandler handler) {
		// handler HandlerID 不允许设定为 0
		if (handler.HandlerID == 0) {
			Debug.LogError("HandlerID equals 0 : " + handler.gameObject.name);
			return false;
		}

		// 不允许有重复的HandlerID存在
		CUIControlHandler sameIdHandler;
		if (m_Handlers.TryGetValue(handler.HandlerID, out sameIdHandler)) {
			Debug.LogError("Duplicate HandlerID: " + sameIdHandler.gameObject.name + " and " + handler.gameObject.name);
			return false;
		}

		// Handler 必需是Initialized状态
		if (!handler.IsInitialize) {
			Debug.LogError("UnInitialized Handler: " + handler.gameObject.name);
			return false;
		}

		m_Handlers.Add(handler.HandlerID, handler);
		// A new handler takes the current count as its order, so with no removals in between,
		// later additions sort after earlier ones.
		m_HandleOrders.Add(handler.HandlerID, m_HandleOrders.Count);
		return true;
	}

	public bool Remove(CUIControlHandler handler) {
		if (!m_Handlers.ContainsKey(handler.HandlerID))
			return false;

		m_Handlers.Remove(handler.HandlerID);
		m_HandleOrders.Remove(handler.HandlerID);
		return true;
	}

	public bool ProcessCommandLineToHandler(int handlerID, string commandLine) {
		CUIControlHandler handler;
		if (!m_Handlers.TryGetValue(handlerID, out handler))
			return false;

		return handler.ProcessCommandLine(commandLine);
	}

	public bool ProcessCommandLineToHandler(int handlerID, string commandLine, ref string[] results) {
		CUIControlHandler handler;
		if (!m_Handlers.TryGetValue(handlerID, out handler)) {
			// An unknown ID yields a one-entry results array naming it, for example "undefined
			// handler:7".
			List<string> result = new List<string>();
			result.Add("undefined handler:" + handlerID);
			results = result.ToArray();
			return false;
		}

		return handler.ProcessCommandLine(commandLine, ref results);
	}

	public bool BringToTop(int handlerID) {
		CUIControlHandler handler;
		if (!m_Handlers.TryGetValue(handlerID, out handler))
			return false;

		// The handler's order becomes the current count, which after a rearrangement is one past
		// the highest renumbered order.
		m_HandleOrders[handlerID] = m_HandleOrders.Count;
		_ArrangeUIOrder();
		return true;
	}

	protected void _ArrangeUIOrder() {
		List<int> KeyList = new List<int>();
		KeyList.AddRange(m_Handlers.Keys);
		// Ascending by stored order, so lower orders are placed first.
		KeyList.Sort(_UISortComparsion);

		int iIndex = KeyList.Count;
		float zshift = 0.0f;

		for (int i = 0; i < iIndex; i++) {
			int _handlerID = KeyList[i];

			CUIControlHandler _handler = m_Handlers[_handlerID];
			Vector3 _position = _handler.transform.position;
			// World z is zeroed before measuring, so the orderer reads the handler's panels from a
			// common starting depth.
			_position.z = 0.0f;
			_handler.transform.position = _position;
			CUIControlOrderer calculator = new CUIControlOrderer(_handler);

			_position = _handler.transform.localPosition;
			// Local z is minus MinimumZ plus the running shift. For example, a first handler with
			// MinimumZ 5 and MaximumZ -20 lands at z -5, and the shift for the next becomes -5 +
			// -20 - 1 = -26.
			_position.z = calculator.MinimumZ * -1.0f + zshift;
			_handler.transform.localPosition = _position;

			zshift = _position.z + calculator.MaximumZ - 1.0f;
			// Orders are rewritten as the sorted index, compacting them to 0..n-1.
			m_HandleOrders[_handlerID] = i;
		}
	}

	/// <summary>
	/// An ID missing from the order table is logged and compares as equal.
	/// </summary>
	protected int _UISortComparsion(int handlerIDL, int handlerIDR) {
		int orderL = -1;
		int orderR = -1;
		bool bfoundL = false;
		bool bfoundR = false;
		bfoundL = m_HandleOrders.TryGetValue(handlerIDL, out orderL);
		bfoundR = m_HandleOrders.TryGetValue(handlerIDR, out orderR);
		if (!bfoundL) {
			Debug.LogError("undefined handler, ID= " + handlerIDL);
			return (0);
		}
		if (!bfoundR) {
			Debug.LogError("undefined handler, ID= " + handlerIDR);
			return (0);
		}

		return (orderL.CompareTo(orderR));
	}

	/// <summary>
	/// Nulls sort first; otherwise widgets compare by local z plus the z translation of their
	/// world-to-local matrix.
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

		Vector3 lposition = widgetL.cachedTransform.localPosition;
		Vector4 moveValue = widgetL.cachedTransform.worldToLocalMatrix.GetColumn(3);
		lposition.z = lposition.z + moveValue.z; // world-z

		Vector3 rposition = widgetR.cachedTransform.localPosition;
		Vector4 moveValue2 = widgetR.cachedTransform.worldToLocalMatrix.GetColumn(3);
		rposition.z = rposition.z + moveValue2.z; // world-z

		return lposition.z.CompareTo(rposition.z);
	}

	/// <summary>
	/// Nulls sort first; otherwise panels compare by world z.
	/// </summary>
	protected int _PanelSortComparsion(UIPanel panelL, UIPanel panelR) {
		if (panelL == panelR)
			return 0;

		if (panelL == null) {
			if (panelR == null)
				return 0;
			else
				return -1;
		}

		if (panelR == null) {
			return 1;
		}

		Vector3 lposition = panelL.cachedTransform.position;
		return lposition.z.CompareTo(panelR.cachedTransform.position.z); // world-z
	}

	public static CUIControlHandlerManager Instance {
		get { return instance; }
	}
}
