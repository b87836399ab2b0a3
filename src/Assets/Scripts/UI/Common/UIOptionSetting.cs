using UnityEngine;

public class UIOptionSetting : MonoBehaviour 
{
    public DelegateEvent onClose; //! UIOptionSetting prefab 안에 bStatus에 있는 OnClose를 override .

    public UIScrollBar m_uiMusicScrollBar;  //! 배경음 인터페이스 제어 class
    public UIScrollBar m_uiSoundScrollBar;  //! 음향효과 인터페이스 제어 class

    public UICheckbox m_uiMusicSwitch;      //! 배경음 mute button
    public UICheckbox m_uiSoundSwitch;      //! 음향효과 mute button
    public UICheckbox m_uiCutinSwitch;
    public UICheckbox m_uiAVGReplaySwitch;

    public UILabel MusicLabel;
    public UILabel SoundLabel;
    public UILabel CutinLabel;
    public UILabel AVGReplayLabel;
    public UILabel LougoutLabel;
    public UILabel CallServiceLabel;

    private bool isLoggingOut = false;

    private void Start()
    {
        this.gameObject.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
        TweenScale.Begin(this.gameObject, 0.3f, Vector3.one);

        // UI Text
        MusicLabel.text = CDaemon<CommonData>.Instance.UIContent(19001);
        SoundLabel.text = CDaemon<CommonData>.Instance.UIContent(19002);
        CutinLabel.text = CDaemon<CommonData>.Instance.UIContent(19003);
        AVGReplayLabel.text = CDaemon<CommonData>.Instance.UIContent(19004);
        LougoutLabel.text = CDaemon<CommonData>.Instance.UIContent(19005);
        CallServiceLabel.text = CDaemon<CommonData>.Instance.UIContent(19006);
        
        // Music, Sound Change Event
        m_uiMusicScrollBar.onChange = OnMusicVolumeChange;
        m_uiSoundScrollBar.onChange = OnSoundVolumeChange;

        // SaveData Load
        m_uiMusicScrollBar.scrollValue = CDaemon<OptionSetting>.Instance.MusicVolume;
        m_uiSoundScrollBar.scrollValue = CDaemon<OptionSetting>.Instance.SoundVolume;

        m_uiMusicSwitch.isChecked = CDaemon<OptionSetting>.Instance.Music;
        m_uiSoundSwitch.isChecked = CDaemon<OptionSetting>.Instance.Sound;
        m_uiCutinSwitch.isChecked = CDaemon<OptionSetting>.Instance.Cutin;
        m_uiAVGReplaySwitch.isChecked = CDaemon<OptionSetting>.Instance.AVGReplay;

		// Web and Editor Logout Button Enable, False
		if (Application.isWebPlayer || Application.isEditor)
		{
			// Web : Web Browser에서 login, logut을 하기 때문에 'Logout' button을 active 할 필요 X
			// Editor : Editor에서 인터페이스 카메라가 있을 곳이 없다... 일단 'Logout' button을 active 하지 않는다
			transform.FindChild("5Logout").gameObject.SetActive(false);

			// logout button이 active 되지 않는다... 고로 배경 크기를 알맞게 줄여줄
			transform.FindChild("Background").localScale -= Vector3.up*78;
		}
    }

    // 체크한 active 상태에 따라 OptionSetting의 option value 변경
    public void OnMusicSwitch( bool active )
    {
        CDaemon<OptionSetting>.Instance.Music = active;
    }

    public void OnSoundSwitch( bool active )
    {
        CDaemon<OptionSetting>.Instance.Sound = active;
    }

    public void OnCutinSwitch( bool active )
    {
        CDaemon<OptionSetting>.Instance.Cutin = active;
    }

    public void OnAVGReplaySwitch( bool active )
    {
        CDaemon<OptionSetting>.Instance.AVGReplay = active;
    }

    private void OnMusicVolumeChange( UIScrollBar sb ) 
    {
        if ( sb == null )  return;
        CDaemon<OptionSetting>.Instance.MusicVolume = sb.scrollValue;
    }

    private void OnSoundVolumeChange( UIScrollBar sb )
    {
        if ( sb == null )  return;
        CDaemon<OptionSetting>.Instance.SoundVolume = sb.scrollValue;
    }

    private void OnLogoutButtonClicked()
    {
        if (isLoggingOut == false)
        {
            isLoggingOut = true;
            CDaemon<CAccount>.Instance.Logout();
        }
    }

    private void OnCallService()
    {
        ServerInterface.OpenURL(CDaemon<CommonData>.Instance.UIContent(19007));        
    }

    public void OnClose()
    {
        TweenScale.Begin(this.gameObject, 0.3f, new Vector3( 0.001f, 0.001f, 0.001f ));
        this.gameObject.GetComponent<TweenScale>().onFinished = (UITweener a) =>
        {
            if( onClose != null)  onClose();
            Destroy(this.gameObject);
        };

        CDaemon<OptionSetting>.Instance.SaveOption();
    }

    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    public delegate void DelegateEvent();
}
