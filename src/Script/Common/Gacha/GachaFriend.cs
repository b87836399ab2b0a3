/*
 * Draw mode paid in friend points: costs come from the GachaFree setting, and the labels show the
 * single and multiple costs and how many single draws the current points cover.
 */
#region UnityEngine Namespace
using UnityEngine;
#endregion

public class GachaFriend : GachaState {
	public GachaFriend(UISprite title, UILabel draw1, UILabel draw11, UILabel desc1, UILabel desc2, UILabel desc3)
		: base(title, draw1, draw11, desc1, desc2, desc3) {
		uiContentIDs = new int[] { 4014, 4015, 4016 };
		LoadData("GachaFree");
	}

	public override int GetMoney() {
		return CDaemon<GameApp>.Instance.GetMainPlayer().FriendPoint;
	}

	public override void OnUpdateUI() {
		_UpdateTitle("m18_p6");
		_UpdateDraw11(4020);
		_UpdateDescription1(4008, cost);
		_UpdateDescription2(4009, multipleCost);
		// Integer division: 250 points at a cost of 100 show 2, and cost must be nonzero here.
		_UpdateDescription3(4005, CDaemon<GameApp>.Instance.GetMainPlayer().FriendPoint / cost);
	}

	void OnDestroy() {
		MRelease.ClearAllObjectPoint(this);
	}
}
