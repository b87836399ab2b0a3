/*
 * Keeps player audio and display options in a daemon singleton and applies music changes to the
 * sound manager immediately. It syncs the options with the server: SaveOption hand-builds a JSON
 * object with volumes as integer percents and sends it. LoadOption requests the saved values and
 * overwrites the fields, keeping current values for any missing keys.
 */
using UnityEngine;


public class OptionSetting : CDaemon<OptionSetting>
{
	private bool m_bMusic = true;
	private bool m_bSound = true;
	private bool m_bCutin = true;
	private bool m_bAVGReplay = false;
	private float m_fMusicVolume = 1.0f;
	private float m_fSoundVolume = 1.0f;
	
	private int	m_iFormationDisplay;
	
	public bool Music
	{
		get	{ return m_bMusic; }
		set 
		{
			m_bMusic = value;
			if(m_bMusic)
			{
				// Turning music on plays the BGM mapped to the currently loaded scene; turning it
				// off stops it.
				CDaemon<GameSoundManager>.Instance.PlayBGM(CDaemon<CommonData>.Instance.m_pSceneMusicTable.SceneMusic(Application.loadedLevelName));
			}
			else
			{
				CDaemon<GameSoundManager>.Instance.StopBGM();
			}
		}	
	}
	
	public bool Sound
	{
		get	{ return m_bSound; }
		set {	m_bSound = value; }	
	}
	
	public bool Cutin
	{
		get	{ return m_bCutin; }
		set {	m_bCutin = value; }	
	}
	
	public bool AVGReplay
	{
		get	{ return m_bAVGReplay; }
		set {	m_bAVGReplay = value; }
	}
	
	public float MusicVolume
	{ 
		get { return m_fMusicVolume; }
		set { m_fMusicVolume = value; CDaemon<GameSoundManager>.Instance.BGMVolume(m_fMusicVolume); }	
	} 
	
	public float SoundVolume
	{
		get { return m_fSoundVolume; }
		// Only stored; unlike MusicVolume, this is not pushed to the sound manager.
		set { m_fSoundVolume = value; }	
	}
	
	public int FormationDisplay
	{
		get {	return m_iFormationDisplay; }
		set {	m_iFormationDisplay = value; }
	}

	public void SaveOption()
	{
		string strOption = string.Empty;
		strOption += "{";
		// bool.ToString gives "True" or "False", which is lowered to JSON literals.
		strOption += "\"Music\":" + m_bMusic.ToString().ToLower() + ",";
		strOption += "\"Sound\":" + m_bSound.ToString().ToLower() + ",";
		strOption += "\"Cutin\":" + m_bCutin.ToString().ToLower() + ",";
		strOption += "\"AVGReplay\":" + m_bAVGReplay.ToString().ToLower() + ",";
		// Volumes are sent as truncated percents, so 0.756 becomes 75.
		int iMusicVolume = (int)(m_fMusicVolume * 100);
		strOption += "\"MusicVolume\":" + iMusicVolume.ToString() + ",";
		int iSoundVolume = (int)(m_fSoundVolume * 100);
		strOption += "\"SoundVolume\":" + iSoundVolume.ToString();
		strOption += "}";
		
		string recvCMD = "player/saveoption";
		System.Collections.Generic.Dictionary<string, string> pParameters = new System.Collections.Generic.Dictionary<string, string>();
		pParameters.Add( "option", strOption );
		WebService.CWebService.Request(recvCMD, pParameters);
	}

	public void LoadOption(System.Action<bool> callback)
	{		
		string recvCMD = "player/loadoption";
		string json = "{}";
		WebService.CWebService.RequestWithConnectUI(recvCMD, json,false,(WebService.CWebServiceResult result) =>
		{
			if (null != result)
			{
				// Fields are set directly, bypassing the Music and MusicVolume setters, so the
				// sound manager is not updated here.
				m_bMusic = result.jsonValue.Get<bool>("Music", m_bMusic);
				m_bSound = result.jsonValue.Get<bool>("Sound", m_bSound);
				m_bCutin = result.jsonValue.Get<bool>("Cutin", m_bCutin);
				m_bAVGReplay = result.jsonValue.Get<bool>("AVGReplay", m_bAVGReplay);
				// Percents are scaled back by 0.01, so 75 loads as 0.75; the default converts the
				// current volume the same way.
				m_fMusicVolume = result.jsonValue.Get<int>("MusicVolume", (int)(m_fMusicVolume * 100)) * 0.01f;
				m_fSoundVolume = result.jsonValue.Get<int>("SoundVolume", (int)(m_fSoundVolume * 100)) * 0.01f;
			}
			// The callback receives true even when the result is null.
			if( callback != null )
				callback(true);
		});
	}
}
