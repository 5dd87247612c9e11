/*
 * Tests the JSON helpers in three groups: converters from Unity values to JSON, a parse that runs
 * under the invariant culture, and the Check* validators. Each validator takes a node, a prefix, a
 * suffix, the shared error builder by ref and an out value, returns whether the node passed, and
 * appends one "prefix JSONNode … suffix" line per problem. Errors() turns the builder back into
 * those lines so a test can compare them in call order. The tests share a console collection
 * because one of them swaps Console.Out.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Prirevio.JSON.Utilities;
using SimpleJSON;
using UnityEngine;
using Xunit;
using Jum = Prirevio.JSON.Utilities.JSONUtilityMethods;

namespace Tests
{
    /// <summary>
    /// Parallel runs are turned off because Console.SetOut is process-wide, so a test writing to
    /// the console during the swap would leak into the captured output.
    /// </summary>
    [CollectionDefinition("SimpleJSON console", DisableParallelization = true)]
    public class SimpleJsonConsoleCollection
    {
    }

    [Collection("SimpleJSON console")]
    public class JsonUtilityMethodsTests
    {
        /// <summary>
        /// xUnit builds a new class instance for every test, so each test starts with an empty
        /// builder and sees only its own errors.
        /// </summary>
        StringBuilder m_Errors = new StringBuilder();

        /// <summary>
        /// RemoveEmptyEntries drops the empty piece after the final newline, and an empty builder
        /// gives an empty array, which is what Assert.Empty expects.
        /// </summary>
        string[] Errors() => m_Errors.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);

        [Fact]
        public void ValuesConvertToJsonArraysAndObjects()
        {
            // The -2f is expected as "-2", with no decimal part for whole numbers.
            Assert.Equal("[1.5,-2]", Jum.Vector2ToJSON(new Vector2(1.5f, -2f)).ToString());
            Assert.Equal("[1,2,3]", Jum.Vector3ToJSON(new Vector3(1f, 2f, 3f)).ToString());
            // Quaternions are written in x, y, z, w order, so identity ends with the 1.
            Assert.Equal("[0,0,0,1]", Jum.QuaternionToJSON(Quaternion.identity).ToString());
            // A Rect is written as x, y, width, height.
            Assert.Equal("[10,20,100,50]", Jum.RectToJSON(new Rect(10, 20, 100, 50)).ToString());
            // The expected text is 0.1 rather than the widened double 0.100000001490116…, so
            // floats are expected at float precision.
            Assert.Equal("[0.1,0.2]", Jum.FloatListToJSON(new List<float> { 0.1f, 0.2f }).ToString());
            Assert.Equal("[]", Jum.FloatArrayToJSON(new float[0]).ToString());
            // Dictionary values stay strings, so "5" is quoted.
            Assert.Equal("{\"n\":\"5\"}", Jum.DictionaryToJSON(new Dictionary<string, string> { ["n"] = "5" }).ToString());
        }

        [Fact]
        public void ParseWithInvariantCultureWarnsOnCorruptTextAndRestoresTheCulture()
        {
            // The culture and console are saved here so the finally block can put them back even
            // if an assertion fails.
            CultureInfo previous = CultureInfo.CurrentCulture;
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            try
            {
                // de-DE uses a comma as the decimal separator, so a culture-sensitive read of
                // "1.5" would not give 1.5.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                Console.SetOut(output);

                Assert.Equal(1.5f, Jum.ParseJSONWithInvariantCulture("[1.5]")[0].AsFloat);
                // A truncated array yields null instead of throwing; the == operator, which
                // SimpleJSON's JSONNode overloads, is used rather than a reference check.
                Assert.True(Jum.ParseJSONWithInvariantCulture("[1.5") == null);
                // The parse must restore the caller's culture after both the good call and the
                // failing call.
                Assert.Equal("de-DE", CultureInfo.CurrentCulture.Name);
            }
            finally
            {
                Console.SetOut(console);
                CultureInfo.CurrentCulture = previous;
            }
            // Exactly one warning line is expected, from the failing parse only; this is checked
            // after the finally block, once the real console is back.
            Assert.Equal("Warning: Unable to parse JSON string!" + Environment.NewLine, output.ToString());
        }

        [Fact]
        public void SingleValueChecksReportMissingAndWrongKinds()
        {
            JSONNode root = JSON.Parse("{\"s\":\"text\",\"b\":true,\"n\":1}");

            // Each check returns true on success and writes the converted value to its out
            // parameter.
            Assert.True(Jum.CheckJSONString(root["s"], "P", "S", ref m_Errors, out string text));
            Assert.True(Jum.CheckJSONBoolean(root["b"], "P", "S", ref m_Errors, out bool flag));
            Assert.True(Jum.CheckJSONObject(root, "P", "S", ref m_Errors, out JSONObject obj));
            Assert.Equal(("text", true, 3), (text, flag, obj.Count));
            Assert.Empty(Errors());

            // A missing key is reported as "doesn't exist", which is a separate message from the
            // wrong-kind ones.
            Assert.False(Jum.CheckJSONString(root["none"], "P", "S", ref m_Errors, out text));
            // The number 1 is not coerced to a string, so this check fails.
            Assert.False(Jum.CheckJSONString(root["n"], "P", "S", ref m_Errors, out text));
            Assert.False(Jum.CheckJSONBoolean(root["s"], "P", "S", ref m_Errors, out flag));
            // Null min, max and disallowed values mean no bound is applied.
            Assert.False(Jum.CheckJSONFloat(root["s"], null, null, null, "P", "S", ref m_Errors, out float number));
            Assert.False(Jum.CheckJSONObject(root["n"], "P", "S", ref m_Errors, out obj));
            Assert.False(Jum.CheckJSONArray(root, "P", "S", ref m_Errors, out JSONArray array));
            Assert.Equal(new[]
            {
                "P JSONNode doesn't exist. S", "P JSONNode isn't a valid string. S", "P JSONNode isn't a valid boolean. S",
                "P JSONNode isn't a valid number. S", "P JSONNode isn't a valid object. S", "P JSONNode isn't a valid array. S",
            }, Errors());
            // On failure the string is "" (here from the check on "n"), while the object and array
            // are null.
            Assert.Equal(("", null, null), (text, obj, array));
        }

        [Fact]
        public void NumberChecksApplyInclusiveBoundsAndTheDisallowedValue()
        {
            JSONNode root = JSON.Parse("{\"one\":1,\"big\":7,\"frac\":2.7,\"neg\":-1}");

            // Bounds are inclusive: 1 against a max of 1 passes, and the disallowed 0 does not
            // match.
            Assert.True(Jum.CheckJSONFloat(root["one"], 0f, 1f, 0f, "F", "!", ref m_Errors, out float f));
            // 2.7 passes with min = max = 2 and comes out as 2, so the value is truncated before
            // the bounds are checked; rounding would give 3 and fail the max.
            Assert.True(Jum.CheckJSONInt(root["frac"], 2, 2, null, "I", "!", ref m_Errors, out int i));
            Assert.Empty(Errors());
            Assert.Equal((1f, 2), (f, i));

            // The value 7 breaks all three rules (min 8, max 6, disallowed 7), and each rule adds
            // its own line, so one value can produce three errors.
            Assert.False(Jum.CheckJSONFloat(root["big"], 8f, 6f, 7f, "F", "!", ref m_Errors, out f));
            Assert.False(Jum.CheckJSONDouble(root["one"], null, 0d, null, "D", "!", ref m_Errors, out double d));
            // -1 read as a ulong wraps to ulong.MaxValue, which is why it is reported as above 100
            // rather than as negative.
            Assert.False(Jum.CheckJSONULong(root["neg"], null, 100UL, null, "U", "!", ref m_Errors, out ulong u));
            Assert.Equal(new[]
            {
                "F JSONNode is below the minimum value (8). !", "F JSONNode is above the maximum value (6). !",
                "F JSONNode is an disallowed number. !", "D JSONNode is above the maximum value (0). !",
                "U JSONNode is above the maximum value (100). !",
            }, Errors());
            // Failed checks still return the converted number: 7, 1 and the wrapped
            // ulong.MaxValue.
            Assert.Equal((7f, 1d, ulong.MaxValue), (f, d, u));
        }

        [Fact]
        public void VectorChecksReadBackWhatTheConvertersWrite()
        {
            // Values built by the converters are read back by the matching checks, in the same
            // slot order.
            Assert.True(Jum.CheckJSONVector2(Jum.Vector2ToJSON(new Vector2(1f, 2f)), null, null, null, "V", "", ref m_Errors, out Vector2 v2));
            Assert.True(Jum.CheckJSONVector3(Jum.Vector3ToJSON(new Vector3(1f, 2f, 3f)), null, null, null, "V", "", ref m_Errors, out Vector3 v3));
            // Reading in x, y, z, w order puts the 1 into q.y.
            Assert.True(Jum.CheckJSONQuaternion(JSON.Parse("[0,1,0,0]"), "Q", "", ref m_Errors, out Quaternion q));
            Assert.True(Jum.CheckJSONRect(Jum.RectToJSON(new Rect(1, 2, 3, 4)), "R", "", ref m_Errors, out Rect rect));
            Assert.Empty(Errors());
            Assert.Equal((new Vector2(1f, 2f), new Vector3(1f, 2f, 3f), 1f), (v2, v3, q.y));
            Assert.Equal((1f, 2f, 3f, 4f), (rect.x, rect.y, rect.width, rect.height));

            Assert.False(Jum.CheckJSONQuaternion(JSON.Parse("[0,1,0]"), "Q", "", ref m_Errors, out q));
            // A quaternion with too few numbers gives identity as its out value.
            Assert.Equal(Quaternion.identity, q);
        }

        [Fact]
        public void VectorChecksReportLengthOrEachBadSlot()
        {
            // With a required length of 3 and only two entries, only the length error appears; the
            // bad slot 1 is not examined.
            Assert.False(Jum.CheckJSONVector(JSON.Parse("[1,\"x\"]"), 3, null, null, null, "V", "!", ref m_Errors, out List<float> floats));
            // Without a length, every slot is checked: 1 is below 2, "x" is not a number, and 5 is
            // both above 4 and disallowed, which gives two lines for slot 2.
            Assert.False(Jum.CheckJSONVector(JSON.Parse("[1,\"x\",5]"), null, 2f, 4f, 5f, "V", "!", ref m_Errors, out floats));
            Assert.False(Jum.CheckJSONIntVector(JSON.Parse("[1,9]"), 2, null, null, 9, "I", "!", ref m_Errors, out List<int> ints));
            // The discard keeps floats from the previous call.
            Assert.False(Jum.CheckJSONVector(JSON.Parse("{}"), null, null, null, null, "V", "!", ref m_Errors, out _));

            Assert.Equal(new[]
            {
                "V JSONNode isn't exactly 3 numbers. !",
                "V JSONNode has a number below the minimum value (2) in slot 0. !", "V JSONNode has a non-number in slot 1. !",
                "V JSONNode has a number above the maximum value (4) in slot 2. !", "V JSONNode has disallowed number in slot 2. !",
                "I JSONNode has disallowed number in slot 1. !", "V JSONNode isn't a valid array. !",
            }, Errors());
            // Non-number slots are left out of the list, but out-of-range numbers stay, so
            // [1,"x",5] gives {1, 5}.
            Assert.Equal(new[] { 1f, 5f }, floats);
            // A disallowed int is still returned in the list.
            Assert.Equal(new[] { 1, 9 }, ints);
        }
    }
}
