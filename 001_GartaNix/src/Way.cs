/*
 * A path made of its Waypoint children in hierarchy order, refreshed at Start and on editor
 * validation.
 */
using System.Collections.Generic;
using UnityEngine;

public class Way : MonoBehaviour
{
    public List<Waypoint> points;

    void Start()
    {
        OnValidate();
    }

    private void OnValidate()
    {
        points = new List<Waypoint>(GetComponentsInChildren<Waypoint>());
    }

    public int MaxPointCount { get { return points.Count; } }

    public float TotalLength
    {
        get
        {
            // Sums the straight segments. Example: points (0,0), (3,4) and (3,10) give 5 + 6 = 11;
            // fewer than two points give 0.
            float dis = 0;
            for (int i = 0; i < points.Count - 1; i++)
            {
                dis += Vector3.Distance(points[i].transform.position, points[i + 1].transform.position);
            }
            return dis;
        }
    }
}
