/*
 * Self-removing trap blast that hits each enemy tagged EnemyTag entering its 2D trigger with the
 * damage set by Setup, marked as SkillType.TRAP.
 */
using UnityEngine;

public class MineTrapExplosion : AutoKillObject
{
    private double damage;
    private Enemy cachedEnemy;
    /// <summary>
    /// This stays 0 unless SetSkillTrackingId is called before any enemy is hit.
    /// </summary>
    private int skillTrackingId = 0;

    public void Setup(double dmg)
    {
        damage = dmg;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("EnemyTag"))
        {
            cachedEnemy = other.GetComponent<Enemy>();

            if (cachedEnemy)
                cachedEnemy.Hit(damage, Vector2.zero, cachedEnemy.transform.position, SkillType.TRAP, false, false, skillTrackingId);
        }
    }

    public void SetSkillTrackingId(int value)
    {
        skillTrackingId = value;
    }
}
