// Stand-in for SimpleJSON: a JSON tree read with System.Text.Json and written back as JSON. A missing
// key reads as a node that equals null and whose setters create the key.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        public virtual JSONNode this[string key] { get { return null; } set { } }
        public virtual JSONNode this[int index] { get { return null; } set { } }
        public virtual string Value { get { return ""; } set { } }
        public virtual int Count { get { return 0; } }

        public virtual int AsInt
        {
            get { return (int)AsFloat; }
            set { Set(value.ToString(CultureInfo.InvariantCulture), JSONData.Kind.Number); }
        }

        public virtual float AsFloat
        {
            get { return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0f; }
            set { Set(value.ToString("R", CultureInfo.InvariantCulture), JSONData.Kind.Number); }
        }

        public virtual bool AsBool
        {
            get { return bool.TryParse(Value, out bool b) ? b : !string.IsNullOrEmpty(Value) && Value != "0"; }
            set { Set(value ? "true" : "false", JSONData.Kind.Bool); }
        }

        internal virtual void Set(string value, JSONData.Kind kind) { Value = value; }

        internal virtual void Write(StringBuilder sb) { sb.Append("null"); }

        public override string ToString()
        {
            var sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        public static implicit operator string(JSONNode node) { return node == null ? null : node.Value; }
        public static implicit operator JSONNode(string s) { return new JSONData(s); }

        public static bool operator ==(JSONNode a, object b)
        {
            if (b == null) return a is null || a is JSONLazyCreator;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object obj) { return this == obj; }
        public override int GetHashCode() { return base.GetHashCode(); }

        internal static void Quote(StringBuilder sb, string s) { sb.Append(JsonSerializer.Serialize(s)); }
    }

    public class JSONData : JSONNode
    {
        internal enum Kind { String, Number, Bool }
        string value;
        Kind kind;

        public JSONData(string value) { this.value = value; }
        internal JSONData(string value, Kind kind) { this.value = value; this.kind = kind; }

        public override string Value { get { return value; } set { this.value = value; kind = Kind.String; } }
        internal override void Set(string v, Kind k) { value = v; kind = k; }

        internal override void Write(StringBuilder sb)
        {
            if (kind == Kind.String) Quote(sb, value); else sb.Append(value == "" ? "null" : value);
        }
    }

    public class JSONClass : JSONNode
    {
        readonly List<KeyValuePair<string, JSONNode>> pairs = new List<KeyValuePair<string, JSONNode>>();

        public override JSONNode this[string key]
        {
            get
            {
                foreach (var pair in pairs) if (pair.Key == key) return pair.Value;
                return new JSONLazyCreator(this, key);
            }
            set
            {
                int i = pairs.FindIndex(p => p.Key == key);
                if (i >= 0) pairs[i] = new KeyValuePair<string, JSONNode>(key, value);
                else pairs.Add(new KeyValuePair<string, JSONNode>(key, value));
            }
        }

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < pairs.Count ? pairs[index].Value : null; }
            set { if (index >= 0 && index < pairs.Count) pairs[index] = new KeyValuePair<string, JSONNode>(pairs[index].Key, value); }
        }

        public override int Count { get { return pairs.Count; } }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < pairs.Count; i++)
            {
                if (i > 0) sb.Append(", ");
                Quote(sb, pairs[i].Key);
                sb.Append(": ");
                pairs[i].Value.Write(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> items = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < items.Count ? items[index] : null; }
            set { if (index >= 0 && index < items.Count) items[index] = value; else items.Add(value); }
        }

        public override JSONNode this[string key] { get { return null; } set { items.Add(value); } }
        public override int Count { get { return items.Count; } }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0) sb.Append(", ");
                items[i].Write(sb);
            }
            sb.Append(']');
        }
    }

    /// <summary>
    /// Only string keys and Value or As* setters create the missing key here; an int index setter
    /// falls through to the base and does nothing, while SimpleJSON's lazy node makes an array for
    /// it.
    /// </summary>
    internal class JSONLazyCreator : JSONNode
    {
        readonly JSONNode parent;
        readonly string key;

        internal JSONLazyCreator(JSONNode parent, string key) { this.parent = parent; this.key = key; }

        public override JSONNode this[string k]
        {
            get { return new JSONLazyCreator(this, k); }
            set { var c = new JSONClass(); c[k] = value; parent[key] = c; }
        }

        public override string Value { get { return ""; } set { parent[key] = new JSONData(value); } }
        internal override void Set(string value, JSONData.Kind kind) { parent[key] = new JSONData(value, kind); }
    }

    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            using (JsonDocument doc = JsonDocument.Parse(aJSON))
                return Convert(doc.RootElement);
        }

        static JSONNode Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JSONClass();
                    foreach (JsonProperty p in e.EnumerateObject()) obj[p.Name] = Convert(p.Value);
                    return obj;
                case JsonValueKind.Array:
                    var arr = new JSONArray();
                    foreach (JsonElement item in e.EnumerateArray()) arr[arr.Count] = Convert(item);
                    return arr;
                case JsonValueKind.String: return new JSONData(e.GetString());
                case JsonValueKind.Number: return new JSONData(e.GetRawText(), JSONData.Kind.Number);
                case JsonValueKind.True: return new JSONData("true", JSONData.Kind.Bool);
                case JsonValueKind.False: return new JSONData("false", JSONData.Kind.Bool);
                default: return new JSONData("", JSONData.Kind.Number);
            }
        }
    }
}
