/*
 * Plain data holders for a card, an item and a material slot; -1 marks an unset ID or value, in
 * line with the card UI treating IDs below 1 as empty.
 */
using UnityEngine;

public class CCardData
{
	public string	m_sUUID			= null;
	public int		m_iCardID		= -1;
	public int		m_iLV           = -1;
    public int      m_iSkillLV      = -1;
    public int      m_iExp          = -1;
}

public class CItemData
{
	public ulong	m_ulSerialID;
	public int		m_iItemID		= -1;
	public int		m_iAmount		= -1;
	public int		m_iNowType;
	public bool		m_bNew;
}

public class CMaterialData
{
	public bool			m_bHasMaterial		= false;
	public CCardData	m_cardData			= new CCardData();
	public CItemData	m_itemData			= new CItemData();
}
