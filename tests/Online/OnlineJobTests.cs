/*
 * Plays online features from the start and checks both the database file and the save file that
 * each action writes. The tests cover sign-up, each refusal, a returning player who sees valid
 * group mates on world-map nodes, removal from the group, offline play with no connection, and
 * pushing the player's record. Outdate and AssertPushed work as a pair: the first overwrites the
 * user record with older values and time 5, and the second checks that a push replaced them.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using CyreFen;
using Example;
using StandIn;
using UnityEngine.UI;
using Xunit;

namespace Tests.Online
{
    // The jobs of "Online play", played from the start as a player would (play mode All, then the online button).
    public class OnlineJobTests : OnlineFixture
    {
        [Fact]
        public void SignUpWritesTheUserAndTheGroupEntrySavesNameGroupAndStoneAndStartsTheGame()
        {
            Host.Run("click OnlineButton");
            Assert.Contains("SignUpPanel", Host.Look());
            SignUp("Mira", Code);

            JsonNode db = Database;
            // The id from the save is listed in the group and has a user record with the chosen
            // name and group.
            Assert.True((bool)db["groups"][Code]["playerIds"][Me]);
            Assert.Equal("Mira", (string)db["users"][Me]["playerName"]);
            Assert.Equal(Code, (string)db["users"][Me]["groupId"]);
            JsonNode save = JsonNode.Parse(File.ReadAllText(SaveFile));
            Assert.Equal("Mira", (string)save["player_name"]["value"]);
            Assert.Equal(Me, (string)save["player_id"]["value"]);
            // The save holds the group code as a number, so the code reads back as the int 123456.
            Assert.Equal(123456, (int)save["group_id"]["value"]);
            // The stone is chosen among the configured images, so only its index range is checked.
            Assert.InRange((int)save["stone_img_id"]["value"], 0, GameSettings.Instance.AllStoneImages.Count - 1);
            Assert.True(Game.IsGameStarted);
            Assert.Equal(GameSettings.PlayMode.Online, Game.PlayMode);
            Assert.DoesNotContain("LoginPanel", Host.Look());
            Assert.Equal("Player: Mira, Player ID: " + Me + ", Group: 123456", Text("UserDisplay"));
        }

        [Fact]
        public void EachRefusalShowsItsTextAndFreesTheFields()
        {
            // Setup: one name is taken in the main group, and group 777 is filled to
            // MaxUsersPerGroup players without records.
            AddPlayer("ren", Record("Ren"));
            for (int i = 0; i < GameSettings.Instance.MaxUsersPerGroup; i++)
            {
                AddPlayer("member" + i, null, "777");
            }
            // This snapshot is compared at the end to show that no refusal wrote to the database.
            string before = File.ReadAllText(DatabaseFile);
            Host.Run("click OnlineButton");

            (string name, string code, string error)[] mistakes =
            {
                ("Mira", "999", "Fellowship code is not valid. Please try again."),
                ("Mira", "", "Fellowship code is not valid. Please try again."),
                ("Mira", "777", "Fellowship is full. Please try another one."),
                ("rEN", Code, "Username is already taken. Please try again."),
                ("", Code, "Username is already taken. Please try again.")
            };
            // Each attempt reuses the same panel. After a refusal, the fields keep the typed text
            // and the sign-up button is listed as a button again, ready for the next try; "rEN" is
            // refused as taken because it matches the existing name when case is ignored.
            foreach ((string name, string code, string error) in mistakes)
            {
                SignUp(name, code);
                Assert.Equal(error, Text("ErrorText"));
                string screen = Host.Look();
                Assert.Contains("PlayerNameInput input \"" + name + "\"\n", screen);
                Assert.Contains("FellowshipCodeInput input \"" + code + "\"\n", screen);
                Assert.Contains("SignUpButton [button]\n", screen);
            }
            Assert.False(Game.IsGameStarted);
            Assert.Equal(before, File.ReadAllText(DatabaseFile));
        }

        [Fact]
        public void AReturningPlayerStartsWithoutSignUpAndSeesTheValidGroupMatesOnTheirNodes()
        {
            SignUpAndRestart();
            // Only the first added player is complete and valid. The others have no record, an
            // empty name or no group, or a negative scenario, stone or time, and all of them must
            // be left out of OtherPlayers.
            AddPlayer("ren", Record("Ren", lastScenario: 2, stone: 2));
            AddPlayer("noRecord", null);
            AddPlayer("noName", Record(""));
            AddPlayer("noGroup", Record("Ana", group: null));
            AddPlayer("badScenario", Record("Bo", lastScenario: -1));
            AddPlayer("badStone", Record("Cy", stone: -1));
            AddPlayer("badTime", Record("Di", time: -1));

            Host.Run("click OnlineButton");
            // A saved player skips the sign-up panel, and the half second lets the group read
            // finish.
            Assert.DoesNotContain("SignUpPanel", Host.Look());
            Host.Run("wait 0.5");
            Assert.True(Game.IsGameStarted);
            Assert.Equal(new[] { "Ren" }, Game.OtherPlayers.Select(p => p.playerName));

            // Once the first scenario is completed, StartButton leads to the world map, where the
            // nodes and markers are.
            First.UpdateState(ScenarioData.State.Completed);
            Host.Run("click StartButton");
            Host.Run("wait 1.5");
            Assert.Matches(@"PlayerMarker\(Clone\) @\(.+\)\s+Stone <stone_2>", Host.Look());
            // Two markers are expected: one for this player and one for the valid mate. The mate's
            // marker, showing its stone sprite, sits on the node of its last scenario.
            PlayerIndicator[] markers = Player.Objects().Select(go => go.GetComponent<PlayerIndicator>()).Where(m => m != null).ToArray();
            Assert.Equal(2, markers.Length);
            NodeUI lotus = Player.Find("LotusCircleNode").GetComponent<NodeUI>();
            Assert.Contains(markers, m => lotus.ContainsPlayer(m) && m.transform.GetChild(0).GetComponent<Image>().sprite.name == "stone_2");

            Host.Run("click LotusCircleNode");
            Host.Run("wait 0.5");
            Assert.Matches("Stone <stone_2>\\s+Name \"Ren\"", Host.Look());
        }

        [Fact]
        public void APlayerRemovedFromTheGroupIsSentBackToSignUp()
        {
            SignUpAndRestart();
            AddPlayer("ren", Record("Ren"));
            string id = Me;
            JsonNode db = Database;
            // Removing this player's id from the group list makes the next online start treat the
            // player as removed.
            db["groups"][Code]["playerIds"].AsObject().Remove(id);
            Database = db;

            Host.Run("click OnlineButton");
            Host.Run("wait 0.5");

            Assert.Contains("SignUpPanel", Host.Look());
            Assert.False(Game.IsGameStarted);
            // The removal also deletes the user record and clears the saved id.
            Assert.Null(Database["users"]?[id]);
            Assert.Equal("", Me);
        }

        [Fact]
        public void WithNoConnectionTheGamePlaysOffline()
        {
            // The variable is set only for this start and cleared in finally, so other starts see
            // a connection again.
            Environment.SetEnvironmentVariable("UNITY_INTERNET_REACHABILITY", "NotReachable");
            try
            {
                Host.Start();
            }
            finally
            {
                Environment.SetEnvironmentVariable("UNITY_INTERNET_REACHABILITY", null);
            }

            Assert.True(Game.IsGameStarted);
            Assert.Equal(GameSettings.PlayMode.Offline, Game.PlayMode);
            Assert.DoesNotContain("LoginPanel", Host.Look());
            Assert.Equal("Playing Offline", Text("UserDisplay"));
            // Offline play leaves no auth file in the test directory.
            Assert.False(File.Exists(Path.Combine(Dir, "firebase-auth.json")));
        }

        [Fact]
        public void AfterAScenarioAndOnQuitThePlayersRecordIsPushed()
        {
            Host.Run("click OnlineButton");
            SignUp("Mira", Code);
            Host.Run("click StartButton");
            Host.Run("wait 3");
            Host.Run("click LoadingContinueButton");
            Host.Run("wait 0.5");
            // The record is made stale before the scenario ends, so AssertPushed can tell a new
            // push apart from the sign-up write.
            Outdate();
            // Steps the scenario through every game state from Arriving to Leaving, 0.1 s apart,
            // which completes the first scenario.
            for (ScenarioManager.GameState state = ScenarioManager.GameState.Arriving; state <= ScenarioManager.GameState.Leaving; state++)
            {
                ScenarioManager.Instance.OnGotoNextGameState();
                Host.Run("wait 0.1");
            }
            Assert.Equal(ScenarioData.State.Completed, First.CurrentState);
            AssertPushed(0);

            Outdate();
            // Setting the last scenario to index 1 before quitting makes the quit push carry
            // lastScenarioId 1.
            Game.ActiveSaveGame.SetLastScenario(GameSettings.Instance.AllScenarios[1]);
            Host.Run("quit");
            AssertPushed(1);
        }

        private void Outdate()
        {
            JsonNode db = Database;
            db["users"][Me] = JsonNode.Parse(Record("Old", lastScenario: 2, stone: 2, time: 5));
            Database = db;
        }

        private void AssertPushed(int lastScenario)
        {
            JsonNode user = Database["users"][Me];
            Assert.Equal("Mira", (string)user["playerName"]);
            Assert.Equal(lastScenario, (int)user["lastScenarioId"]);
            Assert.Equal(Game.ActiveSaveGame.StoneImgId, (int)user["stoneImgId"]);
            // Outdate set the time to 5, so a later time shows the record was pushed.
            Assert.True((long)user["lastTimePlayed"] > 5);
        }
    }
}
