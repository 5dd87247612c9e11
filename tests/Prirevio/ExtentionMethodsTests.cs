/*
 * Tests the extension methods on strings, numbers, vectors, layer masks, lists and CanvasGroup.
 * ReplaceTokens fills bracketed tokens first by name from a dictionary and then left to right from
 * the extra arguments, Shuffle takes its random source as a function, and the CanvasGroup fades
 * run on time advanced with Player.RunFor.
 */
using System.Collections.Generic;
using Prirevio.Utilities;
using StandIn;
using UnityEngine;
using Xunit;

namespace Tests.Prirevio
{
    public class ExtentionMethodsTests
    {
        public ExtentionMethodsTests()
        {
            Player.Reset();
        }

        [Fact]
        public void StringsAreAbbreviatedAndSanitized()
        {
            // Abbreviate keeps the first 5 characters and appends three dots; a string within the
            // limit comes back unchanged.
            Assert.Equal("Hello...", "Hello world".Abbreviate(5));
            Assert.Equal("Hi", "Hi".Abbreviate(5));
            Assert.Equal("bold and plain", "<b>bold</b> and <i>plain</i>".SanitizeHTML());
            // Characters not allowed in file names are removed, as are the leading "../", the
            // apostrophe and the quotes, while the folder separator "/" stays.
            Assert.Equal("save_1.json", "save_1?:<>|.json".SanitizeFilename());
            Assert.Equal("saves/its mine.json", "../saves/it's \"mine\".json".SanitizeFilename());
        }

        [Fact]
        public void TokensAreReplacedByNameThenInOrder()
        {
            Dictionary<string, string> names = new Dictionary<string, string> { { "name", "Ada" } };

            Assert.Equal("Ada has 3 of 4", "[name] has [n] of [m]".ReplaceTokens(names, 3, 4));
            // With no dictionary and a null first argument, [x] is wrapped in <i> and left
            // unreplaced, [y] takes 2, and [name] is left since nothing remains for it.
            Assert.Equal("a <i>[x]</i> b 2 [name]", "a [x] b [y] [name]".ReplaceTokens(null, null, 2));
            Assert.Equal("Ada [x] and Ada", "[name] [x] and [name]".ReplaceTokens(names));
            // Named tokens take no positional argument, so [n] gets 1 even though [name] is also
            // replaced.
            Assert.Equal("1 then Ada", "[n] then [name]".ReplaceTokens(names, 1));
            // A bracket with no closing one is not a token.
            Assert.Equal("open [ bracket", "open [ bracket".ReplaceTokens(names));
            Assert.Null(((string)null).ReplaceTokens(names));
        }

        [Fact]
        public void NumbersVectorsAndLayerMasksConvert()
        {
            // Sign counts 0 as positive.
            Assert.Equal(new[] { 1, -1 }, new[] { 0.Sign(), (-3).Sign() });
            // 25 is a quarter of the way through 0..100, so it maps a quarter of the way through
            // 10..20, to 12.5.
            Assert.Equal(12.5f, 25f.Remap(0f, 100f, 10f, 20f));
            Assert.Equal(new Vector2(1f, -2f), new Vector2(2f, 1f).Perpendicular(ClockDirection.Clockwise));
            Assert.Equal(new Vector2(-1f, 2f), new Vector2(2f, 1f).Perpendicular(ClockDirection.CounterClockwise));
            // Mask 0b11000 has bits 3 and 4 set: GetLayer gives the lowest, 3, and an empty mask
            // gives -1.
            Assert.Equal(new[] { 3, -1 }, new[] { new LayerMask { value = 0b11000 }.GetLayer(), new LayerMask().GetLayer() });
            Assert.Equal(new List<int> { 3, 4 }, new LayerMask { value = 0b11000 }.GetLayers());
        }

        [Fact]
        public void ShuffleSwapsFromTheEndWithTheGivenRandom()
        {
            List<int> list = new List<int> { 1, 2, 3, 4 }, ranges = new List<int>();

            list.Shuffle(max => { ranges.Add(max); return 0; });

            // Trace with the random always 0: swap index 3 with 0 giving 4,2,3,1; index 2 with 0
            // giving 3,2,4,1; index 1 with 0 giving 2,3,4,1, the calls asking below 4, 3, then 2.
            Assert.Equal(new List<int> { 2, 3, 4, 1 }, list);
            Assert.Equal(new List<int> { 4, 3, 2 }, ranges);
        }

        [Fact]
        public void ACanvasGroupShowsAtOnceOrFadesAndTakesInputAtOnce()
        {
            CanvasGroup group = new GameObject("Panel").AddComponent<CanvasGroup>();
            int calls = 0;

            // A zero duration hides at once and still runs the callback.
            group.Hide(0f, 1f, () => calls++);
            Assert.False(group.interactable || group.blocksRaycasts || group.IsVisible());
            group.Show(0.5f, 0.8f, () => calls++);
            // Input is enabled at the start of the fade, not at its end.
            Assert.True(group.interactable && group.blocksRaycasts);
            Player.RunFor(0.25f);
            // Halfway through the 0.5 s fade toward 0.8 the alpha lies between its ends; after
            // 0.55 s it has reached 0.8 and the second callback has run.
            Assert.InRange(group.alpha, 0.1f, 0.7f);
            Player.RunFor(0.3f);
            Assert.Equal(0.8f, group.alpha, 4);
            Assert.Equal(2, calls);

            group.Hide(0.5f);
            // This Show overload leaves alpha at 0 right after the call, and the immediate Hide
            // 0.1 s later stops its fade, so alpha stays 0.
            group.Show(true, 0.5f);
            Assert.Equal(0f, group.alpha, 4);
            Player.RunFor(0.1f);
            group.Hide(0f);
            Player.RunFor(0.5f);
            Assert.Equal(0f, group.alpha, 4);
        }
    }
}
