using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Prirevio.Utilities
{       
    /// <summary>
    /// Extension helpers shared across the toolkit; most assume a non-null receiver and only
    /// ReplaceTokens, SetLayerForAllChildren and SetTagForAllChildren check for null.
    /// </summary>
    public static class ExtentionMethods
    {
        #region STRINGS
        
        /// <summary>
        /// Cuts to maxCharacters and then adds "...", so the result can be up to three characters
        /// longer than maxCharacters, e.g. "Hello world" with 5 gives "Hello...".
        /// </summary>
        public static string Abbreviate(this string str, int maxCharacters)
        {
            if (str.Length > maxCharacters)
                return str.Substring(0, maxCharacters) + "...";
            else
                return str;
        }
        
        public static string SanitizeHTML(this string str)
        {
            // The lazy ".*?" stops at the first '>', so each tag is removed by itself and the text
            // between tags stays, e.g. "<b>hi</b>" becomes "hi".
            return Regex.Replace(str, "<.*?>", string.Empty);
        }

        public static string SanitizeFilename(this string str)
        {
            // Letters, digits, spaces, '-', '/', '_' and '.' are kept, so a name can hold folders
            // and an extension; runs of dots (and a '/' after them) are then removed, so the
            // result cannot step up out of the folder it is resolved in.
            Regex regex = new Regex(@"[^a-zA-Z0-9 \-/_.]");
            return Regex.Replace(regex.Replace(str, ""), @"\.{2,}/?", "");
        }

        private static string[] s_TokenBrackets = new string[] {"[", "]"};
        /// <summary>
        /// Replaces all the tokens given
        /// A token is defined as the following:
        /// [tokenName]
        /// Example: "Testing [token] [keylesstoken] [token]" 
        /// </summary>
        /// <param name="str">The original string to parse tokens for</param>
        /// <param name="tokens">The token and (optionally) the replacement string to replace that token with</param>
        /// <param name="keylessTokens">Replaces tokens without a key specified in the string, based on order of appearance</param>
        public static string ReplaceTokens(this string str, Dictionary<string, string> tokens, params object[] keylessTokens)
        {
            // Nothing to replace, so the input is returned as it is; a null string is returned as
            // null.
            if (str == null || ((tokens == null || tokens.Count == 0) && (keylessTokens == null || keylessTokens.Length == 0)))
                return str;
            
            bool done = false;
            int currentIndex = 0;
            int nextKeylessIndex = 0;
            StringBuilder newString = new StringBuilder();

            while (!done)
            {
                // Scans from currentIndex, so text that has already been copied or replaced is
                // never searched again.
                int opening = str.IndexOf(s_TokenBrackets[0], currentIndex);
                if(opening < 0)
                {
                    // The opening brackets does not exist in the string, append the rest of the string and break the loop
                    newString.Append(str.Substring(currentIndex, str.Length - currentIndex));
                    done = true;
                    continue;
                }

                // The search for the closing bracket starts after the opening one, so "[]" gives
                // an empty token name.
                int closing = str.IndexOf(s_TokenBrackets[1], (opening + s_TokenBrackets[0].Length));
                if (closing < 0)
                {
                    // The closing bracket does not exist in the string, append the rest of the string and break the loop
                    newString.Append(str.Substring(currentIndex, str.Length - currentIndex));
                    done = true;
                    continue;
                }
                
                // Append the string up until the opening bracket
                newString.Append(str.Substring(currentIndex, (opening - currentIndex)));

                // Get the token
                string token = str.Substring(opening + s_TokenBrackets[0].Length, closing - opening - s_TokenBrackets[0].Length);

                // Update the current index
                currentIndex = opening + s_TokenBrackets[0].Length + token.Length + s_TokenBrackets[1].Length;

                // Replace
                if (tokens != null && tokens.ContainsKey(token))
                {
                    // Named tokens take priority; a token that is present in the dictionary never
                    // uses up a keyless value.
                    newString.Append(tokens[token]);
                }
                else if (keylessTokens != null && nextKeylessIndex < keylessTokens.Length)
                {
                    object replacement = keylessTokens[nextKeylessIndex];
                    if (replacement != null)
                    {
                        // Keyless values fill unknown tokens in order of appearance, e.g. "[a]
                        // [b]" with ("x","y") gives "x y".
                        newString.Append(replacement.ToString());
                    }
                    else
                    {
                        // Keep it highlighted to indicate an error occurred (token is not being replaced because no replacement was provided)
                        newString.Append("<i>" + s_TokenBrackets[0] + token + s_TokenBrackets[1] + "</i>");
                    }                    

                    nextKeylessIndex++;

                    // Once the last keyless value is used and there are no named tokens, the rest
                    // of the string is copied as it is; named tokens later on are still replaced.
                    if(nextKeylessIndex >= keylessTokens.Length && (tokens == null || tokens.Count == 0))
                    {
                        // Append the string up until the end
                        newString.Append(str.Substring(currentIndex, str.Length - currentIndex));
                        done = true;
                    }
                }
                else
                {
                    // Keep it highlighted to indicate an error occurred (token is not being replaced because no replacement was provided)
                    newString.Append(s_TokenBrackets[0] + token + s_TokenBrackets[1]);

                    // A token with no replacement is left as it is. With no named tokens nothing
                    // after it can be replaced, so the rest is copied and parsing stops.
                    if (tokens == null || tokens.Count == 0)
                    {
                        // Append the string up until the end
                        newString.Append(str.Substring(currentIndex, str.Length - currentIndex));
                        done = true;
                    }
                }
            }

            return newString.ToString();
        }
        #endregion

        #region NUMBERS

        /// <summary>
        /// Handy method for getting the sign of integers
        /// If the number is 0 or above it will return 1
        /// </summary>
        public static int Sign(this int value)
        {
            // Zero counts as positive and returns 1, unlike Math.Sign.
            if (value < 0)
                return -1;

            return 1;
        }

        /// <summary>
        /// Remaps a float number from a given range to a new range.
        /// </summary>
        /// <param name="from">The original float value.</param>
        /// <param name="fromMin">The minimum bound of the original range.</param>
        /// <param name="fromMax">The maximum bound of the original range.</param>
        /// <param name="toMin">The minimum bound for the new range.</param>
        /// <param name="toMax">The maximum bound for the new range.</param>
        /// <returns>The remapped value within the new range.</returns>
        /// <code>
        ///     var remapped = 50f.Remap(0f, 100f, 0f, 1f);
        ///     HandleLog(remapped); // This should log 0.5, as 50 is halfway between 0 and 100.
        /// </code>
        public static float Remap(this float from, float fromMin, float fromMax, float toMin, float toMax)
        {
            // Linear map, e.g. 25 in 0..100 to 10..20 gives 0.25 * 10 + 10 = 12.5; values outside
            // the range are not clamped, and fromMin == fromMax divides by zero.
            float fromAbs = from - fromMin;            
            float fromMaxAbs = fromMax - fromMin;

            float normal = fromAbs / fromMaxAbs;

            float toMaxAbs = toMax - toMin;
            float toAbs = toMaxAbs * normal;

            return toAbs + toMin;
        }

        #endregion

        #region CANVAS GROUP
        
        public static void Show(this CanvasGroup canvasGroup, float fadeTime = 0f, float visibleAlpha = 1f, TweenCallback callback = null)
        {
            canvasGroup.Show(true, fadeTime, visibleAlpha, callback);
        }

        /// <summary>
        /// Hiding always fades to alpha 0; visibleAlpha is passed on but has no effect when hiding.
        /// </summary>
        public static void Hide(this CanvasGroup canvasGroup, float fadeTime = 0f, float visibleAlpha = 1f, TweenCallback callback = null)
        {
            canvasGroup.Show(false, fadeTime, visibleAlpha, callback);
        }

        public static void Show(this CanvasGroup canvasGroup, bool state, float fadeTime = 0f, float visibleAlpha = 1f, TweenCallback callback = null)
        {
            float alpha = 0f;
            if (state)
                alpha = visibleAlpha;

            // With no fade time any running tween is completed, then the alpha is set at once and
            // the callback runs synchronously.
            if (fadeTime == 0)
            {
                canvasGroup.DOKill(true);
                canvasGroup.alpha = alpha;

                if (callback != null)
                    callback();
            }
            else
            {
                // Completes any running tween first, so its OnComplete callback fires before the
                // new fade starts.
                canvasGroup.DOKill(true);

                if (callback != null)
                    canvasGroup.DOFade(alpha, fadeTime).OnComplete(callback);
                else
                    canvasGroup.DOFade(alpha, fadeTime);
            }

            // Interactable and raycast blocking switch at once, before the fade ends, so a panel
            // that is fading out stops taking input straight away.
            canvasGroup.interactable = state;
            canvasGroup.blocksRaycasts = state;
        }

        public static void LerpIn(this CanvasGroup canvasGroup, bool state, Vector2 screenSize, Vector2 direction = default, float lerpTime = 0.3f, Ease inEase = Ease.OutBounce, Ease outEase = Ease.InExpo)
        {
            RectTransform rectTransform = canvasGroup.GetComponent<RectTransform>();

            // direction is in screen units, e.g. (1,0) with a 1920-wide screen starts or ends the
            // panel 1920 to the right of its anchor.
            Vector2 dir = new Vector2(direction.x * screenSize.x, direction.y * screenSize.y);
            if (state)
            {
                canvasGroup.Show();
                rectTransform.anchoredPosition = dir;
                rectTransform.DOAnchorPos(Vector2.zero, lerpTime).SetEase(inEase);
            }
            else
            {
                rectTransform.DOAnchorPos(dir, lerpTime).OnComplete(() => {
                    canvasGroup.Hide();
                    // The panel is reset to its anchor after it hides, so the next LerpIn always
                    // starts from a known position.
                    rectTransform.anchoredPosition = Vector2.zero;
                }).SetEase(outEase);
            }
        }

        /// <summary>
        /// True for any alpha above 0, including a panel that is partway through a fade.
        /// </summary>
        public static bool IsVisible(this CanvasGroup canvasGroup)
        {
            return canvasGroup.alpha > 0f;
        }

        public static bool IsFullyVisibleFrom(this RectTransform rectTransform, Camera camera)
        {
            return CountCornersVisibleFrom(rectTransform, camera) == 4;
        }

        public static bool IsVisibleFrom(this RectTransform rectTransform, Camera camera)
        {
            return CountCornersVisibleFrom(rectTransform, camera) > 0;
        }

        private static int CountCornersVisibleFrom(this RectTransform rectTransform, Camera camera)
        {
            // The rect covers the whole screen in pixels, so corners that are in view but outside
            // a camera viewport rect still count.
            Rect screenBounds = new Rect(0f, 0f, Screen.width, Screen.height);
            Vector3[] objectCorners = new Vector3[4];

            rectTransform.GetWorldCorners(objectCorners);

            int visibleCorners = 0;
            Vector3 tempScreenSpaceCorner; // Cached

            for (var i = 0; i < objectCorners.Length; i++)
            {
                tempScreenSpaceCorner = camera.WorldToScreenPoint(objectCorners[i]); // Transform world space position of corner to screen space
                // Rect.Contains ignores z, so a corner behind the camera (negative depth) is
                // ruled out first.
                if (tempScreenSpaceCorner.z > 0f && screenBounds.Contains(tempScreenSpaceCorner)) // If the corner is inside the screen
                {
                    visibleCorners++;
                }
            }

            return visibleCorners;
        }

        public static Vector2[] CornersToScreenPoints(this RectTransform rectTransform)
        {
            int amount = 4;
            Vector2[] screenSpacePoints = new Vector2[amount];
            Vector3[] objectCorners = new Vector3[amount];

            // Collect objectCorners
            rectTransform.GetWorldCorners(objectCorners);

            // Collect screenSpacePoints
            for (int i = 0; i < amount; i++)
            {
                // A null camera treats the corners as screen-overlay positions; this only fits
                // canvases in Screen Space - Overlay mode.
                screenSpacePoints[i] = RectTransformUtility.WorldToScreenPoint(null, objectCorners[i]);
            }

            return screenSpacePoints;
        }

        #endregion

        #region LISTS

        /// <summary>
        /// Fisher-Yates shuffle in place; randomNumberMethod(max) must return a value in [0, max).
        /// </summary>
        public static void Shuffle<T>(this IList<T> list, Func<int, int> randomNumberMethod = null)
        {
            if (randomNumberMethod == null)
            {                
                System.Random randomGenerator = new System.Random();
                randomNumberMethod = delegate (int maxValue) { return randomGenerator.Next(maxValue); };
            }

            int n = list.Count;
            while (n > 1)
            {
                n--;
                // The range includes n, so an element can stay where it is, which keeps every
                // ordering equally likely.
                int random = randomNumberMethod(n + 1);
                T value = list[random];
                list[random] = list[n];
                list[n] = value;
            }
        }

        #endregion

        #region VECTORS

        public static Vector2 Perpendicular(this Vector2 vec, ClockDirection clockDirection)
        {
            if (clockDirection == ClockDirection.CounterClockwise)
            {
                return PerpendicularCounterClockwise(vec);
            }
            else
            {
                return PerpendicularClockwise(vec);
            }
        }

        public static Vector2 PerpendicularClockwise(this Vector2 vec)
        {
            return new Vector2(vec.y, -vec.x);
        }

        public static Vector2 PerpendicularCounterClockwise(this Vector2 vec)
        {
            return new Vector2(-vec.y, vec.x);
        }

        public static Vector3 ToVector3(this Vector2Int vec)
        {
            return new Vector3(vec.x, vec.y, 0);
        }

        public static Vector2 Copy(this Vector2 vec)
        {
            return new Vector2(vec.x, vec.y);
        }

        public static Vector3 Copy(this Vector3 vec)
        {
            return new Vector3(vec.x, vec.y, vec.z);
        }

        public static Quaternion Copy(this Quaternion quaternion)
        {
            return new Quaternion(quaternion.x, quaternion.y, quaternion.z, quaternion.w);
        }
        #endregion

        #region GAME OBJECTS
        
        /// <summary>
        /// Recursive, so it changes every descendant but not the root object itself.
        /// </summary>
        public static void SetLayerForAllChildren(this GameObject gameObject, int layerID)
        {
            if (gameObject == null)
                return;

            for (int i = 0; i < gameObject.transform.childCount; i++)
            {
                Transform t = gameObject.transform.GetChild(i);
                if (t == null)
                    continue;

                GameObject g = t.gameObject;
                g.layer = layerID;

                g.SetLayerForAllChildren(layerID);
            }
        }

        /// <summary>
        /// Descendants only, not the root; the tag must already be defined in the project.
        /// </summary>
        public static void SetTagForAllChildren(this GameObject gameObject, string tag)
        {
            if (gameObject == null)
                return;

            for (int i = 0; i < gameObject.transform.childCount; i++)
            {
                Transform t = gameObject.transform.GetChild(i);
                if (t == null)
                    continue;

                GameObject g = t.gameObject;
                g.tag = tag;

                g.SetTagForAllChildren(tag);
            }
        }
        #endregion

        #region LAYERMASKS (PHYSICS)

        /// <summary>
        /// Gets the first layer the layermask is set to, if no layer is set -1 will be returned
        /// </summary>
        public static int GetLayer(this LayerMask layerMask)
        {            
            // We can't use AND with the layerMask's value cause it's a bitmask.
            // Instead we have to shift 1 the amount of times of our i value and AND that
            for (var i = 0; i <= 31; i++)
                if (((int)layerMask >> i & 1) == 1)
                    return i;

            // No bits set, e.g. an empty mask "Nothing".
            return -1;                                
        }

        /// <summary>
        /// Gets all the layers the layermask is set to
        /// </summary>
        public static List<int> GetLayers(this LayerMask layerMask)
        {
            List<int> layers = new List<int>();

            // We can't use AND with the layerMask's value cause it's a bitmask.
            // Instead we have to shift 1 the amount of times of our i value and AND that
            for (var i = 0; i <= 31; i++)
                if (((int)layerMask >> i & 1) == 1)
                    layers.Add(i);

            return layers;
        }
        #endregion
    }
}
