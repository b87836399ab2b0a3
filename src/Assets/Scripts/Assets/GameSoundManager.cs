/*
 * Plays background music and sound effects through GameSound components, gated by the
 * OptionSetting on/off flags and volumes. Awake creates two GameObjects that persist across scene
 * loads, one for BGM and one for global sounds. Play drives a caller-supplied GameSound and limits
 * stacking of the same sound: it counts registered objects with that name that started under 0.2 s
 * ago and plays only while that count is below 5. Played objects are renamed to the clip name, and
 * _CheckList matches object names against the requested name.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 2d/3d 구별 사운드, 배경음 재생(global sound)
/// </summary>
public class GameSoundManager : CDaemon<GameSoundManager>
{
    /// <summary>
    /// Reuses the first slot whose object has been destroyed (Unity null) before appending, so the
    /// list does not grow with dead entries; the same object can still be added twice.
    /// </summary>
    public void Register(GameObject se)
    {
        for (int i = 0; i != _liAudio.Count; i++)
        {
            if (_liAudio[i] == null)
            {
                _liAudio[i] = se;
                return;
            }
        }

        _liAudio.Add(se);
    }

    /// <summary>
    /// 백그라운드 음악 플레이 반복 재생
    /// </summary>
	public void PlayBGM(string name)
	{
		PlayBGM(name, true);
	}

	/// <summary>
	/// 백그라운드 음악 플레이
	/// </summary>
	public void PlayBGM(string name, bool loop)
	{
		if (CDaemon<OptionSetting>.Instance.Music == false)
			return;

		// Skips the call when the same clip is already playing, so a repeated request does not
		// restart the track from the beginning.
		if (_pBGMPlayer.Player.isPlaying && _pBGMPlayer.Player.clip.name == name)
		{
			return;
		}

		// A missing clip leaves whatever BGM is current untouched.
		var clip = Assets.Load("Sound/bgm/" + name) as AudioClip;
		if (clip != null)
		{
            _pBGMPlayer.Play(clip, CDaemon<OptionSetting>.Instance.MusicVolume, loop);
		}
	}

    public void StopBGM()
    {
        if (_pBGMPlayer.Player.isPlaying == true)
        {
            _pBGMPlayer.Stop();
        }
    }

    public void BGMVolume(float volume)
    {
        // Volume changes are ignored while no BGM is playing.
        if (_pBGMPlayer.Player.isPlaying == true)
        {
            _pBGMPlayer.Volume(volume);
        }
    }

    public void PlaySound(string name)
    {
        if (CDaemon<OptionSetting>.Instance.Sound == false)
            return;

        var clip = Assets.Load("Sound/" + name) as AudioClip;
        if (clip != null)
        {
            // The global player has no duplicate limit and never loops.
            _pSoundPlayer.Play(clip, CDaemon<OptionSetting>.Instance.SoundVolume, false);
        }
    }

    public void Play(GameSound player, string name, bool loop)
    {
        Play(player, name, loop, false);
    }

    public void Play(GameSound player, string name, bool loop, bool force)
    {
        if (CDaemon<OptionSetting>.Instance.Sound == false)
            return;

        if (player == null)
            return;

        // 사운드 로딩
        var oClip = Assets.Load<AudioClip>("Sound/" + name);
        if (oClip == null)
            return;

        // The player is reactivated first, because _CheckList skips inactive objects and an
        // inactive object cannot play.
        player.gameObject.SetActive(true);

        if (force)	// 무조건 플레이 시킨다
        {
            player.Play(oClip, CDaemon<OptionSetting>.Instance.SoundVolume, loop);
            player.gameObject.name = oClip.name;
        }
        else
        {
            // 동일한 사운드를 연속으로 플레이 할 경우 소리가 엄청 커지는 문제 처리
            int iDupCount = _CheckList(name);

            // With 3 recent copies, 3 < 5, so the sound plays with 0.05 * 3 = 0.15 as the extra
            // argument; with 5 copies it is dropped.
            if (iDupCount < _iMaxDuplicate)
            {
                player.Play(oClip, CDaemon<OptionSetting>.Instance.SoundVolume, loop, 0.05f * iDupCount);
                player.gameObject.name = oClip.name;
            }
        }
    }

    void Awake()
    {
        // BGM
        var bgm = new GameObject("BGM");
        // Keeping both players across scene loads lets BGM continue between scenes.
        DontDestroyOnLoad(bgm);
        _pBGMPlayer = bgm.AddComponent<GameSound>();
        _pBGMPlayer.SetDestroy(false);
        bgm.transform.localPosition = Vector3.zero;

        // 글로벌 사운드
        var sound = new GameObject("GlobalSound");
        DontDestroyOnLoad(sound);
        _pSoundPlayer = sound.AddComponent<GameSound>();
        _pSoundPlayer.SetDestroy(false);
        sound.transform.localPosition = Vector3.zero;
    }

    void OnDestroy()
    {
        base.OnDestroy();

        _liAudio.Clear();
    }

    /// <summary>
    /// 활성 상태인 사운드 객체 중 같은 이름을 가지고 막 재생을 시작한 오디오의 갯수
    /// </summary>
    int _CheckList(string name)
    {
        int iDupCount = 0;
        for(int i = 0; i < _liAudio.Count;i++)
        {
            var obj = _liAudio[i];
            // 파괴된 객체는 넘어간다
            if (obj == null) continue;

            // 비활성화 상태 객체는 넘어간다.
            if (obj.activeSelf == false) continue;

            // 고유 이름이 다르면 넘어간다.
            if (obj.name != name) continue;

            AudioSource pSource = obj.GetComponent<GameSound>().Player;
            if (pSource.clip == null)
                continue;

            // Only sources in their first 0.2 s count as duplicates; the loop stops once the count
            // exceeds the maximum, so the result is at most 6.
            if (pSource.time < 0.2f)
            {
                if (++iDupCount > _iMaxDuplicate)
                    break;
            }
        }

        return iDupCount;
    }

	private GameSound _pBGMPlayer;      // BGM 플레이
    private GameSound _pSoundPlayer;    // 글로벌 사운드

    private List<GameObject> _liAudio = new List<GameObject>();
    private int _iMaxDuplicate = 5;     //!< 동일한 사운드 최대 재생 갯수
};
