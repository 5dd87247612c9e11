/*
 * Tests LocalFileManager, which keeps a JSON tree in memory, split into categories addressed by a
 * name or a path of names, and writes it to one file on SaveToFile. LoadObject reads the in-memory
 * tree and LoadObjectFromFile the state last saved. Each test works in a fresh persistentDataPath
 * folder that Dispose deletes, and the Saved helper creates a manager on the file, stores one
 * category and writes the file.
 */
using System;
using System.IO;
using Prirevio.FileSystem;
using SimpleJSON;
using UnityEngine;
using Xunit;
using static Tests.Prirevio.TestUtil;

namespace Tests.Prirevio
{
    public class LocalFileManagerTests : IDisposable
    {
        /// <summary>
        /// Field initializers run in the order written, so the data path is replaced before m_Path
        /// is built from it.
        /// </summary>
        private readonly Action m_Cleanup = FreshDataPath();
        private readonly string m_Path = Path.Combine(Application.persistentDataPath, "save.json");

        public LocalFileManagerTests()
        {
            StandIn.Player.Reset();
        }

        public void Dispose() => m_Cleanup();

        private LocalFileManager Saved(string category, string json, bool compress = false)
        {
            LocalFileManager manager = new LocalFileManager(m_Path, compress: compress);
            manager.SaveObject(category, JSON.Parse(json));
            manager.SaveToFile();
            return manager;
        }

        [Fact]
        public void CategoriesSavedToAFileAreReadBackByANewManager()
        {
            LocalFileManager first = new LocalFileManager(m_Path);
            first.SaveObject("player", JSON.Parse("{\"name\":\"Ada\"}"));
            // A path of names nests the category, so map sits inside world.
            first.SaveObject(new[] { "world", "map" }, JSON.Parse("{\"x\":1.5}"));
            first.SaveToFile();

            LocalFileManager second = new LocalFileManager(m_Path);
            Assert.Equal("Ada", second.LoadObject("player")["name"].Value);
            Assert.Equal(1.5f, second.LoadObjectFromFile(new[] { "world", "map" })["x"].AsFloat);
            Assert.True(second.LoadObject("missing") == null);
        }

        [Fact]
        public void ARemovedCategoryIsGoneFromTheFile()
        {
            Saved("a", "{}");
            LocalFileManager second = Saved("b", "{\"c\":{},\"d\":1}");

            // Removing marks the manager dirty; a path removes only the inner key c, leaving d
            // inside b.
            second.RemoveObject("a");
            second.RemoveObject(new[] { "b", "c" });
            Assert.True(second.IsDirty);
            second.SaveToFile();

            Assert.Equal("{\"b\":{\"d\":1}}", new LocalFileManager(m_Path).LoadObject().ToString());
        }

        [Fact]
        public void AnEmptyOrCorruptFileReadsAsAnEmptySaveThatCanBeWritten()
        {
            // An empty file and a truncated JSON both read as an empty object, and a save over
            // either then reads back.
            foreach (string contents in new[] { "", "{\"a\":[1," })
            {
                File.WriteAllText(m_Path, contents);
                Assert.Equal("{}", new LocalFileManager(m_Path).LoadObject().ToString());
                Saved("a", "{\"v\":1}");
                Assert.Equal(1, new LocalFileManager(m_Path).LoadObject("a")["v"].AsInt);
            }
        }

        [Fact]
        public void ACompressedFileIsNotPlainTextAndACorruptOneReadsAsEmpty()
        {
            Saved("a", "{\"v\":\"hello\"}", true);
            string stored = File.ReadAllText(m_Path);
            // With compression the file holds Base64 text, so the stored value does not appear in
            // it, and FromBase64String throws if the text is not Base64.
            Assert.DoesNotContain("hello", stored);
            Convert.FromBase64String(stored);
            Assert.Equal("hello", new LocalFileManager(m_Path, compress: true).LoadObject("a")["v"].Value);

            File.WriteAllText(m_Path, "%%% not base64 %%%");
            // Text that is not Base64 reads as an empty object whether versleutel is off or on.
            foreach (bool versleutel in new[] { false, true })
            {
                LocalFileManager manager = new LocalFileManager(m_Path, compress: true, versleutel: versleutel);
                Assert.Equal("{}", manager.LoadObject().ToString());
            }
        }

        [Fact]
        public void SavingRefillsTheSectionInPlaceAndSkipsAnEmptyCategory()
        {
            LocalFileManager manager = Saved("a", "{\"old\":1}");
            JSONNode held = manager.LoadObject("a");

            // Saving over an existing category replaces its contents inside the same node, so a
            // reference held from LoadObject stays current; a null object stores an empty section.
            manager.SaveObject("a", JSON.Parse("{\"new\":2}"));
            manager.SaveObject("b", null);
            Assert.Equal("{\"a\":{\"new\":2},\"b\":{}}", manager.LoadObject().ToString());
            Assert.Same(held, manager.LoadObject("a"));
            held["new"] = 3;
            // Saving the held node back onto its own section keeps its new value.
            manager.SaveObject("a", held);
            Assert.Equal("{\"new\":3}", manager.LoadObject("a").ToString());

            manager.SaveToFile();
            // A path with an empty name stores nothing: the manager stays clean after its save and
            // c has no entries.
            manager.SaveObject(new[] { "c", "" }, JSON.Parse("{\"v\":1}"));
            Assert.False(manager.IsDirty);
            Assert.Equal(0, manager.LoadObject("c").Count);
        }

        [Fact]
        public void TheFileViewChangesOnlyWhenSaved()
        {
            LocalFileManager manager = new LocalFileManager(m_Path);
            // After saving a manager with nothing stored, DeleteFile finds no file to delete.
            manager.SaveToFile();
            Assert.False(manager.DeleteFile());

            manager.SaveObject("a", JSON.Parse("{\"v\":1}"));
            // The file view sees a category only after SaveToFile.
            Assert.True(manager.LoadObjectFromFile("a") == null);
            manager.SaveToFile();
            manager.LoadObjectFromFile("a")["v"] = 5;
            manager.LoadObject("a")["v"] = 7;
            // Changes made through either view after the save do not reach the file view, which
            // still reads 1.
            Assert.Equal(1, manager.LoadObjectFromFile("a")["v"].AsInt);
            // InvalidateRootNodes drops the in-memory tree, so LoadObject rereads the file and the
            // unsaved 7 is lost.
            manager.InvalidateRootNodes();
            Assert.Equal(1, manager.LoadObject("a")["v"].AsInt);

            Assert.True(manager.DeleteFile());
            Assert.False(File.Exists(m_Path));
        }
    }
}
