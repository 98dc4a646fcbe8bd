/*
 * Drives the title, players, settings, trial and pause screens through the real game with virtual
 * pads, each scenario in its own process. A scenario is one Script of presses, waits and checks.
 * Each Until waits for a KrudtState name or for private fields read through F. Every scenario
 * except TitleScenario hands its driver and script to RoundTests.Finish; TitleScenario instead
 * checks that the game quit by itself.
 */
using System;
using System.Collections;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace ZennoNor.Tests
{
    /// <summary>The menus, driven by virtual pads through the real game.</summary>
    [Collection("Game")]
    public class MenuTests
    {
        [Fact] public void TitleHighScoresAndExitScreen() { GameDriver.InOwnProcess<MenuTests>(nameof(TitleScenario)); }
        [Fact] public void PlayersJoinLeaveAndChooseTheirShips() { GameDriver.InOwnProcess<MenuTests>(nameof(PlayersScenario)); }
        [Fact] public void GameSettingsRows() { GameDriver.InOwnProcess<MenuTests>(nameof(SettingsScenario)); }
        [Fact] public void TrialGameAndItsPrompts() { GameDriver.InOwnProcess<MenuTests>(nameof(TrialScenario)); }
        [Fact] public void PauseResumeAndEndARound() { GameDriver.InOwnProcess<MenuTests>(nameof(PauseScenario)); }

        /// <summary>
        /// Field names must match the game's fields exactly; otherwise GetField returns null and
        /// the read throws.
        /// </summary>
        static T F<T>(GameDriver d, string field) { return d.Field<T>(field); }

        /// <summary>From the title, pad One's A joins it and opens the players screen.</summary>
        static Script ToPlayers(VirtualPad one)
        {
            // Continues only once the state is GameAndPlayers and player one is active.
            return new Script().Until(GameDriver.AtTitle).Press(one, Buttons.A).Until(GameDriver.In("GameAndPlayers"))
                .Until(d => F<bool>(d, "ActivePlayerOne"));
        }

        public static void TitleScenario()
        {
            Script s = null;
            // X on the exit screen must leave it on Exit after five frames, with trial mode on and
            // OkToShowMarketPlace at 0. B, then A and B, return through the players screen to the
            // title before the final A quits.
            GameDriver d = GameDriver.Run(1, p => s = new Script().Until(GameDriver.AtTitle)
                .Press(p[0], Buttons.Y).Until(GameDriver.In("HighScore"))
                .Press(p[0], Buttons.A).Until(GameDriver.AtTitle)
                .Press(p[0], Buttons.Back).Until(GameDriver.In("Exit"))
                .Press(p[0], Buttons.X).Wait(5)
                .Until(d => d.State == "Exit" && Guide.IsTrialMode && F<int>(d, "OkToShowMarketPlace") == 0)
                .Press(p[0], Buttons.B).Until(GameDriver.AtTitle)
                .Press(p[0], Buttons.A).Until(GameDriver.In("GameAndPlayers"))
                .Press(p[0], Buttons.B).Until(GameDriver.AtTitle)
                .Press(p[0], Buttons.Back).Until(GameDriver.In("Exit"))
                .Press(p[0], Buttons.A).Wait(600), 2000);
            // A on the exit screen quits: the game ends by itself before the script does.
            Assert.False(d.Finished);
            Assert.Equal("Exit", d.LastState);
            // Ending before the 2000-frame budget, with Exit as the last state, shows that A quit
            // the game.
            Assert.True(d.Frame < 1900, "the game did not quit");
        }

        public static void PlayersScenario()
        {
            // s keeps the script built inside Run's factory so that it can be handed to
            // RoundTests.Finish.
            Script s = null;
            // Indexes wrap: colour goes 0, Left 1, then Right 0 and NShipColors - 1; flag goes 1,
            // Up 2, then Down 1, 0 and FlagCount - 1. X cycles the control style Modern, Retro,
            // Arcade, Modern.
            GameDriver d = GameDriver.Run(2, p => s = ToPlayers(p[0])
                .Press(p[1], Buttons.Start).Until(d => F<bool>(d, "ActivePlayerTwo"))
                .Press(p[1], Buttons.Start).Until(d => !F<bool>(d, "ActivePlayerTwo"))
                .Do(d => Assert.Equal(0, F<int>(d, "PlayerOneColorIndex")))
                .Press(p[0], Buttons.DPadLeft).Until(d => F<int>(d, "PlayerOneColorIndex") == 1)
                .Press(p[0], Buttons.DPadRight).Press(p[0], Buttons.DPadRight).Until(d => F<int>(d, "PlayerOneColorIndex") == F<int>(d, "NShipColors") - 1)
                .Do(d => Assert.Equal(1, F<int>(d, "PlayerOneFlagIndex")))
                .Press(p[0], Buttons.DPadUp).Until(d => F<int>(d, "PlayerOneFlagIndex") == 2)
                .Press(p[0], Buttons.DPadDown).Press(p[0], Buttons.DPadDown).Press(p[0], Buttons.DPadDown)
                .Until(d => F<int>(d, "PlayerOneFlagIndex") == F<int>(d, "FlagCount") - 1)
                // X steps through every control style the menu offers and back.
                .Do(d => Assert.Equal(ControllerStyle.Modern, F<ControllerStyle>(d, "PlayerOneController")))
                .Press(p[0], Buttons.X).Until(d => F<ControllerStyle>(d, "PlayerOneController") == ControllerStyle.Retro)
                .Press(p[0], Buttons.X).Until(d => F<ControllerStyle>(d, "PlayerOneController") == ControllerStyle.Arcade)
                .Press(p[0], Buttons.X).Until(d => F<ControllerStyle>(d, "PlayerOneController") == ControllerStyle.Modern)
                .Press(p[0], Buttons.B).Until(GameDriver.AtTitle)
                .Press(p[0], Buttons.A).Until(GameDriver.In("GameAndPlayers"))
                .Press(p[0], Buttons.Start).Until(GameDriver.In("Main"))
                .Press(p[0], Buttons.A).Until(GameDriver.In("GameAndPlayers"))
                .Press(p[0], Buttons.A).Until(GameDriver.In("GameBots")), 3000);
            RoundTests.Finish(d, s);
        }

        public static void SettingsScenario()
        {
            Script s = null;
            // Right and two Lefts step KrudtMode to PirateLord, then TheMark. Each Down moves
            // Bot_Selector one row; Right on rows 1, 2, 3 and 6 changes that row's setting. X on
            // row 5 raises all six bots to medium, then to hard.
            GameDriver d = GameDriver.Run(1, p => s = ToPlayers(p[0])
                .Press(p[0], Buttons.A).Until(GameDriver.In("GameBots"))
                .Press(p[0], Buttons.DPadRight).Until(d => ZennoNor.KrudtMode == ZennoNor.GamePlayMode.PirateLord)
                .Press(p[0], Buttons.DPadLeft).Press(p[0], Buttons.DPadLeft).Until(d => ZennoNor.KrudtMode == ZennoNor.GamePlayMode.TheMark)
                .Press(p[0], Buttons.DPadDown).Until(d => F<int>(d, "Bot_Selector") == 1)
                .Press(p[0], Buttons.DPadRight).Until(d => F<int>(d, "levelDurationIndex") == 1)
                .Press(p[0], Buttons.DPadDown).Until(d => F<int>(d, "Bot_Selector") == 2)
                .Press(p[0], Buttons.DPadRight).Until(d => F<ZoomValues>(d, "AllowZoom") == ZoomValues.ZoomAll)
                .Press(p[0], Buttons.DPadDown).Until(d => F<int>(d, "Bot_Selector") == 3)
                .Press(p[0], Buttons.DPadRight).Until(d => F<int>(d, "botcount") == 3)
                .Press(p[0], Buttons.DPadDown).Press(p[0], Buttons.DPadDown).Press(p[0], Buttons.DPadDown)
                .Press(p[0], Buttons.DPadDown).Press(p[0], Buttons.DPadDown).Until(d => F<int>(d, "Bot_Selector") == 6)
                .Press(p[0], Buttons.DPadRight).Until(d => Bot(d, 2) == AIType.medium && Bot(d, 0) == AIType.easy)
                .Press(p[0], Buttons.DPadUp).Until(d => F<int>(d, "Bot_Selector") == 5)
                .Press(p[0], Buttons.X).Until(d => AllBots(d, AIType.medium))
                .Press(p[0], Buttons.X).Until(d => AllBots(d, AIType.hard))
                .Press(p[0], Buttons.B).Until(GameDriver.In("GameAndPlayers")), 3000);
            RoundTests.Finish(d, s);
        }

        static AIType Bot(GameDriver d, int i)
        {
            // Each Bots element's ai field is read by reflection on its run-time type.
            object bot = F<IList>(d, "Bots")[i];
            return (AIType)bot.GetType().GetField("ai").GetValue(bot);
        }

        static bool AllBots(GameDriver d, AIType ai)
        {
            // The first bot of any other kind ends the check with false.
            for (int i = 0; i < 6; i++) if (Bot(d, i) != ai) return false;
            return true;
        }

        public static void TrialScenario()
        {
            Script s = null;
            // X in TrialSetup must set NotOkToBuy above 0 and still leave the state on TrialSetup
            // five frames later. After 30 frames of the one-player round, LevelTime is set to 0.5
            // and the script waits for HighScoreStatistics.
            GameDriver d = GameDriver.Run(1, p => s = ToPlayers(p[0]).Press(p[0], Buttons.A).Until(GameDriver.In("GameBots"))
                .Press(p[0], Buttons.A).Until(GameDriver.In("TrialSetup"))
                .Press(p[0], Buttons.X).Until(d => F<float>(d, "NotOkToBuy") > 0)
                .Do(d => Assert.True(Guide.IsTrialMode))
                .Wait(5).Do(d => Assert.Equal("TrialSetup", d.State))
                .Press(p[0], Buttons.A).Until(GameDriver.In("Playing"))
                .Do(d => Assert.Single(F<IList>(d, "Players")))
                .Wait(30).Do(d => F<Engine>(d, "engine").LevelTime = 0.5f)
                .Until(GameDriver.In("HighScoreStatistics"))
                .Press(p[0], Buttons.A).Until(GameDriver.In("HighScore"))
                .Press(p[0], Buttons.A).Until(GameDriver.In("Trial"))
                .Press(p[0], Buttons.A).Until(GameDriver.AtTitle), 4000);
            RoundTests.Finish(d, s);
        }

        public static void PauseScenario()
        {
            Script s = null;
            // Start pauses, a second Start resumes with the state back at Playing, a third pauses
            // again, and Back from the pause returns to Main.
            GameDriver d = GameDriver.Run(1, p => s = RoundTests.TrialRound(p[0], ControllerStyle.Modern).Wait(30)
                .Press(p[0], Buttons.Start).Until(d => F<bool>(d, "PauseGame"))
                .Press(p[0], Buttons.Start).Until(d => !F<bool>(d, "PauseGame") && d.State == "Playing")
                .Press(p[0], Buttons.Start).Until(d => F<bool>(d, "PauseGame"))
                .Press(p[0], Buttons.Back).Until(GameDriver.In("Main")), 3000);
            RoundTests.Finish(d, s);
        }
    }
}
