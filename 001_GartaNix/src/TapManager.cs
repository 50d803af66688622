/*
 * Turns each screen tap into rocket shots at enemies and drives a tap counter that makes the tap
 * after the counter fills a critical one. Update passes unblocked clicks to TouchHit, which picks
 * targets, spawns rockets and then calls AddTapCounter. Because targeting comes before the counter
 * changes, IsFull reads the same throughout one tap. A normal tap aims one rocket at the nearest
 * valid enemy; a critical tap aims up to CriticMaxRocket rockets at enemies nearest to points
 * spread across the screen. ActivateCpCritic forces a run of critical taps after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TapManager : MonoBehaviour
{
    [SerializeField]
    private TapConfig tapConfig;
    [SerializeField]
    private GameObject prefabRocket;
    [SerializeField]
    private GameObject prefabTouchHit;

    private Camera mainCam;
    private List<Vector3> distributedCastPoints;
    private float distributedWidth;

    public static TapManager Instance;

    private void Awake()
    {
        Instance = this;
        mainCam = Camera.main;

        distributedCastPoints = new List<Vector3>();
        for (int i = 0; i < tapConfig.CriticMaxRocket; i++)
        {
            // Points sit at viewport x = (2i+1)/(2N) for N rockets, the centres of N equal
            // columns; N = 3 gives 1/6, 1/2 and 5/6.
            distributedCastPoints.Add(Camera.main.ViewportToWorldPoint(new Vector3(1f / (tapConfig.CriticMaxRocket * 2f) + 2f / (tapConfig.CriticMaxRocket * 2f) * i, 0.5f)));
        }
        distributedWidth = mainCam.orthographicSize * ((float)Screen.width / Screen.height) / 5f;
    }

    private void Update()
    {
        // Only presses that are not over UI count as taps.
        if (Input.GetMouseButtonDown(0) && !ElraLix.GraphicsHelper.IsPointerOverUIObject())
        {
            TouchHit(Input.mousePosition);
        }
    }

    Collider2D[] cachedRaycastHits;
    TapRocket cachedTapRocket;
    Ray ray;

    /// <summary>
    /// Remaining forced critical taps; -1 and 0 both mean none.
    /// </summary>
    int cpCriticCount = -1;
    GameObject touchHit;

    List<Enemy> closestEnemies = new List<Enemy>();

    public void TouchHit(Vector2 position)
    {
        ray = mainCam.ScreenPointToRay(position);

        touchHit = prefabTouchHit.Spawn();
        touchHit.transform.position = ray.origin;

        closestEnemies.Clear();
        // Normal tap: keep only the single enemy closest to the tap point.
        if (!IsFull)
        {
            cachedRaycastHits = Physics2D.OverlapCircleAll(transform.position, 15f, ElraLix.GraphicsHelper.GetLayerMask("EnemyMask"));

            float closestDistance = float.MaxValue;
            for (int i = 0; i < cachedRaycastHits.Length; i++)
            {
                if (cachedRaycastHits[i].CompareTag("EnemyTag"))
                {
                    Enemy tempEnemy = cachedRaycastHits[i].GetComponent<Enemy>();

                    if (tempEnemy == null)
                        continue;
                    if (tempEnemy.IsDead)
                        continue;
                    // Bosses may be targeted up to y 5.25, other enemies only up to 4.5.
                    if (tempEnemy is Boss)
                    {
                        if (tempEnemy.transform.position.y > 5.25f)
                            continue;
                    }
                    else if (tempEnemy.transform.position.y > 4.5f)
                    {
                        continue;
                    }

                    // Squared distance is enough for comparison and avoids a square root.
                    float distance = (tempEnemy.transform.position - ray.origin).sqrMagnitude;
                    if (distance < closestDistance)
                    {
                        closestDistance = distance;

                        if (closestEnemies.Count == 0)
                            closestEnemies.Add(tempEnemy);
                        else
                            closestEnemies[0] = tempEnemy;
                    }
                }
            }
        }
        else
        {
            for (int j = 0; j < tapConfig.CriticMaxRocket; j++)
            {
                // Each cast point takes the tap's height but keeps its own column x.
                distributedCastPoints[j] = new Vector3(distributedCastPoints[j].x, ray.origin.y);

                cachedRaycastHits = Physics2D.OverlapCircleAll(transform.position, 15f, ElraLix.GraphicsHelper.GetLayerMask("EnemyMask"));

                float closestDistance = float.MaxValue;
                for (int i = 0; i < cachedRaycastHits.Length; i++)
                {
                    if (cachedRaycastHits[i].CompareTag("EnemyTag"))
                    {
                        Enemy tempEnemy = cachedRaycastHits[i].GetComponent<Enemy>();

                        if (tempEnemy == null)
                            continue;
                        if (tempEnemy.IsDead)
                            continue;
                        if (tempEnemy is Boss)
                        {
                            if (tempEnemy.transform.position.y > 5.25f)
                                continue;
                        }
                        else if (tempEnemy.transform.position.y > 4.5f)
                        {
                            continue;
                        }
                        
                        // A non-boss already chosen for an earlier point is skipped, so rockets
                        // spread over different enemies, while a boss can take several.
                        if (closestEnemies.Contains(tempEnemy) && !(tempEnemy is Boss))
                            continue;

                        float distance = (tempEnemy.transform.position - distributedCastPoints[j]).sqrMagnitude;
                        if (distance < closestDistance)
                        {
                            closestDistance = distance;

                            // The list can end up shorter than CriticMaxRocket when too few
                            // enemies qualify.
                            if (closestEnemies.Count < j + 1)
                                closestEnemies.Add(tempEnemy);
                            else
                                closestEnemies[j] = tempEnemy;
                        }
                    }
                }
            }
        }

        // With no target, one rocket is fired at the tap point with a null target.
        if (closestEnemies.Count == 0 || closestEnemies == null)
        {
            cachedTapRocket = prefabRocket.Spawn().GetComponent<TapRocket>();
            cachedTapRocket.transform.position = ray.origin;
            cachedTapRocket.Shoot(ray.origin, null);
        }
        else
        {
            int targetCount = closestEnemies.Count;

            if (closestEnemies.Count > tapConfig.CriticMaxRocket)
                targetCount = tapConfig.CriticMaxRocket;

            // Clamped to CriticMaxRocket on critical taps and to 1 on normal ones.
            if (!IsFull)
                targetCount = 1;

            for (int i = 0; i < targetCount; i++)
            {
                cachedTapRocket = prefabRocket.Spawn().GetComponent<TapRocket>();
                cachedTapRocket.transform.position = ray.origin;
                cachedTapRocket.Shoot(ray.origin, closestEnemies[i]);
            }
        }

        AddTapCounter();

        // These events fire on every tap, normal or critical.
        GameEvents.ON_TAP.Raise();
        GameEvents.ON_ANY_SKILL_PANEL_OPEN.Raise();
        TrackingGameEvents.ON_TAP.Raise();
    }

    int currentTapCount;

    public bool SuperTapEnable;

    /// <summary>
    /// Normal taps add one. A critical tap empties the counter unless forced criticals remain, in
    /// which case it stays full. Example with MaxTap 10: taps 1 to 10 count up, tap 11 is critical
    /// and resets the counter to 0.
    /// </summary>
    private void AddTapCounter()
    {
        if (!IsFull)
        {
            currentTapCount++;
            TriggerTapNormalSFX();
        }
        else
        {
            // Trace after ActivateCpCritic(2): the first tap leaves 1 and the second leaves 0 with
            // the counter still full, so a third critical tap follows before the reset.
            if (cpCriticCount > 0)
            {
                currentTapCount = tapConfig.MaxTap;
                cpCriticCount--;
            }
            else
            {
                currentTapCount = 0;
            }
            CameraScreenShaker.Instance.StartScreenShakeOneShot(0.5f, 0.1f, true, true);
            TriggerTapCriticSFX();
            StatEvents.ON_CRITICAL_TAP_ACTIVATED.Raise();
        }

        // Listeners receive the fill fraction and whether the next tap is critical.
        GameEvents.ON_TAP_COUNTER_CHANGE.Raise(TapPercent, IsFull);
    }

    /// <summary>
    /// Fraction of MaxTap; it is 0 right after a critical reset, even while SuperTapEnable keeps
    /// IsFull true.
    /// </summary>
    public float TapPercent { get { return (float)currentTapCount / (float)tapConfig.MaxTap; } }

    public bool IsFull
    {
        get
        {
            // SuperTapEnable and forced criticals override the counter.
            if (SuperTapEnable)
                return true;
            if (cpCriticCount > 0)
                return true;

            return currentTapCount >= tapConfig.MaxTap;
        }
    }

    public void ActivateCpCritic(int count)
    {
        StartCoroutine(DelayedCpCriticActivation(count));
    }

    /// <summary>
    /// Coroutine on this component: it waits first, then fills the counter and sets the forced
    /// count, replacing any earlier remaining count.
    /// </summary>
    private IEnumerator DelayedCpCriticActivation(int count)
    {
        yield return DelayUtils.Scaled.WAIT_A_SEC;

        cpCriticCount = count;
        currentTapCount = tapConfig.MaxTap;

        GameEvents.ON_TAP_COUNTER_CHANGE.Raise(TapPercent, IsFull);
    }

    private void TriggerTapNormalSFX()
    {
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_TAP_NORMAL);
    }

    private void TriggerTapCriticSFX()
    {
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_TAP_CRITIC);
    }
}
