using CyreFen;
using Prirevio.UIUtilities;
using StandIn;
using UnityEngine;
using static Example.Build;

namespace Example
{
    // The first scene: its SceneRoot loads the common scene; the intro panel's button opens the first scenario or the map.
    internal static class SplashScene
    {
        internal static void Build()
        {
            new GameObject("SceneRoot").AddComponent<SceneRoot>();
            Canvas canvas = Canvas("IntroCanvas", 0);
            IntroUIPanel intro = Panel<IntroUIPanel>("IntroPanel", canvas.transform, UIPanelAnimationType.Scale);
            Pressable start = Button("StartButton", intro.transform, null);
            OpenFirstScene openFirstScene = start.gameObject.AddComponent<OpenFirstScene>();
            Persistent.Bind(start.ReleaseEvent, _ => openFirstScene.OnClick());
            Extras.Splash(intro.transform);
        }
    }
}
