using UnityEngine;

public class CItem
{
	public ulong serialID;
	public int itemID = -1;

	public int nowType;

	// number of current item this instance holding
	public int amount = -1;
}
