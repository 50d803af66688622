/*
 * Self-removing explosion effect that hits each enemy tagged EnemyTag that enters its 2D trigger,
 * using the damage set by Setup.
 */
using UnityEngine;

public class CpExplosionVFX : AutoKillObject
{
    private double damage;

    private Enemy cachedEnemy;

    public void Setup(double dmg)
    {
        damage = dmg;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("EnemyTag"))
        {
            cachedEnemy = other.GetComponent<Enemy>();

            // Objects that carry the tag but have no Enemy component are skipped.
            if (cachedEnemy)
                cachedEnemy.Hit(damage, Vector2.zero, cachedEnemy.transform.position, SkillType.NONE, false, false, 0);
        }
    }
}
