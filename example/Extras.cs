using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using CyreFen;
using Prirevio.UIUtilities;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    // The debug switches, camera framing, sound hooks and small behaviours that sit beside the scenes' main objects.
    internal static class Extras
    {
        private static readonly string[] s_SettingsFlags = { "showFPS", "showVersion", "showUserDisplay", "showInGameConsole", "showSkipVOButton", "printSaveDataAfterLoading" };

        // CYREFEN_DEBUG lists the debug flags that are on, comma-separated: GameSettings' flags above, "framing" for
        // the camera components' overlays and "brushSound" for the brush sound's. Unset: version and user display; "none": all off.
        internal static bool Flag(string name)
        {
            string flags = Environment.GetEnvironmentVariable("CYREFEN_DEBUG") ?? "showVersion,showUserDisplay";
            return Array.Exists(flags.Split(',', StringSplitOptions.TrimEntries), flag => flag.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        // Sets GameSettings' debug flags from CYREFEN_DEBUG (at every start, the asset being made once per process).
        internal static void DebugFlags(GameSettings settings)
        {
            foreach (string flag in s_SettingsFlags)
            {
                Set(settings, flag, Flag(flag));
            }
        }

        // The common scene's cameras (framed to 16:9), the UI canvas's scaler, the settings panel's gear and save sound.
        internal static void Common(Transform ui)
        {
            GameObject main = new GameObject("Main Camera");
            main.tag = "MainCamera";
            main.AddComponent<Camera>();
            Set(main.AddComponent<AspectRatioEnforcer>(), "showDebugInfo", Flag("framing"));
            Set(main.AddComponent<DynamicCameraFOV>(), "showDebug", Flag("framing"));
            Painting.AddCameraManager(main.GetComponent<Camera>());
            GameObject background = new GameObject("Background Camera");
            background.AddComponent<Camera>();
            Set(background.AddComponent<AspectRatioEnforcer>(), "showDebugInfo", Flag("framing"));
            background.AddComponent<LetterboxCamera>();

            Transform canvas = Child(ui, "UICanvas");
            canvas.gameObject.AddComponent<CanvasScaler>();
            canvas.gameObject.AddComponent<AspectRatioCanvasScaler>();

            Transform settings = Child(canvas, "SettingsPanel");
            RotateOverTime gear = Image("SettingsGear", settings).gameObject.AddComponent<RotateOverTime>();
            Set(gear, "rotationAxis", new Vector3(0f, 0f, 1f));
            Set(gear, "rotationSpeed", -45f);
            PlaySFX confirm = Child(settings, "SaveButton").gameObject.AddComponent<PlaySFX>();
            Set(confirm, "m_SFXEvent", Wwise.Event("Play_UI_Confirm"));
            Persistent.Bind(confirm.GetComponent<Pressable>().ReleaseEvent, _ => confirm.Play());
        }

        // The in-game console's log area, and the user display kept within 600 wide however long its text.
        internal static void DebugDisplays(Transform canvas)
        {
            Text("ConsoleLog", Child(canvas, "InGameConsole"), "Console");
            RectTransform user = (RectTransform)Child(canvas, "UserDisplay");
            Vector2 centre = new Vector2(0.5f, 0.5f);
            Player.SetLayout(user, centre, centre, centre, new Vector2(900f, 40f));
            ContentSizeFitterLimiter limiter = user.gameObject.AddComponent<ContentSizeFitterLimiter>();
            Set(limiter, "m_RectTransform", user);
            Set(limiter, "m_MinSize", new Vector2(200f, 0f));
            Set(limiter, "m_MaxSize", new Vector2(600f, 0f));
        }

        // The intro's title fading in, a swinging lantern that chimes when pressed, a bobbing hint, a pulsing start
        // button, a hint shown after a while, and buttons to the map and to the website.
        internal static void Splash(Transform intro)
        {
            TextMeshProUGUI title = Text("IntroTitle", intro, "CyreFen");
            FadeInOnEnable fade = title.gameObject.AddComponent<FadeInOnEnable>();
            Set(fade, "m_CanvasGroup", title.gameObject.AddComponent<CanvasGroup>());
            Set(fade, "m_FadeInDelay", 0.5f);

            Image lantern = Image("Lantern", intro);
            lantern.GetComponent<RectTransform>().anchoredPosition = new Vector2(-600f, 300f);
            YoyoRotationOverTime swing = lantern.gameObject.AddComponent<YoyoRotationOverTime>();
            Set(swing, "axis", new Vector3(0f, 0f, 1f));
            Set(swing, "amount", 8f);
            Set(swing, "duration", 1.5f);
            PlayRandomSFX chime = lantern.gameObject.AddComponent<PlayRandomSFX>();
            Set(chime, "m_SFXEvents", new List<AK.Wwise.Event> { Wwise.Event("Play_Chime_Low"), Wwise.Event("Play_Chime_Mid"), Wwise.Event("Play_Chime_High") });
            Set(lantern.gameObject.AddComponent<OnMouseDown>(), "m_OnPointerDownEvent", Reaction(chime.Play));

            Image hint = Image("StartHint", intro);
            hint.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -160f);
            YoyoPositionOverTime bob = hint.gameObject.AddComponent<YoyoPositionOverTime>();
            Set(bob, "amount", 10f);
            Set(bob, "duration", 0.8f);
            PulseOverTime pulse = Child(intro, "StartButton").gameObject.AddComponent<PulseOverTime>();
            Set(pulse, "amount", 1.1f);

            GameObject idle = Text("IdleHint", intro, "Press the stone to begin your walk").gameObject;
            idle.SetActive(false);
            OnTimerFinished timer = intro.gameObject.AddComponent<OnTimerFinished>();
            Set(timer, "m_Time", 5f);
            Set(timer, "m_StartOnEnable", true);
            Set(timer, "m_OnTimerFinished", Reaction(() => idle.SetActive(true)));

            Pressable map = Button("MapButton", intro, null);
            OpenWorldMap openMap = map.gameObject.AddComponent<OpenWorldMap>();
            Persistent.Bind(map.ReleaseEvent, _ => openMap.OnClick());
            Pressable site = Button("WebsiteButton", intro, null);
            OpenURL openUrl = site.gameObject.AddComponent<OpenURL>();
            Set(openUrl, "url", "https://cyrefen.example/about");
            Persistent.Bind(site.ReleaseEvent, _ => openUrl.Open());
        }

        // What look adds for these parts: a turn away from rest, a camera's viewport and field of view, a canvas
        // scaler's match, a self-sized element's size.
        internal static string Shown(GameObject go)
        {
            StringBuilder shown = new StringBuilder();
            if (go.transform.localRotation != Quaternion.identity)
            {
                Vector3 euler = go.transform.localEulerAngles;
                shown.Append(" turned (").Append(Angle(euler.x)).Append(", ").Append(Angle(euler.y)).Append(", ").Append(Angle(euler.z)).Append(')');
            }
            if (go.GetComponent<Camera>() is Camera camera && camera.enabled)
            {
                Rect rect = camera.rect;
                shown.Append(" camera viewport (").Append(Number(rect.x)).Append(", ").Append(Number(rect.y)).Append(", ").Append(Number(rect.width))
                    .Append(", ").Append(Number(rect.height)).Append(") fov ").Append(Number(camera.fieldOfView)).Append(" depth ").Append(Number(camera.depth));
            }
            if (go.GetComponent<CanvasScaler>() is CanvasScaler scaler)
            {
                shown.Append(" match ").Append(Number(scaler.matchWidthOrHeight));
            }
            if (go.GetComponent<ILayoutSelfController>() != null && go.transform is RectTransform sized)
            {
                shown.Append(" size ").Append(Number(sized.rect.width)).Append('x').Append(Number(sized.rect.height));
            }
            return shown.ToString();
        }

        // The IMGUI overlays drawn in the last frame, on one line.
        internal static string Overlays()
        {
            List<string> texts = new List<string>(Services.GuiTexts).ConvertAll(text => text.Replace("\n", " | "));
            return texts.Count == 0 ? "" : "IMGUI \"" + string.Join(" | ", texts) + "\"\n";
        }

        private static string Angle(float degrees) => Number(degrees > 180f ? degrees - 360f : degrees);

        private static string Number(float value) => (MathF.Round(value, 2) + 0f).ToString("0.##", CultureInfo.InvariantCulture);

        private static UnityEvent Reaction(Action reaction)
        {
            UnityEvent unityEvent = new UnityEvent();
            Persistent.Bind(unityEvent, reaction);
            return unityEvent;
        }

        // The first object of that name under root, searched depth first (scenes being built have no live objects to find).
        private static Transform Child(Transform root, string name)
        {
            foreach (Transform child in root)
            {
                Transform found = child.name == name ? child : Child(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
