/*
 * Checks SimpleJSON's JSON.Copy and JSON.CopyTo. A copy prints the same as its source, shares no
 * node with it and keeps explicit nulls, while CopyTo merges a source into an existing target: by
 * key for objects, by position for arrays, and by value alone for leaves.
 */
using SimpleJSON;
using Xunit;

namespace Tests
{
    public class JsonCopyTests
    {
        [Fact]
        public void CopyMakesAnEqualTreeOfTheSameKind()
        {
            // 9007199254740993 lies above 2^53, so its exact digits surviving parse, copy and
            // print show the number was not rounded through a double.
            const string text = "{\"a\":[1,{\"b\":\"x\"}],\"c\":true,\"d\":9007199254740993}";

            Assert.Equal(text, JSON.Copy(JSON.Parse(text)).ToString());
            Assert.Equal("[]", JSON.Copy(new JSONArray()).ToString());
            Assert.Equal("\"s\"", JSON.Copy(new JSONString("s")).ToString());
            // Copying null gives null.
            Assert.Null(JSON.Copy(null));
        }

        [Fact]
        public void ACopySharesNoNodeWithItsSourceAndKeepsNulls()
        {
            const string text = "{\"o\":{\"v\":1},\"a\":[\"x\"],\"n\":null}";
            JSONNode source = JSON.Parse(text);

            JSONNode copy = JSON.Copy(source);
            copy["o"]["v"].Value = "2";
            copy["a"][0].Value = "y";

            Assert.Equal(text, source.ToString());
            Assert.Equal("{\"o\":{\"v\":2},\"a\":[\"y\"],\"n\":null}", copy.ToString());
            Assert.Equal(JSONNodeType.NullValue, JSON.Copy(source["n"]).Tag);
        }

        [Fact]
        public void CopyToMergesObjectsByKeyAndArraysByPosition()
        {
            JSONNode target = JSON.Parse("{\"keep\":1,\"o\":{\"x\":1},\"arr\":[1,{\"z\":2},3]}");
            JSONNode source = JSON.Parse("{\"o\":{\"y\":2},\"arr\":[5,{\"w\":1}],\"new\":{\"deep\":[true,{}]}}");

            // 'keep' is untouched, 'o' gains 'y' beside 'x', array index 0 becomes 5, index 1
            // merges 'w' into {"z":2}, index 2 keeps 3, and 'new' is copied in whole.
            JSON.CopyTo(target, source);

            Assert.Equal("{\"keep\":1,\"o\":{\"x\":1,\"y\":2},\"arr\":[5,{\"z\":2,\"w\":1},3],"
                + "\"new\":{\"deep\":[true,{}]}}", target.ToString());
        }

        [Fact]
        public void CopyToALeafCarriesOnlyTheValue()
        {
            JSONNode number = new JSONNumber(0);
            // The target stays a number, and the string source's text 2.5 is parsed into it.
            JSON.CopyTo(number, new JSONString("2.5"));

            Assert.True(number.IsNumber);
            Assert.Equal(2.5, number.AsDouble);
        }
    }
}
