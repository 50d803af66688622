/*
 * Routes spawning and killing of prefabs to Pool components found under this object, keyed by each
 * pool's prefab. Anything unpooled falls back to plain Instantiate and Destroy with a warning.
 * Awake builds the shared static tables, so Spawn and Kill need it to have run first. Pools are
 * shrunk to their limits whenever a wave completes or fails.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolManager : MonoBehaviour
{

    public static Transform ObjContainer;
    static Dictionary<GameObject, Pool> currentPools;
    static Pool[] childrenPools;

    void Awake()
    {
        ObjContainer = new GameObject().transform;
        ObjContainer.position = Vector3.zero;
        ObjContainer.name = "Pooled Object Container";

        currentPools = new Dictionary<GameObject, Pool>();
        childrenPools = this.gameObject.GetComponentsInChildren<Pool>();
        for (int i = 0; i < childrenPools.Length; i++)
        {
            // If two pools share a prefab, the later child wins the lookup, though both stay in
            // childrenPools for shrinking.
            currentPools[childrenPools[i].Prefab] = childrenPools[i];
        }
        GameEvents.ON_WAVE_COMPLETE += ShrinkPools;
        GameEvents.ON_WAVE_FAILED += ShrinkPools;
    }

    private void OnDestroy()
    {
        GameEvents.ON_WAVE_COMPLETE -= ShrinkPools;
        GameEvents.ON_WAVE_FAILED -= ShrinkPools;
    }

    public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, Vector3 scale, Transform parent = null, bool useLocalPosition = false, bool useLocalRotation = false)
    {
        // Prefabs without a pool still spawn, just unpooled.
        if (!currentPools.ContainsKey(prefab))
        {
            return SpawnNonPooledObject(prefab, position, rotation, scale, parent, useLocalPosition, useLocalRotation);
        }
        return currentPools[prefab].Spawn(position, rotation, scale, parent, useLocalPosition, useLocalRotation);
    }

    private static GameObject SpawnNonPooledObject(GameObject prefab, Vector3 position, Quaternion rotation, Vector3 scale, Transform parent = null, bool useLocalPosition = false, bool useLocalRotation = false)
    {
        Debug.LogWarning("You are spawning a non-pooled prefab \"" + prefab.name + "\".");
        GameObject newObj = GameObject.Instantiate(prefab) as GameObject;
        // The parent is set before position and rotation, so the local or world choice applies
        // against the final parent.
        newObj.transform.SetParent(parent);

        if (useLocalPosition)
            newObj.transform.localPosition = position;
        else
            newObj.transform.position = position;

        if (useLocalRotation)
            newObj.transform.localRotation = rotation;
        else
            newObj.transform.rotation = rotation;

        newObj.transform.localScale = scale;

        return newObj;
    }

    public static void Kill(GameObject obj)
    {
        // Linear search: the first pool that claims the object reclaims it.
        foreach (KeyValuePair<GameObject, Pool> kv in currentPools)
        {
            if (kv.Value.IsResponsibleForObject(obj))
            {
                kv.Value.Kill(obj);
                return;
            }
        }
        // Objects that no pool claims are destroyed outright.
        Debug.LogWarning("Object -" + obj.name + "- is killed but not in pool! Use Destroy instead!");
        Destroy(obj);
    }

    void ShrinkPools()
    {
        for (int i = 0; i < childrenPools.Length; i++)
        {
            childrenPools[i].ShrinkToLimit();
        }
    }
}
