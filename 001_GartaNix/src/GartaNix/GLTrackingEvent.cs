/*
 * Adapts the wrapper's abstract tracking event onto an atlas.Glot.Event: every AddParameter
 * overload and Send hand their arguments straight to that event, with no checks or conversions of
 * their own.
 */
namespace GartaNix
{
    /// <summary>
    /// The tracking event CreateTrackingEvent returns: it fills and sends the SDK's tracking event.
    /// </summary>
    public class GLTrackingEvent : LoopWrapper.TrackingEvent
    {
        /// <summary>
        /// Must be set before any call, since each override dereferences it and throws
        /// NullReferenceException while it is null.
        /// </summary>
        public atlas.Glot.Event trackingEvent;

        /// <summary>
        /// The value's compile-time type picks the overload, so an int reaches the SDK event's int
        /// overload instead of widening to long.
        /// </summary>
        internal override void AddParameter(string parameterName, int value)
        {
            trackingEvent.AddParameter(parameterName, value);
        }

        internal override void AddParameter(string parameterName, uint value)
        {
            trackingEvent.AddParameter(parameterName, value);
        }

        internal override void AddParameter(string parameterName, string value)
        {
            trackingEvent.AddParameter(parameterName, value);
        }

        internal override void AddParameter(string parameterName, long value)
        {
            trackingEvent.AddParameter(parameterName, value);
        }

        internal override void AddParameter(string parameterName, ulong value)
        {
            trackingEvent.AddParameter(parameterName, value);
        }

        internal override void AddParameter(string parameterName, float value)
        {
            trackingEvent.AddParameter(parameterName, value);
        }

        internal override void AddParameter(string parameterName, double value)
        {
            trackingEvent.AddParameter(parameterName, value);
        }

        internal override void AddParameter(string parameterName, bool value)
        {
            trackingEvent.AddParameter(parameterName, value);
        }

        internal override void Send()
        {
            trackingEvent.Send();
        }
    }
}
