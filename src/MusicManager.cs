using UnityEngine;

/// <summary>
/// Plays the music in a loop through its own AudioSource. The volume eases towards a target:
/// SoundManager.MusicVolume while playing, that times SoundManager.PauseMusicVolume while paused,
/// and silence while muted. While the music switch is off the source is stopped, from the next
/// frame on.
/// </summary>
public class MusicManager : MonoBehaviour
{
    public static MusicManager Instance { get { return m_Instance; } }

    public AudioClip Music;

    private AudioSource m_AudioSource;
    private bool m_Started;
    private bool m_Paused;
    private bool m_Muted;
    /// <summary>
    /// Seconds left before a requested pause starts fading; negative means none is pending.
    /// </summary>
    private float m_PauseDelay = -1.0f;
    private float m_PauseFadeTime;
    /// <summary>
    /// Volume change per second towards the target, set by the fade time of the last request.
    /// </summary>
    private float m_FadeSpeed;
    /// <summary>
    /// Volume before the music switch and the channel volume are applied, from 0 to 1.
    /// </summary>
    private float m_Volume;

    /// <summary>
    /// Starts the music at full volume. Calling it again while the music plays changes nothing.
    /// </summary>
    public void OnStartMusic()
    {
        if (m_Started)
        {
            return;
        }

        m_Started = true;
        m_Paused = false;
        m_Muted = false;
        m_PauseDelay = -1.0f;
        m_Volume = 1.0f;

        m_AudioSource.clip = Music;
        m_AudioSource.loop = true;
        ApplyVolume();
    }

    /// <summary>
    /// After delay seconds, lowers the music to the pause volume over fadeTime seconds.
    /// </summary>
    public void OnPause(float delay, float fadeTime)
    {
        m_PauseFadeTime = fadeTime;
        if (delay > 0.0f)
        {
            m_PauseDelay = delay;
        }
        else
        {
            StartPause();
        }
    }

    /// <summary>
    /// Brings the music back from the pause volume over fadeTime seconds; a pause still waiting
    /// for its delay is cancelled.
    /// </summary>
    public void OnUnpause(float fadeTime)
    {
        m_PauseDelay = -1.0f;
        m_Paused = false;
        SetFadeTime(fadeTime);
    }

    /// <summary>
    /// Fades the music out to silence over fadeTime seconds.
    /// </summary>
    public void OnMuteMusic(float fadeTime)
    {
        m_Muted = true;
        SetFadeTime(fadeTime);
    }

    /// <summary>
    /// Fades the music back in over fadeTime seconds, to the pause volume if still paused.
    /// </summary>
    public void OnUnmuteMusic(float fadeTime)
    {
        m_Muted = false;
        SetFadeTime(fadeTime);
    }

    private void StartPause()
    {
        m_PauseDelay = -1.0f;
        m_Paused = true;
        SetFadeTime(m_PauseFadeTime);
    }

    private float GetTargetVolume()
    {
        if (m_Muted)
        {
            return 0.0f;
        }
        return m_Paused ? SoundManager.Instance.PauseMusicVolume : 1.0f;
    }

    /// <summary>
    /// The speed covers the whole distance to the new target in fadeTime; zero or less jumps.
    /// </summary>
    private void SetFadeTime(float fadeTime)
    {
        float distance = Mathf.Abs(GetTargetVolume() - m_Volume);
        m_FadeSpeed = fadeTime > 0.0f ? distance / fadeTime : float.MaxValue;
    }

    /// <summary>
    /// Sets the source's volume and keeps it playing exactly while the music switch is on.
    /// </summary>
    private void ApplyVolume()
    {
        m_AudioSource.volume = m_Volume * SoundManager.Instance.MusicVolume;

        bool shouldPlay = Music != null && GameInfo.Instance.IsMusicEnabled();
        if (shouldPlay && !m_AudioSource.isPlaying)
        {
            m_AudioSource.Play();
        }
        else if (!shouldPlay && m_AudioSource.isPlaying)
        {
            m_AudioSource.Stop();
        }
    }

    void Awake()
    {
        m_Instance = this;
        m_AudioSource = gameObject.AddComponent<AudioSource>();
    }

    void Update()
    {
        if (!m_Started)
        {
            return;
        }

        if (m_PauseDelay >= 0.0f)
        {
            m_PauseDelay -= Time.deltaTime;
            if (m_PauseDelay < 0.0f)
            {
                StartPause();
            }
        }

        // Moves at the fade speed and stops on the target, from either side.
        float target = GetTargetVolume();
        float step = m_FadeSpeed * Time.deltaTime;
        m_Volume = m_Volume < target ? Mathf.Min(m_Volume + step, target) : Mathf.Max(m_Volume - step, target);
        ApplyVolume();
    }

    static MusicManager m_Instance;
}
