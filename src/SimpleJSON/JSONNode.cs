using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// Base of the JSON tree. A missing key or index reads as a node that compares equal to null
    /// and turns into a real child when something is assigned into it. Numbers are always written
    /// and read with the invariant culture.
    /// </summary>
    public abstract class JSONNode
    {
        public abstract JSONNodeType Tag { get; }

        public virtual string Value
        {
            get => string.Empty;
            set { }
        }

        public virtual int Count => 0;

        public virtual bool IsString => false;
        public virtual bool IsNumber => false;
        public virtual bool IsBoolean => false;
        public virtual bool IsObject => false;
        public virtual bool IsArray => false;

        public virtual IEnumerable<string> Keys => Array.Empty<string>();

        public virtual JSONNode this[string key]
        {
            // On a leaf the missing node's parent ignores Add, so assigning through it stores
            // nothing.
            get => new JSONLazy(this, key);
            set { }
        }

        public virtual JSONNode this[int index]
        {
            get => new JSONLazy(this, null);
            set { }
        }

        /// <summary>
        /// Value text that does not parse gives 0.
        /// </summary>
        public virtual double AsDouble => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0d;
        public virtual bool AsBool => bool.TryParse(Value, out bool b) && b;
        /// <summary>
        /// The cast truncates toward zero, e.g. 2.9 gives 2 and -2.9 gives -2.
        /// </summary>
        public int AsInt => (int)AsDouble;
        public float AsFloat => (float)AsDouble;
        /// <summary>
        /// Integer text is parsed straight to a long, so a string holding 9007199254740993 keeps
        /// every digit. Other text goes through the double.
        /// </summary>
        internal virtual long AsLong => long.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out long l) ? l : (long)AsDouble;
        public virtual ulong AsULong => (ulong)AsLong;
        public JSONObject AsObject => this as JSONObject;
        public JSONArray AsArray => this as JSONArray;

        /// <summary>Adds or replaces a member; only objects (and missing nodes, which become objects) take it.</summary>
        public virtual void Add(string key, JSONNode item)
        {
        }

        /// <summary>Appends an element; only arrays (and missing nodes, which become arrays) take it.</summary>
        public virtual void Add(JSONNode item)
        {
        }

        public virtual void Remove(string key)
        {
        }

        public virtual void Clear()
        {
        }

        /// <summary>Writes the node; indent 0 gives compact text, otherwise that many spaces per level.</summary>
        internal abstract void Write(StringBuilder sb, int indent, int level);

        public override string ToString() => ToString(0);

        public string ToString(int indent)
        {
            StringBuilder sb = new StringBuilder();
            Write(sb, indent, 0);
            return sb.ToString();
        }

        public static bool operator ==(JSONNode a, object b)
        {
            // Both being null-like is enough, so two separate JSONNull nodes, or a missing node
            // and null, compare equal.
            if (ReferenceEquals(a, b))
                return true;
            return IsNullLike(a) && IsNullLike(b);
        }

        public static bool operator !=(JSONNode a, object b) => !(a == b);

        /// <summary>
        /// Unlike ==, Equals compares references only, so collections keep two JSONNull nodes
        /// apart.
        /// </summary>
        public override bool Equals(object obj) => ReferenceEquals(this, obj);
        public override int GetHashCode() => base.GetHashCode();

        static bool IsNullLike(object o) => o is null || o is JSONNull || o is JSONLazy;

        /// <summary>Stored in place of C# null or a missing node put into a container.</summary>
        internal static JSONNode OrNull(JSONNode node) => IsNullLike(node) ? new JSONNull() : node;

        public static implicit operator JSONNode(string s) => s == null ? new JSONNull() : new JSONString(s);
        /// <summary>
        /// Going through the float's shortest text makes 0.1f the double 0.1 rather than
        /// 0.100000001490116.
        /// </summary>
        public static implicit operator JSONNode(float f) => new JSONNumber(double.Parse(f.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
        /// <summary>
        /// The int widens to long, so it is stored as an integer.
        /// </summary>
        public static implicit operator JSONNode(int i) => new JSONNumber(i);
        public static implicit operator JSONNode(long l) => new JSONNumber(l);
        public static implicit operator JSONNode(bool b) => new JSONBool(b);

        /// <summary>
        /// JSON null and missing nodes both convert to C# null, not to their Value text.
        /// </summary>
        public static implicit operator string(JSONNode node) => node == null ? null : node.Value;
        public static implicit operator int(JSONNode node) => node is null ? 0 : node.AsInt;
        public static implicit operator long(JSONNode node) => node is null ? 0L : node.AsLong;
        public static implicit operator bool(JSONNode node) => node is not null && node.AsBool;

        internal static void NewLine(StringBuilder sb, int indent, int level)
        {
            if (indent > 0)
                sb.Append('\n').Append(' ', indent * level);
        }

        /// <summary>Returns null when the text is empty or not valid JSON.</summary>
        public static JSONNode Parse(string text)
        {
            if (text == null)
                return null;
            int pos = 0;
            JSONNode node = ParseValue(text, ref pos);
            SkipWhitespace(text, ref pos);
            // Anything but whitespace after the value fails the whole parse, e.g. "1 2" gives
            // null.
            return node != null && pos == text.Length ? node : null;
        }

        static void SkipWhitespace(string s, ref int pos)
        {
            // char.IsWhiteSpace accepts more characters than the four JSON whitespace characters.
            while (pos < s.Length && char.IsWhiteSpace(s[pos]))
                pos++;
        }

        static JSONNode ParseValue(string s, ref int pos)
        {
            SkipWhitespace(s, ref pos);
            if (pos >= s.Length)
                return null;
            char c = s[pos];
            if (c == '{')
                return ParseObject(s, ref pos);
            if (c == '[')
                return ParseArray(s, ref pos);
            if (c == '"')
            {
                string str = ParseString(s, ref pos);
                return str == null ? null : new JSONString(str);
            }
            // Only the word itself is matched. For "trueish", the trailing "ish" then fails the
            // parse at the end or at the separator check.
            if (Literal(s, ref pos, "true"))
                return new JSONBool(true);
            if (Literal(s, ref pos, "false"))
                return new JSONBool(false);
            if (Literal(s, ref pos, "null"))
                return new JSONNull();
            int start = pos;
            // The run stops at the first character outside this set. An empty run, e.g. a stray
            // letter, fails in TryParse and gives null.
            while (pos < s.Length && "+-0123456789.eE".IndexOf(s[pos]) >= 0)
                pos++;
            return JSONNumber.TryParse(s.Substring(start, pos - start), out JSONNumber number) ? number : null;
        }

        static bool Literal(string s, ref int pos, string word)
        {
            if (string.CompareOrdinal(s, pos, word, 0, word.Length) != 0)
                return false;
            pos += word.Length;
            return true;
        }

        static JSONNode ParseObject(string s, ref int pos)
        {
            JSONObject obj = new JSONObject();
            pos++;
            SkipWhitespace(s, ref pos);
            if (pos < s.Length && s[pos] == '}')
            {
                pos++;
                return obj;
            }
            while (true)
            {
                SkipWhitespace(s, ref pos);
                // Keys must be quoted. A repeated key replaces the earlier value and keeps its
                // first position.
                string key = pos < s.Length && s[pos] == '"' ? ParseString(s, ref pos) : null;
                if (key == null)
                    return null;
                SkipWhitespace(s, ref pos);
                if (pos >= s.Length || s[pos++] != ':')
                    return null;
                JSONNode value = ParseValue(s, ref pos);
                // Failure anywhere inside returns null all the way up.
                if (value is null)
                    return null;
                obj.Add(key, value);
                SkipWhitespace(s, ref pos);
                if (pos >= s.Length)
                    return null;
                char c = s[pos++];
                if (c == '}')
                    return obj;
                // A trailing comma fails at the next key check, since "}" is not a quote.
                if (c != ',')
                    return null;
            }
        }

        static JSONNode ParseArray(string s, ref int pos)
        {
            JSONArray array = new JSONArray();
            pos++;
            SkipWhitespace(s, ref pos);
            if (pos < s.Length && s[pos] == ']')
            {
                pos++;
                return array;
            }
            while (true)
            {
                // A trailing comma fails here because "]" does not start a value.
                JSONNode value = ParseValue(s, ref pos);
                if (value is null)
                    return null;
                array.Add(value);
                SkipWhitespace(s, ref pos);
                if (pos >= s.Length)
                    return null;
                char c = s[pos++];
                if (c == ']')
                    return array;
                if (c != ',')
                    return null;
            }
        }

        /// <summary>Reads a quoted string starting at its opening quote; null when malformed.</summary>
        static string ParseString(string s, ref int pos)
        {
            StringBuilder sb = new StringBuilder();
            pos++;
            while (pos < s.Length)
            {
                char c = s[pos++];
                if (c == '"')
                    return sb.ToString();
                if (c != '\\')
                {
                    // Raw control characters inside the quotes are kept as they are.
                    sb.Append(c);
                    continue;
                }
                if (pos >= s.Length)
                    return null;
                char e = s[pos++];
                switch (e)
                {
                    case '"': case '\\': case '/': sb.Append(e); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        // Exactly four hex digits are needed, in either case. A surrogate pair
                        // arrives as two escapes that are appended one after the other.
                        if (pos + 4 > s.Length || !ushort.TryParse(s.AsSpan(pos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out ushort code))
                            return null;
                        sb.Append((char)code);
                        pos += 4;
                        break;
                    default:
                        // An unknown escape fails the whole parse.
                        return null;
                }
            }
            // A string with no closing quote gives null.
            return null;
        }
    }
}
