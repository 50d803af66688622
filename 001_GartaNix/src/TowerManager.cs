/*
 * Holds the four tower slots, lays them out across the screen at start, and answers aggregate
 * queries over them. Awake numbers the first four towers, and Start spaces them evenly and moves
 * their canvases into a shared container, so the towers array needs at least four entries. The
 * DPS, level and cost properties scan every slot and skip empty or destroyed ones; most also skip
 * towers whose TotalLevel is zero or less.
 */
using UnityEngine;

public class TowerManager : MonoBehaviour
{
    public static TowerManager Instance;

    [SerializeField]
    private TowerConfig towerConfig;
    [SerializeField]
    private Tower[] towers;

    [SerializeField]
    private Transform TowerCanvasContainer;

    private void Awake()
    {
        Instance = this;        

        for (int i = 0; i < MAX_TOWER; i++)
        {
            towers[i].Index = i;
        }
    }

    const int MAX_TOWER = 4;

    void Start()
    {
        float ratio = (float)Screen.height / (float)Screen.width;
        // Ortho size is half the view height, so 2*size/ratio is the full view width, and 0.9
        // keeps a margin. Example: size 5 at 1080x1920 gives about 5.06.
        float width = 2f * Camera.main.orthographicSize / ratio * 0.9f;

        // Towers land at -3/8, -1/8, 1/8 and 3/8 of that width, evenly spaced around x 0; that is
        // about -1.90, -0.63, 0.63 and 1.90 in the example.
        towers[0].transform.SetPositionX((width * 1f / 8f) - width / 2);
        towers[1].transform.SetPositionX((width * 3f / 8f) - width / 2);

        towers[2].transform.SetPositionX(width * 1f / 8f);
        towers[3].transform.SetPositionX(width * 3f / 8f);

        for (int i = 0; i < 4; i++)
        {
            towers[i].TowerCanvas.SetParent(TowerCanvasContainer);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public double CurrentTotalDPS
    {
        get
        {
            double dps = 0;

            for (int i = 0; i < towers.Length; i++)
            {
                // Unity's bool check treats both null and destroyed towers as missing.
                if (!towers[i])
                    continue;

                if (towers[i].TotalLevel <= 0 )
                    continue;

                // Each tower's DPS comes from the config using its damage and speed levels.
                dps += towerConfig.GetDPS(towers[i].DamageLevel, towers[i].SpeedLevel);
            }            

            return dps;
        }
    }


    public double TowerBestDPS
    {
        get
        {
            double dps = 0;

            for (int i = 0; i < towers.Length; i++)
            {
                if (!towers[i])
                    continue;

                if (towers[i].TotalLevel <= 0)
                    continue;

                var currDPS = towerConfig.GetDPS(towers[i].DamageLevel, towers[i].SpeedLevel);
                // Stays 0 if no tower has a positive level.
                if (currDPS > dps)
                {
                    dps = currDPS;
                }
            }

            return dps;
        }
    }


    public bool AnyTowerHasSkill
    {
        get
        {
            for (int i = 0; i < towers.Length; i++)
            {
                if (!towers[i])
                    continue;

                // A tower counts as having a skill once its TotalLevel passes 10.
                if (towers[i].TotalLevel > 10)
                    return true;
            }

            return false;
        }
    }

    public long HighestLevel
    {
        get
        {
            long level = 0;

            for (int i = 0; i < towers.Length; i++)
            {
                if (!towers[i])
                    continue;

                if (towers[i].TotalLevel > level)
                    level = towers[i].TotalLevel;
            }

            return level;
        }
    }

    public long CurrentTotalLevel
    {
        get
        {
            long level = 0;

            for (int i = 0; i < towers.Length; i++)
            {
                if (!towers[i])
                    continue;

                if (towers[i].TotalLevel <= 0)
                    continue;

                level += towers[i].TotalLevel;
            }

            return level;
        }
    }

    public double HighestUpgradeCost
    {
        get
        {
            double highestCost = 0;

            for (int i = 0; i < towers.Length; i++)
            {
                if (!towers[i])
                    continue;

                // Unlike TotalUpgradeCost, this also looks at towers with no levels.
                if (towers[i].UpgradeDamageCost > highestCost)
                    highestCost = towers[i].UpgradeDamageCost;
                if (towers[i].UpgradeSpeedCost > highestCost)
                    highestCost = towers[i].UpgradeSpeedCost;
            }

            return highestCost;
        }
    }

    public double TotalUpgradeCost
    {
        get
        {
            double totalCost = 0;

            for (int i = 0; i < towers.Length; i++)
            {
                if (!towers[i])
                    continue;

                if (towers[i].TotalLevel <= 0)
                    continue;

                // Adds both the damage and speed upgrade costs of each levelled tower.
                totalCost += (towers[i].UpgradeDamageCost + towers[i].UpgradeSpeedCost);
            }

            return totalCost;
        }

    }

    public Tower[] GetTowers()
    {
        // Returns the array itself, so changes made by callers affect this manager.
        return towers;
    }
}
