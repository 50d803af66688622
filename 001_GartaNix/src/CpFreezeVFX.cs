/*
 * Self-removing freeze effect that stops the movement of each enemy tagged EnemyTag that enters
 * its 2D trigger, for the duration set by Setup.
 */
using UnityEngine;

public class CpFreezeVFX : AutoKillObject
{
    private float duration;
    private Enemy cachedEnemy;

    public void Setup(float dur)
    {
        duration = dur;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("EnemyTag"))
        {
            cachedEnemy = other.GetComponent<Enemy>();

            if (cachedEnemy)
                cachedEnemy.FreezeMovement(duration);
        }
    }
}
