/// <summary>
/// Delegate type for any method that takes no parameters and returns void.
/// </summary>
public delegate void Invokable();
