using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public class JSONString : JSONNode
    {
        string m_Data;

        public JSONString(string data)
        {
            m_Data = data;
        }

        public override JSONNodeType Tag => JSONNodeType.String;
        public override bool IsString => true;

        public override string Value
        {
            get => m_Data;
            set => m_Data = value;
        }

        internal override void Write(StringBuilder sb, int indent, int level) => WriteQuoted(sb, m_Data);

        internal static void WriteQuoted(StringBuilder sb, string text)
        {
            sb.Append('"');
            foreach (char c in text)
            {
                switch (c)
                {
                    // Only these characters get short escapes.
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ')
                            sb.Append("\\u").Append(((int)c).ToString("X4", CultureInfo.InvariantCulture));
                        else
                            sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }

    /// <summary>
    /// An integer literal (or a long given in code) is kept as a long so all 64 bits survive;
    /// anything else is a double. Text is always invariant.
    /// </summary>
    public class JSONNumber : JSONNode
    {
        double m_Double;
        long m_Long;
        bool m_IsLong;

        public JSONNumber(double value)
        {
            m_Double = value;
        }

        internal JSONNumber(long value)
        {
            m_Long = value;
            // The double copy lets AsDouble and AsBool work for integers. Above 2^53 it can round,
            // e.g. 9007199254740993 reads as 9007199254740992.
            m_Double = value;
            m_IsLong = true;
        }

        public override JSONNodeType Tag => JSONNodeType.Number;
        public override bool IsNumber => true;

        public override string Value
        {
            // "R" gives text that parses back to the same double. A whole double such as 3.0
            // writes "3", which reads back as a long.
            get => m_IsLong ? m_Long.ToString(CultureInfo.InvariantCulture) : m_Double.ToString("R", CultureInfo.InvariantCulture);
            set
            {
                // Text that does not parse leaves the number unchanged.
                if (TryParse(value, out JSONNumber parsed))
                {
                    m_Double = parsed.m_Double;
                    m_Long = parsed.m_Long;
                    m_IsLong = parsed.m_IsLong;
                }
            }
        }

        public override double AsDouble => m_Double;
        public override bool AsBool => m_Double != 0d;
        internal override long AsLong => m_IsLong ? m_Long : (long)m_Double;
        /// <summary>
        /// A negative long wraps, e.g. -1 gives 18446744073709551615.
        /// </summary>
        public override ulong AsULong => m_IsLong ? (ulong)m_Long : (ulong)m_Double;

        internal static bool TryParse(string text, out JSONNumber number)
        {
            number = null;
            if (string.IsNullOrEmpty(text))
                return false;
            // Text with no '.', 'e' or 'E' is tried as a long first. An integer beyond the long
            // range, such as 20 digits, falls back to a double.
            if (text.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out long l))
                number = new JSONNumber(l);
            else if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
                number = new JSONNumber(d);
            return number != null;
        }

        internal override void Write(StringBuilder sb, int indent, int level) => sb.Append(Value);
    }

    public class JSONBool : JSONNode
    {
        bool m_Data;

        public JSONBool(bool data)
        {
            m_Data = data;
        }

        public override JSONNodeType Tag => JSONNodeType.Boolean;
        public override bool IsBoolean => true;
        public override bool AsBool => m_Data;

        public override string Value
        {
            get => m_Data ? "true" : "false";
            set
            {
                // Case is ignored, so "True" is accepted. Any other text leaves the value
                // unchanged.
                if (bool.TryParse(value, out bool b))
                    m_Data = b;
            }
        }

        internal override void Write(StringBuilder sb, int indent, int level) => sb.Append(Value);
    }

    /// <summary>The JSON literal null; compares equal to C# null.</summary>
    internal sealed class JSONNull : JSONNode
    {
        public override JSONNodeType Tag => JSONNodeType.NullValue;
        /// <summary>
        /// Unlike a missing node, whose Value is "", the literal reads as "null".
        /// </summary>
        public override string Value => "null";

        internal override void Write(StringBuilder sb, int indent, int level) => sb.Append("null");
    }
}
