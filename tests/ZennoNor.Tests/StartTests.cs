/*
 * Starts the game through GameDriver and checks that it reaches the Main state with the high
 * scores loaded.
 */
using System;
using System.IO;
using Xunit;

namespace ZennoNor.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        [Fact]
        public void GameOpensAtTheTitleWithTheHighScoresLoaded()
        {
            GameDriver.InOwnProcess<StartTests>(nameof(TitleScenario));
        }

        public static void TitleScenario()
        {
            // The condition must also hold past frame 120; Finished reports whether it was met
            // within the limit of 600.
            GameDriver driver = GameDriver.Run(d =>
                d.State == "Main" && HighScore.HighScoreStorage.LoadPerformed && d.Field<object>("DisplayGame").ToString() == "go"
                && d.Frame > 120, 600);
            Assert.True(driver.Finished, "the title was not reached; state " + driver.State);
        }
    }
}
