/*
 * Gives online tests a JSON database file in the test directory, reached through the Database
 * property. Each read parses the file afresh and each write serialises the whole tree back, so
 * helpers read, edit and then assign back. AddPlayer and Record build group membership and user
 * records, and SignUp and SignUpAndRestart drive the sign-up panel through host commands.
 */
using System.IO;
using System.Text.Json.Nodes;
using Example;
using StandIn;
using Xunit;

namespace Tests.Online
{
    // The start on a database file that holds the group "123456" (the tests add members and players by editing it).
    public abstract class OnlineFixture : StartFixture
    {
        protected const string Code = "123456";

        protected OnlineFixture()
        {
            // Each test starts with a database that holds only this group and its name, with no
            // users and no player list.
            Database = JsonNode.Parse("{\"groups\":{\"" + Code + "\":{\"groupName\":\"Tea Circle\"}}}");
        }

        protected string DatabaseFile => Path.Combine(Dir, "database.json");

        protected JsonNode Database
        {
            // Edits to the returned node reach the file only when it is assigned back, as
            // AddPlayer does last.
            get => JsonNode.Parse(File.ReadAllText(DatabaseFile));
            set => File.WriteAllText(DatabaseFile, value.ToJsonString());
        }

        protected static string Me => Game.ActiveSaveGame.PlayerId;

        protected static string Text(string name) => Player.Find(name).GetComponent<TMPro.TMP_Text>().text;

        // Adds a player record (null: none) and lists the player in a group.
        protected void AddPlayer(string id, string record, string group = Code)
        {
            JsonNode db = Database;
            // Creates the group and its playerIds object when they are missing, so a player can be
            // listed in a group the file did not hold yet.
            db["groups"][group] ??= new JsonObject();
            db["groups"][group]["playerIds"] ??= new JsonObject();
            db["groups"][group]["playerIds"][id] = true;
            if (record != null)
            {
                db["users"] ??= new JsonObject();
                db["users"][id] = JsonNode.Parse(record);
            }
            Database = db;
        }

        /// <summary>
        /// Builds the JSON by hand so that a null name or group becomes JSON null. For example,
        /// Record("X") gives playerName X, groupId 123456, lastTimePlayed 1, lastScenarioId 0 and
        /// stoneImgId 1.
        /// </summary>
        protected static string Record(string name, int lastScenario = 0, int stone = 1, string group = Code, long time = 1) =>
            "{\"playerName\":" + (name == null ? "null" : "\"" + name + "\"") + ",\"groupId\":" + (group == null ? "null" : "\"" + group + "\"")
            + ",\"lastTimePlayed\":" + time + ",\"lastScenarioId\":" + lastScenario + ",\"stoneImgId\":" + stone + "}";

        protected static void SignUp(string name, string code)
        {
            Host.Run("type PlayerNameInput " + name);
            Host.Run("type FellowshipCodeInput " + code);
            Host.Run("click SignUpButton");
            Host.Run("wait 0.5");
        }

        // Signs up as Mira, quits and starts the second run.
        protected static void SignUpAndRestart()
        {
            Host.Run("click OnlineButton");
            SignUp("Mira", Code);
            Assert.True(Game.IsGameStarted);
            // After quit, Host.Start begins a new run that starts from the save the sign-up wrote.
            Host.Run("quit");
            Host.Start();
        }
    }
}
