/*
 * Exercises SimpleJSON's parsing and printing: compact and indented output, numbers that ignore
 * the thread culture, malformed text that parses to null, string escapes, the null-like node
 * returned for missing keys and its creation on assignment, Value parsing on leaves, and object
 * enumeration in insertion order.
 */
using System.Globalization;
using System.Threading;
using SimpleJSON;
using Xunit;

namespace Tests
{
    public class JsonNodeTests
    {
        const string Sample = "{\"a\":[1,2.5,\"x\",true,null],\"b\":{\"c\":-3,\"d\":{}}}";

        [Fact]
        public void ParsesAndPrintsCompactAndIndented()
        {
            JSONNode node = JSON.Parse(Sample);

            Assert.Equal(Sample, node.ToString());
            // ToString(2) indents two spaces per level and prints an empty object as {}; the
            // four-space form parses back to the same compact text.
            Assert.Equal("{\n  \"a\": [\n    1,\n    2.5,\n    \"x\",\n    true,\n    null\n  ],\n"
                + "  \"b\": {\n    \"c\": -3,\n    \"d\": {}\n  }\n}", node.ToString(2));
            Assert.Equal(Sample, JSON.Parse(node.ToString(4)).ToString());
        }

        [Fact]
        public void NumbersIgnoreTheThreadCulture()
        {
            CultureInfo previous = CultureInfo.CurrentCulture;
            try
            {
                // German culture writes decimals with a comma, so any culture-sensitive parse or
                // format would change 2.5; the old culture is restored in finally for later tests.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                JSONNode node = JSON.Parse("{\"f\":2.5,\"e\":1e3}");
                node["g"] = 0.8f;
                // long.MaxValue - 1 is too large for a double to hold exactly, so the reparsed
                // value matching shows large integers keep every digit.
                node["big"] = long.MaxValue - 1;

                Assert.Equal(2.5f, node["f"].AsFloat);
                Assert.Equal(1000.0, node["e"].AsDouble);
                Assert.Equal("{\"f\":2.5,\"e\":1000,\"g\":0.8,\"big\":9223372036854775806}", node.ToString());
                long big = JSON.Parse(node.ToString())["big"];
                Assert.Equal(long.MaxValue - 1, big);
            }
            finally
            {
                CultureInfo.CurrentCulture = previous;
            }
        }

        [Fact]
        public void CorruptTextParsesToNull()
        {
            // The cases cover empty and blank text, truncation, a trailing comma, an unquoted key,
            // trailing text, an unclosed string, a partial literal and an unknown escape.
            foreach (string text in new[] { "", "  ", "{\"a\":", "[1,]", "{a:1}", "[1] x", "\"open", "tru", "{\"a\":\"\\q\"}" })
                Assert.True(JSON.Parse(text) == null, text);
        }

        [Fact]
        public void StringsEscapeAndUnescape()
        {
            JSONNode node = JSON.Parse("[\"q\\\"\\\\\\n\\t\\u00e9\\u0001\\/\"]");

            Assert.Equal("q\"\\\n\t\u00e9\u0001/", node[0].Value);
            Assert.Equal("[\"q\\\"\\\\\\n\\té\\u0001/\"]", node.ToString());
        }

        [Fact]
        public void MissingKeyReadsAsNullAndIsCreatedOnAssignment()
        {
            JSONNode root = JSON.Parse("{\"n\":null,\"list\":[1]}");
            // A missing key gives a node that compares equal to null yet can still be read: empty
            // Value, null when cast to string, every Is flag false, AsBool false and tag None. An
            // explicit JSON null compares equal to null too, but its tag is NullValue.
            JSONNode missing = root["nope"];

            Assert.True(missing == null);
            Assert.Equal("", missing.Value);
            Assert.Null((string)missing);
            Assert.False(missing.IsString || missing.IsNumber || missing.IsBoolean || missing.IsObject || missing.IsArray);
            Assert.False(missing.AsBool);
            Assert.Equal(JSONNodeType.None, missing.Tag);
            Assert.True(root["n"] == null);
            Assert.Equal(JSONNodeType.NullValue, root["n"].Tag);
            Assert.True(root["list"][5] == null);

            // Assignment through missing keys creates them: root["x"]["y"] builds an object, Add
            // on a missing key builds an array, and index 1 on a one-element list appends.
            root["x"]["y"] = 1;
            root["arr"].Add(2);
            root["list"][1] = "two";
            Assert.Equal("{\"n\":null,\"list\":[1,\"two\"],\"x\":{\"y\":1},\"arr\":[2]}", root.ToString());
        }

        [Fact]
        public void SettingValueOnALeafParsesTheText()
        {
            JSONNode number = new JSONNumber(1);
            JSONNode flag = new JSONBool(false);
            // The 17-digit text prints back unchanged, so it is kept without rounding through a
            // double.
            number.Value = "12345678901234567";
            flag.Value = "true";

            Assert.Equal("12345678901234567", number.ToString());
            Assert.True(flag.AsBool);
        }

        [Fact]
        public void ObjectsEnumerateInInsertionOrder()
        {
            JSONNode root = JSON.Parse("{\"b\":1,\"a\":{\"type\":\"bool\"}}");
            // Removing 'b' and adding 'c' leaves the keys a then c. The second loop adds each key
            // plus its 'type', which reads 'bool' for a and empty for c, giving acaboolc.
            root.Remove("b");
            root["c"] = true;
            string keys = "";
            foreach (JSONNode key in root.Keys)
                keys += (string)key;
            foreach (var kvp in root.AsObject)
                keys += kvp.Key + kvp.Value["type"];

            Assert.Equal("acaboolc", keys);
        }
    }
}
