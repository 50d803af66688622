/*
 * Prefixes a log message with a severity label wrapped in a colour tag and appends a newline.
 */
using UnityEngine;

public class DebugMessageDecorator : object
{
    public enum MessageSeverity : int
    {
        DEBUG = 0,
        WARNING = 1,
        ERROR = 2,
    }

    public DebugMessageDecorator() { }
    /// <summary>
    /// A severity that matches none of the cases keeps black and an empty label.
    /// </summary>
    public static string Decorate(MessageSeverity severity, string message)
    {
        var color = Color.black;
        var severityText = string.Empty;
        switch (severity)
        {
            case MessageSeverity.DEBUG:
                color = Color.blue;
                severityText = "DEBUG";
                break;
            case MessageSeverity.ERROR:
                color = Color.red;
                severityText = "ERROR";
                break;
            case MessageSeverity.WARNING:
                color = Color.yellow;
                severityText = "WARNING";
                break;
        }
        return $"<color={ColorToHexConverter(color)}>[{severityText}]</color> : {message}\n";
    }
    /// <summary>
    /// Each channel is scaled to 0..255, truncated and written as two hex digits, so Color.red
    /// gives #FF0000. Alpha is dropped.
    /// </summary>
    private static string ColorToHexConverter(Color c) => $"#{((int)(c.r * 255)).ToString("X2")}{((int)(c.g * 255)).ToString("X2")}{((int)(c.b * 255)).ToString("X2")}";
}
