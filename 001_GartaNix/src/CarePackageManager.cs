/*
 * Schedules care packages. After a random cooldown it spawns one CarePackageItem with a rolled
 * type on a random child Way, then waits for the item to call OnAcceptCP or OnRefuseCP before
 * counting down again. Accepting swaps in the config's accept maximum delay and refusing swaps in
 * the refuse minimum delay; both stay for every later cooldown. Instance is set in Awake, and
 * items use it to report back.
 */
using System.Collections.Generic;
using UnityEngine;
using GartaNix;

public class CarePackageManager : MonoBehaviour
{
    public static CarePackageManager Instance;

    [SerializeField] CarePackageConfig carePackageConfig;
    [SerializeField] List<Way> ways;
    [SerializeField] GameObject prefabItem;

    /// <summary>
    /// These are the bounds for the cooldown draw and the seconds left of it. cooldown counts down
    /// only while isRewardAvailable is false.
    /// </summary>
    private float minDelay,
                    maxDelay,
                    cooldown;
    private bool isRewardAvailable;
    
    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        minDelay = carePackageConfig.MinDelay;
        maxDelay = carePackageConfig.MaxDelay;
        // The delays must be read before Reset draws the first cooldown from them.
        Reset();
        OnValidate();
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    private void OnValidate()
    {
        ways = new List<Way>(GetComponentsInChildren<Way>());
    }

    void Update()
    {
        // Before the first prestige, packages wait for the configured wave. Example: AvailableWave
        // 5 blocks waves 0 to 3 and allows wave 4, since 4 + 1 = 5.
        if(PrestigeManager.Instance.CurrentPrestigeLevel == 0 && 
           SpawnManager.Instance.CurrentWave + 1 < carePackageConfig.AvailableWave)
        {
            return;
        }

        if (!isRewardAvailable)
        {
            cooldown -= Time.deltaTime;
            if (cooldown < 0)
            {
                isRewardAvailable = true;
                SpawnCPItem();
            }
        }
    }

    public Way RndWay
    {
        get
        {
            // Needs at least one child Way, because the integer Range excludes ways.Count.
            return ways[Random.Range(0, ways.Count)];
        }
    }

    public CarePackageType RndType
    {
        get
        {
            return carePackageConfig.GetRndType(
                SpawnManager.Instance.CurrentWave,
                PrestigeManager.Instance.CurrentPrestigeLevel
            );
        }
    }

    void Reset()
    {
        isRewardAvailable = false;
        cooldown = Random.Range(minDelay, maxDelay);
    }

    void SpawnCPItem()
    {
        var type = RndType;

        if (type == CarePackageType.NONE)
        {
            // A NONE roll spawns nothing and starts a new cooldown.
            Reset();
            return;
        }

        CarePackageItem cpItem = prefabItem.Spawn().GetComponent<CarePackageItem>();

        if (!cpItem)
        {
            return;
        }

        cpItem.SetWay(RndWay);
        cpItem.SetType(type);

        if (!ProfileManager.Instance.userProfile.Tutos.SeenStep8)
        {
            ActionExt.Raise(UIEvent.UI_SET_TUTO8_ACTIVE, true);
        }
    }

    /// <summary>
    /// The next package arrives about one second later, if the wave gate is open.
    /// </summary>
    public void CheatReduceTime()
    {
        cooldown = 1;
        isRewardAvailable = false;
    }

    public void OnAcceptCP()
    {
        maxDelay = carePackageConfig.MaxDelayIfAccept;
        Reset();

        TurnOffTuto();
    }

    public void OnRefuseCP()
    {
        minDelay = carePackageConfig.MinDelayIfRefuse;
        Reset();

        TurnOffTuto();
    }

    void TurnOffTuto()
    {
        if (!ProfileManager.Instance.userProfile.Tutos.SeenStep8)
        {
            ActionExt.Raise(UIEvent.UI_SET_TUTO8_ACTIVE, false);
            ProfileManager.Instance.userProfile.Tutos.SeenStep8 = true;
        }
    }
}
