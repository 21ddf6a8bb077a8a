// Stand-in for the Unity engine: placeholder audio clips and sources that play while the clip's length runs. Not the engine; only what the game calls.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        int m_Samples, m_Frequency = 44100;

        /// <summary>
        /// The channels and stream arguments are ignored here. Unity's clip keeps its channel
        /// count.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, m_Samples = Math.Max(0, lengthSamples), m_Frequency = Math.Max(1, frequency) };

        public float length => (float)m_Samples / m_Frequency;
        public int samples => m_Samples;
        public int frequency => m_Frequency;
    }

    // Audio time is the host's game time (unscaled).
    public static class AudioSettings
    {
        public static double dspTime => Time.unscaledTime;
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f, m_Pitch = 1f;
        [SerializeField] bool m_Loop, m_PlayOnAwake = true;
        bool m_Playing, m_Paused;
        double m_Start;      // dsp time at which playback (re)started
        float m_StartPos;    // clip position (seconds) at m_Start
        float m_Position;    // clip position when not playing

        public AudioClip clip { get => m_Clip; set { if (!ReferenceEquals(value, m_Clip)) { Stop(); m_Clip = value; } } }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }

        float Length => m_Clip != null ? m_Clip.length : 0f;

        float Elapsed => m_Playing ? (float)Math.Max(0.0, AudioSettings.dspTime - m_Start) * m_Pitch : 0f;

        bool Finished
        {
            get
            {
                if (!m_Playing || m_Paused || m_Loop || m_Pitch == 0f) return false;
                float pos = m_StartPos + Elapsed;
                return m_Pitch > 0f ? pos >= Length : pos <= 0f;
            }
        }

        public bool isPlaying
        {
            get
            {
                if (m_Playing && Finished) { m_Playing = false; m_Position = 0f; }
                return m_Playing && !m_Paused && m_Clip != null;
            }
        }

        public float time
        {
            get
            {
                if (!isPlaying) return m_Position;
                float pos = m_StartPos + Elapsed;
                return m_Loop && Length > 0f ? ((pos % Length) + Length) % Length : Mathf.Clamp(pos, 0f, Length);
            }
            set
            {
                m_Position = Mathf.Clamp(value, 0f, Length);
                if (m_Playing && !m_Paused) { m_StartPos = m_Position; m_Start = Math.Max(m_Start, AudioSettings.dspTime); }
            }
        }
        public int timeSamples
        {
            get => m_Clip != null ? (int)(time * m_Clip.frequency) : 0;
            set { if (m_Clip != null) time = (float)value / m_Clip.frequency; }
        }

        public void Play() => PlayScheduled(AudioSettings.dspTime);
        /// <summary>
        /// No sound is made. Unity plays the clip through its audio system, but this stub only
        /// times the clip's position from dspTime and records the clip's name in Host.PlayedClips.
        /// </summary>
        public void PlayScheduled(double time)
        {
            if (m_Clip == null) return;
            m_Playing = true;
            m_Paused = false;
            m_Start = time;
            m_StartPos = m_Position;
            m_Position = 0f;
            Host.PlayedClips.Add(m_Clip.name);
        }
        public void SetScheduledStartTime(double time) { if (m_Playing) m_Start = time; }
        public void Stop() { m_Playing = false; m_Paused = false; m_Position = 0f; }

        void OnEnable() { if (m_PlayOnAwake && m_Clip != null) Play(); }
        void OnDisable() => Stop();
    }
}
