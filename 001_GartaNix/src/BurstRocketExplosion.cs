using UnityEngine;

/// <summary>
/// Explosion where a burst bullet ends; hits each entering enemy with the bullet's damage under the
/// burst skill type.
/// </summary>
public class BurstRocketExplosion : AutoKillObject
{
    private double damage;
    private Enemy cachedEnemy;

    public void Init(double dmg)
    {
        damage = dmg;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("EnemyTag"))
        {
            cachedEnemy = other.GetComponent<Enemy>();

            if (cachedEnemy)
                cachedEnemy.Hit(damage, Vector2.zero, cachedEnemy.transform.position, SkillType.BURST);
        }
    }
}
