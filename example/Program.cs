/*
 * Drives the Unity player from typed text commands. Main calls Host.Start, which resets the
 * player, registers a builder for each scene by name, loads the splash scene and runs one second.
 * Main then feeds each console line to Host.Run until a quit is asked for or input ends. Run
 * splits a line into a verb and the rest, lifts a held brush unless the verb is paint, wait or
 * look, acts, and advances one frame. Pointer verbs first check whether a higher full-screen panel
 * covers the target.
 */
using System;
using System.Globalization;
using CyreFen;
using PaintCore;
using StandIn;
using TMPro;
using UnityEngine;

namespace Example
{
    // The Unity player's part: sets up the assets and scenes, loads the splash scene and runs the player loop,
    // one typed command at a time.
    public static class Host
    {
        /// <summary>
        /// Printed in full after any unknown verb.
        /// </summary>
        public const string Commands = "click NAME, hover NAME, leave NAME, type NAME TEXT, slide NAME VALUE, key KEYCODE, paint X Y Z, paint up, focus on|off, wait SECONDS, look, quit";

        public static bool HasQuit => Player.QuitRequested;

        // Starts the player afresh (settings come from the environment) and runs its first second.
        public static void Start()
        {
            // Reset comes first, before any scene is registered below.
            Player.Reset();
            Services.Version = "1.0.0";
            GameAssets.Register();
            GameSettings settings = GameAssets.Settings;
            Extras.DebugFlags(settings);
            Player.RegisterScene(settings.SplashScreenSceneData.SceneName, SplashScene.Build);
            Player.RegisterScene(settings.CommonSceneName, CommonScene.Build);
            foreach (ScenarioData scenario in settings.AllScenarios)
            {
                // The foreach variable is fresh on each pass, so each lambda builds its own
                // scenario rather than the last one.
                Player.RegisterScene(scenario.SceneData.SceneName, () => ScenarioScene.Build(scenario));
            }
            Player.RegisterScene(settings.EndGameScene.SceneName, EndScene.Build);
            Player.LoadFirstScene(settings.SplashScreenSceneData.SceneName);
            Player.RunFor(1f);
        }

        // Runs one command and then one frame; gives back what the command prints.
        public static string Run(string command)
        {
            // The line splits into at most two parts, at the first space: "type Name  hello world"
            // gives the verb type and the rest "Name  hello world", which is then trimmed at its
            // ends only.
            string[] words = command.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                // A blank line does nothing, not even a frame.
                return "";
            }
            string rest = words.Length > 1 ? words[1].Trim() : "";
            string output = "";
            // Any other action lifts a held brush first (a click or a key needs the mouse up).
            if (Array.IndexOf(new[] { "paint", "wait", "look" }, words[0].ToLowerInvariant()) < 0)
            {
                StandIn.Paint.Lift();
            }
            // The verb is matched ignoring case. The rest keeps its case and is passed on as
            // typed.
            switch (words[0].ToLowerInvariant())
            {
                case "click":
                    output = On(rest, Pointer.Click);
                    break;
                case "hover":
                    output = On(rest, Pointer.Enter);
                    break;
                case "leave":
                    output = On(rest, Pointer.Exit);
                    break;
                case "type":
                    output = Type(rest);
                    break;
                case "slide":
                    output = Slide(rest);
                    break;
                case "key":
                    // Key names parse ignoring case, so "space" gives KeyCode.Space.
                    if (Enum.TryParse(rest, true, out KeyCode key))
                    {
                        StandIn.Input.KeyDown(key);
                    }
                    else
                    {
                        output = "no key named " + rest;
                    }
                    break;
                case "paint":
                    output = Paint(rest);
                    break;
                case "focus":
                    // Only the exact lowercase words on and off are accepted.
                    if (rest == "on" || rest == "off")
                    {
                        Player.Focus(rest == "on");
                    }
                    else
                    {
                        output = "focus takes on or off";
                    }
                    break;
                case "wait":
                    // Invariant culture, so the decimal separator is always a dot, as in 1.5.
                    if (float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                    {
                        Player.RunFor(seconds);
                    }
                    else
                    {
                        output = "wait takes seconds, e.g. wait 1.5";
                    }
                    break;
                case "look":
                    output = Look();
                    break;
                case "quit":
                    Player.Quit();
                    // Quit returns before the frame below runs.
                    return "";
                default:
                    // An unknown verb runs no frame, though a held brush has already been lifted
                    // above.
                    return "unknown command; the commands are: " + Commands;
            }
            // Every other command is followed by exactly one frame, including one that only
            // printed an error.
            Player.Frame();
            return output;
        }

        public static string Look() => Example.Look.Screen();

