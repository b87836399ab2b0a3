using UnityEngine;

public class Present
{
    public int m_iID;
    public EPresentType m_eType;
    public int m_iAmount;
}
