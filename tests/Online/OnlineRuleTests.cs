/*
 * Checks online rules partly by calling the online manager's check coroutines directly and partly
 * through a full online start. Check clears m_Result, starts the coroutine on the game, waits 0.1
 * s and returns the value the coroutine passed to Result, so each check must report within that
 * wait.
 */
using System.Collections;
using System.IO;
using System.Text.Json.Nodes;
using Example;
using Xunit;

namespace Tests.Online
{
    // The rules online play rests on: the server's group wins over the saved one, the group limit and the name check.
    public class OnlineRuleTests : OnlineFixture
    {
        [Fact]
        public void TheSavedGroupFollowsTheServersGroup()
        {
            SignUpAndRestart();
            string id = Me;
            JsonNode db = Database;
            // On the server, the user record and a group list move to 555, while the save still
            // holds the group used at sign-up.
            db["users"][id]["groupId"] = "555";
            Database = db;
            AddPlayer(id, null, "555");

            Host.Run("click OnlineButton");
            Host.Run("wait 0.5");

            Assert.True(Game.IsGameStarted);
            Assert.Equal(555, Game.ActiveSaveGame.GroupId);
            // The new group is written to the save file as well as held in memory.
            Assert.Equal(555, (int)JsonNode.Parse(File.ReadAllText(SaveFile))["group_id"]["value"]);
        }

        [Fact]
        public void AGroupIsFullAtTheLimitAndNamesCompareIgnoringCase()
        {
            AddPlayer("ren", Record("Ren"));
            int limit = GameSettings.Instance.MaxUsersPerGroup;
            // The taken name plus members 1 to limit-2 make limit-1 players, for example 4 when
            // the limit is 5, so the group is not yet full. One more player makes it full.
            for (int i = 1; i < limit - 1; i++)
            {
                AddPlayer("member" + i, null);
            }
            Assert.True(Check(Game.FirebaseManager.CheckGroupIsntFull(Code, Result)));
            AddPlayer("member" + limit, null);
            Assert.False(Check(Game.FirebaseManager.CheckGroupIsntFull(Code, Result)));

            // Both case variants of the taken name fail, and a longer name that starts the same
            // way passes.
            Assert.False(Check(Game.FirebaseManager.CheckUsernameIsUnique("REN", Result)));
            Assert.False(Check(Game.FirebaseManager.CheckUsernameIsUnique("ren", Result)));
            Assert.True(Check(Game.FirebaseManager.CheckUsernameIsUnique("Renata", Result)));
        }

        [Fact]
        public void AFailedReadOrLoginRemovesNoPlayerAndPlaysOffline()
        {
            SignUpAndRestart();
            AddPlayer("ren", Record("Ren"));
            string id = Me, server = File.ReadAllText(DatabaseFile);

            // An unreadable server fails the checks but removes no one.
            File.WriteAllText(DatabaseFile, "{ unreadable");
            // The unreadable file makes the check report false. The server text is then restored,
            // and the saved id must be unchanged.
            Assert.False(Check(Game.FirebaseManager.CheckPlayerExistsInGroup(id, Code, Result)));
            File.WriteAllText(DatabaseFile, server);
            Assert.Equal(id, Me);
            Assert.Equal(id, (string)JsonNode.Parse(File.ReadAllText(SaveFile))["player_id"]["value"]);

            // A failed sign-in plays offline and validates nothing afterwards.
            Prirevio.TestUtil.Set(Game.FirebaseManager, "m_AuthReference", null);
            Host.Run("click OnlineButton");
            Host.Run("wait 0.5");
            Assert.True(Game.IsGameStarted);
            Assert.Equal(GameSettings.PlayMode.Offline, Game.PlayMode);
            Assert.Empty(Game.OtherPlayers);
        }

        private bool? m_Result;

        private void Result(bool result) => m_Result = result;

        // Runs a check's coroutine for a few frames and gives back what it reported.
        private bool Check(IEnumerator check)
        {
            m_Result = null;
            Game.StartCoroutine(check);
            Host.Run("wait 0.1");
            // If the coroutine has not reported within the wait, m_Result is still null and Value
            // throws.
            return m_Result.Value;
        }
    }
}
