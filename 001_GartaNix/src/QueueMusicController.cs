/*
 * Plays an intro clip once, then switches the same AudioSource to a looping clip. The component
 * has no Update of its own, so its owner must call CommonUpdate regularly for the switch to
 * happen.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
public class QueueMusicController : MonoBehaviour 
{
	// State
	private enum Clip { NONE = 0, INTRO = 1, LOOP = 2 };
	private enum State { INIT = 0, STOP = 1, PAUSE = 2 , PLAYING = 3};

	//Inspector parameters
	public AudioClip introClip;
	public AudioClip loopClip;
	[SerializeField] private AudioSource m_audioSrc;
	//Runtime parameters
	private State m_state;
	private Clip m_clip;


	// Use this for initialization
	void Awake () 
	{
		m_state = State.STOP;
	}

	void PlayIntro()
	{
		m_audioSrc.clip = introClip;
		m_audioSrc.loop = false;
		m_audioSrc.Play();
		m_clip = Clip.INTRO;
	}

	void PlayLoop()
	{
		m_audioSrc.clip = loopClip;
		m_audioSrc.loop = true;
		m_audioSrc.Play();
		m_clip = Clip.LOOP;
	}

	public void Play()
	{
		// Play always restarts from the intro.
		PlayIntro();
		m_state = State.PLAYING;
	}

	public void Pause()
	{
		m_audioSrc.Pause();
		m_state = State.PAUSE;
	}

	public void UnPause()
	{
		m_audioSrc.UnPause();
		m_state = State.PLAYING;
	}

	public void Stop()
	{
		m_audioSrc.Stop();
		m_state = State.STOP;
	}

	public void CommonUpdate()
	{
		// Requiring PLAYING keeps a paused or stopped source, which also reports not playing, from
		// jumping to the loop.
		if (m_state == State.PLAYING && m_clip == Clip.INTRO && !m_audioSrc.isPlaying)
		{
			PlayLoop();
		}
	}

	public AudioSource GetAudioSource()
	{
		return m_audioSrc;
	}
}
