using UnityEngine;

/// <summary>
/// Spawns the coin effect from its pool; the effect object returns itself to the pool.
/// </summary>
public class CoinVFX : MonoBehaviour
{
    public static CoinVFX Instance;

    [SerializeField] private GameObject prefabCoinVfx;

    void Awake()
    {
        Instance = this;
    }

    public void CreateCoinVfx(Vector3 position = default(Vector3))
    {
        prefabCoinVfx.Spawn(position);
    }
}
