using System.Collections.Generic;
using CyreFen;
using StandIn;
using UnityEngine;
using UnityEngine.Timeline;
using static Example.Build;

namespace Example
{
    // The project's assets, as Resources.Load finds them. Made once per process: GameSettings.Instance keeps the
    // first one it loads, so later starts register the same assets (their saved state is loaded from the save).
    internal static class GameAssets
    {
        private static GameSettings s_Settings;

        internal static GameSettings Settings => s_Settings ??= CreateSettings();

        // The check point signal of every timeline (TimelineManager jumps between markers carrying it).
        internal static SignalAsset CheckPoint { get; } = Timelines.Signal("CheckPoint");

        internal static void Register()
        {
            StandIn.Assets.Register("GameSettings", Settings);
            StandIn.Assets.Register("UserSaveGame", Asset<UserSaveGame>("UserSaveGame"));
            ScenarioScene.MakeBrushPrefabs(Settings);
        }

        private static GameSettings CreateSettings()
        {
            SceneData splash = Scene("SplashScene", false, false, false);
            SceneData common = Scene("CommonScene", true, false, false);
            SceneData end = Scene("EndGameScene", false, true, false, common);

            List<BrushData> brushes = new List<BrushData> { Brush("round", "Round brush", 0.05f), Brush("flat", "Flat brush", 0.1f) };
            BrushData[] allowed = brushes.ToArray();

            GameModeSettings free = Asset<FreePaintingGameModeSettings>("FreePainting");
            GameModeSettings stencil = Asset<StencilPaintingGameModeSettings>("StencilPainting",
                ("m_Stencils", new List<StencilData> { Asset<StencilData>("LeafStencil", ("m_Texture", StandIn.Assets.CreateTexture("leaf_stencil", 64, 64))) }));
            GameModeSettings mandala = Asset<GuidedMandalaGameModeSettings>("GuidedMandala",
                ("m_Mandalas", new List<MandalaData> { Asset<MandalaData>("LotusMandala", ("m_DecalMaterial", StandIn.Assets.CreateMaterial("lotus_mandala", StandIn.Assets.CreateTexture("lotus_mandala", 64, 64)))) }));

            ScenarioData stillWater = Scenario(0, "Still Water", "A pond at dawn.", free, allowed, common, false);
            ScenarioData stoneGarden = Scenario(1, "Stone Garden", "Raked sand and a leaf to trace.", stencil, allowed, common, true);
            ScenarioData lotusCircle = Scenario(2, "Lotus Circle", "A mandala on the temple floor.", mandala, allowed, common, false);
            ScenarioData cloudTerrace = Scenario(3, "Cloud Terrace", "Tea above the clouds.", free, allowed, common, false);
            // Still Water is the hub where the paths meet: the popup gives it no progress dots and skips it when counting.
            Set(stillWater, "isHubScenario", true);
            List<ScenarioData> scenarios = new List<ScenarioData> { stillWater, stoneGarden, lotusCircle, cloudTerrace };

            List<PathData> paths = new List<PathData>
            {
                Path(0, "Mountain Path", "Up along the stream.", stillWater, stoneGarden, cloudTerrace),
                Path(1, "Forest Path", "Under the old cedars.", stillWater, lotusCircle)
            };
            foreach (ScenarioData scenario in scenarios)
            {
                bool lastOnPath = paths.Exists(p => p.ScenariosInOrder[p.ScenariosInOrder.Count - 1] == scenario);
                Set(scenario, "worldMapTimeLine", ScenarioTimelines.WorldMap(((Object)scenario).name, lastOnPath));
            }

            List<SceneData> scenarioScenes = scenarios.ConvertAll(s => s.SceneData);
            List<SceneData> allScenes = new List<SceneData> { splash, common };
            allScenes.AddRange(scenarioScenes);
            allScenes.Add(end);

            List<Sprite> stones = new List<Sprite>();
            for (int i = 0; i < 3; i++)
            {
                stones.Add(Sprite("stone_" + i, 8));
            }

            return Asset<GameSettings>("GameSettings",
                ("allSceneData", allScenes),
                ("scenarioSceneData", scenarioScenes),
                ("commonSceneData", common),
                ("splashScreenSceneData", splash),
                ("endGameSceneData", end),
                ("allScenarios", scenarios),
                ("allPaths", paths),
                ("themeMusicStartEvent", Wwise.Event("Play_Theme_Music")),
                ("themeMusicStopEvent", Wwise.Event("Stop_Theme_Music")),
                ("allBrushes", brushes),
                ("allStoneImages", stones),
                ("timeToUnlockNextScenario", new TimeUnit { Hours = 24 }),
                ("showVersion", true),
                ("showUserDisplay", true),
                ("holdBrushRotation", new Vector3(-60f, 0f, 0f)),
                ("pickBrushDuration", 0.5f));
        }

