using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace GartaNix.SimpleJSON
{
    public class JSONObject : JSONNode
    {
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
            members[key] = node;
        }

        internal override void WriteTo(StringBuilder sb, JSONTextMode mode, int indent)
        {
            sb.Append('{');
            bool first = true;
            foreach (KeyValuePair<string, JSONNode> member in members)
            {
                if (!first)
                {
                    sb.Append(',');
                }
                first = false;
                NewLine(sb, mode, indent + 1);
                WriteQuoted(sb, member.Key);
                sb.Append(mode == JSONTextMode.Indent ? ": " : ":");
                member.Value.WriteTo(sb, mode, indent + 1);
            }
            if (!first)
            {
                NewLine(sb, mode, indent);
            }
            sb.Append('}');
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

        internal override void WriteTo(StringBuilder sb, JSONTextMode mode, int indent)
        {
            sb.Append('[');
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                NewLine(sb, mode, indent + 1);
                items[i].WriteTo(sb, mode, indent + 1);
            }
            if (items.Count > 0)
            {
                NewLine(sb, mode, indent);
            }
            sb.Append(']');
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

        internal override void WriteTo(StringBuilder sb, JSONTextMode mode, int indent)
        {
            WriteQuoted(sb, text);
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
            get { return number.ToString("R", CultureInfo.InvariantCulture); }
        }

        internal override void WriteTo(StringBuilder sb, JSONTextMode mode, int indent)
        {
            sb.Append(Value);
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
            get { return flag ? "true" : "false"; }
        }

        internal override void WriteTo(StringBuilder sb, JSONTextMode mode, int indent)
        {
            sb.Append(Value);
        }
    }

    /// <summary>
    /// A JSON null, and what a missing key reads as.
    /// </summary>
    public class JSONNull : JSONNode
    {
        public override JSONNodeType Tag
        {
            get { return JSONNodeType.NullValue; }
        }

        internal override void WriteTo(StringBuilder sb, JSONTextMode mode, int indent)
        {
            sb.Append("null");
        }
    }
}
