// Stand-in replacement for the SimpleJSON library: a JSON parser and read-only tree (JSON.Parse, JSONNode, JSONObject, JSONArray, JSONNodeType), written from what the scripts call.
// Decisions: objects keep document order (a repeated key replaces the earlier value in place); reading a missing key or index
// gives a shared "missing" node (== null, != every string, (string) null, numbers 0, Count 0, Tag None) and never inserts;
// (string) of a number is its invariant shortest text; a JSON null literal == null and == "null", (string) gives null;
// true/false literals read as "True"/"False" and compare with strings ignoring case; empty input parses to null, malformed input throws FormatException.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public enum JSONNodeType { Array = 1, Object = 2, String = 3, Number = 4, NullValue = 5, Boolean = 6, None = 7 }

    public static class JSON
    {
        public static JSONNode Parse(string text) => JSONNode.Parse(text);
    }

    public abstract class JSONNode
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        internal static readonly JSONNode Missing = new JSONLeaf(JSONNodeType.None, null);

        public abstract JSONNodeType Tag { get; }
        public virtual string Value => null;
        public virtual int Count => 0;
        public virtual JSONNode this[string key] => Missing;
        public virtual JSONNode this[int index] => Missing;
        /// <summary>
        /// A node that is present but not an array gives a new empty array here, so a loop over it
        /// runs zero times, whereas SimpleJSON gives null for it.
        /// </summary>
        public JSONArray AsArray => this as JSONArray ?? new JSONArray();
        bool NullLike => Tag == JSONNodeType.None || Tag == JSONNodeType.NullValue;

        double AsDouble
        {
            get
            {
                if (this is JSONLeaf l && l.Tag == JSONNodeType.Number) return l.Num;
                if (Tag == JSONNodeType.Boolean) return Value == "True" ? 1 : 0;
                return double.TryParse(Value, NumberStyles.Float, Inv, out double d) ? d : 0;
            }
        }
        long AsLong => long.TryParse(Value, NumberStyles.Integer, Inv, out long v) ? v : (long)AsDouble;

        public static implicit operator string(JSONNode n) => n == null || n.NullLike ? null : n.Value;
        public static implicit operator double(JSONNode n) => n == null ? 0 : n.AsDouble;
        public static implicit operator float(JSONNode n) => n == null ? 0 : (float)n.AsDouble;
        public static implicit operator long(JSONNode n) => n == null ? 0 : n.AsLong;
        public static implicit operator int(JSONNode n) => n == null ? 0 : (int)n.AsLong;
        public static implicit operator bool(JSONNode n)
        {
            if (n == null || n.NullLike) return false;
            if (n.Tag == JSONNodeType.Number) return n.AsDouble != 0;
            string s = n.Value;
            return bool.TryParse(s, out bool b) ? b : !string.IsNullOrEmpty(s);
        }

        public static bool operator ==(JSONNode a, string b)
        {
            if (a is null || a.NullLike) return b == null || (a is not null && a.Tag == JSONNodeType.NullValue && b == "null");
            if (b == null) return false;
            return string.Equals(a.Value, b, a.Tag == JSONNodeType.Boolean ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }
        public static bool operator !=(JSONNode a, string b) => !(a == b);
        public static bool operator ==(JSONNode a, object b)
        {
            if (b is string s) return a == s;
            if (ReferenceEquals(a, b)) return true;
            return (a is null || a.NullLike) && (b == null || b is JSONNode n && n.NullLike);
        }
        public static bool operator !=(JSONNode a, object b) => !(a == b);
        /// <summary>
        /// Equals follows the == rules above, so a node equals a string holding its text, and
        /// null-like nodes equal one another, whereas SimpleJSON's Equals compares references only.
        /// </summary>
        public override bool Equals(object obj) => this == obj;
        public override int GetHashCode() => base.GetHashCode();

        public override string ToString()
        {
            var sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }
        internal abstract void Write(StringBuilder sb);

        internal static void Quote(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        public static JSONNode Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            var p = new Parser(text);
            JSONNode n = p.ReadValue();
            p.SkipWs();
            if (p.Pos < text.Length) throw p.Error("unexpected text after the value");
            return n;
        }

        sealed class Parser
        {
            readonly string s;
            public int Pos;
            public Parser(string text) { s = text; if (s.Length > 0 && s[0] == '\uFEFF') Pos = 1; }
            public FormatException Error(string what) => new FormatException("JSON parse error at " + Pos + ": " + what);

            public void SkipWs() { while (Pos < s.Length && char.IsWhiteSpace(s[Pos])) Pos++; }

            char Next()
            {
                SkipWs();
                if (Pos >= s.Length) throw Error("unexpected end");
                return s[Pos];
            }

            void Expect(char c)
            {
                if (Next() != c) throw Error("expected '" + c + "'");
                Pos++;
            }

            public JSONNode ReadValue()
            {
                char c = Next();
                if (c == '{')
                {
                    Pos++;
                    var o = new JSONObject();
                    if (Next() == '}') { Pos++; return o; }
                    while (true)
                    {
                        if (Next() != '"') throw Error("expected a key");
                        string key = ReadString();
                        Expect(':');
                        o.Set(key, ReadValue());
                        char d = Next();
                        Pos++;
                        if (d == '}') return o;
                        if (d != ',') throw Error("expected ',' or '}'");
                    }
                }
                if (c == '[')
                {
                    Pos++;
                    var a = new JSONArray();
                    if (Next() == ']') { Pos++; return a; }
                    while (true)
                    {
                        a.List.Add(ReadValue());
                        char d = Next();
                        Pos++;
                        if (d == ']') return a;
                        if (d != ',') throw Error("expected ',' or ']'");
                    }
                }
                if (c == '"') return new JSONLeaf(JSONNodeType.String, ReadString());
                if (Word("true")) return new JSONLeaf(JSONNodeType.Boolean, "True");
                if (Word("false")) return new JSONLeaf(JSONNodeType.Boolean, "False");
                if (Word("null")) return new JSONLeaf(JSONNodeType.NullValue, "null");
                int start = Pos;
                while (Pos < s.Length && "+-0123456789.eE".IndexOf(s[Pos]) >= 0) Pos++;
                if (Pos == start || !double.TryParse(s.AsSpan(start, Pos - start), NumberStyles.Float, Inv, out double num))
                {
                    Pos = start;
                    throw Error("unexpected character '" + c + "'");
                }
                return new JSONLeaf(num);
            }

            bool Word(string w)
            {
                if (string.CompareOrdinal(s, Pos, w, 0, w.Length) != 0) return false;
                Pos += w.Length;
                return true;
            }

            string ReadString()
            {
                Pos++;
                var sb = new StringBuilder();
                while (true)
                {
                    if (Pos >= s.Length) throw Error("unterminated string");
                    char c = s[Pos++];
                    if (c == '"') return sb.ToString();
                    if (c != '\\') { sb.Append(c); continue; }
                    if (Pos >= s.Length) throw Error("unterminated string");
                    char e = s[Pos++];
                    switch (e)
                    {
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'u':
                            if (Pos + 4 > s.Length || !int.TryParse(s.AsSpan(Pos, 4), NumberStyles.HexNumber, Inv, out int u)) throw Error("bad \\u escape");
                            sb.Append((char)u);
                            Pos += 4;
                            break;
                        default: sb.Append(e); break;
                    }
                }
            }
        }
    }

    sealed class JSONLeaf : JSONNode
    {
        readonly JSONNodeType tag;
        readonly string text;
        internal readonly double Num;
        internal JSONLeaf(JSONNodeType t, string v) { tag = t; text = v; }
        internal JSONLeaf(double d) { tag = JSONNodeType.Number; Num = d; text = d.ToString("R", CultureInfo.InvariantCulture); }
        public override JSONNodeType Tag => tag;
        public override string Value => text;
        internal override void Write(StringBuilder sb)
        {
            switch (tag)
            {
                case JSONNodeType.String: Quote(sb, text); break;
                case JSONNodeType.Number: sb.Append(text); break;
                case JSONNodeType.Boolean: sb.Append(text == "True" ? "true" : "false"); break;
                default: sb.Append("null"); break;
            }
        }
    }

    public class JSONArray : JSONNode
    {
        internal readonly List<JSONNode> List = new List<JSONNode>();
        public override JSONNodeType Tag => JSONNodeType.Array;
        /// <summary>
        /// (string) of an array gives its JSON text here, and == compares against that text,
        /// whereas in SimpleJSON an array's Value is the empty string.
        /// </summary>
        public override string Value => ToString();
        public override int Count => List.Count;
        public override JSONNode this[int index] => index >= 0 && index < List.Count ? List[index] : Missing;

        public JSONNode Remove(int index)
        {
            if (index < 0 || index >= List.Count) return null;
            JSONNode n = List[index];
            List.RemoveAt(index);
            return n;
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < List.Count; i++)
            {
                if (i > 0) sb.Append(',');
                List[i].Write(sb);
            }
            sb.Append(']');
        }
    }

    public class JSONObject : JSONNode
    {
        readonly List<KeyValuePair<string, JSONNode>> items = new List<KeyValuePair<string, JSONNode>>();
        readonly Dictionary<string, int> index = new Dictionary<string, int>();
        public override JSONNodeType Tag => JSONNodeType.Object;
        /// <summary>
        /// (string) of an object gives its JSON text here, whereas in SimpleJSON an object's Value
        /// is the empty string.
        /// </summary>
        public override string Value => ToString();
        public override int Count => items.Count;
        public override JSONNode this[string key] => key != null && index.TryGetValue(key, out int i) ? items[i].Value : Missing;
        public override JSONNode this[int i] => i >= 0 && i < items.Count ? items[i].Value : Missing;

        internal void Set(string key, JSONNode value)
        {
            var kv = new KeyValuePair<string, JSONNode>(key, value);
            if (index.TryGetValue(key, out int i)) items[i] = kv;
            else { index[key] = items.Count; items.Add(kv); }
        }

        public List<KeyValuePair<string, JSONNode>>.Enumerator GetEnumerator() => items.GetEnumerator();

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0) sb.Append(',');
                Quote(sb, items[i].Key);
                sb.Append(':');
                items[i].Value.Write(sb);
            }
            sb.Append('}');
        }
    }
}
