/*
 * Holds the item GameObjects of a menu and a link to its controlling menu; menu controls read and
 * replace the MenuItems array through this component.
 */
using UnityEngine;

public class NGUIMenuPropertyExBase : MonoBehaviour, NGUIExInterface.INGUIMenuPropertyEx
{
    public NGUIExInterface.INGUIMenuControlEx m_UIControl;
    public NGUIExInterface.INGUIMenuControlEx UIControl
    {
        get { return m_UIControl; }
        set { m_UIControl = value; }
    }
    public GameObject[] m_Items;
    public GameObject[] MenuItems
    {
        get { return m_Items; }
        set { m_Items = value; }
    }
}
