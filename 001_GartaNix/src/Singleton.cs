/// <summary>
/// The plain lazy singleton under its global name; the instance is ElraLix.Singleton's.
/// </summary>
public class Singleton<T> : ElraLix.Singleton<T> where T : class, new()
{
}
