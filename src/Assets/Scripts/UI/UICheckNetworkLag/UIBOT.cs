using UnityEngine;

public class UIBOT : MonoBehaviour 
{
    // Declare UILabel    
    public UILabel m_Level;
    public UILabel m_Time;
    public UILabel m_OnLimit;
    public UILabel m_MoneyPerMin;
    public UILabel m_ExpPerMIn;
    public UILabel m_MoneyGet;
    public UILabel m_ExpGet;


	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}
}