        private static string On(string name, Action<GameObject> pointer)
        {
            GameObject target = Player.Find(name);
            if (target == null)
            {
                return "no active object named " + name;
            }
            // A covered target gets a message and no pointer event.
            FullScreenUIPanel cover = Cover(target);
            if (cover != null)
            {
                return name + " is covered by " + cover.name;
            }
            pointer(target);
            return "";
        }

        // As Unity's graphic raycaster decides, the topmost canvas under the pointer takes the event: the active
        // full-screen panel that blocks raycasts on the highest canvas above the target's (any canvas, for a world object).
        private static FullScreenUIPanel Cover(GameObject target)
        {
            FullScreenUIPanel cover = null;
            foreach (FullScreenUIPanel panel in UnityEngine.Object.FindObjectsByType<FullScreenUIPanel>(FindObjectsSortMode.None))
            {
                // A panel counts as blocking when no CanvasGroup is found above it, because null
                // != false holds. A panel replaces the current cover only with a strictly higher
                // order. With the target on canvas 10 and panels on canvases 15 and 20, the panel
                // on 20 wins in either order.
                if (panel.gameObject.activeInHierarchy && panel.GetComponentInParent<CanvasGroup>()?.blocksRaycasts != false && SortingOrder(panel.gameObject) > SortingOrder(cover != null ? cover.gameObject : target))
                {
                    cover = panel;
                }
            }
            return cover;
        }

        /// <summary>
        /// An object with no canvas above it sorts at int.MinValue. So any panel on a canvas
        /// outranks a world object, and a panel without a canvas never covers anything.
        /// </summary>
        private static int SortingOrder(GameObject go) => go.transform.GetComponentInParent<Canvas>()?.sortingOrder ?? int.MinValue;

        // Drags a slider to a value, as the player's pointer would: its On Value Changed runs.
        private static string Slide(string rest)
        {
            string[] parts = rest.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            // Null when no name is given, nothing is found, or the object has no Slider.
            UnityEngine.UI.Slider slider = parts.Length > 0 ? Player.Find(parts[0])?.GetComponent<UnityEngine.UI.Slider>() : null;
            if (slider == null)
            {
                return "no active slider named " + (parts.Length > 0 ? parts[0] : "");
            }
            if (parts.Length < 2 || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
            {
                return "slide takes a value, e.g. slide MusicVolume 0.5";
            }
            // Unity's Slider clamps the value into its range, so 2 on a 0 to 1 slider lands at 1.
            slider.value = value;
            return "";
        }

        private static string Type(string rest)
        {
            // Without RemoveEmptyEntries, the text after the first space is kept as is, inner
            // spaces included. A name alone sets the field empty.
            string[] parts = rest.Split(' ', 2);
            TMP_InputField field = Player.Find(parts[0])?.GetComponent<TMP_InputField>();
            if (field == null)
            {
                return "no active input field named " + parts[0];
            }
            field.text = parts.Length > 1 ? parts[1] : "";
            return "";
        }

        // A stroke from the mouse pointer (the object holding Paint in 3D's CwPointerMouse) at a world position; the mouse
        // stays held (a drag) through later paint, wait and look commands; "paint up" or any other command lifts it.
        private static string Paint(string rest)
        {
            if (rest == "up")
            {
                StandIn.Paint.Lift();
                return "";
            }
            // A word that doesn't parse becomes NaN, so one check rejects it: "paint 0 1 x" gives
            // [0, 1, NaN] and the usage message. A count other than three gets the same message.
            float[] xyz = Array.ConvertAll(rest.Split(' ', StringSplitOptions.RemoveEmptyEntries),
                word => float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : float.NaN);
            if (xyz.Length != 3 || Array.Exists(xyz, float.IsNaN))
            {
                return "paint takes a world position, e.g. paint 0 1 0.5";
            }
            // The first mouse pointer found is used. A scene without painting objects has none.
            CwPointerMouse pointer = UnityEngine.Object.FindFirstObjectByType<CwPointerMouse>();
            if (pointer == null)
            {
                return "nothing to paint with here";
            }
            return StandIn.Paint.Stroke(pointer.gameObject, new Vector3(xyz[0], xyz[1], xyz[2])) ? "" : "the mouse pointer is off (the input coordinator has not switched to the mouse yet): nothing painted";
        }
    }

    public static class Program
    {
        public static void Main()
        {
            Host.Start();
            string line;
            while (!Host.HasQuit && (line = Console.ReadLine()) != null)
            {
                // Echoing only redirected input puts each command beside its output in a
                // transcript, while typed lines are already on screen.
                if (Console.IsInputRedirected && line.Trim().Length > 0)
                {
                    Console.WriteLine("> " + line);
                }
                string output = Host.Run(line);
                if (output.Length > 0)
                {
                    Console.WriteLine(output);
                }
            }
            if (!Host.HasQuit)
            {
                // When input ends without quit, the quit is run here so the player still quits.
                Host.Run("quit");
            }
        }
    }
}
