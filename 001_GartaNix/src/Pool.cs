using System.Collections.Generic;
using ElraLix;
using UnityEngine;

/// <summary>
/// Instances of one prefab, kept for reuse under PoolManager. An instance is free while inactive,
/// or as its PoolableObject says.
/// </summary>
public class Pool : MonoBehaviour
{
    [SerializeField] private GameObject prefab;
    /// <summary>
    /// How many instances ShrinkToLimit keeps.
    /// </summary>
    [SerializeField] private int limit = 10;

    private readonly List<GameObject> instances = new List<GameObject>();

    public GameObject Prefab
    {
        get { return prefab; }
    }

    /// <summary>
    /// Reuses a free instance, or makes a new one when none is free. A null parent places it in
    /// the pooled object container.
    /// </summary>
    public GameObject Spawn(Vector3 position, Quaternion rotation, Vector3 scale, Transform parent, bool useLocalPosition, bool useLocalRotation)
    {
        GameObject obj = instances.Find(IsAvailable);
        if (obj == null)
        {
            obj = Instantiate(prefab);
            instances.Add(obj);
        }

        obj.transform.SetParent(parent != null ? parent : PoolManager.ObjContainer);
        if (useLocalPosition)
            obj.transform.localPosition = position;
        else
            obj.transform.position = position;

        if (useLocalRotation)
            obj.transform.localRotation = rotation;
        else
            obj.transform.rotation = rotation;

        obj.transform.localScale = scale;

        PoolableObject poolable = obj.GetComponent<PoolableObject>();
        if (poolable != null)
            poolable.Spawn();
        else
            obj.SetActive(true);
        return obj;
    }

    public bool IsResponsibleForObject(GameObject obj)
    {
        return instances.Contains(obj);
    }

    /// <summary>
    /// Frees the instance and keeps it in the container for the next Spawn.
    /// </summary>
    public void Kill(GameObject obj)
    {
        PoolableObject poolable = obj.GetComponent<PoolableObject>();
        if (poolable != null)
            poolable.SetAvailable();
        else
            obj.SetActive(false);
        obj.transform.SetParent(PoolManager.ObjContainer);
    }

    /// <summary>
    /// Destroys free instances until no more than limit remain; instances in use stay.
    /// </summary>
    public void ShrinkToLimit()
    {
        for (int i = instances.Count - 1; i >= 0 && instances.Count > limit; i--)
        {
            if (IsAvailable(instances[i]))
            {
                Destroy(instances[i]);
                instances.RemoveAt(i);
            }
        }
    }

    private static bool IsAvailable(GameObject obj)
    {
        PoolableObject poolable = obj.GetComponent<PoolableObject>();
        return poolable != null ? poolable.IsAvailable() : !obj.activeSelf;
    }
}
