// Stand-in for the Unity engine: audio state (AudioSource, AudioClip, AudioMixer); nothing sounds.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        /// <summary>
        /// Any name is accepted, stored and answered with true, and GetFloat then reads it back.
        /// Unity returns false for a name that is not an exposed parameter of the mixer.
        /// </summary>
        public bool SetFloat(string name, float value) { parameters[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return parameters.TryGetValue(name, out value); }
    }

    public class AudioMixerGroup : Object { }
}

namespace UnityEngine
{
    // A blank clip: one second at 44100 Hz.
    public sealed class AudioClip : Object
    {
        private AudioClip() { }

        public int frequency => 44100;
        public float length => 1f;

        public bool LoadAudioData() { return true; }
        public bool UnloadAudioData() { return true; }
    }

    // Plays on the unscaled simulated clock: isPlaying holds for the clip's length divided by pitch, or
    // for ever with loop; a disabled or inactive source does not play.
    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_Mute;
        [SerializeField] private float m_SpatialBlend;
        [SerializeField] private float m_PanStereo;
        [SerializeField] private AudioMixerGroup m_Output;

        private bool playing;
        private bool paused;
        private float position;
        private float mark;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public float spatialBlend { get { return m_SpatialBlend; } set { m_SpatialBlend = value; } }
        public float panStereo { get { return m_PanStereo; } set { m_PanStereo = value; } }
        public AudioMixerGroup outputAudioMixerGroup { get { return m_Output; } set { m_Output = value; } }

        public bool isPlaying
        {
            get
            {
                if (playing && (m_Clip == null || !enabled || !gameObject.activeInHierarchy || (!m_Loop && Position() >= m_Clip.length)))
                {
                    Stop();
                }
                return playing && !paused;
            }
        }

        public int timeSamples
        {
            get { return m_Clip == null ? 0 : (int)(Position() % m_Clip.length * m_Clip.frequency); }
            set { position = m_Clip == null ? 0f : (float)value / m_Clip.frequency; mark = Time.unscaledTime; }
        }

        public void Play()
        {
            Stop();
            // A disabled or inactive source returns silently here, and so does a missing clip.
            // Unity logs a warning when Play is called on a disabled audio source.
            if (m_Clip == null || !enabled || !gameObject.activeInHierarchy) return;
            playing = true;
            mark = Time.unscaledTime;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            position = 0f;
        }

        public void Pause()
        {
            if (!isPlaying) return;
            position = Position();
            paused = true;
        }

        public void UnPause()
        {
            if (!paused) return;
            paused = false;
            mark = Time.unscaledTime;
        }

        private float Position() => playing && !paused ? position + (Time.unscaledTime - mark) * m_Pitch : position;
    }
}
