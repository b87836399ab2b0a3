/*
 * Shows a popup of sort options and reports the chosen one to a parent object. Awake finds each
 * option's label among this object's children, and Start fills the labels with UI text from
 * CommonData. Init must run before any click, because it stores the parent, the popup object to
 * destroy and the name of the method to call. On the first click, OnSortKind maps the clicked
 * button's name to a SortKind and sends it to the parent by SendMessage. It then shrinks the popup
 * with a tween and destroys the stored instance when the tween ends; later clicks are ignored.
 */
using UnityEngine;

public class CUISort : MonoBehaviour
{
	/// <summary>
	/// SK_DEFAULT and SK_None are aliases of SK_ALL (value 0), so all three compare equal; no
	/// branch in OnSortKind sends SK_QUALITY.
	/// </summary>
	public enum SortKind
	{
		SK_ALL,
		SK_QUALITY,
		SK_HP,
		SK_ATK,
		SK_LEAD,
		SK_MAINELEMENT1,
		SK_MAINELEMENT2,
		SK_MAINELEMENT3,
		SK_JOB1,
		SK_JOB2,
		SK_JOB3,
		SK_JOB4,
		SK_JOB5,
		SK_JOB6,
		SK_LAND,
		SK_SEA,
		SK_SKY,

		SK_DEFAULT = SK_ALL,
		SK_None = SK_ALL,
	}

    /// <summary>
    /// Receives the SendMessage call made in OnSortKind; set by Init, so Init must run before the
    /// first click.
    /// </summary>
    private GameObject      m_parent;
    /// <summary>
    /// Object destroyed once the closing tween finishes, then cleared to null.
    /// </summary>
    private GameObject      m_instance;
    /// <summary>
    /// Name of the method invoked on m_parent, with the chosen SortKind as its single argument.
    /// </summary>
    private string          m_sCallWhenClick;
    /// <summary>
    /// Set by the first handled click, so any further clicks during or after the closing tween
    /// return at once.
    /// </summary>
    private bool            m_bRunOnce;

    private UILabel m_lblAll;
    private UILabel m_lblHP;
    private UILabel m_lblATK;
    private UILabel m_lblLead;
    private UILabel m_lblMainElement1;
    private UILabel m_lblMainElement2;
    private UILabel m_lblMainElement3;
    private UILabel m_lblJob1;
    private UILabel m_lblJob2;
    private UILabel m_lblJob3;
    private UILabel m_lblJob4;
    private UILabel m_lblJob5;
    private UILabel m_lblJob6;
    private UILabel m_lblLand;
    private UILabel m_lblSea;
    private UILabel m_lblSky;

	/// <summary>
	/// Caches each option label by its child path; if a path is missing, Find returns null and the
	/// chained GetComponent call throws, so the prefab hierarchy must match these names exactly.
	/// </summary>
	private void Awake()
	{
        m_lblAll = gameObject.transform.Find( "1AllButton/Label" ).GetComponent<UILabel>();
        m_lblHP = gameObject.transform.Find( "3HPButton/Label" ).GetComponent<UILabel>();
        m_lblATK = gameObject.transform.Find( "4ATKButton/Label" ).GetComponent<UILabel>();
        m_lblLead = gameObject.transform.Find( "5LeadButton/Label" ).GetComponent<UILabel>();
        m_lblMainElement1 = gameObject.transform.Find( "6MainElement1Button/Label" ).GetComponent<UILabel>();
        m_lblMainElement2 = gameObject.transform.Find( "7MainElement2Button/Label" ).GetComponent<UILabel>();
        m_lblMainElement3 = gameObject.transform.Find( "8MainElement3Button/Label" ).GetComponent<UILabel>();
        m_lblJob1 = gameObject.transform.Find( "9Job1Button/Label" ).GetComponent<UILabel>();
        m_lblJob2 = gameObject.transform.Find( "10Job2Button/Label" ).GetComponent<UILabel>();
        m_lblJob3 = gameObject.transform.Find( "11Job3Button/Label" ).GetComponent<UILabel>();
        m_lblJob4 = gameObject.transform.Find( "12Job4Button/Label" ).GetComponent<UILabel>();
        m_lblJob5 = gameObject.transform.Find( "13Job5Button/Label" ).GetComponent<UILabel>();
        m_lblJob6 = gameObject.transform.Find( "2Job6Button/Label" ).GetComponent<UILabel>();
        m_lblLand = gameObject.transform.Find( "14LandButton/Label" ).GetComponent<UILabel>();
        m_lblSea = gameObject.transform.Find( "15SeaButton/Label" ).GetComponent<UILabel>();
        m_lblSky = gameObject.transform.Find( "16SkyButton/Label" ).GetComponent<UILabel>();
	}

    public void Init( GameObject parent, GameObject instance, string sCallWhenClick )
	{
		m_parent = parent;
        m_instance = instance;
        m_sCallWhenClick = sCallWhenClick;
	}

