/*
 * Unity component holding a player's level (starting at 1), experience and read-only name.
 */
using UnityEngine;

public class CPlayer : MonoBehaviour
{
	protected long m_lExp = 0;
	protected string m_sName = string.Empty;
	protected int m_iLevel = 1;
	
	
	void Awake()
	{
	}
	
	protected virtual void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
		//需要所有的监测数据都在OnDestroy后自动清零
		
	}
	
	public int LV
	{
		get{return m_iLevel;}
		set{m_iLevel = value;}
	}
	
	public long Exp
	{
		get{return m_lExp;}
		set{m_lExp = value;}
	}

	/// <summary>
	/// Name has no setter, so only subclasses can change m_sName.
	/// </summary>
	public string Name
	{
		get{return m_sName;}
	}
}
