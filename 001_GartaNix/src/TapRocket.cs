/*
 * Flies a visual rocket from a launch point toward an optional Enemy and, on arrival, spawns a
 * TapRocketExplosion at the target; the rocket itself calls no damage method. Without a target it
 * flies straight up. Leaving the fixed bounds kills it with no explosion.
 */
using ElraLix;
using UnityEngine;

public class TapRocket : MonoBehaviour
{
    private const float REPULSE_FORCE = 0.4f;
    private const float maxX = 4f;
    private const float maxY = 6f;
        
    [SerializeField] private GameObject prefabExplosion;
    [SerializeField] private TapConfig tapConfig;
    [SerializeField] private TrailRenderer trail;
    
    private Enemy target;
    private Vector3 from;
    private Vector3 direction;
    private TapRocketExplosion cachedExplosion;

    private void Update()
    {
        if (transform.position.y > maxY || transform.position.x < -maxX || transform.position.x > maxX)
        {
            gameObject.Kill();
            return;
        }

        if (target != null)
        {
            direction = (target.transform.position - from).normalized;
        }
        else
        {
            direction = Vector3.up;
        }
        // Speed is read from tapConfig every frame, so config changes affect rockets already in
        // flight.
        transform.AddPosition(direction * tapConfig.RocketSpeed * Time.deltaTime);

        if (target == null)
        {
            return;
        }

        var dSqrToTarget = (from - target.transform.position).sqrMagnitude;
        var dSqrCurrent = (transform.position - from).sqrMagnitude;
        
        // Arrival compares squared distances from the launch point. A start of (0,0) and a target
        // at (3,4) give 25, which is reached after 5 units of travel.
        if (dSqrCurrent >= dSqrToTarget)
        {
            if (transform.position != from && target != null)
            {
                // Snaps to the target before Explode so the explosion spawns on the enemy.
                transform.position = target.transform.position;
                Explode();
                gameObject.Kill();
            }
        }
    }

    private void Explode()
    {
        cachedExplosion = prefabExplosion.Spawn().GetComponent<TapRocketExplosion>();
        cachedExplosion.transform.position = transform.position;
    }

    private void OnDisable()
    {
        // Clears the trail points so a reactivated rocket does not draw a streak from where it
        // last was.
        trail.Clear();
    }

    public void Shoot(Vector3 from, Enemy target)
    {
        this.from = from;
        this.target = target;
        transform.position = from;
    }
}
