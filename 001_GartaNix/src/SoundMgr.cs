/*
 * Loads audio clips in reference-counted packs through async Resources requests, hands out pooled
 * AudioSources for sound effects, and drives mixer volumes that are stored in PlayerPrefs.
 * LoadSoundPack registers each clip entry at once with a null clip and queues a request, and
 * LateUpdate calls UpdateRequestList every frame to attach finished clips or release ones whose
 * entry was unloaded meanwhile. PlaySFX by ID looks up the mapping in m_database, skips IDs
 * already played this frame, and takes either a pooled channel or a dedicated per-ID source for
 * alone and continuous sounds, which PauseSFX and UnPauseSFX then fade. Awake disables the
 * component until the Init coroutine has built the pool, registered LoopWrapper callbacks and
 * applied saved volumes. Wave starts crossfade the in-game music between the normal and boss
 * songs.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using GartaNix;

public class SoundMgr : MonoBehaviour
{

    /// <summary>
    /// One clip shared by every pack that lists its file name; refCount counts outstanding loads,
    /// and clip stays null until the async request finishes.
    /// </summary>
    public class SoundData
    {
        public AudioClip clip;
        public int refCount;
    }

    /// <summary>
    /// Pairs a pending LoadAsync request with the soundLibrary key (file name without folders) that
    /// its result belongs to.
    /// </summary>
    public class SoundDataRequest
    {
        public ResourceRequest request;
        public string name;
    }

    /// <summary>
    /// Pack assets cached by name, so each pack is read from Resources only once per manager.
    /// </summary>
    private Dictionary<string, SoundDataPack> soundDataPackCache;

    /// <summary>
    /// Keyed by file name only, so two paths in different folders with the same file name share one
    /// entry and one clip.
    /// </summary>
    private Dictionary<string, SoundData> soundLibrary;
    /// <summary>
    /// Pending loads; UpdateRequestList compacts this list in place as requests finish, and
    /// IsLoadingSound reports whether it is non-empty.
    /// </summary>
    private List<SoundDataRequest> soundDataRequestList;
    /// <summary>
    /// Only the head command runs each LateUpdate, and it is dequeued once Run returns true, so
    /// commands execute strictly one after another.
    /// </summary>
    private Queue<SoundCommand> soundCommandQueue;

    public static SoundMgr Instance = null;

    public GameObject sfxPrefab = null;

    /// <summary>
    /// Pooled shared sources; an inactive GameObject marks a channel as free. Sources claimed by
    /// aloneAudioSourceChannel are taken out of this list, and PauseSFX puts continuous ones back.
    /// </summary>
    public List<AudioSourceController> sfxAudioSrcChannel;

    /// <summary>
    /// One dedicated source per ID for sounds flagged alone or continues, so replaying such an ID
    /// reuses its source instead of layering copies.
    /// </summary>
    public Dictionary<SoundDefine.ID, AudioSource> aloneAudioSourceChannel;
    /// <summary>
    /// The running fade-out per alone sound, kept so a later PauseSFX or UnPauseSFX can stop it
    /// before its callback pauses the source.
    /// </summary>
    private Dictionary<SoundDefine.ID, IEnumerator> aloneAudioSourceFadeCommand;

    /// <summary>
    /// Sample position saved when a continuous sound is paused.
    /// </summary>
    private Dictionary<SoundDefine.ID, int> continuosTimeSampleDict;

    public int numberOfDefaultSFX = 8;

    public float sfxVolume = 1f;
    public float musicVolume = 1f;

    public AudioMixer currentMixer;
    public AudioMixerGroup SFX_MixerGroup;
    public AudioMixerGroup AP_MixerGroup;

    public SoundDefine.SFXDefine m_database = null;

    [SerializeField]
    private AudioSource m_IGMusicController;

    [SerializeField]
    private MusicController musicCtrl;

    [SerializeField]
    private List<LayerMusicSource> LayerMusicSourceList;

    enum LayerMusicName
    {
        MENU_A = 0,
        MENU_B = 1,
        GAMEPLAY_ACTIVE = 2,
        GAMEPLAY_IDLE = 3
    }

    public List<QueueMusicController> QueueMusicList;

    public bool isAdPauseUserMusic = false;

    /// <summary>
    /// IDs started this frame by PlaySFX(ID); cleared at the end of LateUpdate so one ID starts at
    /// most once per frame.
    /// </summary>
    private List<SoundDefine.ID> m_soundIDPlayedInCurrentFrame;

    /// <summary>
    /// Returns the cached pack, or loads it from the Soundpack/Packs folder and caches the result.
    /// </summary>
    SoundDataPack GetSoundDataPack(string name)
    {
        SoundDataPack pack;
        if (soundDataPackCache.TryGetValue(name, out pack))
        {
            return pack;
        }

        pack = Resources.Load<SoundDataPack>("Audios/Soundpack/Packs/" + name);
        soundDataPackCache.Add(name, pack);
        return pack;
    }


    /// <summary>
    /// Adds one reference per listed name, so loading a pack twice needs two UnloadSoundPack calls
    /// before its clips are released.
    /// </summary>
    public void LoadSoundPack(string name)
    {
        Utility.Log("Load sound pack : " + name);

        SoundDataPack pack = GetSoundDataPack(name);

        string folder = pack.basePath;
        for (int i = 0; i < pack.names.Length; ++i)
        {
            LoadSoundData(folder, pack.names[i]);
        }
    }

    /// <summary>
    /// Example: path "Menu/click" gives key "click"; a new key gets refCount 1 and a LoadAsync
    /// under "Audios/" plus folder and path, while a known key only has its count raised.
    /// </summary>
    SoundData LoadSoundData(string folder, string path)
    {
        SoundData data;
        string name = Path.GetFileName(path);

        // No second request is queued here even if the first load has not finished yet.
        if (soundLibrary.TryGetValue(name, out data))
        {
            data.refCount += 1;
        }
        else
        {
            data = new SoundData();
            data.clip = null;
            data.refCount = 1;
            // The entry exists before its clip does, so readers see clip null until
            // UpdateRequestList fills it in.
            soundLibrary.Add(name, data);
            SoundDataRequest request = new SoundDataRequest();
            request.request = Resources.LoadAsync<AudioClip>(System.IO.Path.Combine("Audios/" + folder, path));
            request.name = name;
            soundDataRequestList.Add(request);
        }
        return data;
    }

    /// <summary>
    /// Mirrors LoadSoundPack, dropping one reference per name in the pack.
    /// </summary>
    public void UnloadSoundPack(string name)
    {
        Utility.Log("Unload sound pack : " + name);

        SoundDataPack pack = GetSoundDataPack(name);

        string folder = pack.basePath;
        for (int i = 0; i < pack.names.Length; ++i)
        {
            UnloadSoundData(folder, pack.names[i]);
        }
    }

    public bool IsLoadingSound()
    {
        return soundDataRequestList.Count > 0;
    }


    /// <summary>
    /// Unknown names are ignored. At zero references the entry is removed; a clip still loading is
    /// null here, so UpdateRequestList releases that asset when its request finishes and finds no
    /// entry.
    /// </summary>
    void UnloadSoundData(string folder, string path)
    {
        SoundData data;

        string name = Path.GetFileName(path);

        if (soundLibrary.TryGetValue(name, out data) == false)
        {
            return;
        }

        data.refCount -= 1;
        if (data.refCount == 0)
        {
            if (data.clip != null)
            {
                data.clip.UnloadAudioData();
                Resources.UnloadAsset(data.clip);
                data.clip = null;
            }

            soundLibrary.Remove(name);
        }
    }


    /// <summary>
    /// Moves still-pending requests forward to index n2 and trims the tail, keeping their order
    /// without a new list. Example: [done, pending, done, pending] gives n2 = 2 and RemoveRange(2,
    /// 2), leaving the two pending ones.
    /// </summary>
    void UpdateRequestList()
    {
        int n1 = soundDataRequestList.Count;
        if (n1 > 0)
        {
            int n2 = 0;
            for (int i = 0; i < n1; ++i)
            {
                SoundDataRequest req = soundDataRequestList[i];
                if (req.request.isDone)
                {
                    SoundData data;
                    // The entry was unloaded while loading, so the finished asset is released
                    // instead of stored.
                    if (!soundLibrary.TryGetValue(req.name, out data))
                    { 
						Resources.UnloadAsset(req.request.asset);
                    }
                    else
                    {
                        data.clip = req.request.asset as AudioClip;    
                    }
                    req.request = null;
                }
                else
                {
                    soundDataRequestList[n2++] = req;
                }
            }

            if (n2 < n1)
            {
                soundDataRequestList.RemoveRange(n2, n1 - n2);
            }
        }
    }

    /// <summary>
    /// Converts a linear 0..1 value to decibels for the exposed mixer parameter: 1 gives 0 dB, 0.5
    /// about -6 dB, 0.001 gives -60 dB, and anything below 0.001 is forced to -80 dB. The linear
    /// value is stored under the same PlayerPrefs key but not flushed; Save does that.
    /// </summary>
    public void SetVolume(string name, float value)
    {
        float db = 20f * (value < 0.001f ? (-4f) : Mathf.Log10(value));
        currentMixer.SetFloat(name, db);

        PlayerPrefs.SetFloat(name, value);
    }

    /// <summary>
    /// Disabling the component keeps LateUpdate from touching the empty pool until Init turns it
    /// back on.
    /// </summary>
    void Awake()
    {
        Instance = this;

        GameEvents.ON_WAVE_START += ChangeBackgroundSong;
        soundDataPackCache = new Dictionary<string, SoundDataPack>();

        soundDataRequestList = new List<SoundDataRequest>();

        soundLibrary = new Dictionary<string, SoundData>();
        soundCommandQueue = new Queue<SoundCommand>();

        sfxAudioSrcChannel = new List<AudioSourceController>();
        aloneAudioSourceChannel = new Dictionary<SoundDefine.ID, AudioSource>();
        aloneAudioSourceFadeCommand = new Dictionary<SoundDefine.ID, IEnumerator>();
        continuosTimeSampleDict = new Dictionary<SoundDefine.ID, int>();

        m_soundIDPlayedInCurrentFrame = new List<SoundDefine.ID>();

        enabled = false;
        StartCoroutine(Init());
    }

	/// <summary>
	/// Unsubscribing keeps the static event from calling into a destroyed manager.
	/// </summary>
	void OnDestroy()
	{
		GameEvents.ON_WAVE_START -= ChangeBackgroundSong;
	}

    /// <summary>
    /// Builds numberOfDefaultSFX pooled channels from sfxPrefab, waits one frame, registers the
    /// LoopWrapper callbacks, enables updates, then applies saved volumes.
    /// </summary>
    public IEnumerator Init()
    {
        for (int i = 0; i < numberOfDefaultSFX; i++)
        {
            AudioSourceController newSFXCtrl = Instantiate(sfxPrefab, transform, false).GetComponent<AudioSourceController>();
            sfxAudioSrcChannel.Add(newSFXCtrl);
        }

        yield return null;

        //Init Sound criteria
        Singleton<LoopWrapper>.Instance.RegisterPauseUserMusicCallback(OnAdPauseUserMusic);
        Singleton<LoopWrapper>.Instance.RegisterResumeUserMusicCallback(OnAdResumeUserMusic);
        Singleton<LoopWrapper>.Instance.RegisterUserMusicStatusCallback(SoundFocusChangeCallback);

        enabled = true;


        // Until this call the mixer keeps whatever values it already had.
        LoadSave();
    }

    /// <summary>
    /// The flag makes repeated pause calls mute MasterVolume once, and only a matching resume
    /// unmutes it.
    /// </summary>
    private void OnAdPauseUserMusic()
    {
        if (isAdPauseUserMusic == false)
        {
            isAdPauseUserMusic = true;
            SetMute(isAdPauseUserMusic);
        }
    }

    private void OnAdResumeUserMusic()
    {
        if (isAdPauseUserMusic == true)
        {
            isAdPauseUserMusic = false;
            SetMute(isAdPauseUserMusic);
        }
    }

    /// <summary>
    /// Only the in-game music source is muted while the user's own music plays; effects keep
    /// sounding.
    /// </summary>
    private void SoundFocusChangeCallback(bool isUserMusicPlaying)
    {
        m_IGMusicController.mute = isUserMusicPlaying;
    }


    public int GetSoundCommandLength()
    {
        return soundCommandQueue.Count;
    }

    /// <summary>
    /// Unscaled delta time keeps commands running while timeScale is 0. Loads are finished first so
    /// commands and sounds this frame can see new clips.
    /// </summary>
    void LateUpdate()
    {
        float delta_time = Time.unscaledDeltaTime;
        UpdateRequestList();

        if (soundCommandQueue.Count > 0)
        {
            SoundCommand cmd = soundCommandQueue.Peek();
            if (cmd.Run(delta_time) == true)
            {
                soundCommandQueue.Dequeue();
            }
        }

        //Check if an audio source is playing complete
        if (Time.frameCount % 10 == 0)
        {
            // Every tenth frame, an active pooled source that stopped playing is deactivated,
            // which frees it for GetFreeSFXChannel; a finished sound can hold its channel up to
            // nine more frames.
            for (int i = 0; i < sfxAudioSrcChannel.Count; i++)
            {
                AudioSourceController sfxAudioSrc = sfxAudioSrcChannel[i];
                if (!sfxAudioSrc.audioSource.isPlaying && sfxAudioSrc.gameObject.activeSelf)
                {
                    sfxAudioSrc.gameObject.SetActive(false);
                }
            }
        }
        // LateUpdate runs after every Update, so sounds requested this frame are already recorded
        // and may play again next frame.
        m_soundIDPlayedInCurrentFrame.Clear();
    }
    /// <summary>
    /// Picks the first inactive pooled source. If none is free, a low-priority request may only
    /// take a source flagged IsLowPriority and otherwise gets null, while a normal request takes a
    /// random channel and cuts off its sound.
    /// </summary>
    AudioSource GetFreeSFXChannel(bool requestLowPriority = false)
    {
        AudioSourceController firstFreeSFX = sfxAudioSrcChannel.Find(x => !x.gameObject.activeSelf);
        if (firstFreeSFX == null)
        {
            if (requestLowPriority)
            {
                firstFreeSFX = sfxAudioSrcChannel.Find(x => x.IsLowPriority);
                if (firstFreeSFX == null)
                {
                    return null;
                }
            }
            else
            {
                int index = UnityEngine.Random.Range(0, sfxAudioSrcChannel.Count);
                firstFreeSFX = sfxAudioSrcChannel[index];
            }
        }
        return firstFreeSFX.audioSource;
    }

    /// <summary>
    /// Returns the ID's dedicated source; on first use it takes a free pooled channel out of the
    /// pool, or instantiates a new one from sfxPrefab if none is free, and keeps it for that ID.
    /// </summary>
    AudioSource GetAloneAudioSource(SoundDefine.ID soundID)
    {
        AudioSource aloneSrc;
        if (!aloneAudioSourceChannel.TryGetValue(soundID, out aloneSrc))
        {
            AudioSourceController firstFreeSFX = sfxAudioSrcChannel.Find(x => !x.gameObject.activeSelf);
            if (firstFreeSFX == null)
            {
                aloneSrc = Instantiate(sfxPrefab, transform, false).GetComponent<AudioSource>();
            }
            else
            {
                sfxAudioSrcChannel.Remove(firstFreeSFX);
                aloneSrc = firstFreeSFX.audioSource;
            }
            aloneAudioSourceChannel.Add(soundID, aloneSrc);
        }
        return aloneSrc;
    }

    AudioSource GetNewSFXChannel()
    {
        return Instantiate(sfxPrefab, transform, false).GetComponent<AudioSource>();
    }

    /// <summary>
    /// Plays data directly on a pooled channel, resetting position, pan, volume and pitch left by
    /// the previous sound. It takes no dedicated source and adds nothing to the per-frame list.
    /// </summary>
    public AudioSource PlaySFX(SFXData sfxData)
    {
        AudioSource freeChannel = GetFreeSFXChannel(sfxData.IsLowPriority);
        if (freeChannel == null)
        {
            return null;
        }

        freeChannel.timeSamples = 0;
        freeChannel.spatialBlend = 0;
        freeChannel.panStereo = 0;
        freeChannel.volume = 1f;
        freeChannel.loop = sfxData.IsLoop;
        freeChannel.outputAudioMixerGroup = sfxData.SpecificMixerGroup != null ? sfxData.SpecificMixerGroup : SFX_MixerGroup;
        if (sfxData.IsPitch)
        {
            // Random pitch within about six percent either way, so repeated sounds vary.
            freeChannel.pitch = UnityEngine.Random.Range(0.94f, 1.06f);
        }
        else
        {
            freeChannel.pitch = 1f;
        }

        freeChannel.clip = sfxData.GetClip();
        // Activating marks the channel busy until LateUpdate sees it has stopped.
        freeChannel.gameObject.SetActive(true);

        freeChannel.Play();

        // The fade coroutine's first step runs inside StartCoroutine, so volume drops from 1 to
        // the start of the ramp immediately.
        if (sfxData.IsAlone || sfxData.IsContinues)
        {
            if (sfxData.FadeInTime > 0)
            {
                StartCoroutine(Coroutine_FadeInSFX(freeChannel, sfxData.FadeInTime));
            }
        }
        return freeChannel;
    }

    /// <summary>
    /// NONE and IDs without a mapping return null, as does an ID already started this frame.
    /// </summary>
    public AudioSource PlaySFX(SoundDefine.ID soundID)
    {
        if (soundID == SoundDefine.ID.NONE)
        {
            return null;
        }

        SoundDefine.SoundMapping mapping = m_database.soundMappingList.Find(x => x.id == soundID);
        if (mapping == null)
        {
            Utility.LogError("SoundMgr " + soundID.ToString() + " missing mapping !");
            return null;
        }

        for (int i = 0; i < m_soundIDPlayedInCurrentFrame.Count; i++)
        {
            if (m_soundIDPlayedInCurrentFrame[i] == soundID)
            {
                return null;
            }
        }

        SFXData sfxData = mapping.data;
        AudioSource freeChannel;
        // Alone and continuous sounds restart on their own source from sample 0 instead of
        // stacking.
        if (sfxData.IsAlone || sfxData.IsContinues)
        {
            freeChannel = GetAloneAudioSource(soundID);
        }
        else
        {
            freeChannel = GetFreeSFXChannel(sfxData.IsLowPriority);
        }

        if (freeChannel == null)
        {
            return null;
        }

        freeChannel.timeSamples = 0;
        freeChannel.spatialBlend = 0;
        freeChannel.panStereo = 0;
        freeChannel.volume = 1f;
        freeChannel.loop = sfxData.IsLoop;
        freeChannel.outputAudioMixerGroup = sfxData.SpecificMixerGroup != null ? sfxData.SpecificMixerGroup : SFX_MixerGroup;
        if (sfxData.IsPitch)
        {
            freeChannel.pitch = UnityEngine.Random.Range(0.94f, 1.06f);
        }
        else
        {
            freeChannel.pitch = 1f;
        }

        freeChannel.clip = sfxData.GetClip();

        freeChannel.gameObject.SetActive(true);
        freeChannel.Play();

        // Recorded only after a successful start, so a dropped low-priority sound can be tried
        // again in the same frame.
        m_soundIDPlayedInCurrentFrame.Add(soundID);

        if (sfxData.IsAlone || sfxData.IsContinues)
        {
            if (sfxData.FadeInTime > 0)
            {
                StartCoroutine(Coroutine_FadeInSFX(freeChannel, sfxData.FadeInTime));
            }
        }
        return freeChannel;
    }

    /// <summary>
    /// For alone sounds, a playing source is left as is, a paused one has its pending fade-out
    /// cancelled and is unpaused and faded in, and a missing one is played fresh. Continuous sounds
    /// are replayed through PlaySFX, because PauseSFX stopped them and returned their source to the
    /// pool.
    /// </summary>
    public void UnPauseSFX(SoundDefine.ID soundID)
    {
        SoundDefine.SoundMapping mapping = m_database.soundMappingList.Find(x => x.id == soundID);
        if (mapping == null)
        {
            Utility.LogWarning("Can't find data!");
            return;
        }
        SFXData sfxData = mapping.data;
        if (sfxData.IsAlone)
        {
            AudioSource aloneSfxSrc;
            if (aloneAudioSourceChannel.TryGetValue(soundID, out aloneSfxSrc))
            {
                if (aloneSfxSrc.isPlaying)
                {
                    return;
                }

                //stop fade out command
                IEnumerator coroutine;
                // Cancelling the fade-out stops its callback from pausing the source right after
                // it resumes.
                if (aloneAudioSourceFadeCommand.TryGetValue(soundID, out coroutine))
                {
                    aloneAudioSourceFadeCommand.Remove(soundID);
                    StopCoroutine(coroutine);
                }

                aloneSfxSrc.UnPause();

                //Run start sound fade command
                coroutine = Coroutine_FadeInSFX(aloneSfxSrc, sfxData.FadeInTime);
                StartCoroutine(coroutine);
            }
            else
            {
                PlaySFX(soundID);
            }
        }
        else if (sfxData.IsContinues)
        {

            AudioSource continuesSfxSrc;
            // When not playing, PlaySFX claims a dedicated source again, since PauseSFX handed the
            // old one back to the pool.
            if (aloneAudioSourceChannel.TryGetValue(soundID, out continuesSfxSrc) && continuesSfxSrc.isPlaying)
            {
                return;
            }
            else
            {
                continuesSfxSrc = PlaySFX(soundID);
                // Resumes from the sample position saved by PauseSFX; a sound never paused plays
                // from the start, and one that PlaySFX did not play is left alone.
                int timeSamples;
                if (continuesSfxSrc != null && continuosTimeSampleDict.TryGetValue(soundID, out timeSamples))
                {
                    continuesSfxSrc.timeSamples = timeSamples;
                }
            }
        }
    }

    /// <summary>
    /// Volume is elapsed unscaled time over time. Example: time 0.5 at 60 fps rises by about 0.033
    /// per frame for roughly 30 frames, then is set to 1 and action runs. A destroyed source ends
    /// the fade silently, and a time of zero or less skips straight to volume 1.
    /// </summary>
    IEnumerator Coroutine_FadeInSFX(AudioSource aSrc, float time, System.Action action = null)
    {
        float timeOut = 0;
        while (timeOut < time)
        {
            timeOut = timeOut + Time.unscaledDeltaTime;
            float volume = timeOut / time;
            if (aSrc == null)
            {
                yield break;
            }
            aSrc.volume = volume;
            yield return null;
        }
        if (aSrc == null)
        {
            yield break;
        }

        aSrc.volume = 1f;
        if (action != null)
            action();
    }

    /// <summary>
    /// Volume is remaining time over time, falling from 1 toward 0, then set to exactly 0 before
    /// action runs. Example: the 1.635 s music fade takes about 98 frames at 60 fps.
    /// </summary>
    IEnumerator Coroutine_FadeOutSFX(AudioSource aSrc, float time, System.Action action = null)
    {
        float timeOut = time;
        while (timeOut > 0f)
        {
            timeOut = timeOut - Time.unscaledDeltaTime;
            float volume = timeOut / time;
            aSrc.volume = volume;
            yield return null;
        }

        aSrc.volume = 0f;
        if (action != null)
            action();
    }

    /// <summary>
    /// Acts only on a dedicated source that is playing. An alone sound gets a tracked fade-out that
    /// pauses it, replacing any earlier fade; a continuous sound saves its position, returns its
    /// source to the pool and fades out to a stop.
    /// </summary>
    public void PauseSFX(SoundDefine.ID soundID)
    {
        SoundDefine.SoundMapping mapping = m_database.soundMappingList.Find(x => x.id == soundID);
        if (mapping == null)
        {
            Utility.LogWarning("Can't find data!");
            return;
        }
        SFXData sfxData = mapping.data;
        AudioSource sfxAudioSrc;
        if (aloneAudioSourceChannel.TryGetValue(soundID, out sfxAudioSrc) && sfxAudioSrc.isPlaying)
        {
            if (sfxData.IsAlone)
            {
                //Stop previous command
                IEnumerator coroutine;
                if (aloneAudioSourceFadeCommand.TryGetValue(soundID, out coroutine))
                {
                    aloneAudioSourceFadeCommand.Remove(soundID);
                    StopCoroutine(coroutine);
                }
                coroutine = Coroutine_FadeOutSFX(sfxAudioSrc, sfxData.FadeOutTime, delegate
                {
                    sfxAudioSrc.Pause();
                });
                aloneAudioSourceFadeCommand.Add(soundID, coroutine);
                StartCoroutine(coroutine);
            }
            if (sfxData.IsContinues)
            {
                // Saved before the fade, so resuming starts where the pause was asked for, not
                // where the fade ended.
                continuosTimeSampleDict[soundID] = sfxAudioSrc.timeSamples;
                aloneAudioSourceChannel.Remove(soundID);
                // The source goes back to the pool while still active and fading; LateUpdate frees
                // it only after Stop ends playback.
                sfxAudioSrcChannel.Add(sfxAudioSrc.GetComponent<AudioSourceController>());
                StartCoroutine(Coroutine_FadeOutSFX(sfxAudioSrc, sfxData.FadeOutTime, delegate
                {
                    sfxAudioSrc.Stop();
                }));
            }
        }
    }

    /// <summary>
    /// The ambience group follows the SFX slider.
    /// </summary>
    public void OnChangedSFXVolume(float volumeValue)
    {
        sfxVolume = volumeValue;
        SetVolume("SFXVolume", volumeValue);
        SetVolume("AmbienceVolume", volumeValue);
    }

    public void OnChangedMusicVolume(float volumeValue)
    {
        musicVolume = volumeValue;
        SetVolume("MusicVolume", volumeValue);
    }

    /// <summary>
    /// Writes MasterVolume: muting gives -80 dB and unmuting 0 dB.
    /// </summary>
    public void SetMute(bool isMute = true)
    {
        SetVolume("MasterVolume", isMute ? 0 : 1);
    }

    /// <summary>
    /// Sets SFX and ambience to 0 or 1 and saves. Unmuting plays UI_SELECT as feedback, except
    /// within the first three seconds after a level loads.
    /// </summary>
    public void SetSFXMute(bool isMute = true)
    {
        sfxVolume = isMute ? 0 : 1;

        SetVolume("SFXVolume", sfxVolume);
        SetVolume("AmbienceVolume", sfxVolume);

        if (!isMute)
        {
            if (Time.timeSinceLevelLoad > 3f)
            {
                PlaySFX(SoundDefine.ID.UI_SELECT);
            }
        }

        Save();
    }

    public void SetMusicMute(bool isMute = true)
    {
        musicVolume = isMute ? 0 : 1;

        SetVolume("MusicVolume", musicVolume);

        if (!isMute)
        {
            if (Time.timeSinceLevelLoad > 3f)
            {
                PlaySFX(SoundDefine.ID.UI_SELECT);
            }
        }


        Save();
    }

    /// <summary>
    /// Not saved by Save, and LoadSave sets this group back to 1.
    /// </summary>
    public void SetActionPhaseSFXMute(bool isMute = true)
    {
        SetVolume("ActionPhaseVolume", isMute ? 0 : 1);
    }


    public void ResumeActionPhaseSFX()
    {
        SetActionPhaseSFXMute(false);
    }

    public void PauseActionPhaseSFX()
    {
        SetActionPhaseSFXMute();
    }

    /// <summary>
    /// Reads the linear SFX and music values (default 1) and pushes them to the mixer; SetVolume
    /// writes the same values back to PlayerPrefs.
    /// </summary>
    private void LoadSave()
    {
        sfxVolume = PlayerPrefs.GetFloat("SFXVolume", 1f);
        musicVolume = PlayerPrefs.GetFloat("MusicVolume", 1f);

        SetVolume("MusicVolume", musicVolume);
        SetVolume("SFXVolume", sfxVolume);
        SetVolume("AmbienceVolume", sfxVolume);
        SetVolume("ActionPhaseVolume", 1);
    }

    /// <summary>
    /// Flushes the values to storage; SetVolume only sets them in memory.
    /// </summary>
    private void Save()
    {
        PlayerPrefs.SetFloat("SFXVolume", sfxVolume);
        PlayerPrefs.SetFloat("MusicVolume", musicVolume);

        PlayerPrefs.Save();
    }

    /// <summary>
    /// On each wave start, the IsBossWave(-1L) result picks the song. If it differs from the
    /// current one, the music fades out over 1.635 s, the controller switches songs, and volume
    /// comes back. isRestart and isCurrentBoss do not affect the choice.
    /// </summary>
    private void ChangeBackgroundSong(bool isRestart)
    {
        long curWave = SpawnManager.Instance.CurrentWave;
        bool isNextWaveBoss = SpawnManager.Instance.IsBossWave(-1L);
        bool isCurrentBoss = SpawnManager.Instance.IsBossWave(curWave - 1);
        if (isNextWaveBoss)
        {
            if (musicCtrl.IsUsingNormalSong)
            {
                StartCoroutine(Coroutine_FadeOutSFX(m_IGMusicController, 1.635f, delegate
                {
                    musicCtrl.SwitchToBossSong();
                    // A 0.001 s fade ends within a frame or two, so volume returns to full almost
                    // at once after the switch.
                    StartCoroutine(Coroutine_FadeInSFX(m_IGMusicController, 0.001f));
                }));
            }
        }
        else
        {
            if (musicCtrl.IsUsingBossSong)
            {
                StartCoroutine(Coroutine_FadeOutSFX(m_IGMusicController, 1.635f, delegate
                {
                    musicCtrl.SwitchToNormalSong();
                    StartCoroutine(Coroutine_FadeInSFX(m_IGMusicController, 0.001f));
                }));
            }
        }
    }
}
