/*
 * Draws a Waypoint gizmo icon at each point so paths show in the editor scene view.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour
{
    void Start()
    {
    }

    void OnDrawGizmos ()
    {
        Gizmos.DrawIcon (transform.position, "Waypoint", false);
    }
}
