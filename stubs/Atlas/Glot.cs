// Stand-in for the publisher SDK's tracking event (atlas.Glot.Event): a sent event is kept in Sent
// (a test can read it) and logged with its parameters.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace atlas.Glot
{
    public class Event
    {
        public static readonly List<Event> Sent = new List<Event>();

        public int Type;
        public readonly Dictionary<string, object> Parameters = new Dictionary<string, object>();

        public void SetType(int type)
        {
            Type = type;
        }

        public void AddParameter(string name, object value)
        {
            Parameters[name] = value;
        }

        public void Send()
        {
            Sent.Add(this);
            Debug.Log("[Tracking stand-in] event " + Type + " {" + string.Join(", ", Parameters.Select(p => p.Key + "=" + p.Value)) + "}");
        }
    }
}
