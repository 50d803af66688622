/*
 * Runs the wave loop: shortly after start it loads the saved wave, and each launch clears leftover
 * enemies and, a second later, spawns either tiered normal enemies or one boss into a shared live
 * list. Death and reached-end callbacks subscribed on every spawned enemy drive everything after
 * that. When the list empties, the wave counter advances and the next wave launches. When an enemy
 * reaches the end, the survivors' remaining life is recorded so they can be respawned on revive;
 * if no revive is left, the same wave is relaunched. Wave numbers are zero-based, so boss checks
 * use wave + 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 
/// SpawnManager.
/// 
/// </summary>
public class SpawnManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the most recently awakened instance is the one other code reaches.
    /// </summary>
    public static SpawnManager Instance;

    [SerializeField]
    private GameObject prefabEnemyNormal;
    [SerializeField]
    private GameObject prefabBossSimple;
    [SerializeField]
    private GameObject prefabBossArmy;
    [SerializeField]
    private GameObject prefabBossCloned;
    [SerializeField]
    private GameObject prefabBossClonedFake;
    [SerializeField]
    private GameObject prefabBossBoom;
    [SerializeField]
    private GameObject prefabBossHealed;

    [SerializeField]
    private EnemyConfig enemyConfig;
    [SerializeField]
    private WaveConfig waveConfig;
    [SerializeField]
    private TowerConfig towerConfig;

    /// <summary>
    /// Zero-based wave index; always written through the CurrentWave setter so it is clamped and
    /// persisted.
    /// </summary>
    private long currentWave;
    /// <summary>
    /// Horizontal spawn bound computed in Init; spawn positions use fractions of it on both sides
    /// of zero.
    /// </summary>
    private float maxPosX;
    /// <summary>
    /// Default only; Init replaces it with the configured spawn height.
    /// </summary>
    private float maxPosY = 4;

    private long spawnedEnemies;
    /// <summary>
    /// Enemies that are alive and still have this manager's handlers attached; the wave counts as
    /// complete when it becomes empty through EnemyOnDead.
    /// </summary>
    private List<Enemy> currentEnemies = new List<Enemy>();
    /// <summary>
    /// Last spawned boss that is not a CLONED_FAKE; its life is captured for revive and its type
    /// reused by ReviveRemainEnemies.
    /// </summary>
    private Boss mainBoss;
    private BossType mainBossType;

    private float currentWaveTime;
    public float CurrentWaveTime
    {
        get { return currentWaveTime; }
    }
    /// <summary>
    /// Enemy count per tier, where index i holds the count for tier i + 1.
    /// </summary>
    private List<int> availableEnemies = new List<int>();
    /// <summary>
    /// One bucket per tier 1 to 4 (index Tier - 1), each holding the CurrentLife of a survivor
    /// captured when an enemy reached the end, so Tier must stay within 1..4.
    /// </summary>
    private List<List<double>> enemiesToRevive = new List<List<double>>(4)
    {
        new List<double>(),
        new List<double>(),
        new List<double>(),
        new List<double>(),
    };
    private double bossToReviveHp = 0;
    private double bossToReviveOriginalHp = 0;
    /// <summary>
    /// One revive per attempt: cleared by OnWaveRevive or on wave 0, restored on completion,
    /// failure and Init.
    /// </summary>
    private bool canRevive = true;

    /// <summary>
    /// Pending population coroutine; LaunchWave stops it before starting a new one so back-to-back
    /// launches populate only once.
    /// </summary>
    private Coroutine delayedPopulateTask;
    /// <summary>
    /// Denominator of the wave progress ratio and the revive percentage.
    /// </summary>
    private double totalWaveHp;
    private double currentWaveHp;
    /// <summary>
    /// Last results of SpawnEnemy and SpawnBoss; PopulateWithEnemies reads the boss's FullLife and
    /// EnemyOnDead compares kills against the boss.
    /// </summary>
    private Enemy cachedSpawnedEnemy;
    private Boss cachedSpawnedBoss;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // Init is invoked by name after 0.1 s, so renaming Init silently stops the camera, screen
        // and profile setup.
        Invoke("Init", 0.1f);
    }

    private void Update()
    {
        // Scaled time since the last LaunchWave reset it to zero.
        currentWaveTime += Time.deltaTime;
    }

    private void Init()
    {
        canRevive = true;
        // Evaluated left to right in float, so there is no integer division; e.g. ratio 0.8,
        // orthographic size 5 and a 1080x1920 screen give 0.8 * 5 * 1080 / 1920 = 2.25.
        maxPosX = waveConfig.SpawnWidthRatio * Camera.main.orthographicSize * Screen.width / Screen.height;
        maxPosY = waveConfig.SpawnHeight;

        // Goes through the setter, which also writes the value back to the profile and saves it.
        CurrentWave = ProfileManager.Instance.userProfile.CurrentWave;
    }

    private void OnEnable()
    {
        GameEvents.ON_PRESTIGE_RESET += OnPrestigeReset;
    }

    private void OnDisable()
    {
        GameEvents.ON_PRESTIGE_RESET -= OnPrestigeReset;
    }

    public bool HasAnyEnemyOnScreen
    {
        get { return currentEnemies.Count > 0; }
    }

    public float MaxPosX
    {
        get { return maxPosX; }
    }

    public long CurrentWave
    {
        get { return currentWave; }
        // Negative values clamp to 0, and every assignment, including ++, saves the profile.
        set
        {
            currentWave = value;
            if (currentWave < 0)
            {
                currentWave = 0;
            }
            ProfileManager.Instance.userProfile.CurrentWave = currentWave;
            ProfileManager.Instance.Save();
        }
    }

    public double BossHp { get; set; }

    public double CurrentWaveHp
    {
        get { return currentWaveHp; }
        // Holds damage progress; the raised value is the remaining fraction, e.g. total 1000 and
        // current 250 raise 0.75. With totalWaveHp at 0 the double division yields NaN rather than
        // throwing.
        set
        {
            currentWaveHp = value;
            if (currentWaveHp < 0)
            {
                currentWaveHp = 0;
            }
            UIEvent.UI_WAVE_HP_CHANGE.Raise((float)((totalWaveHp - currentWaveHp) / totalWaveHp));
        }
    }

    public void LaunchWaveAtStart()
    {
        // Wave start two seconds after the call, not flagged as a restart.
        StartCoroutine(DelayedLauchingWave(2, false));
    }

    private IEnumerator DelayedLauchingWave(float delay, bool isRestart = false)
    {
        yield return new WaitForSeconds(delay);
        LaunchWave(isRestart);
    }

    /// <summary>
    /// Handlers are removed before ForceKill so whatever that kill raises no longer reaches
    /// EnemyOnDead or EnemyOnReachedEnd and cannot complete or fail the wave.
    /// </summary>
    public void TeleportToWave(long targetWave)
    {
        // Cleanup and relauch wave params
        for (int i = 0; i < currentEnemies.Count; i++)
        {
            currentEnemies[i].OnReachedEnd -= EnemyOnReachedEnd;
            currentEnemies[i].OnDead -= EnemyOnDead;
            if (currentEnemies[i] != null)
            {
                currentEnemies[i].ForceKill();
            }
        }
        currentEnemies.Clear();
        CurrentWave = targetWave;
        totalWaveHp = 0;
        // The new wave starts at once, but its enemies still appear one scaled second later
        // through DelayedPopulating.
        LaunchWave();
    }

    private void LaunchWave(bool isRestart = false)
    {
        // Tracking is reset and the state set to PLAYING before ON_WAVE_START; EnemyOnDead only
        // completes a wave while the state is PLAYING.
        TrackingData.GetInstance().ResetWave();
        GameManager.Instance.State = GameManager.GameState.PLAYING;
        if (delayedPopulateTask != null)
        {
            StopCoroutine(delayedPopulateTask);
            delayedPopulateTask = null;
        }
        GameEvents.ON_WAVE_START.Raise(isRestart);

        delayedPopulateTask = StartCoroutine(DelayedPopulating());

        currentWaveTime = 0;
    }

    private IEnumerator DelayedPopulating()
    {
        yield return DelayUtils.Scaled.WAIT_A_SEC;
        PopulateWithEnemies();
    }

    /// <summary>
    /// An overridedHp of -1 is passed through unchanged to Enemy.Init; ReviveRemainEnemies passes
    /// the saved life instead.
    /// </summary>
    public void SpawnEnemy(int tier, double overridedHp = -1)
    {
        cachedSpawnedEnemy = AddEnemy(tier, overridedHp);
        if (cachedSpawnedEnemy != null)
        {
            cachedSpawnedEnemy.InitSize();
            var spawnPos = GetRandomSpawnPos(false);
            cachedSpawnedEnemy.transform.position = spawnPos;
        }
    }

    public void SpawnBoss(BossType type, double overridedHp = -1, double original = -1)
    {
        cachedSpawnedBoss = AddBoss(type, overridedHp, original);
        if (cachedSpawnedBoss != null)
        {
            cachedSpawnedBoss.InitSize();
            var spawnPos = GetRandomSpawnPos(true);
            cachedSpawnedBoss.transform.position = spawnPos;
        }
    }

    /// <summary>
    /// Only an object carrying an Enemy component is counted, subscribed and listed; otherwise the
    /// spawned object is left alone and null is returned.
    /// </summary>
    public Enemy AddEnemy(int tier, double overridedHp = -1)
    {
        var go = prefabEnemyNormal.Spawn();
        var enemy = go.GetComponent<Enemy>();
        if (enemy != null)
        {
            spawnedEnemies++;
            enemy.Init(tier, overridedHp);
            enemy.OnReachedEnd += EnemyOnReachedEnd;
            enemy.OnDead += EnemyOnDead;
            currentEnemies.Add(enemy);
        }
        return enemy;
    }

    /// <summary>
    /// A type with no case here, such as NONE, leaves boss null, so nothing is spawned into the
    /// list and null is returned.
    /// </summary>
    public Boss AddBoss(BossType type, double overridedHp = -1, double original = -1)
    {
        Boss boss = null;
        switch (type)
        {
            case BossType.SIMPLE:
            {
                boss = prefabBossSimple.Spawn().GetComponent<Boss>();
                break;
            }
            case BossType.ARMY:
            {
                boss = prefabBossArmy.Spawn().GetComponent<Boss>();
                break;
            }
            case BossType.CLONED:
            {
                boss = prefabBossCloned.Spawn().GetComponent<Boss>();
                break;
            }
            case BossType.CLONED_FAKE:
            {
                boss = prefabBossClonedFake.Spawn().GetComponent<Boss>();
                break;
            }
            case BossType.BOOM:
            {
                boss = prefabBossBoom.Spawn().GetComponent<Boss>();
                break;
            }
            case BossType.HEALED:
            {
                boss = prefabBossHealed.Spawn().GetComponent<Boss>();
                break;
            }
        }
        if (boss != null)
        {
            spawnedEnemies++;
            boss.InitBoss(overridedHp, original);
            boss.OnReachedEnd += EnemyOnReachedEnd;
            boss.OnDead += EnemyOnDead;
            currentEnemies.Add(boss);
            // Fake clones are listed and counted but never replace mainBoss, so the revive
            // snapshot and retried type come from the real boss.
            if (type != BossType.CLONED_FAKE)
            {
                mainBoss = boss;
                mainBossType = boss.Type;
            }
        }
        return boss;
    }

    /// <summary>
    /// Clears leftovers the same way TeleportToWave does, then fills the wave. Normal waves, e.g.
    /// counts [3, 0, 1], spawn three tier-1 and one tier-3 enemy, and fullHit = 3*GetFullHit(1) + 0
    /// + 1*GetFullHit(3).
    /// </summary>
    private void PopulateWithEnemies()
    {
        for (int i = 0; i < currentEnemies.Count; i++)
        {
            currentEnemies[i].OnReachedEnd -= EnemyOnReachedEnd;
            currentEnemies[i].OnDead -= EnemyOnDead;
            if (currentEnemies[i] != null)
            {
                currentEnemies[i].ForceKill();
            }
        }
        currentEnemies.Clear();
        totalWaveHp = 0;

        if (!IsBossWave())
        {
            availableEnemies = waveConfig.GetAvailableEnemies(CurrentWave);
            spawnedEnemies = 0;

            var fullHit = 0L;
            for (int i = 0; i < availableEnemies.Count; i++)
            {
                // Accumulated before the zero-count skip; a zero count adds nothing.
                fullHit += availableEnemies[i] * enemyConfig.GetFullHit(i + 1);
                if (availableEnemies[i] == 0)
                {
                    continue;
                }
                for (int k = 0; k < availableEnemies[i]; k++)
                {
                    SpawnEnemy(i + 1);
                }
            }
            double personalHit = towerConfig.GetAttDamageAppliedByMinSpeed(currentWave);
            // Total for the progress bar: per-hit tower damage for this wave times the summed
            // hits, scaled by prestige difficulty.
            totalWaveHp = personalHit * fullHit * PrestigeManager.Instance.DifficultyFactor;
            // Set on the field, bypassing the setter, so no progress event is raised at
            // population.
            currentWaveHp = 0;
        }
        else
        {
            var bossType = WaveBossType;
            SpawnBoss(bossType);
            // cachedSpawnedBoss was just set by SpawnBoss above.
            totalWaveHp = cachedSpawnedBoss.FullLife;
        }
        delayedPopulateTask = null;
    }

    /// <summary>
    /// Runs one second after OnWaveRevive via Invoke by name. Normal waves respawn every saved
    /// survivor at its saved life. Boss waves respawn only the main boss type with its saved
    /// current and original life.
    /// </summary>
    private void ReviveRemainEnemies()
    {
        currentEnemies.Clear();
        GameManager.Instance.State = GameManager.GameState.PLAYING;
        if (!IsBossWave())
        {
            for (int i = 0; i < enemiesToRevive.Count; i++)
            {
                for (int k = 0; k < enemiesToRevive[i].Count; k++)
                {
                    SpawnEnemy(i + 1, enemiesToRevive[i][k]);
                }
            }
        }
        else
        {
            SpawnBoss(mainBossType, bossToReviveHp, bossToReviveOriginalHp);
        }
    }

    /// <summary>
    /// Enemies not in the list are ignored, so a repeated death event for the same enemy counts
    /// once.
    /// </summary>
    private void EnemyOnDead(Enemy e)
    {
        bool isBossWave = IsBossWave();
        var index = currentEnemies.IndexOf(e);
        if (index >= 0)
        {
            e.OnReachedEnd -= EnemyOnReachedEnd;
            e.OnDead -= EnemyOnDead;
            currentEnemies.RemoveAt(index);

            if (!isBossWave)
            {
                // Progress grows by the killed enemy's OriginalLife, not by damage dealt.
                CurrentWaveHp += e.OriginalLife;
            }
            else
            {
                // Killing the boss that was spawned last ends its clones as well: each is
                // unsubscribed, zeroed and force-killed so none of them re-enters this handler.
                if (e == cachedSpawnedBoss)
                {
                    // Killed all cloned of boss too
                    for (int i = 0; i < currentEnemies.Count; i++)
                    {
                        currentEnemies[i].OnReachedEnd -= EnemyOnReachedEnd;
                        currentEnemies[i].OnDead -= EnemyOnDead;
                        currentEnemies[i].CurrentLife = 0;
                        currentEnemies[i].ForceKill();
                    }
                    currentEnemies.Clear();
                }
            }

            if (currentEnemies.Count == 0)
            {
                // Complete wave
                if (GameManager.Instance.State != GameManager.GameState.PLAYING)
                {
                    return;
                }
                // Normal waves relaunch after 2 s; boss waves wait 5 s and show a reward of
                // HighestUpgradeCost * BossRewardFactor three scaled seconds after the kill.
                var delayTime = 2f;
                if (isBossWave)
                {
                    var reward = TowerManager.Instance.HighestUpgradeCost * enemyConfig.BossRewardFactor;
                    delayTime = 5;
                    StartCoroutine(ShowBossRewardPopup(reward));
                }
                GameManager.Instance.State = GameManager.GameState.WAVE_OVER;
                // Raised before the increment, so listeners still see the completed wave's index
                // in CurrentWave.
                GameEvents.ON_WAVE_COMPLETE.Raise();
                CurrentWave++;
                canRevive = true;
                StartCoroutine(DelayedLauchingWave(delayTime, false));
            }
        }
    }

    private IEnumerator ShowBossRewardPopup(double reward)
    {
        yield return DelayUtils.Scaled.WAIT_THREE_SEC;
        UIEvent.UI_OPEN_BOSS_REWARD_CONTROLLER.Raise(reward);
    }

    /// <summary>
    /// Captures each survivor's CurrentLife into its tier bucket, including the enemy that arrived
    /// if it is still listed, then removes every enemy. In boss waves it saves the main boss's life
    /// and sets progress to total minus that remaining life.
    /// </summary>
    private void EnemyOnReachedEnd(Enemy e)
    {
        // Revive current wave by same charactistic
        VFXEvents.TOWER_DESTROY_VFX.Raise();
        GameEvents.ON_ANY_SKILL_PANEL_OPEN.Raise();

        for (int i = 0; i < enemiesToRevive.Count; i++)
        {
            enemiesToRevive[i].Clear();
        }
        if (!IsBossWave())
        {
            for (int i = 0; i < currentEnemies.Count; i++)
            {
                if (currentEnemies[i] == null)
                {
                    continue;
                }
                enemiesToRevive[currentEnemies[i].Tier - 1].Add(currentEnemies[i].CurrentLife);
                currentEnemies[i].OnReachedEnd -= EnemyOnReachedEnd;
                currentEnemies[i].OnDead -= EnemyOnDead;
                currentEnemies[i].ClearHitBucket();
                currentEnemies[i].ForceKill();
            }
        }
        else
        {
            bossToReviveHp = mainBoss.CurrentLife;
            bossToReviveOriginalHp = mainBoss.OriginalLife;
            currentWaveHp = totalWaveHp - bossToReviveHp;
            for (int i = 0; i < currentEnemies.Count; i++)
            {
                if (currentEnemies[i] == null)
                {
                    continue;
                }
                currentEnemies[i].OnReachedEnd -= EnemyOnReachedEnd;
                currentEnemies[i].OnDead -= EnemyOnDead;
                currentEnemies[i].ClearHitBucket();
                currentEnemies[i].ForceKill();
            }
        }
        currentEnemies.Clear();
        // Set before the popup or fail path, so deaths that follow cannot complete the wave.
        GameManager.Instance.State = GameManager.GameState.WAVE_OVER;

        // Wave 0 never offers a revive.
        if (CurrentWave <= 0)
        {
            canRevive = false;
        }
        if (canRevive)
        {
            // Damage done as a percentage rounded up, e.g. 250 of 1000 gives 25, or 25.1 gives 26.
            int percent = Mathf.CeilToInt((float)(100 * currentWaveHp / totalWaveHp));
            StartCoroutine(ShowRevivePopup(percent));
        }
        else
        {
            // No more revive for now
            OnWaveFail();
        }
    }

    private IEnumerator ShowRevivePopup(int percent)
    {
        yield return DelayUtils.Scaled.WAIT_A_SEC;
        UIEvent.UI_SHOW_REVIVE_POPUP.Raise(percent);
    }

    /// <summary>
    /// Relaunches the same wave after 2 s, flagged as a restart, with the revive available again.
    /// </summary>
    public void OnWaveFail()
    {
        GameEvents.ON_WAVE_FAILED.Raise();
        canRevive = true;
        StartCoroutine(DelayedLauchingWave(2f, true));
    }

    /// <summary>
    /// Counts the revive in the profile stats and uses up the revive until the wave completes or
    /// fails.
    /// </summary>
    public void OnWaveRevive()
    {
        GameEvents.ON_WAVE_REVIVE.Raise();
        ProfileManager.Instance.userProfile.Stats.ReviveUsed++;
        Invoke("ReviveRemainEnemies", 1f);
        canRevive = false;
    }

    /// <summary>
    /// Subscribed in OnEnable; drops all enemies and restarts from wave 0 after 2 s.
    /// </summary>
    private void OnPrestigeReset(long prestigeLvl)
    {
        // Cleanup and relauch wave params
        for (int i = 0; i < currentEnemies.Count; i++)
        {
            currentEnemies[i].OnReachedEnd -= EnemyOnReachedEnd;
            currentEnemies[i].OnDead -= EnemyOnDead;
            if (currentEnemies[i] != null)
            {
                currentEnemies[i].ForceKill();
            }
        }
        currentEnemies.Clear();
        CurrentWave = 0;
        StartCoroutine(DelayedLauchingWave(2, false));
    }

    /// <summary>
    /// Completes the current wave directly, without the PLAYING check, boss reward or WAVE_OVER
    /// state that EnemyOnDead applies.
    /// </summary>
    public void DestroyAllEnemiesAndWin()
    {
        // Cleanup then complete one wave
        for (int i = 0; i < currentEnemies.Count; i++)
        {
            currentEnemies[i].OnReachedEnd -= EnemyOnReachedEnd;
            currentEnemies[i].OnDead -= EnemyOnDead;
            if (currentEnemies[i] != null)
            {
                currentEnemies[i].ForceKill();
            }
        }
        currentEnemies.Clear();
        GameEvents.ON_WAVE_COMPLETE.Raise();
        CurrentWave++;
        canRevive = true;
        StartCoroutine(DelayedLauchingWave(2f, false));
    }

    /// <summary>
    /// Normal enemies spread over ±70% of maxPosX, from this object's y up to maxPosY above it.
    /// Bosses spread over ±40%, one unit below it; with maxPosX 2.25 that is ±1.575 and ±0.9.
    /// </summary>
    public Vector2 GetRandomSpawnPos(bool isBoss = true)
    {
        if (!isBoss)
        {
            return new Vector2(Random.Range(-maxPosX * 0.7f, maxPosX * 0.7f), transform.position.y + Random.Range(0, maxPosY));
        }
        return new Vector2(Random.Range(-maxPosX * 0.4f, maxPosX * 0.4f), transform.position.y - 1f);
    }

    /// <summary>
    /// A negative argument means the current wave. Wave index w is a boss wave when w + 1 is a
    /// multiple of BossWaveInterval, e.g. interval 10 gives indices 9, 19 and 29; the interval must
    /// be nonzero.
    /// </summary>
    public bool IsBossWave(long wave = -1)
    {
        if (wave >= 0)
        {
            return (wave + 1) % enemyConfig.BossWaveInterval == 0;
        }
        return ((CurrentWave + 1) % enemyConfig.BossWaveInterval == 0);
    }

    public BossType WaveBossType
    {
        get
        {
            // One-based wave number, which on boss waves is a multiple of the interval.
            var wave = CurrentWave + 1;
            if (!IsBossWave())
            {
                return BossType.NONE;
            }
            else if (wave >= enemyConfig.BossWaveInterval * enemyConfig.BossesOrder.Length)
            {
                // Past the configured order a random integer from 1 to 5 is cast to BossType.
                return (BossType)Random.Range(1, 6);
            }
            else
            {
                // e.g. interval 10 with three entries: wave 10 reads index 1, wave 20 reads index
                // 2, and wave 30 takes the random branch.
                int index = (int)(wave / enemyConfig.BossWaveInterval);
                return (BossType)enemyConfig.BossesOrder[index];
            }
        }
    }
}
