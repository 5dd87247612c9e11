/*
 * Turns the live scene into an indented text tree. Screen starts a walk at every parentless
 * object, and Write recurses depth first. Each subtree goes into its own buffer, so a parent's
 * line is kept only when the parent or some descendant shows something. Shown gathers what an
 * object's own components show and appends the descriptions from Painting, Extras and
 * ScenarioScene. Placed and Scaled add position, canvas order and scale to the same line.
 */
using System.Globalization;
using System.Text;
using Prirevio.UIUtilities;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    // The screen as text: every active object that shows something, under the objects that hold it, by name.
    internal static class Look
    {
        internal static string Screen()
        {
            StringBuilder screen = new StringBuilder();
            foreach (GameObject go in Player.Objects())
            {
                // Children are reached through Write's recursion, so starting only at roots writes
                // each object once, under its parent.
                if (go.transform.parent == null)
                {
                    Write(go, 0, screen);
                }
            }
            screen.Append(Extras.Overlays());
            // TrimEnd drops the newline that the last written line leaves behind, so a screen with
            // nothing shown gives an empty string.
            return screen.ToString().TrimEnd();
        }

        private static void Write(GameObject go, int depth, StringBuilder screen)
        {
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            // Returning here also skips the children, so a hidden object or a fully transparent
            // group hides its whole subtree. Checking activeSelf is enough because an inactive
            // ancestor has already returned.
            if (!go.activeSelf || (group != null && group.alpha <= 0f))
            {
                return;
            }
            // Example: an empty holder at depth 0 with a child text "Play" gets a line of its own,
            // then the child's line indented by two spaces. With no child text, neither line
            // appears.
            StringBuilder children = new StringBuilder();
            foreach (Transform child in go.transform)
            {
                Write(child.gameObject, depth + 1, children);
            }
            string shown = Shown(go, group);
            if (shown.Length > 0 || children.Length > 0)
            {
                screen.Append(' ', depth * 2).Append(go.name).Append(Placed(go)).Append(shown).Append(Scaled(go)).AppendLine().Append(children);
            }
        }

        // What the object itself shows: its text, image, value, state, or its group's alpha when see-through.
        private static string Shown(GameObject go, CanvasGroup group)
        {
            StringBuilder shown = new StringBuilder();
            if (go.GetComponent<Pressable>() is Pressable button)
            {
                shown.Append(button.enabled ? " [button]" : " [button, disabled]");
                if (button is Prirevio.UIUtilities.Selectable selectable)
                {
                    shown.Append(selectable.isOn ? " on" : " off");
                }
            }
            if (go.GetComponent<TMP_Text>() is TMP_Text text && text.enabled && text.text.Length > 0 && text.color.a > 0f)
            {
                shown.Append(" \"").Append(text.text).Append('"');
            }
            if (go.GetComponent<Image>() is Image image && image.enabled && image.color.a > 0f)
            {
                shown.Append(" <").Append(image.overrideSprite != null ? image.overrideSprite.name : "image").Append('>');
                if (image.color.a < 1f)
                {
                    shown.Append(" alpha ").Append(Number(image.color.a));
                }
                // Tint is reported whenever any channel is below 1: white gives nothing, while
                // pure red, (1, 0, 0), gives tint #FF0000.
                if (image.color.r < 1f || image.color.g < 1f || image.color.b < 1f)
                {
                    shown.Append(" tint #").Append(ColorUtility.ToHtmlStringRGB(image.color));
                }
            }
            if (go.GetComponent<TMP_InputField>() is TMP_InputField input)
            {
                shown.Append(" input \"").Append(input.text).Append('"').Append(input.interactable ? "" : " (locked)");
            }
            if (go.GetComponent<Slider>() is Slider slider)
            {
                shown.Append(" slider ").Append(Number(slider.value));
            }
            // Alpha zero never reaches here, since Write already skipped that object.
            if (group != null && group.alpha < 1f)
            {
                shown.Append(" alpha ").Append(Number(group.alpha));
            }
            shown.Append(Painting.Shown(go));
            shown.Append(Extras.Shown(go));
            shown.Append(ScenarioScene.Shown(go));
            return shown.ToString();
        }

        // Where a placed UI element sits (map nodes and markers), and a canvas's drawing order.
        private static string Placed(GameObject go)
        {
            if (go.GetComponent<Canvas>() is Canvas canvas)
            {
                return " (canvas order " + canvas.sortingOrder + ")";
            }
            if (go.GetComponent<RectTransform>() is RectTransform rect && rect.anchoredPosition != Vector2.zero)
            {
                // Example: an anchored position of (12.5, -3) reads " @(12.5, -3)". A canvas
                // reports its order instead of any position.
                return " @(" + Number(rect.anchoredPosition.x) + ", " + Number(rect.anchoredPosition.y) + ")";
            }
            return "";
        }

        // A scale away from 1 (a hovered node's pulse, a panel's scale animation).
        private static string Scaled(GameObject go)
        {
            Vector3 scale = go.transform.localScale;
            // Only x is printed, so a non-uniform scale shows just its first axis. Unity's Vector3
            // equality tolerates tiny float differences.
            return scale == Vector3.one ? "" : " scale " + Number(scale.x);
        }

        /// <summary>
        /// At most two decimals, trailing zeros dropped and always a dot: 0.333 gives "0.33" and 1
        /// gives "1".
        /// </summary>
        private static string Number(float value) => value.ToString("0.##", CultureInfo.InvariantCulture);
    }
}
