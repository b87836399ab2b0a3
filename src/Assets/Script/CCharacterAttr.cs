/*
 * Holds a character's level, HP and max HP in a three-slot array at indexes 0, 1 and 2, named as
 * in m_AttrString. Out-of-range indexes are ignored on write and read as 0.
 */
using UnityEngine;




public class CCharacterAttr : MonoBehaviour
{
	/// <summary>
	/// Index constants for the HP and MaxHP slots; level has none.
	/// </summary>
	public static class AttrType { public const int eHitPoint = 1; public const int eMaxHP = 2; }

	private int[] m_Attr = new int[3];

	public static string[]	m_AttrString = new string[]
	{
		"Lv",
		"HP",
		"MaxHP"
	};
	
	public int[] Attr
	{
		get
		{
			return m_Attr;
		}
		set
		{
			m_Attr = value;
		}
	}

	public void SetAttr(int iIndex, int iValue)
	{
		if ((iIndex >= 0)&&(iIndex < 3))
		{
			m_Attr[iIndex] = iValue;
		}
	}

	public void AddAttr(int iIndex, int iValue)
	{
		if ((iIndex >= 0)&&(iIndex < 3))
		{
			m_Attr[iIndex] += iValue;
		}
	}

	public int GetAttr(int iIndex)
	{
		if ((iIndex >= 0)&&(iIndex < 3))
		{
			return m_Attr[iIndex];
		}
		return 0;
	}

	public int LV
	{
		get
		{
			return m_Attr[0];
		}
	}
	public int HP
	{
		get
		{
			return m_Attr[1];
		}
	}

	public int MaxHP
	{
		get
		{
			return m_Attr[2];
		}
	}

	public bool IsDead()
	{
		return HP <= 0;
	}
}
