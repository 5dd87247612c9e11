using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using CyreFen;
using Example;

namespace Tests.WorldMap
{
    // The start's fixture plus what a returning player brings: a save with scenario states, and the screen read by object.
    public abstract class WorldMapFixture : StartFixture
    {
        protected static ScenarioData StillWater => GameSettings.Instance.AllScenarios[0];
        protected static ScenarioData StoneGarden => GameSettings.Instance.AllScenarios[1];
        protected static ScenarioData LotusCircle => GameSettings.Instance.AllScenarios[2];
        protected static ScenarioData CloudTerrace => GameSettings.Instance.AllScenarios[3];

        // Writes the given values into the save file (a scenario as "Status" or "Status+SECONDS" for its unlock time)
        // and starts the game again on it.
        protected void Returning(params (string key, object value)[] values)
        {
            JsonNode root = JsonNode.Parse(File.ReadAllText(SaveFile));
            foreach ((string key, object value) in values)
            {
                if (value is string status)
                {
                    string[] parts = status.Split('+');
                    root[key]["value"]["status"] = parts[0];
                    if (parts.Length > 1)
                    {
                        root[key]["value"]["set_to_unlocks_next_time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + long.Parse(parts[1]);
                    }
                }
                else
                {
                    root[key]["value"] = JsonValue.Create((int)value);
                }
            }
            File.WriteAllText(SaveFile, root.ToJsonString());
            Host.Start();
        }

        // The lines of an object and everything under it on the screen.
        protected static string Shown(string name)
        {
            string[] lines = Host.Look().Split('\n');
            int at = Array.FindIndex(lines, line => line.TrimStart() == name || line.TrimStart().StartsWith(name + " "));
            if (at < 0)
            {
                return "";
            }
            int indent = lines[at].Length - lines[at].TrimStart().Length;
            return string.Join("\n", lines.Skip(at).TakeWhile((line, i) => i == 0 || line.Length - line.TrimStart().Length > indent));
        }
    }
}
