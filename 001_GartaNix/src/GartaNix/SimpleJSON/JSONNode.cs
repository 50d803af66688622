using System.Collections.Generic;
using System.Globalization;

namespace GartaNix.SimpleJSON
{
    /// <summary>
    /// A parsed JSON value. Reading a key that is missing, or reading a key of something that is
    /// not an object, gives a JSONNull, which equals null; reading through it again gives JSONNull
    /// too, so a chain of keys never throws and its AsInt is 0.
    /// </summary>
    public abstract class JSONNode
    {
        public abstract JSONNodeType Tag { get; }

        public virtual JSONNode this[string key]
        {
            get { return new JSONNull(); }
        }

        /// <summary>
        /// The text of a string, number or bool; empty for the other kinds.
        /// </summary>
        public virtual string Value
        {
            get { return string.Empty; }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual IEnumerable<JSONNode> Children
        {
            get { yield break; }
        }

        public int AsInt
        {
            get
            {
                double number;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? (int)number : 0;
            }
        }

        /// <summary>
        /// "true" and "false" in any case, else a non-zero number.
        /// </summary>
        public bool AsBool
        {
            get
            {
                bool flag;
                return bool.TryParse(Value, out flag) ? flag : AsInt != 0;
            }
        }

        public virtual bool ContainsKey(string key)
        {
            return false;
        }

        /// <summary>
        /// The node's Value.
        /// </summary>
        public override string ToString()
        {
            return Value;
        }

        /// <summary>
        /// A JSON null (or a missing key) equals null; other nodes are equal only to themselves.
        /// </summary>
        public static bool operator ==(JSONNode a, object b)
        {
            bool aIsNull = ReferenceEquals(a, null) || a.Tag == JSONNodeType.NullValue;
            bool bIsNull = ReferenceEquals(b, null) || (b is JSONNode && ((JSONNode)b).Tag == JSONNodeType.NullValue);
            if (aIsNull || bIsNull)
            {
                return aIsNull && bIsNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
