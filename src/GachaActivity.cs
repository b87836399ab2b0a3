/*
 * Sets up a gacha state paid with the main player's activity points, loading "ActivityGacha" data
 * and filling the title and three description labels.
 */
using UnityEngine;

public class GachaActivity : GachaState 
{
	public GachaActivity(UISprite title, UILabel draw1, UILabel draw11, UILabel desc1, UILabel desc2, UILabel desc3) 
							: base(title, draw1, draw11, desc1, desc2, desc3) 
	{ 
		uiContentIDs = new int[] {4017, 4018, 4019};
		LoadData("ActivityGacha");
	} 
	
	public override int GetMoney() { return CDaemon<GameApp>.Instance.GetMainPlayer().ActivityPoint; }

    public override void OnUpdateUI()
    {
        _UpdateTitle("m18_p7");
        _UpdateDescription1(4006, cost);
        _UpdateDescription2(4007, multipleCost);
        // Integer division gives the number of single draws affordable, e.g. 250 points at cost
        // 100 shows 2.
        _UpdateDescription3(4005, CDaemon<GameApp>.Instance.GetMainPlayer().ActivityPoint / cost);
    }

    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
