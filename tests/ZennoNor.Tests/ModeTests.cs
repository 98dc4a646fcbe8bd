/*
 * Each fact hands the name of a public static scenario to GameDriver.InOwnProcess, and that
 * scenario builds a Script of steps for GameDriver.Run to play against the game through virtual
 * pads. Most scenarios start with RoundTests.FullRound or TrialRound to get through the menus,
 * then poll the engine's statics (Engine.Ships, Engine.Treasures, Engine.KrackenTime) and private
 * fields read with d.Field. Asserts run at the points the script reaches. The frame cap given to
 * Run bounds the whole run, and RoundTests.Finish fails the test when the script did not reach its
 * last step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Mode = ZennoNor.ZennoNor.GamePlayMode;

namespace ZennoNor.Tests
{
    /// <summary>Pirate King, Mark of the Kraken, the bots, the trial's showcase rounds, gulls and sharks.</summary>
    [Collection("Game")]
    public class ModeTests
    {
        /// <summary>
        /// Only the name string links a fact to its scenario, so a renamed or non-public scenario
        /// breaks the fact.
        /// </summary>
        [Fact] public void BotsInOpenSeas() { GameDriver.InOwnProcess<ModeTests>(nameof(BotsOpenSeaScenario)); }
        [Fact] public void BotsInPirateKing() { GameDriver.InOwnProcess<ModeTests>(nameof(BotsPirateKingScenario)); }
        [Fact] public void BotsInMarkOfTheKraken() { GameDriver.InOwnProcess<ModeTests>(nameof(BotsKrakenScenario)); }
        [Fact] public void PirateKingCrown() { GameDriver.InOwnProcess<ModeTests>(nameof(CrownScenario)); }
        [Fact] public void MarkOfTheKraken() { GameDriver.InOwnProcess<ModeTests>(nameof(MarkScenario)); }
        [Fact] public void TrialShowcaseRoundsRotate() { GameDriver.InOwnProcess<ModeTests>(nameof(ShowcaseScenario)); }
        [Fact] public void SharksFleeAndDive() { GameDriver.InOwnProcess<ModeTests>(nameof(SharkScenario)); }

        /// <summary>Each captain's colours, flag and behaviour as Setup gives them.</summary>
        static readonly Dictionary<string, (Color color, int flag, float[] preference, float scared)> Captains =
            new Dictionary<string, (Color, int, float[], float)>
        {
            { "Captain Sally", (Color.Blue, 2, new float[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }, 40) },
            { "Black Beard", (Color.Black, 7, new float[] { 1, 1, 2, 0.5f, 0.2f, 1, 5, 3, 3, 1 }, 5) },
            { "Captain Claw", (Color.Red, 0, new float[] { 1, 1, 1, 1, 1, 1, 1, 3, 3, 1 }, 20) },
            { "Flying Duchmann", (Color.WhiteSmoke, 11, new float[] { 1, 1, 5, 1, 0.1f, 1, 1, 1, 2, 1 }, 40) },
            { "Yellow Matey", (Color.Yellow, 8, new float[] { 5, .1f, 1, 1, 0.3f, 1, 5, 1, 1, 1 }, 80) },
            { "Old Half Eye", (Color.Green, 4, new float[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }, 50) },
        };

        /// <summary>
        /// The three bot facts differ only in the mode that FullRound picks on the bots screen.
        /// </summary>
        public static void BotsOpenSeaScenario() { Bots(Mode.OpenSea); }
        public static void BotsPirateKingScenario() { Bots(Mode.PirateLord); }
        public static void BotsKrakenScenario() { Bots(Mode.TheMark); }

        /// <summary>
        /// Five bots of mixed difficulty sail for half a minute: each moves, none sits on an
        /// island or on another ship, every difficulty fires, special weapons are chosen, a bot
        /// takes a chest, and gulls fly.
        /// </summary>
        static void Bots(Mode mode)
        {
            // FullRound steps bot row i up by the enum value of entry i, and the loop below
            // expects the i-th bot in Players to carry that same level.
            AIType[] difficulty = { AIType.easy, AIType.medium, AIType.hard, AIType.hard, AIType.medium };
            // travelled sums each ship's frame-to-frame movement, and last holds the position seen
            // on the previous frame.
            Dictionary<Ship, float> travelled = new Dictionary<Ship, float>();
            Dictionary<Ship, Vector3> last = new Dictionary<Ship, Vector3>();
            // These are minima over the whole run, started at MaxValue so that the first
            // measurement replaces them.
            float nearestIsland = float.MaxValue, nearestShip = float.MaxValue;
            bool special = false, chestTaken = false, gullFlew = false;
            List<TreasureChest> chests = new List<TreasureChest>();
            Vector3? gull = null;
            GameObject firstGull = null;
            List<Ship> bots = null;
            Script s = null;
            // There is one pad, and the cap of 4000 frames covers the menus as well as the
            // 2400-frame sailing window below.
            GameDriver d = GameDriver.Run(1, p => s = RoundTests.FullRound(p, 5, null, mode, difficulty)
                .Do(d =>
                {
                    Assert.Equal(mode, Engine.PiratePlayMode);
                    // The bot list is taken once here and reused by every later step and by the
                    // asserts after the run.
                    bots = Engine.Ships.Where(x => x.AI).ToList();
                    Assert.Equal(5, bots.Count);
                    List<Player> players = d.Field<List<Player>>("Players");
                    IList<object> menu = d.Field<System.Collections.IList>("Bots").Cast<object>().ToList();
                    for (int i = 0; i < 5; i++)
                    {
                        // The i-th bot in Players order is taken to be the bot on the i-th
                        // difficulty row.
                        Player bot = players.Where(x => x.bot).ElementAt(i);
                        // A bot whose name is not one of the six keys makes the indexer throw
                        // KeyNotFoundException, which fails the test.
                        var captain = Captains[bot.name];
                        Assert.Equal(captain.color, bot.myShip.PlayerData.primaryColor);
                        Assert.Equal(captain.flag, bot.myShip.PlayerData.flagModelNumber);
                        Assert.Equal(captain.preference, bot.myShip.WeaponPreference);
                        Assert.Equal(captain.scared, bot.myShip.HealthScared);
                        Assert.Equal(difficulty[i], bot.myShip.AIlevel);
                    }
                })
                .Then(d =>
                {
                    // The body of the Then step runs once per frame until it returns true, and
                    // only live, visible bots are sampled.
                    foreach (Ship b in bots.Where(x => x.health > 0 && x.Visible()))
                    {
                        // A step of 0.5 or more is dropped as a jump rather than sailing. For
                        // example, 0.02 per frame adds up, while a 3-unit move in one frame adds
                        // nothing. A bot seen for the first time only records its position.
                        if (last.ContainsKey(b) && Vector3.Distance(last[b], b.position) < 0.5f)
                            travelled[b] = travelled.GetValueOrDefault(b) + Vector3.Distance(last[b], b.position);
                        last[b] = b.position;
                        // This is the distance in the X/Z plane to each island's centre, so height
                        // plays no part.
                        foreach (GameCollisionObject island in Level.Islands.Values)
                            nearestIsland = Math.Min(nearestIsland, Vector2.Distance(new Vector2(b.position.X, b.position.Z), new Vector2(island.position.X, island.position.Z)));
                        foreach (Ship other in Engine.Ships.Where(x => x != b && x.health > 0 && x.Visible()))
                            nearestShip = Math.Min(nearestShip, Vector3.Distance(b.position, other.position));
                        // The flag stays set once any bot has held a weapon other than Basic on
                        // any frame.
                        special |= b.weapon.CurrentWeapond != WeaponType.Basic;
                    }
                    // A chest that was valid on the previous frame and is gone now is credited to
                    // whichever live ship lies nearest to it, and it counts only if that ship is a
                    // bot.
                    foreach (TreasureChest c in chests.Where(c => !c.valid))
                        chestTaken |= Engine.Ships.Where(x => x.health > 0).OrderBy(x => Vector3.Distance(x.position, c.position)).First().AI;
                    // The exact type check leaves out objects of types derived from TreasureChest.
                    chests = Engine.Treasures.Where(c => c.valid && c.GetType() == typeof(TreasureChest)).ToList();
                    // The first gull seen is the one tracked, and its position at first sight is
                    // the reference point.
                    if (firstGull == null && Engine.Seaguls.Count > 0) { firstGull = Engine.Seaguls[0]; gull = firstGull.position; }
                    // The gull counts as flying once it is more than 0.5 from where it was first
                    // seen.
                    gullFlew |= firstGull != null && Vector3.Distance(gull.Value, firstGull.position) > 0.5f;
                    // The step stops at frame 2400 whatever the outcome, or earlier once every
                    // goal holds. A bot the Kraken has taken is excused from the travel goal, and
                    // firing is summed per difficulty level.
                    return d.Frame > 2400 || (chestTaken && gullFlew && special && bots.All(b => travelled.GetValueOrDefault(b) > 1 || b.KrackenMark == KrackenState.Dead)
                        && difficulty.Distinct().All(ai => bots.Where(b => b.AIlevel == ai).Sum(b => b.ShotsFired) > 0));
                }), 4000);
            RoundTests.Finish(d, s);
            // A bot that the Kraken took is out for the rest of the round.
            foreach (Ship b in bots.Where(x => x.KrackenMark != KrackenState.Dead)) Assert.True(travelled.GetValueOrDefault(b) > 1, b.AIlevel + " bot sailed " + travelled.GetValueOrDefault(b));
            // Firing is summed per level, so one of the two hard bots firing is enough for the
            // hard level.
            foreach (AIType ai in difficulty.Distinct()) Assert.True(bots.Where(b => b.AIlevel == ai).Sum(b => b.ShotsFired) > 0, ai + " bots did not fire");
            // The island distance was measured to the centre, so 0.4 is a bound on a bot's closest
            // approach to a centre point.
            Assert.True(nearestIsland > 0.4f, "a bot came within " + nearestIsland + " of an island's centre");
            Assert.True(nearestShip > 0.1f, "two ships came within " + nearestShip);
            Assert.True(special, "no bot chose a special weapon");
            Assert.True(chestTaken, "no bot took a chest");
            Assert.True(gullFlew, "no gull flew");
        }

        /// <summary>
        /// The crown must be taken by the player and held. Holding it scores and heals, sinking
        /// drops it, and the ship comes back at full health.
        /// </summary>
        public static void CrownScenario()
        {
            Ship ship = null, bot = null;
            TreasureChest crown = null;
            float score = 0;
            Script s = null;
            // A block body is used because the loop below appends steps to the script before it is
            // returned.
            GameDriver d = GameDriver.Run(1, p =>
            {
                s = RoundTests.FullRound(p, 2, null, Mode.PirateLord)
                    .Do(d => { ship = RoundTests.ShipOf(PlayerIndex.One); bot = Engine.Ships.First(x => x.AI); })
                    // The crown chest appears; a bot that took it first is sunk and leaves it behind.
                    .Until(d => Engine.Treasures.Any(t => t.crown && t.valid) || Engine.Ships.Any(x => x.PirateKing))
                    .Then(d => (crown = Engine.Treasures.FirstOrDefault(t => t.crown && t.valid)) != null
                        || RoundTests.HitWith(ship, Engine.Ships.First(x => x.PirateKing), WeaponType.BigBomb) && false)
                    .Do(d => { ship.position = new Vector3(crown.position.X, 0, crown.position.Z); ship.health = 50; score = ship.score; })
                    .Until(d => ship.PirateKing)
                    .Do(d => Assert.False(d.Field<Engine>("engine").NoTreasure))
                    // The king scores and heals while holding the crown (the bots kept out of range).
                    .Then(d => { RoundTests.KeepBotsAway(ship); return ship.health > 60; })
                    .Do(d => Assert.True(ship.score > score + 5, "score " + score + " -> " + ship.score))
                    .Until(d => bot.safetime <= 0);
                // Sunk, the king drops the crown; the ship comes back.
                for (int i = 0; i < 8; i++) s.Then(d => ship.health <= 0 || RoundTests.HitWith(bot, ship, WeaponType.Basic)).Wait(2);
                return s.Until(d => ship.health <= 0)
                    .Until(d => !ship.PirateKing && Engine.Treasures.Any(t => t.crown && t.valid))
                    .Until(d => ship.health == 100);
            }, 6000);
            RoundTests.Finish(d, s);
        }

        public static void MarkScenario()
        {
            Ship marked = null, other = null;
            float kraken = 0;
            Dictionary<Ship, float> scores = null;
            Script s = null;
            GameDriver d = GameDriver.Run(1, p => s = RoundTests.FullRound(p, 2, null, Mode.TheMark)
                .Until(d => (marked = Engine.Ships.FirstOrDefault(x => x.KrackenMark == KrackenState.Marked)) != null)
                .Do(d => { other = Engine.Ships.First(x => x != marked && x.KrackenMark == KrackenState.NONE && x.health > 0); kraken = Engine.KrackenTime; })
                // The countdown runs.
                .Wait(30).Do(d => Assert.True(Engine.KrackenTime < kraken, "countdown " + kraken + " -> " + Engine.KrackenTime))
                // A hit from the marked ship passes the mark.
                .Until(d => other.safetime <= 0)
                .Do(d => RoundTests.HitWith(marked, other, WeaponType.Basic))
                .Until(d => other.KrackenMark == KrackenState.Marked)
                .Do(d => Assert.Equal(KrackenState.NONE, marked.KrackenMark))
                // When the time runs out the kraken rises and takes the marked ship; the others score.
                // The scores are taken after each update before that one, as a bot may take a chest.
                .Do(d => Engine.KrackenTime = 4)
                .Always(d => { if (other.KrackenMark != KrackenState.Attack) scores = Engine.Ships.ToDictionary(x => x, x => x.score); })
                .Until(d => other.KrackenMark == KrackenState.Arrived)
                .Until(d => other.KrackenMark == KrackenState.Attack)
                .Do(d => Assert.Equal(0, other.health))
                .Do(d => Assert.All(Engine.Ships.Where(x => x != other), x => Assert.Equal(scores[x] + 100, x.score)))
                .Until(d => other.KrackenMark == KrackenState.Dead)
                // Eliminated, it stays out while a new mark is drawn, and shows as eliminated.
                .Until(d => Engine.Ships.Any(x => x.KrackenMark == KrackenState.Marked))
                .Wait(200).Do(d => Assert.Equal(KrackenState.Dead, other.KrackenMark))
                .Do(d => Assert.True(other.health <= 0))
                .Do(d => Assert.True(new HighScoreElement("", 0, other, "", "").Eliminated))
                // With the human out, 'Please wait..' shows between marks.
                .Do(d => { Ship human = RoundTests.ShipOf(PlayerIndex.One); human.KrackenMark = KrackenState.Dead; })
                .Until(d => d.Field<Engine>("engine").WaitForTurn), 5000);
            RoundTests.Finish(d, s);
        }

        /// <summary>
        /// After the first trial game, each Setup runs a round of two to four hard bots, and the
        /// mode turns Pirate King, Mark of the Kraken, Open Seas.
        /// </summary>
        public static void ShowcaseScenario()
        {
            List<Mode> modes = new List<Mode>();
            Script s = null;
            GameDriver d = GameDriver.Run(1, p =>
            {
                // FullRound is not used here, so this script never sets Guide.SimulateTrialMode to
                // false and the trial stays on.
                s = new Script();
                // Four passes: the first is the pad's own trial game, and the next three are the
                // showcase rounds whose modes are recorded.
                for (int round = 0; round < 4; round++)
                {
                    // The same path of presses leads from the title to Playing on every pass.
                    s.Until(GameDriver.AtTitle).Press(p[0], Buttons.A).Until(GameDriver.In("GameAndPlayers"))
                        .Press(p[0], Buttons.A).Until(GameDriver.In("GameBots"))
                        .Press(p[0], Buttons.A).Until(GameDriver.In("TrialSetup"))
                        .Press(p[0], Buttons.A).Until(GameDriver.In("Playing")).Wait(30);
                    // The first pass is skipped because it is the player's own game, so three
                    // modes are recorded.
                    if (round > 0)
                        s.Do(d =>
                        {
                            Assert.True(Guide.IsTrialMode);
                            List<Player> players = d.Field<List<Player>>("Players");
                            Assert.InRange(players.Count, 2, 4);
                            Assert.All(players, x => { Assert.True(x.bot); Assert.Equal(AIType.hard, x.myShip.AIlevel); });
                            modes.Add(Engine.PiratePlayMode);
                        });
                    // A LevelTime of 0.3 ends the round almost at once, and the presses then step
                    // through the statistics, high score and trial screens back to the title.
                    s.Do(d => d.Field<Engine>("engine").LevelTime = 0.3f)
                        .Until(GameDriver.In("HighScoreStatistics"))
                        .Press(p[0], Buttons.A).Until(GameDriver.In("HighScore"))
                        .Press(p[0], Buttons.A).Until(GameDriver.In("Trial"))
                        .Press(p[0], Buttons.A);
                }
                return s.Until(GameDriver.AtTitle);
            }, 6000);
            RoundTests.Finish(d, s);
            // The recorded order has to match the rotation exactly.
            Assert.Equal(new[] { Mode.PirateLord, Mode.TheMark, Mode.OpenSea }, modes);
        }

        public static void SharkScenario()
        {
            Ship ship = null;
            Shark shark = null;
            float distance = 0;
            Script s = null;
            // A trial round puts the player's ship alone against the bots, with the Modern layout.
            GameDriver d = GameDriver.Run(1, p => s = RoundTests.TrialRound(p[0], ControllerStyle.Modern)
                .Do(d => ship = RoundTests.ShipOf(PlayerIndex.One))
                // The bots are kept away, so that the nearest ship to the shark is this one, afloat.
                .Always(d => RoundTests.KeepBotsAway(ship))
                // Sharks seldom fit on a new map: this one gets a shark point 3 from the ship, inward.
                .Do(d => d.Field<Level>("TheLevel").SharkSpawnPoints.Add(new Vector2(ship.position.X - 3 * Math.Sign(ship.position.X), ship.position.Z)))
                .Until(d => (shark = Engine.Treasures.OfType<Shark>().FirstOrDefault(x => x.valid && x.position.Y > -0.35f)) != null)
                // A ship within its escape range makes the shark swim away.
                .Do(d => { ship.position = shark.position + new Vector3(1.5f, 0, 0); ship.velocity = Vector3.Zero;
                           distance = Vector3.Distance(ship.position, shark.position); })
                .Wait(40).Do(d => Assert.True(Vector3.Distance(ship.position, shark.position) > distance,
                    "the shark did not flee: " + distance + " -> " + Vector3.Distance(ship.position, shark.position)))
                // Too close, it dives away and is gone.
                .Do(d => ship.position = shark.position + new Vector3(0.6f, 0, 0))
                .Until(d => shark.position.Y < -0.5f)
                .Until(d => !Engine.Treasures.Contains(shark) || !shark.valid), 6000);
            RoundTests.Finish(d, s);
        }
    }
}
