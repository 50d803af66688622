using UnityEngine;

namespace ElraLix
{
    /// <summary>
    /// A pooled object that decides itself when it is free, and what spawning and freeing it do.
    /// </summary>
    public abstract class PoolableObject : MonoBehaviour
    {
        public abstract bool IsAvailable();

        public abstract void SetAvailable();

        public abstract void Spawn();
    }
}
