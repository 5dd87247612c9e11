using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    /// <summary>Members keep their insertion order; assigning an existing key replaces it in place.</summary>
    public class JSONObject : JSONNode
    {
        readonly OrderedDictionary<string, JSONNode> m_Members = new OrderedDictionary<string, JSONNode>();

        public override JSONNodeType Tag => JSONNodeType.Object;
        public override bool IsObject => true;
        public override int Count => m_Members.Count;
        public override IEnumerable<string> Keys => m_Members.Keys;

        public override JSONNode this[string key]
        {
            // A missing key gives a node bound to this object and key, so assigning through it
            // adds the member here; reading alone never adds anything.
            get => m_Members.TryGetValue(key, out JSONNode node) ? node : new JSONLazy(this, key);
            // C# null or a missing node is stored as a JSONNull, so Write never meets a C# null.
            set => m_Members[key] = OrNull(value);
        }

        /// <summary>
        /// An existing key gets its value replaced and keeps its position.
        /// </summary>
        public override void Add(string key, JSONNode item) => this[key] = item;

        public override void Remove(string key) => m_Members.Remove(key);

        public override void Clear() => m_Members.Clear();

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() => m_Members.GetEnumerator();

        internal override void Write(StringBuilder sb, int indent, int level)
        {
            sb.Append('{');
            bool first = true;
            foreach (KeyValuePair<string, JSONNode> member in m_Members)
            {
                if (!first)
                    sb.Append(',');
                first = false;
                NewLine(sb, indent, level + 1);
                JSONString.WriteQuoted(sb, member.Key);
                sb.Append(indent > 0 ? ": " : ":");
                member.Value.Write(sb, indent, level + 1);
            }
            // first is still true for an empty object, which is written as "{}" with no line
            // break.
            if (!first)
                NewLine(sb, indent, level);
            sb.Append('}');
        }
    }

    /// <summary>Setting the index equal to Count appends; reading past the end gives a missing node.</summary>
    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> m_Items = new List<JSONNode>();

        public override JSONNodeType Tag => JSONNodeType.Array;
        public override bool IsArray => true;
        public override int Count => m_Items.Count;

        public override JSONNode this[int index]
        {
            // The missing node has no key, so anything created through it is appended, not put at
            // this index.
            get => index >= 0 && index < m_Items.Count ? m_Items[index] : new JSONLazy(this, null);
            set
            {
                // Only an index equal to Count appends; any larger index throws, as List does.
                if (index == m_Items.Count)
                    m_Items.Add(OrNull(value));
                else
                    m_Items[index] = OrNull(value);
            }
        }

        public override void Add(JSONNode item) => m_Items.Add(OrNull(item));

        public override void Clear() => m_Items.Clear();

        internal override void Write(StringBuilder sb, int indent, int level)
        {
            sb.Append('[');
            for (int i = 0; i < m_Items.Count; i++)
            {
                if (i > 0)
                    sb.Append(',');
                NewLine(sb, indent, level + 1);
                m_Items[i].Write(sb, indent, level + 1);
            }
            // An empty array is written as "[]" with no line break.
            if (m_Items.Count > 0)
                NewLine(sb, indent, level);
            sb.Append(']');
        }
    }

    /// <summary>
    /// What reading a missing key or index gives: equal to null, Value "", every Is* false. Assigning
    /// into it or adding to it creates the container under its parent, once.
    /// </summary>
    internal sealed class JSONLazy : JSONNode
    {
        readonly JSONNode m_Parent;
        readonly string m_Key;
        JSONNode m_Created;

        internal JSONLazy(JSONNode parent, string key)
        {
            m_Parent = parent;
            m_Key = key;
        }

        public override JSONNodeType Tag => JSONNodeType.None;

        public override JSONNode this[string key]
        {
            // Before creation a key read chains another missing node, so a["x"]["y"] = 1 creates
            // both objects, inner first, each added under its parent.
            get => m_Created is null ? new JSONLazy(this, key) : m_Created[key];
            set => Create(() => new JSONObject())[key] = value;
        }

        public override void Add(string key, JSONNode item) => Create(() => new JSONObject()).Add(key, item);

        public override void Add(JSONNode item) => Create(() => new JSONArray()).Add(item);

        JSONNode Create(System.Func<JSONNode> make)
        {
            // Creating only once keeps later assignments going to the same container and adds it
            // to the parent a single time.
            if (m_Created is null)
            {
                m_Created = make();
                // A null key means this came from an index read, so the new container is appended.
                if (m_Key == null)
                    m_Parent.Add(m_Created);
                else
                    m_Parent.Add(m_Key, m_Created);
            }
            return m_Created;
        }

        internal override void Write(StringBuilder sb, int indent, int level) => sb.Append("null");
    }
}
