/*
 * These are the concrete node kinds the parser builds. Objects and arrays hold children, while
 * strings, numbers and bools keep one value and show it as text through Value, which the base
 * class's AsInt and AsBool parse back. JSONNull overrides only Tag.
 */
using System.Collections.Generic;
using System.Globalization;

namespace GartaNix.SimpleJSON
{
    public class JSONObject : JSONNode
    {
        /// <summary>
        /// Children follows the dictionary's enumeration order, which is not promised to match the
        /// order in the text.
        /// </summary>
        private readonly Dictionary<string, JSONNode> members = new Dictionary<string, JSONNode>();

        public override JSONNodeType Tag
        {
            get { return JSONNodeType.Object; }
        }

        public override JSONNode this[string key]
        {
            get
            {
                JSONNode node;
                // A missing key gives a fresh JSONNull, which compares equal to null through the
                // base operator.
                return members.TryGetValue(key, out node) ? node : new JSONNull();
            }
        }

        public override int Count
        {
            get { return members.Count; }
        }

        public override IEnumerable<JSONNode> Children
        {
            get { return members.Values; }
        }

        public override bool ContainsKey(string key)
        {
            return members.ContainsKey(key);
        }

        internal void Add(string key, JSONNode node)
        {
            // Assigning through the indexer makes a repeated key replace the earlier value instead
            // of throwing.
            members[key] = node;
        }
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> items = new List<JSONNode>();

        public override JSONNodeType Tag
        {
            get { return JSONNodeType.Array; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override IEnumerable<JSONNode> Children
        {
            get { return items; }
        }

        internal void Add(JSONNode node)
        {
            items.Add(node);
        }
    }

    public class JSONString : JSONNode
    {
        private readonly string text;

        public JSONString(string text)
        {
            this.text = text;
        }

        public override JSONNodeType Tag
        {
            get { return JSONNodeType.String; }
        }

        public override string Value
        {
            get { return text; }
        }
    }

    public class JSONNumber : JSONNode
    {
        private readonly double number;

        public JSONNumber(double number)
        {
            this.number = number;
        }

        public override JSONNodeType Tag
        {
            get { return JSONNodeType.Number; }
        }

        public override string Value
        {
            // Round-trip text in the invariant culture, so AsInt can parse it back: 2.5 gives
            // "2.5", which AsInt truncates to 2.
            get { return number.ToString("R", CultureInfo.InvariantCulture); }
        }
    }

    public class JSONBool : JSONNode
    {
        private readonly bool flag;

        public JSONBool(bool flag)
        {
            this.flag = flag;
        }

        public override JSONNodeType Tag
        {
            get { return JSONNodeType.Boolean; }
        }

        public override string Value
        {
            // Lower case, which bool.TryParse in AsBool reads back.
            get { return flag ? "true" : "false"; }
        }
    }

    /// <summary>
    /// A JSON null, and what a missing key reads as.
    /// </summary>
    public class JSONNull : JSONNode
    {
        /// <summary>
        /// It inherits the base's empty Value, a Count of 0, and an indexer that reads any key as
        /// another JSONNull.
        /// </summary>
        public override JSONNodeType Tag
        {
            get { return JSONNodeType.NullValue; }
        }
    }
}
