/*
 * Binds one pilot's icon, quality badge, job sprite, name, skill and skill level to NGUI widgets,
 * and each setter does nothing when its widget is unassigned. The name, skill and skill level
 * getters read back from the widgets' text. Clicking the quality badge closes any open character
 * attribute panel and opens a new one beside the friend screen, showing the pilot in pilotInfoID.
 */
using UnityEngine;

[System.Serializable]
public class UIPilotSlot : MonoBehaviour
{
    [SerializeField]
    private UITexture uiPilotIcon;
    [SerializeField]
    private UISprite uiPilotQuality;
    [SerializeField]
    private UISprite uiPilotJob;
    [SerializeField]
    private UILabel uiPilotName;
    [SerializeField]
    private UILabel uiPilotSkill;
    [SerializeField]
    private UILabel uiSkillLevel;

    public int pilotInfoID;
    public int pilotLevel;
    private int m_iPilotQuality;
    private string m_sPilotJob = string.Empty;

    public string pilotIcon
    {
        get { return uiPilotIcon != null && uiPilotIcon.mainTexture != null ? uiPilotIcon.mainTexture.name : string.Empty; }
        set
        {
            if (uiPilotIcon != null)
            {
                // The scale captured here is reapplied once the loader reports the icon loaded, so
                // the icon keeps the scale it had when the setter ran.
                Vector3 scale = uiPilotIcon.transform.localScale;
                UIIconTextureLoader loader = uiPilotIcon.GetComponent<UIIconTextureLoader>();
                // A loader is added on first use and reused by later assignments.
                if (loader == null)
                {
                    loader = uiPilotIcon.gameObject.AddComponent<UIIconTextureLoader>();
                }
                if (loader != null)
                {
                	loader.OnIconLoaded = (_ => uiPilotIcon.transform.localScale = scale);
                	loader.UIIconID = value;
                }
            }
        }
    }
    public int pilotQuality
    {
        get { return m_iPilotQuality; }
        set
        { 
            if (uiPilotQuality != null) 
            { 
                uiPilotQuality.gameObject.SetActive(true);
                // The stored quality is assigned inside the switch, so it changes only when the
                // badge widget exists; values outside 1 to 5, e.g. 0, hide the badge.
                switch(m_iPilotQuality = value)
                {
                case 1: uiPilotQuality.spriteName = "M04_p32"; break;
                case 2: uiPilotQuality.spriteName = "M04_p33"; break;
                case 3: uiPilotQuality.spriteName = "M04_p34"; break;
                case 4: uiPilotQuality.spriteName = "M04_p35"; break;
                case 5: uiPilotQuality.spriteName = "M04_p36"; break;
                default:
                    uiPilotQuality.gameObject.SetActive(false); break;
                }
            } 
        }
    }
    public string pilotJob
    {
        get { return m_sPilotJob; }
        set
        { 
            if (uiPilotJob != null) 
            { 
                uiPilotJob.gameObject.SetActive(true);
                // The job sprite name is the value with "_s" appended, e.g. "pilot" becomes
                // "pilot_s".
                uiPilotJob.spriteName = value + "_s";
            } 
        }
    }
    public string pilotName
    {
        get { return uiPilotName != null ? uiPilotName.text : string.Empty; }
        set { if (uiPilotName != null) uiPilotName.text = value; }
    }
    public string pilotSkill
    {
        get { return uiPilotSkill != null ? uiPilotSkill.text : string.Empty; }
        set { if (uiPilotSkill != null) uiPilotSkill.text = value; }
    }
    public int skillLevel
    {
        // Parses the label text back to a number, which round-trips what the setter wrote;
        // non-numeric text makes int.Parse throw.
        get { return uiSkillLevel != null ? int.Parse(uiSkillLevel.text) : 0; }
        set { if (uiSkillLevel != null) uiSkillLevel.text = value.ToString(); }
    }

    private void Start()
    {
        NGUIEventUnit touchComponent = NGUIEventUnit.AccquireComponent(uiPilotQuality.gameObject);
        if (touchComponent)
        {
            // The handler reads pilotInfoID when clicked, so it shows whichever pilot the slot
            // holds at that moment.
            touchComponent.onClick = (sender, arg) =>
            {
				// Any attribute panel already open is destroyed first, so only one is shown at a
				// time.
				UICharacterAttr uiCharInfo = FindObjectOfType(typeof(UICharacterAttr)) as UICharacterAttr; 
            	if (uiCharInfo)
                    Destroy(uiCharInfo.gameObject);

				GameObject goUICharAttr = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UICharacterAttr/UICharacterAttr");
				if (goUICharAttr)
				{
					UIFriend uiFriend = FindObjectOfType(typeof(UIFriend)) as UIFriend; 
					// A panel is created only while a friend screen exists; it becomes a sibling
					// of that screen, takes its position and keeps the prefab's scale.
					if (uiFriend)
					{
						GameObject goChild = NGUITools.AddChild(uiFriend.transform.parent.gameObject, goUICharAttr);
						if (goChild)
						{
							// The assignment reuses uiCharInfo for the new panel's component.
							if(uiCharInfo = goChild.GetComponent<UICharacterAttr>())
							{
								uiCharInfo.ShowHuman(pilotInfoID);
					
								goChild.transform.localPosition = uiFriend.transform.localPosition;
								goChild.transform.localScale = goUICharAttr.transform.localScale;
							}
						}
					}
				}
            };
        }
    }

    private void OnDestroy()
    {
        uiPilotIcon = null;
        uiPilotQuality = null;
        uiPilotJob = null;
        uiPilotName = null;
        uiPilotSkill = null;
        uiSkillLevel = null;
        MRelease.ClearAllObjectPoint(this);
    }
}
