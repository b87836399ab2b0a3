/*
 * Draw mode paid in gold, with costs from the GachaCash setting and its own dialog for alerts; it
 * hides the multiple-draw button and the second description and shifts the other labels.
 */
using UnityEngine;

public class GachaGold : GachaState {
	public GachaGold(UISprite title, UILabel draw1, UILabel draw11, UILabel desc1, UILabel desc2, UILabel desc3)
		: base(title, draw1, draw11, desc1, desc2, desc3) {
		uiContentIDs = new int[] { 4011, 4012, 4013 };
		LoadData("GachaCash");
	}

	public override int GetMoney() {
		return CDaemon<GameApp>.Instance.GetMainPlayer().Gold;
	}

	public override void OnUpdateUI() {
		// These offsets add up, so each call moves the labels again: two calls move Draw1's parent
		// down 40.
		Draw1.transform.parent.localPosition += Vector3.down * 20.0f;
		Draw11.transform.parent.gameObject.SetActive(false);
		Desc1.gameObject.transform.localPosition += Vector3.up * 15.0f;
		Desc2.gameObject.SetActive(false);
		Desc3.gameObject.transform.localPosition += Vector3.up * 20.0f;
		_UpdateTitle("m18_p8");
		_UpdateDescription1(4003, cost);
		_UpdateDescription2(4004, multipleCost);
		_UpdateDescription3(4005, CDaemon<GameApp>.Instance.GetMainPlayer().Gold / cost);
	}

	public override void _Alert(Transform transform, string msg) {
		var cd = CDaemon<CommonData>.Instance;
		// The dialog reports its result to CallWhenAlertResult on the given transform's object.
		CDaemon<GameApp>.Instance.UIDialog(transform, msg, cd.UIContent(4010), cd.UIContent(100002), transform.gameObject, "CallWhenAlertResult");
	}

	void OnDestroy() {
		MRelease.ClearAllObjectPoint(this);
	}
}
