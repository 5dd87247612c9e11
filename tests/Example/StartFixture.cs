/*
 * Setup and helpers shared by the example's tests: the constructor points the environment at a
 * temporary folder and starts the host, Dispose undoes it, and the static helpers drive the host
 * through text commands such as click and wait. ToWorldMap builds on Login, and Printed swaps
 * Console.Out around a single command.
 */
using System;
using System.IO;
using CyreFen;
using Example;
using StandIn;
using Xunit;

namespace Tests
{
    // Each test starts the example afresh on its own persistent-data folder and database file.
    public abstract class StartFixture : IDisposable
    {
        protected readonly string Dir = Path.Combine(Path.GetTempPath(), "cyrefen-" + Guid.NewGuid().ToString("N"));

        protected StartFixture()
        {
            // Set before Host.Start, so the started game writes its save and database under Dir.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Dir);
            Environment.SetEnvironmentVariable("FIREBASE_DATABASE_FILE", Path.Combine(Dir, "database.json"));
            Host.Start();
        }

        public void Dispose()
        {
            // Any exception the player recorded during the test fails it here.
            Assert.Empty(Player.Exceptions);
            Player.Reset();
            Directory.Delete(Dir, true);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
            Environment.SetEnvironmentVariable("FIREBASE_DATABASE_FILE", null);
        }

        protected string SaveFile => Path.Combine(Dir, "Settings", "UserSaveGame.json");

        protected static GameManager Game => GameManager.Instance;

        protected static UIManager UI => GameManager.Instance.UIManager;

        protected static ScenarioData First => GameSettings.Instance.AllScenarios[0];

        protected static void Login()
        {
            Host.Run("click OfflineButton");
            Host.Run("wait 1");
        }

        protected static void ToWorldMap()
        {
            Login();
            // Marking the first scenario completed makes the start button open the world map
            // instead of loading that scenario.
            First.UpdateState(ScenarioData.State.Completed);
            Host.Run("click StartButton");
            Host.Run("wait 1.5");
        }

        // What the game prints (logs, sound engine calls) while the command runs.
        protected static string Printed(string command)
        {
            // Console.Out is put back in the finally block, so a command that throws does not
            // leave later output captured.
            TextWriter console = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                Host.Run(command);
            }
            finally
            {
                Console.SetOut(console);
            }
            return printed.ToString();
        }
    }
}
