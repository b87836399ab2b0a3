/*
 * Lays out a main menu with five entries: Garage, Mission, WorldMap, Activity and Gacha. Awake
 * caches each entry's transform and its Text label by fixed child names. Start changes the layout
 * only when the screen height is 640. In that case it places, rotates and rescales the entries,
 * resizes two colliders and rescales the labels. At any other height the prefab layout stays as it
 * is. OnItemMouseOver and OnItemMouseOut grow the hovered entry to 1.3 times its size and shrink
 * it back, each over 0.2 seconds.
 */
using UnityEngine;

public class CUIMainMenu : MonoBehaviour
{
    private Transform m_tfGarage;
    private Transform m_tfMission;
    private Transform m_tfWorldMap;
    private Transform m_tfActivity;
    private Transform m_tfGacha;

    private UILabel m_lblGarage;
    private UILabel m_lblMission;
    private UILabel m_lblWorldMap;
    private UILabel m_lblActivity;
    private UILabel m_lblGacha;
    //--------------------------------------------------
    private void Awake()
    {
        // These child names must match the prefab. A missing child leaves a null transform, and
        // Start would then throw at a height of 640.
        m_tfGarage = gameObject.transform.Find("0Garage");
        m_tfMission = gameObject.transform.Find("1Mission");
        m_tfWorldMap = gameObject.transform.Find("2WorldMap");
        m_tfActivity = gameObject.transform.Find("3Activity");
        m_tfGacha = gameObject.transform.Find("4Gacha");

        m_lblGarage = gameObject.transform.Find("0Garage/Text").GetComponent<UILabel>();
        m_lblMission = gameObject.transform.Find("1Mission/Text").GetComponent<UILabel>();
        m_lblWorldMap = gameObject.transform.Find("2WorldMap/Text").GetComponent<UILabel>();
        m_lblActivity = gameObject.transform.Find("3Activity/Text").GetComponent<UILabel>();
        m_lblGacha = gameObject.transform.Find("4Gacha/Text").GetComponent<UILabel>();
    }
    private void Start()
    {
        // Only an exact height of 640 triggers this layout; every other height keeps the values
        // from the prefab.
        if (CDaemon<CommonData>.Instance.ScreenHeight == 640)
        {
            m_tfGarage.localPosition = new Vector3(294.14f, 45.9f, 150f);
            m_tfGarage.localRotation = Quaternion.Euler(new Vector3(8.139997f, 44.18999f, 2.710006f));
            m_tfGarage.localScale = Vector3.one;

            m_tfMission.localPosition = new Vector3(117.8f, 62.6f, 150f);
            m_tfMission.localRotation = Quaternion.Euler(new Vector3(45.60002f, 339.8f, 359.9f));
            m_tfMission.localScale = Vector3.one;

            m_tfWorldMap.localPosition = new Vector3(-34f, 30.7f, 150f);
            // WorldMap and Gacha get no rotation here, so they keep whatever rotation the prefab
            // gives them.
            m_tfWorldMap.localScale = Vector3.one;

            m_tfActivity.localPosition = new Vector3(162.5f, 186.5f, 150f);
            m_tfActivity.localRotation = Quaternion.Euler(new Vector3(3.9f, 313.53f, 354.1f));
            m_tfActivity.localScale = Vector3.one;

            m_tfGacha.localPosition = new Vector3(-269.9f, 30f, 150f);
            m_tfGacha.localScale = Vector3.one;

            // Only Garage and Mission have their click areas resized; both must carry a
            // BoxCollider, or the size assignment throws. The depth is set to 0.
            BoxCollider bcGarage = m_tfGarage.GetComponent<BoxCollider>();
            bcGarage.size = new Vector3(200f, 220f, 0);

            BoxCollider bcMission = m_tfMission.GetComponent<BoxCollider>();
            bcMission.size = new Vector3(130f, 95f, 0);

            // All five labels are scaled to 40 by 40, but only the Garage and Mission labels are
            // also moved and rotated to match their tilted entries.
            m_lblGarage.transform.localPosition = new Vector3(2.86f, 0f, -1f);
            m_lblGarage.transform.localRotation = Quaternion.Euler(new Vector3(7.600009f, 275.7399f, 354.6f));
            m_lblGarage.transform.localScale = new Vector3(40f, 40f, 1f);

            m_lblMission.transform.localPosition = new Vector3(0, 0f, -1f);
            m_lblMission.transform.localRotation = Quaternion.Euler(new Vector3(346.7999f, 5.070001f, 0.71f));
            m_lblMission.transform.localScale = new Vector3(40f, 40f, 1f);

            m_lblWorldMap.transform.localScale = new Vector3(40f, 40f, 1f);

            m_lblActivity.transform.localScale = new Vector3(40f, 40f, 1f);

            m_lblGacha.transform.localScale = new Vector3(40f, 40f, 1f);
        }
    }
    private void OnItemMouseOver(GameObject sender)
    {
        // TweenScale.Begin starts from the sender's current scale, so leaving the entry during the
        // tween reverses it smoothly from where it stands.
        TweenScale.Begin(sender, 0.2f, Vector3.one * 1.3f).method = UITweener.Method.EaseIn;
    }
    private void OnItemMouseOut(GameObject sender)
    {
        // The shrink tween returns to a scale of one, which matches the rest scale Start gives the
        // entries in the 640 layout.
        TweenScale.Begin(sender, 0.2f, Vector3.one).method = UITweener.Method.EaseIn;
    }
    private void OnDestroy()
    {
        // Drops the cached references before handing the component to
        // MRelease.ClearAllObjectPoint.
        m_tfGarage = null;
        m_tfMission = null;
        m_tfWorldMap = null;
        m_tfActivity = null;
        m_tfGacha = null;

        m_lblGarage = null;
        m_lblMission = null;
        m_lblWorldMap = null;
        m_lblActivity = null;
        m_lblGacha = null;

        MRelease.ClearAllObjectPoint(this);
    }
}