	/// <summary>
	/// Runs after Awake, so the labels are already cached; each label gets the UI text for the ID
	/// passed to UIContent.
	/// </summary>
	private void Start()
	{
        m_lblAll.text = CDaemon<CommonData>.Instance.UIContent( 9028 );
        m_lblHP.text = CDaemon<CommonData>.Instance.UIContent( 9039 );
        m_lblATK.text = CDaemon<CommonData>.Instance.UIContent( 9040 );
        m_lblLead.text = CDaemon<CommonData>.Instance.UIContent( 9041 );
        m_lblMainElement1.text = CDaemon<CommonData>.Instance.UIContent( 9029 );
        m_lblMainElement2.text = CDaemon<CommonData>.Instance.UIContent( 9030 );
        m_lblMainElement3.text = CDaemon<CommonData>.Instance.UIContent( 9031 );
        m_lblJob1.text = CDaemon<CommonData>.Instance.UIContent( 9042 );
        m_lblJob2.text = CDaemon<CommonData>.Instance.UIContent( 9043 );
        m_lblJob3.text = CDaemon<CommonData>.Instance.UIContent( 9044 );
        m_lblJob4.text = CDaemon<CommonData>.Instance.UIContent( 9045 );
        m_lblJob5.text = CDaemon<CommonData>.Instance.UIContent( 9046 );
        m_lblJob6.text = CDaemon<CommonData>.Instance.UIContent( 9047 );
        m_lblLand.text = CDaemon<CommonData>.Instance.UIContent( 9033 );
        m_lblSea.text = CDaemon<CommonData>.Instance.UIContent( 9034 );
        m_lblSky.text = CDaemon<CommonData>.Instance.UIContent( 9035 );
	}

	/// <summary>
	/// Each test is a substring check on the sender's name, and the first test that matches decides
	/// the SortKind. For example, a sender named "4ATKButton" fails the All and HP tests and sends
	/// SK_ATK. If no test matches, nothing is sent, but the popup still closes.
	/// </summary>
	private void OnSortKind( GameObject sender )
	{
        // Guards against a second click while the popup is already closing.
        if ( m_bRunOnce )
        {
            return;
        }

        if ( sender.name.Contains( "All" ) )
        {
            // DontRequireReceiver keeps Unity from reporting an error when the parent has no
            // method with that name.
            m_parent.SendMessage( m_sCallWhenClick, SortKind.SK_ALL, SendMessageOptions.DontRequireReceiver );
        }
        else if ( sender.name.Contains( "HP" ) )
        {
            m_parent.SendMessage( m_sCallWhenClick, SortKind.SK_HP, SendMessageOptions.DontRequireReceiver );
        }
        else if ( sender.name.Contains( "ATK" ) )
        {
            m_parent.SendMessage( m_sCallWhenClick, SortKind.SK_ATK, SendMessageOptions.DontRequireReceiver );
        }
        else if ( sender.name.Contains( "Lead" ) )
        {
            m_parent.SendMessage( m_sCallWhenClick, SortKind.SK_LEAD, SendMessageOptions.DontRequireReceiver );
        }
        else if ( sender.name.Contains( "MainElement1" ) )
        {
            m_parent.SendMessage( m_sCallWhenClick, SortKind.SK_MAINELEMENT1, SendMessageOptions.DontRequireReceiver );
        }
        else if ( sender.name.Contains( "MainElement2" ) )
        {
            m_parent.SendMessage( m_sCallWhenClick, SortKind.SK_MAINELEMENT2, SendMessageOptions.DontRequireReceiver );
        }
        else if ( sender.name.Contains( "MainElement3" ) )
        {
            m_parent.SendMessage( m_sCallWhenClick, SortKind.SK_MAINELEMENT3, SendMessageOptions.DontRequireReceiver );
        }
        else if ( sender.name.Contains( "Job1" ) )
        {
            m_parent.SendMessage( m_sCallWhenClick, SortKind.SK_JOB1, SendMessageOptions.DontRequireReceiver );
        }
        else if ( sender.name.Contains( "Job2" ) )
        {
            m_parent.SendMessage( m_sCallWhenClick, SortKind.SK_JOB2, SendMessageOptions.DontRequireReceiver );
        }
        else if ( sender.name.Contains( "Job3" ) )
        {
            m_parent.SendMessage( m_sCallWhenClick, SortKind.SK_JOB3, SendMessageOptions.DontRequireReceiver );
        }
        else if ( sender.name.Contains( "Job4" ) )
        {
            m_parent.SendMessage( m_sCallWhenClick, SortKind.SK_JOB4, SendMessageOptions.DontRequireReceiver );
        }
        else if ( sender.name.Contains( "Job5" ) )
        {
            m_parent.SendMessage( m_sCallWhenClick, SortKind.SK_JOB5, SendMessageOptions.DontRequireReceiver );
        }
        else if ( sender.name.Contains( "Job6" ) )
        {
            m_parent.SendMessage( m_sCallWhenClick, SortKind.SK_JOB6, SendMessageOptions.DontRequireReceiver );
        }
        else if ( sender.name.Contains( "Land" ) )
        {
            m_parent.SendMessage( m_sCallWhenClick, SortKind.SK_LAND, SendMessageOptions.DontRequireReceiver );
        }
        else if ( sender.name.Contains( "Sea" ) )
        {
            m_parent.SendMessage( m_sCallWhenClick, SortKind.SK_SEA, SendMessageOptions.DontRequireReceiver );
        }
        else if ( sender.name.Contains( "Sky" ) )
        {
            m_parent.SendMessage( m_sCallWhenClick, SortKind.SK_SKY, SendMessageOptions.DontRequireReceiver );
        }

        // Set whether or not a SortKind was sent, so an unmatched name also ends the popup.
        m_bRunOnce = true;

        // 解除 Tween
        TweenScale.Begin( gameObject, 0.3f, new Vector3( 0.001f, 0.001f, 0.001f ) );

        // TweenScale.Begin has just added or reused a TweenScale on this object, so GetComponent
        // finds it here; the callback runs once the 0.3 second shrink completes.
        GetComponent<TweenScale>().onFinished = ( UITweener a ) =>
            {
                // Nulling the field afterwards drops the reference to the destroyed object.
                GameObject.Destroy( m_instance );
                m_instance = null;
                return;
            };

        return;
	}
}
