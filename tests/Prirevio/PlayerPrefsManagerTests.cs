/*
 * Tests PlayerPrefsManager, which buffers set values and writes them to PlayerPrefs on Save,
 * unless a call asks to save immediately. Its events are static, so one set of handlers logs them
 * into s_Events as text, and each test starts by resetting the player, deleting every key and
 * clearing the log. Dispose deletes the keys again and removes the test's data folder.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Tests.Prirevio.TestUtil;
using Prefs = Prirevio.FileSystem.PlayerPrefsManager;

namespace Tests.Prirevio
{
    public class PlayerPrefsManagerTests : IDisposable
    {
        private readonly Action m_Cleanup = FreshDataPath();
        private static readonly List<string> s_Events = new List<string>();

        // The manager's events are static: subscribed once, the handlers only fill this list.
        static PlayerPrefsManagerTests()
        {
            Prefs.VariableChangedEvent += (key, value) => s_Events.Add(key + "=" + value);
            Prefs.VariableDeletedEvent += key => s_Events.Add("deleted " + key);
            Prefs.PreSaveToDiskEvent += () => s_Events.Add("save");
            // Pre- and post-save both log "save", so one Save adds two entries.
            Prefs.PostSaveToDiskEvent += () => s_Events.Add("save");
            Prefs.DeleteEvent += () => s_Events.Add("delete-all");
        }

        public PlayerPrefsManagerTests()
        {
            StandIn.Player.Reset();
            // DeleteAll raises an event of its own, so the log is cleared after it.
            Prefs.DeleteAll();
            s_Events.Clear();
        }

        public void Dispose()
        {
            Prefs.DeleteAll();
            m_Cleanup();
        }

        [Fact]
        public void EachTypeIsBufferedThenSavedToDiskAndLoadedInANewSession()
        {
            DateTime when = new DateTime(2024, 5, 6, 7, 8, 9);
            Assert.True(Prefs.SetInt("i", 4));
            Prefs.SetFloat("f", 0.25f);
            Prefs.SetString("s", "text");
            Prefs.SetBool("b", true);
            Prefs.SetColor("c", Color.red);
            Prefs.SetDateTime("d", when);
            // Each changed value raises one event, six in all, while nothing has reached
            // PlayerPrefs yet; GetInt reads from the buffer.
            Assert.Equal(6, s_Events.Count);
            Assert.False(PlayerPrefs.HasKey("i") || PlayerPrefs.HasKey("s") || PlayerPrefs.HasKey("d"));
            Assert.Equal(4, Prefs.GetInt("i"));

            Prefs.Save();
            Assert.Equal(new[] { "save", "save" }, s_Events.GetRange(6, 2));
            // After the reset, as in a new session, each type reads back equal to what was set.
            StandIn.Player.Reset();

            Assert.Equal(new object[] { 4, 0.25f, "text", true, Color.red, when }, new object[] { Prefs.GetInt("i"), Prefs.GetFloat("f"), Prefs.GetString("s"), Prefs.GetBool("b"), Prefs.GetColor("c"), Prefs.GetDateTime("d") });
            // A key holding another type gives the default, white for a color and
            // DateTime.MinValue for a date, as does a missing key.
            Assert.Equal(Color.white, Prefs.GetColor("s"));
            Assert.Equal(new[] { DateTime.MinValue, DateTime.MinValue }, new[] { Prefs.GetDateTime("s"), Prefs.GetDateTime("absent") });
        }

        [Fact]
        public void SaveImmediatelyWritesAtOnceAndAnUnchangedValueIsIgnored()
        {
            // The third argument writes straight to PlayerPrefs.
            Prefs.SetInt("i", 9, true);
            Prefs.SetString("s", "now", true);
            Assert.Equal(new object[] { 9, "now" }, new object[] { PlayerPrefs.GetInt("i"), PlayerPrefs.GetString("s") });

            // Setting a value equal to the stored one returns false and raises no event, so the
            // log holds only the first two changes.
            Assert.False(Prefs.SetInt("i", 9));
            Prefs.SetString("s", "now");
            Assert.Equal(new[] { "i=9", "s=now" }, s_Events);

            // A value still in the buffer gives way to an immediate write, also at the next Save.
            Prefs.SetInt("i", 1);
            Prefs.SetInt("i", 2, true);
            Assert.Equal(2, Prefs.GetInt("i"));
            Prefs.Save();
            Assert.Equal(2, PlayerPrefs.GetInt("i"));
        }

        [Fact]
        public void LoadDropsPendingChangesInFavourOfStoredValues()
        {
            Prefs.SetInt("kept", 3);
            Prefs.SetInt("same", 5);
            Prefs.Save();
            Prefs.SetInt("kept", 7);
            Prefs.SetInt("same", 6);
            // The buffered 6 for same now equals the stored 6, so Load changes nothing for it and
            // raises no event.
            PlayerPrefs.SetInt("same", 6);
            Prefs.SetFloat("new", 1.5f);
            s_Events.Clear();

            // Load drops the buffer: kept returns to its saved 3 with a change event, and new,
            // never saved, is deleted, so GetFloat gives its default -1.
            Prefs.Load();

            Assert.Equal(new object[] { 3, -1f }, new object[] { Prefs.GetInt("kept"), Prefs.GetFloat("new") });
            Assert.Equal(new[] { "kept=3", "deleted new" }, s_Events);
        }

        [Fact]
        public void DeletingKeysRaisesTheirEvents()
        {
            Prefs.SetInt("buffered", 1);
            Prefs.SetInt("stored", 2, true);
            s_Events.Clear();

            // Deleting a buffered or a stored key raises one event each; an absent key raises
            // none.
            Prefs.DeleteKey("buffered");
            Prefs.DeleteKey("stored");
            Prefs.DeleteKey("absent");
            Assert.False(Prefs.HasKey("buffered") || Prefs.HasKey("stored"));
            Prefs.SetInt("a", 1);
            Prefs.SetInt("b", 2, true);
            // DeleteAll clears buffered and stored keys with one event, not one per key.
            Prefs.DeleteAll();

            Assert.False(Prefs.HasKey("a") || Prefs.HasKey("b"));
            Assert.Equal(new[] { "deleted buffered", "deleted stored", "a=1", "b=2", "delete-all" }, s_Events);
        }
    }
}
