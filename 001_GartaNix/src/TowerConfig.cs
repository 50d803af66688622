using UnityEngine;

/// <summary>
/// Tower balance: damage grows and the time between shots shrinks exponentially with the level;
/// below MinAttSpeed the surplus speed is folded into damage. Prices are for the level being
/// bought and grow faster than damage, which gives the idle curve.
/// </summary>
public class TowerConfig : ScriptableObject
{
    public double BaseAttDamage;
    public double AttDamageGrowth;
    /// <summary>
    /// Seconds per shot at level 0.
    /// </summary>
    public double BaseAttSpeed;
    public double AttSpeedDecay;
    public double MinAttSpeed;

    public double BaseAttDamageCost;
    public double BaseAttSpeedCost;
    public double CostGrowth;
    public double FirstBuyCost;

    /// <summary>
    /// Total levels at which the tower changes shape; towerSprites has one sprite per threshold.
    /// </summary>
    public int[] ChangeShapeThresholds;
    public Sprite[] towerSprites;
    public Sprite[] towerLoadings;

    public double GetAttDamageValue(long level)
    {
        return BaseAttDamage * System.Math.Pow(AttDamageGrowth, level);
    }

    public double GetAttSpeedValue(long level)
    {
        return BaseAttSpeed * System.Math.Pow(AttSpeedDecay, level);
    }

    public double GetAttDamageAppliedByMinSpeed(long level)
    {
        double speed = GetAttSpeedValue(level);
        double damage = GetAttDamageValue(level);
        return speed < MinAttSpeed ? damage * MinAttSpeed / speed : damage;
    }

    public double GetAttSpeedAppliedByMinSpeed(long level)
    {
        return System.Math.Max(GetAttSpeedValue(level), MinAttSpeed);
    }

    public double GetAttDamageCost(long level)
    {
        return System.Math.Ceiling(BaseAttDamageCost * System.Math.Pow(CostGrowth, level - 1));
    }

    public double GetAttSpeedCost(long level)
    {
        return System.Math.Ceiling(BaseAttSpeedCost * System.Math.Pow(CostGrowth, level - 1));
    }

    public double GetDPS(long damageLevel, long speedLevel)
    {
        return GetAttDamageValue(damageLevel) / GetAttSpeedValue(speedLevel);
    }
}
