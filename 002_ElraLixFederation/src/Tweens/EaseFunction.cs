namespace ElraLix.Tweens
{
    /// <summary>
    /// Ease curves: each maps the elapsed fraction t (0 to 1) of a tween to its progress.
    /// </summary>
    public static class EaseFunction
    {
        public delegate float EaseFunc(float t);

        public static readonly EaseFunc Linear = t => t;

        public static readonly EaseFunc QuadOut = t => 1f - (1f - t) * (1f - t);

        public static readonly EaseFunc CubicOut = t => 1f - (1f - t) * (1f - t) * (1f - t);
    }
}
