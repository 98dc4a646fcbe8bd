/*
 * Tests the high-score table in the test process itself, with no game running.
 * HighScore.UpdateHighScore merges a round's entries into the stored top ten, and SaveLoadHandler
 * saves a table, merges with it on the next start and reads it back. Each save or load request is
 * followed by Update before its result is read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace ZennoNor.Tests
{
    [Collection("Game")]
    public class HighScoreTests
    {
        /// <summary>
        /// xUnit builds a new instance for each fact, so every test starts with an empty data
        /// folder; on Linux, .NET takes LocalApplicationData from XDG_DATA_HOME.
        /// </summary>
        public HighScoreTests()
        {
            // The storage stand-in keeps its containers under the user's data folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", GameDriver.NewDataHome());
        }

        static HighScoreElement Entry(string name, int score)
        {
            return new HighScoreElement(name, score, null, "", "");
        }

        [Fact]
        public void MergeKeepsTheTenBestHighestFirst()
        {
            HighScore.HighScoreStorage = new SaveLoadHandler<HighScoreElement>("Merge", "HighScore.sav");
            // Stored entries old1 to old10 have scores 10 to 100.
            HighScore.HighScoreStorage.Data = Enumerable.Range(1, 10).Select(i => Entry("old" + i, i * 10)).ToList();
            HighScore.HighScoreStorage.InData = new List<HighScoreElement> { Entry("new", 55), Entry("tie", 100) };

            HighScore.UpdateHighScore();

            List<HighScoreElement> table = HighScore.HighScoreStorage.Data;
            Assert.Equal(10, table.Count);
            // tie is placed after old10, the stored entry with the same 100. new (55) falls
            // between old6 (60) and old5 (50), and old2 and old1 drop out.
            Assert.Equal(new[] { "old10", "tie", "old9", "old8", "old7", "old6", "new", "old5", "old4", "old3" },
                table.Select(e => e.PlayerName).ToArray());
        }

        [Fact]
        public void SavedTableIsMergedAndReadBackThroughTheStorageDevice()
        {
            SaveLoadHandler<HighScoreElement> first = new SaveLoadHandler<HighScoreElement>("Round trip", "HighScore.sav");
            first.Data = new List<HighScoreElement> { Entry("Anne", 300) };
            first.SaveData();
            first.Update();

            // The next start of the program: a round's scores merge with the stored table.
            HighScore.HighScoreStorage = new SaveLoadHandler<HighScoreElement>("Round trip", "HighScore.sav");
            HighScore.HighScoreStorage.Data = new List<HighScoreElement> { Entry("Bart", 450) };
            // Same container and file name as first, so Bart's 450 meets Anne's stored 300, and
            // reader then finds Bart ahead of Anne.
            HighScore.HighScoreStorage.LoadSaveData();
            HighScore.HighScoreStorage.Update();
            Assert.True(HighScore.HighScoreStorage.LoadPerformed);

            SaveLoadHandler<HighScoreElement> reader = new SaveLoadHandler<HighScoreElement>("Round trip", "HighScore.sav");
            reader.LoadData();
            reader.Update();
            Assert.Equal(new[] { "Bart", "Anne" }, reader.Data.Select(e => e.PlayerName).ToArray());
            Assert.Equal(450, reader.Data[0].Score);
        }
    }
}
