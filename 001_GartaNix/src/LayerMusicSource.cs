/*
 * Fades one AudioSource in or out over a set time. SetCommand starts a fade and resets its clock.
 * Update must be called each frame with the elapsed time; it advances the fade until the volume
 * reaches 1 or 0, and then the command returns to NONE.
 */
using UnityEngine;

[System.Serializable]
public class LayerMusicSource
{
    private AudioSource speaker;
    private float curTime;
    private float time;
    private LayerMusicCommand command;

    public LayerMusicSource(AudioSource aSrc)
    {
        this.speaker = aSrc;
        this.curTime = 0;
        this.time = 0;
        this.command = LayerMusicCommand.NONE;
    }

    public void SetMute(bool isMute)
    {
        this.speaker.mute = isMute;
    }

    public void SetCommand(LayerMusicCommand command, float commandTime)
    {
        this.command = command;
        this.curTime = 0;
        this.time = commandTime;
    }

    /// <summary>
    /// Commands other than FADE_IN and FADE_OUT leave the volume untouched.
    /// </summary>
    public void Update(float dt)
    {
        switch (command)
        {
            case LayerMusicCommand.FADE_IN:
                {
                    this.FadeIn(dt);
                    break;
                }
            case LayerMusicCommand.FADE_OUT:
                {
                    this.FadeOut(dt);
                    break;
                }
        }
    }

    private void FadeIn(float dt)
    {
        this.curTime += dt;
        if (this.curTime > this.time)
        {
            this.speaker.volume = 1;
            this.command = LayerMusicCommand.NONE;
        }
        else
        {
            // Example: time 2 with steps of 0.5 gives 0.25, 0.5, 0.75 and 1. Max keeps a louder
            // starting volume from dropping.
            float vol = this.curTime / this.time;
            this.speaker.volume = Mathf.Max(this.speaker.volume, vol);
        }
    }

    private void FadeOut(float dt)
    {
        this.curTime += dt;
        if (this.curTime > this.time)
        {
            this.speaker.volume = 0;
            this.command = LayerMusicCommand.NONE;
        }
        else
        {
            // Min keeps an already quieter source from rising during a fade-out.
            float vol = 1.0f - this.curTime / this.time;
            this.speaker.volume = Mathf.Min(this.speaker.volume, vol);
        }
    }
}
