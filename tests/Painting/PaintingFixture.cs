using CyreFen;
using Example;
using PaintCore;
using PaintIn3D;
using UnityEngine;

namespace Tests.Painting
{
    // The start, then offline play into a scenario (0 free painting, 1 stencil with rain, 2 guided mandala) through
    // the intro or the world map, as a player would.
    public abstract class PaintingFixture : StartFixture
    {
        // A point on the paint surface (ahead of and below the main camera), and one beside it.
        protected static readonly Vector3 OnSurface = new Vector3(0f, -0.5f, 2f);
        protected static readonly Vector3 Beside = new Vector3(0.3f, -0.5f, 2.2f);

        protected static ScenarioManager Scenario => ScenarioManager.Instance;

        protected static T Find<T>() where T : Object => Object.FindFirstObjectByType<T>();

        protected static CwPaintDecal BrushPainter => Find<PaintInputCoordinator>().GetComponent<CwPaintDecal>();

        protected static CwPaintableMeshTexture Surface => Find<CwPaintableMeshTexture>();

        protected static void Paint(Vector3 p) => Host.Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "paint {0} {1} {2}", p.x, p.y, p.z));

        // The scenario's scene loaded and the loading panel clicked away (the arriving timeline starts).
        protected static void Enter(int index)
        {
            Login();
            if (index == 0)
            {
                Host.Run("click StartButton");
            }
            else
            {
                ScenarioData scenario = GameSettings.Instance.AllScenarios[index];
                First.UpdateState(ScenarioData.State.Completed);
                scenario.UpdateState(ScenarioData.State.Unlocked);
                Host.Run("click StartButton");
                Host.Run("wait 1.5");
                Host.Run("click " + scenario.ScenarioName.Replace(" ", "") + "Node");
                Host.Run("click StartScenarioButton");
            }
            Host.Run("wait 3");
            Host.Run("click LoadingContinueButton");
        }

        // Through arriving and the opening ritual's bell to the brush tutorial (in-game timeline at 4.5 s), then the
        // brush picked up (the timeline jumps to 5 s, where painting begins).
        protected static void HoldBrush(int index, string brush = "RoundBrush(Clone)")
        {
            Enter(index);
            Host.Run("wait 12");
            Host.Run("click Bell");
            Host.Run("wait 3");
            Host.Run("click " + brush);
        }

        // The mouse held long enough (1 s) for the input coordinator to switch to it.
        protected static void MouseDown(Vector3 at)
        {
            Paint(at);
            Host.Run("wait 1");
        }
    }
}
