namespace ElraLix
{
    /// <summary>
    /// Plain lazy singleton: the instance is made on first access. The game's global
    /// Singleton&lt;T&gt; derives from this one, so both names share the same instance.
    /// </summary>
    public class Singleton<T> where T : class, new()
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new T();
                }
                return instance;
            }
        }
    }
}
