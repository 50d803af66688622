/*
 * Staggers startup work after a scene load so that it does not all land in one frame. The speaker
 * prefab is instantiated after 0.1 s, and the three audio groups load their clip data after 0.5,
 * 1.0 and 1.5 s. The sceneLoaded event starts the timer, and Update advances it. Each step is
 * guarded by a flag, so it runs at most once per instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingManager : MonoBehaviour
{
    public static LoadingManager Instance;

    [SerializeField]
    GameObject speaker;

    [SerializeField]
    GameObject debugCanvas;

    [SerializeField]
    AudioClip[] audiosPrior_1;

    [SerializeField]
    AudioClip[] audiosPrior_2;

    [SerializeField]
    AudioClip[] audiosPrior_3;

    /// <summary>
    /// Accumulates seconds from the first scene-load event and is never reset, so later loads do
    /// not repeat the steps.
    /// </summary>
    float timer;
    bool isTimerRunning;

    bool isSpeakerInit;
    bool isObjectPoolInit;
    bool isDebugCanvasInit;
    bool isGlobalVfx;

    bool isAudioLoadedPrior_1;
    bool isAudioLoadedPrior_2;
    bool isAudioLoadedPrior_3;

    #region Unity method

    protected void Awake()
    {
        Instance = this;
        SceneManager.sceneLoaded += OnLoadSceneComplete;
    }

    protected void OnDestroy()
    {
        // Removes the static event handler so a destroyed instance is not called back.
        SceneManager.sceneLoaded -= OnLoadSceneComplete;
    }

    #endregion

    protected void Update()
    {
        RunTimer();
    }

    public void OnLoadSceneComplete(Scene scene, LoadSceneMode mode)
    {
        isTimerRunning = true;
    }

    void RunTimer()
    {
        if (isTimerRunning == false)
        {
            return;
        }
        // A long frame can pass several thresholds at once; for example, a timer at 1.2 s runs the
        // speaker, group 1 and group 2 steps in that order.
        timer += Time.deltaTime;

        if (isSpeakerInit == false && timer > 0.1f)
        {
            isSpeakerInit = true;
            Instantiate(speaker);
        }

        if (isAudioLoadedPrior_1 == false && timer > 0.5f)
        {
            isAudioLoadedPrior_1 = true;
            LoadAudiosPrior_1();
        }
        if (isAudioLoadedPrior_2 == false && timer > 1.0f)
        {
            isAudioLoadedPrior_2 = true;
            LoadAudiosPrior_2();
        }
        if (isAudioLoadedPrior_3 == false && timer > 1.5f)
        {
            isAudioLoadedPrior_3 = true;
            LoadAudiosPrior_3();
        }
    }

    #region audio loading

    void LoadAudiosPrior_1()
    {
        foreach (var item in audiosPrior_1)
        {
            // Null slots in the serialized array are skipped.
            if (item != null)
            {
                item.LoadAudioData();
            }
        }
    }
    void LoadAudiosPrior_2()
    {
        foreach (var item in audiosPrior_2)
        {
            if (item != null)
            {
                item.LoadAudioData();
            }
        }
    }
    void LoadAudiosPrior_3()
    {
        foreach (var item in audiosPrior_3)
        {
            if (item != null)
            {
                item.LoadAudioData();
            }
        }
    }

    #endregion
}
