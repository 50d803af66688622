// Stand-in for the Unity engine: state-only visuals (animator, particles, renderers, sprites, graphics settings).
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Keeps animator, particle, material and sprite values in plain fields and draws nothing.
    /// </summary>
    public enum GraphicsTier
    {
        Tier1 = 0,
        Tier2 = 1,
        Tier3 = 2
    }
}

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        private string state;

        public float speed { get; set; } = 1f;

        public void SetTrigger(string name) { parameters[name] = true; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void Play(string stateName) { state = stateName; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        /// <summary>
        /// Emits nothing here, while Unity's Emit spawns that many particles at once.
        /// </summary>
        public void Emit(int count) { }
    }

    public class Sprite : Object { }

    // No colour keys are ever set, so it is Unity's default gradient: white everywhere.
    [Serializable]
    public class Gradient
    {
        public Color Evaluate(float time) => Color.white;
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value) { floats[name] = value; }
    }

    public class Renderer : Component
    {
        private Material m_Material;

        public Material material => m_Material ??= new Material();
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class TrailRenderer : Renderer
    {
        public void Clear() { }
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }

    public static class Graphics
    {
        public static GraphicsTier activeTier { get; set; } = GraphicsTier.Tier3;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Always "PC" here, where Unity reports the device's model.
        /// </summary>
        public static string deviceModel => "PC";
        public static int processorCount => Environment.ProcessorCount;
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
    }
}
