/*
 * Each overload calls the delegate with its arguments only when it is not null, so an event field
 * with no subscribers can be raised without a check at the call site. The overloads take zero to
 * five arguments.
 */
using System;

/// <summary>
/// Null-safe raising of the static event fields: an event nobody listens to does nothing.
/// </summary>
public static class ActionExt
{
    public static void Raise(this Action action)
    {
        if (action != null)
        {
            // The handlers of a multicast delegate run in the order they subscribed. An exception
            // in one of them skips the rest and reaches the caller.
            action();
        }
    }

    public static void Raise<T>(this Action<T> action, T arg)
    {
        if (action != null)
        {
            action(arg);
        }
    }

    public static void Raise<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
    {
        if (action != null)
        {
            action(arg1, arg2);
        }
    }

    public static void Raise<T1, T2, T3>(this Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
    {
        if (action != null)
        {
            action(arg1, arg2, arg3);
        }
    }

    public static void Raise<T1, T2, T3, T4>(this Action<T1, T2, T3, T4> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
    {
        if (action != null)
        {
            action(arg1, arg2, arg3, arg4);
        }
    }

    public static void Raise<T1, T2, T3, T4, T5>(this Action<T1, T2, T3, T4, T5> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5)
    {
        if (action != null)
        {
            action(arg1, arg2, arg3, arg4, arg5);
        }
    }
}
