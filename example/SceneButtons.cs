using CyreFen;
using Prirevio.UIUtilities;
using StandIn;
using UnityEngine;
using static Example.Build;

namespace Example
{
    // The debug canvas's scene buttons: a SceneLoader and a SceneUnloader for one scene, as a developer puts them on
    // buttons to jump into a scenario and out again.
    internal static class SceneButtons
    {
        internal static void Build(Transform canvas, SceneData scene)
        {
            Transform group = Ui("SceneButtons", canvas);
            SceneLoader loader = Button("LoadSceneButton", group, null).gameObject.AddComponent<SceneLoader>();
            Set(loader, "m_SceneData", scene);
            Persistent.Bind(loader.GetComponent<Pressable>().ReleaseEvent, _ => loader.LoadScene());
            SceneUnloader unloader = Button("UnloadSceneButton", group, null).gameObject.AddComponent<SceneUnloader>();
            Set(unloader, "m_SceneData", scene);
            Persistent.Bind(unloader.GetComponent<Pressable>().ReleaseEvent, _ => unloader.UnloadScene());
        }
    }
}
