using System;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// How one sound effect plays. Alone and continuous sounds keep a source of their own and fade in
/// and out; the others take a pooled source. A null SpecificMixerGroup means the SFX group.
/// </summary>
[Serializable]
public class SFXData
{
    /// <summary>
    /// Resources path of the clip, e.g. "Audios/SFX/ui_select".
    /// </summary>
    public string clipPath;

    public bool IsLoop;
    public bool IsPitch;
    public bool IsAlone;
    public bool IsContinues;
    public bool IsLowPriority;
    public float FadeInTime;
    public float FadeOutTime;
    public AudioMixerGroup SpecificMixerGroup;

    [NonSerialized]
    private AudioClip clip;

    public AudioClip GetClip()
    {
        if (clip == null)
        {
            clip = Resources.Load<AudioClip>(clipPath);
        }
        return clip;
    }
}
