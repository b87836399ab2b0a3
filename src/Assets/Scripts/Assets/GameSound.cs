/*
 * Plays one clip at a time through an AudioSource that Awake adds, either at once or after a
 * delay, and runs linear fades each frame in Update. When playback ends or Stop is called, the
 * object is destroyed if SetDestroy(true) was set; otherwise it is deactivated with its clip
 * cleared.
 */
using UnityEngine;

public class GameSound : MonoBehaviour
{
    public AudioSource Player { get { return _pAudioSource; } }

    void Awake()
    {
        _pAudioSource = gameObject.AddComponent<AudioSource>();
    }

    // 페이드 효과 처리
    void Update()
    {
        if (m_bFadeOut == true)
        {
            // Volume drops by deltaTime each frame, so a fade from 1 to 0 takes about one second.
            _pAudioSource.volume -= Time.deltaTime;
            if (_pAudioSource.volume <= 0)
            {
                m_bFadeOut = false;
                Stop();
                return;
            }
        }
        else if (m_bFadeIn == true)
        {
            _pAudioSource.volume += Time.deltaTime;
            if (_pAudioSource.volume >= 1.0f)
                m_bFadeIn = false;
        }

        // A clip that is set but not playing means playback has ended; clearing the clip in Stop
        // keeps this check from firing again.
        if (false == _pAudioSource.isPlaying && _pAudioSource.clip != null)
        {
            Stop();
        }
    }

    public void Play(AudioClip clip, float volume, bool loop)
    {
        Play(clip, volume, loop, 0f);
    }

    public void Play(AudioClip clip, float volume, bool loop, float delay)
    {
        if (clip)
        {
            gameObject.SetActive(true);

            _pAudioSource.clip = clip;
            _pAudioSource.volume = volume;
            _pAudioSource.loop = loop;

            if (delay < 0.05f)
                _Play();
            else
            {
                // While the delay runs, m_bDelay keeps Stop from clearing the clip before _Play
                // fires.
                m_bDelay = true;
                Invoke("_Play", delay);
            }
        }
    }

    void _Play()
    {
        m_bDelay = false;

        _pAudioSource.Play();
    }

    public bool IsPlaying()
    {
        if (_pAudioSource != null)
            return _pAudioSource.isPlaying;

        return false;
    }

    public void Stop()
    {
        if (m_bDestroy == true)
        {
            Destroy(gameObject);
        }
        else if (m_bDelay == false)
        {
            m_bDelay = false;

            _pAudioSource.Stop();
            _pAudioSource.clip = null;
            gameObject.SetActive(false);
        }
    }

    public void Volume(float volume)
    {
        _pAudioSource.volume = volume;
    }

    public void FadeOut() { m_bFadeOut = true; }

    public void FadeIn() { m_bFadeIn = true; }

    public void SetDestroy(bool is_destroy)
    {
        m_bDestroy = is_destroy;
    }

    private AudioSource _pAudioSource;
    private bool m_bFadeOut;
    private bool m_bFadeIn;
    private bool m_bDestroy;
    private bool m_bDelay;
};
