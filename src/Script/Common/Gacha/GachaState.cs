/*
 * Shared base for the gacha payment modes: it holds the draw labels, reads the single and multiple
 * costs from a settings entry, and answers whether the player's current currency covers a draw.
 * Subclasses set uiContentIDs and call LoadData in their constructor, then supply the currency
 * through GetMoney and fill the labels in OnUpdateUI.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using Object = System.Object;

public abstract class GachaState {
	protected UISprite Title;
	protected UILabel Draw1;
	protected UILabel Draw11;
	protected UILabel Desc1;
	protected UILabel Desc2;
	protected UILabel Desc3;

	protected int cost;
	protected int multipleCost;

	public abstract int GetMoney();
	public abstract void OnUpdateUI();

	protected int[] uiContentIDs = new int[3];

	protected GachaState(UISprite title, UILabel draw1, UILabel draw11, UILabel desc1, UILabel desc2, UILabel desc3) {
		Title = title;
		Draw1 = draw1;
		Draw11 = draw11;
		Desc1 = desc1;
		Desc2 = desc2;
		Desc3 = desc3;
	}

	public int multipleTimes {
		get;
		protected set;
	}

	/// <summary>
	/// Calls GetMoney on every read, so IsEnough compares against the current balance.
	/// </summary>
	public int money {
		get { return GetMoney(); }
	}

	/// <summary>
	/// Key "1" sets the single cost, and any other key sets the multiple cost and its count:
	/// {"1":100,"10":900} gives cost 100, multipleCost 900 and multipleTimes 10. With several such
	/// keys the last one enumerated wins; a missing or non-dictionary setting leaves all three at
	/// 0.
	/// </summary>
	protected void LoadData(string key) {
		var dic = CDaemon<CommonData>.Instance.GetSettingAsMiniJson(key) as Dictionary<string, object>;
		if (dic != null) {
			foreach (var tuple in dic) {
				if (tuple.Key == "1") {
					cost = Convert.ToInt32(tuple.Value);
				}
				else {
					multipleCost = Convert.ToInt32(tuple.Value);
					multipleTimes = Convert.ToInt32(tuple.Key);
				}
			}
		}
	}

	public int GetCost(bool multiple) {
		return multiple ? multipleCost : cost;
	}

	public int GetCost() {
		return GetCost(false);
	}

	public bool IsEnough(bool multiple) {
		return money >= GetCost(multiple);
	}

	public bool IsEnough() {
		return IsEnough(false);
	}

	protected void _UpdateTitle(string spriteName) {
		Title.spriteName = spriteName;
		Title.MakePixelPerfect();
	}

	protected void _UpdateDraw11(int stringID) {
		Draw11.text = CDaemon<CommonData>.Instance.UIContent(stringID);
	}

	/// <summary>
	/// The content string takes the value as its {0} placeholder.
	/// </summary>
	protected void _UpdateDescription1(int stringID, int value) {
		var content = CDaemon<CommonData>.Instance.UIContent(stringID);
		Desc1.text = string.Format(content, value);
	}

	protected void _UpdateDescription2(int stringID, int value) {
		var content = CDaemon<CommonData>.Instance.UIContent(stringID);
		Desc2.text = string.Format(content, value);
	}

	protected void _UpdateDescription3(int stringID, int value) {
		var content = CDaemon<CommonData>.Instance.UIContent(stringID);
		Desc3.text = string.Format(content, value);
	}

	/// <summary>
	/// Shows only the third entry of uiContentIDs, followed by the line break that AppendLine adds.
	/// </summary>
	public void Alert(Transform transform, bool multiple) {
		StringBuilder sb = new StringBuilder();
		sb.AppendLine(CDaemon<CommonData>.Instance.UIContent(uiContentIDs[2]));

		_Alert(transform, sb.ToString());
	}

	public virtual void _Alert(Transform transform, string msg) {
		CDaemon<GameApp>.Instance.UIMessage(transform, msg);
	}

	void OnDestroy() {
		MRelease.ClearAllObjectPoint(this);
	}
}