        private static SceneData Scene(string name, bool persistent, bool loadingScreen, bool clickToContinue, params SceneData[] required)
        {
            return Asset<SceneData>(name,
                ("m_SceneName", name),
                ("m_IsPersistent", persistent),
                ("m_RequiresLoadingScreen", loadingScreen),
                ("m_RequiresClickToContinueAfterLoading", clickToContinue),
                ("m_RequiredScenes", required));
        }

        private static ScenarioData Scenario(int id, string name, string tagLine, GameModeSettings mode, BrushData[] brushes, SceneData common, bool rain)
        {
            string key = name.Replace(" ", "");
            return Asset<ScenarioData>(key,
                ("scenarioID", id),
                ("scenarioName", name),
                ("tagLine", tagLine),
                ("tagLineLocked", "The way there is still hidden."),
                ("description", tagLine),
                ("sceneData", Scene("Scenario_" + key, false, true, true, common)),
                ("gameModeSettings", mode),
                ("allowedBrushes", brushes),
                ("hasRain", rain),
                ("showTutorial", id == 0),
                ("arrivingTimeLine", ScenarioTimelines.Arriving(key, name, tagLine)),
                ("inGameTimeLine", Painting.WithSignals(ScenarioTimelines.InGame(key))),
                ("leavingTimeLine", ScenarioTimelines.Leaving(key)),
                ("musicStartEvent", Wwise.Event("Play_Music_" + key)),
                ("musicStopEvent", Wwise.Event("Stop_Music_" + key)));
        }

        private static PathData Path(int id, string name, string description, params ScenarioData[] scenarios)
        {
            return Asset<PathData>(name.Replace(" ", ""),
                ("m_PathID", id),
                ("m_PathName", name),
                ("m_Description", description),
                ("m_Sigil", Sprite("sigil_" + name.Split(' ')[0].ToLowerInvariant(), 16)),
                ("m_ScenariosInOrder", new List<ScenarioData>(scenarios)));
        }

        private static BrushData Brush(string id, string name, float size)
        {
            BrushData.SFXData sfx = new BrushData.SFXData
            {
                startPaintingEvent = Wwise.Event("Play_Brush_Paint"),
                endPaintingEvent = Wwise.Event("Stop_Brush_Paint"),
                paintingVelocityRTPC = Wwise.RTPC("Brush_Velocity"),
                paintingAccelerationRTPC = Wwise.RTPC("Brush_Acceleration"),
                pickUpEvent = Wwise.Event("Play_Brush_PickUp"),
                putDownEvent = Wwise.Event("Play_Brush_PutDown"),
                appearEvent = Wwise.Event("Play_Brush_Appear"),
                disappearEvent = Wwise.Event("Play_Brush_Disappear")
            };
            return Asset<BrushData>(id + "_brush",
                ("id", id),
                ("name", name),
                ("owned", true),
                ("size", size),
                ("brushTexture", StandIn.Assets.CreateTexture(id + "_brush", 16, 16)),
                ("sfxData", sfx));
        }

        private static Sprite Sprite(string name, int size)
        {
            return StandIn.Assets.CreateSprite(name, StandIn.Assets.CreateTexture(name, size, size));
        }
    }
}
