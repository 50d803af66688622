/*
 * Plays the in-game music source on start and can switch it between a normal clip and a boss clip.
 * It stops the music when the application quit event fires.
 */
using UnityEngine;

public class MusicController : MonoBehaviour
{
    [SerializeField] AudioSource InGameMusic;
    [SerializeField] AudioClip normalSong;
    [SerializeField] AudioClip bossSong;
	// Use this for initialization
	void Start ()
    {
        GameEvents.ON_APPLICATION_QUIT += Stop;
        PlayAPMusic();
    }

    void OnDestroy ()
    {
        // Unsubscribes so the quit event no longer calls Stop on a destroyed object.
        GameEvents.ON_APPLICATION_QUIT -= Stop;
    }


    void PlayAPMusic ()
    {
        InGameMusic.Play ();
    }

    void OnGamePause (bool isPause)
    {
        // Pausing is skipped when nothing is playing, while resuming is called either way.
        if (isPause)
        {
            if (InGameMusic.isPlaying)
            { 
                InGameMusic.Pause ();
            }
        }
        else
        {
            InGameMusic.UnPause ();
        }
    }

    public void Stop ()
    {
        InGameMusic.Stop ();
    }

    public void SwitchToNormalSong()
    {
        InGameMusic.clip = normalSong;
        InGameMusic.Play ();
    }

    public void SwitchToBossSong()
    {
        InGameMusic.clip = bossSong;
        InGameMusic.Play ();
    }

    public bool IsUsingNormalSong
    {
        get { return InGameMusic.clip == normalSong; }
    }

    public bool IsUsingBossSong
    {
        get { return InGameMusic.clip == bossSong; }
    }
}
