using CyreFen;
using UnityEngine;

namespace Example
{
    // A scenario's scene. For now only its SceneRoot; the scenario itself (ScenarioManager, brushes, painting) comes later.
    internal static class ScenarioScene
    {
        internal static void Build(ScenarioData scenario)
        {
            new GameObject("SceneRoot").AddComponent<SceneRoot>();
        }
    }
}
