/*
 * These facts play Open Seas rounds through the menus on virtual pads, and the class also holds
 * the script helpers that ModeTests uses. TrialRound and FullRound build the menu part of a
 * Script. Pressed spreads one button press over six frames using the static pressFrame and
 * pressed, so one press has to finish before the next starts. Fire, Broadside and Shoot drive the
 * triggers, and HitWith places a projectile on a target for the engine's collisions to handle. The
 * high-score fact runs two processes on one data home so that the second can read what the first
 * saved.
 */
using System;
using System.Collections;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Axis = ZennoNor.Tests.VirtualPad.Axis;

namespace ZennoNor.Tests
{
    /// <summary>A round of Open Seas, played on virtual pads through the real game.</summary>
    [Collection("Game")]
    public class RoundTests
    {
        [Fact] public void SteerFireAndCycleModern() { GameDriver.InOwnProcess<RoundTests>(nameof(ModernScenario)); }
        [Fact] public void SteerFireAndCycleRetro() { GameDriver.InOwnProcess<RoundTests>(nameof(RetroScenario)); }
        [Fact] public void SteerFireAndCycleArcade() { GameDriver.InOwnProcess<RoundTests>(nameof(ArcadeScenario)); }
        [Fact] public void EveryWeaponFires() { GameDriver.InOwnProcess<RoundTests>(nameof(WeaponsScenario)); }
        [Fact] public void HitsSinkRespawnAndScore() { GameDriver.InOwnProcess<RoundTests>(nameof(HitScenario)); }
        [Fact] public void ChestsAndCrashes() { GameDriver.InOwnProcess<RoundTests>(nameof(ChestScenario)); }
        [Fact] public void CameraFollowsTheShips() { GameDriver.InOwnProcess<RoundTests>(nameof(CameraScenario)); }
        [Fact] public void TwoPlayersAndTwoBotsScoreOnEachOther() { GameDriver.InOwnProcess<RoundTests>(nameof(FullGameScenario)); }

        /// <summary>
        /// The two runs share one data home and must run in this order, because RestartScenario
        /// looks for the table that RoundEndScenario saved.
        /// </summary>
        [Fact]
        public void RoundEndsWithStatisticsAndSavedHighScores()
        {
            string home = GameDriver.NewDataHome();
            GameDriver.InOwnProcess<RoundTests>(nameof(RoundEndScenario), home);
            GameDriver.InOwnProcess<RoundTests>(nameof(RestartScenario), home);
        }

        /// <summary>
        /// This returns the human ship for the pad. First throws when there is none.
        /// </summary>
        internal static Ship ShipOf(PlayerIndex pad) { return Engine.Ships.First(s => !s.AI && s.PlayerData.player == pad); }

        /// <summary>Puts every bot 8 from the ship, toward the map's middle, out of its range.</summary>
        internal static void KeepBotsAway(Ship ship)
        {
            // All bots go to a single point. For a ship at Z = 8.5 they land at Z = 0.5, and for Z
            // = 0 the offset is +8.
            foreach (Ship b in Engine.Ships.Where(x => x.AI)) b.position = ship.position + new Vector3(0, 0, ship.position.Z > 0 ? -8 : 8);
        }

        internal static void Finish(GameDriver d, Script s)
        {
            // The failure message names the step reached and the last game state, which helps when
            // the frame cap ran out.
            Assert.True(d.Finished, "stopped at step " + s.Done + " in state " + d.LastState);
        }

        /// <summary>The trial's first game: the starting pad's ship alone, in the chosen style.</summary>
        internal static Script TrialRound(VirtualPad one, ControllerStyle style)
        {
            Script s = new Script().Until(GameDriver.AtTitle).Press(one, Buttons.A).Until(GameDriver.In("GameAndPlayers"));
            // Up to three X presses cycle the controller style. The && binds before the ||, so a
            // Then finishes at once only when no press is under way and the style already matches.
            // Once the style is set, the later Thens are skipped.
            for (int i = 0; i < 3; i++)
                s.Then(d => pressFrame < 0 && d.Field<ControllerStyle>("PlayerOneController") == style || Pressed(d, one, Buttons.X));
            return s.Until(d => d.Field<ControllerStyle>("PlayerOneController") == style)
                .Press(one, Buttons.A).Until(GameDriver.In("GameBots"))
                .Press(one, Buttons.A).Until(GameDriver.In("TrialSetup"))
                .Press(one, Buttons.A).Until(GameDriver.In("Playing")).Wait(20);
        }

        /// <summary>A press spread over frames; a step that uses it is done only between presses.</summary>
        static int pressFrame = -1;
        /// <summary>
        /// The button is kept so that the release hits the button that was pressed, even when the
        /// caller passes a different one on a later frame, as FullRound's left/right choice can.
        /// </summary>
        static Buttons pressed;
        /// <summary>
        /// For a press that starts on frame 100, the button goes down on 100 and up on 103. The
        /// method returns false through frame 105 and true on frame 106, when it also clears
        /// pressFrame for the next press.
        /// </summary>
        static bool Pressed(GameDriver d, VirtualPad pad, Buttons button)
        {
            if (pressFrame < 0) { pressFrame = d.Frame; pressed = button; pad.Set(button, true); }
            if (d.Frame == pressFrame + 3) pad.Set(pressed, false);
            if (d.Frame < pressFrame + 6) return false;
            // Clearing pressFrame marks the press as finished, so the next call starts a new one.
            pressFrame = -1;
            return true;
        }

        /// <summary>
        /// A full game (the test's own call turns the trial off): every pad joins, the first one
        /// starts with the given bot count in Open Seas.
        /// </summary>
        internal static Script FullRound(VirtualPad[] pads, int bots, Script s = null, ZennoNor.GamePlayMode mode = ZennoNor.GamePlayMode.OpenSea, AIType[] difficulty = null)
        {
            // This static switch takes the game out of trial mode before the title is reached.
            Guide.SimulateTrialMode = false;
            // A script passed in has the steps appended to it, and null starts a new one.
            s = (s ?? new Script()).Until(GameDriver.AtTitle).Press(pads[0], Buttons.A).Until(GameDriver.In("GameAndPlayers"));
            // Each further pad joins the game with Start.
            foreach (VirtualPad pad in pads.Skip(1)) s.Press(pad, Buttons.Start);
            s.Press(pads[0], Buttons.A).Until(GameDriver.In("GameBots"));
            // Right is pressed once per step of the mode's enum value, and the Until confirms the
            // mode that was reached.
            for (int i = 0; i < (int)mode; i++) s.Press(pads[0], Buttons.DPadRight);
            // Three presses down reach the bot-count row, and the Until checks the private
            // selector reads 3.
            s.Until(d => ZennoNor.KrudtMode == mode)
                .Press(pads[0], Buttons.DPadDown).Press(pads[0], Buttons.DPadDown).Press(pads[0], Buttons.DPadDown)
                .Until(d => d.Field<int>("Bot_Selector") == 3);
            // Each of up to six Thens moves botcount one step toward the target. For example,
            // going from 1 to 5 takes four Right presses, and the remaining Thens return true at
            // once.
            for (int i = 0; i < 6; i++)
                s.Then(d => pressFrame < 0 && d.Field<int>("botcount") == bots || Pressed(d, pads[0], d.Field<int>("botcount") < bots ? Buttons.DPadRight : Buttons.DPadLeft));
            s.Until(d => d.Field<int>("botcount") == bots);
            // Each bot's row: right steps its difficulty up from easy.
            for (int i = 0; difficulty != null && i < bots; i++)
            {
                s.Press(pads[0], Buttons.DPadDown);
                for (int k = 0; k < (int)difficulty[i]; k++) s.Press(pads[0], Buttons.DPadRight);
            }
            // Twenty frames into play lets the round settle before the first step that uses it.
            return s.Press(pads[0], Buttons.A).Until(GameDriver.In("Playing")).Wait(20);
        }

        internal static Script Fire(Script s, VirtualPad pad, Axis trigger)
        {
            // The trigger is held for 8 frames and then rested for 6, so each call takes 14
            // frames.
            return s.Do(d => pad.Set(trigger, 0.9f)).Wait(8).Do(d => pad.Set(trigger, 0f)).Wait(6);
        }

        static Script Broadside(Script s, VirtualPad pad, ControllerStyle style, int side)
        {
            // Outside Arcade, side +1 fires the right trigger and -1 the left.
            if (style != ControllerStyle.Arcade) return Fire(s, pad, side > 0 ? Axis.RightTrigger : Axis.LeftTrigger);
            // In Arcade the stick is left deflected, so the caller resets RightX once the shot has
            // registered.
            return s.Do(d => pad.Set(Axis.RightX, side));
        }

        public static void ModernScenario() { SteerAndFire(ControllerStyle.Modern); }
        public static void RetroScenario() { SteerAndFire(ControllerStyle.Retro); }
        public static void ArcadeScenario() { SteerAndFire(ControllerStyle.Arcade); }

        static void SteerAndFire(ControllerStyle style)
        {
            Ship ship = null;
            float heading = 0;
            Vector3 start = Vector3.Zero;
            int shots = 0;
            Script s = null;
            GameDriver d = GameDriver.Run(1, p =>
            {
                s = TrialRound(p[0], style)
                    .Do(d => { ship = ShipOf(PlayerIndex.One); Assert.Equal(style, ship.PlayerData.controllerLayout); })
                    .Do(d => { heading = ship.Ships_heading; start = ship.position; p[0].Set(Axis.LeftX, 0.8f); p[0].Set(Axis.LeftY, 0.6f); })
                    .Wait(90).Do(d => { p[0].Set(Axis.LeftX, 0); p[0].Set(Axis.LeftY, 0); })
                    .Do(d => Assert.True(Math.Abs(ship.Ships_heading - heading) > 0.05f, "heading " + heading + " -> " + ship.Ships_heading))
                    .Do(d => Assert.True(Vector3.Distance(start, ship.position) > 0.1f, "moved " + Vector3.Distance(start, ship.position)))
                    .Do(d => shots = ship.ShotsFired);
                // The triggers load and fire the broadsides; in Arcade the right stick aims and fires.
                Broadside(s, p[0], style, 1).Until(d => ship.ShotsFired == shots + 1).Do(d => p[0].Set(Axis.RightX, 0))
                    .Do(d => Assert.Contains(Engine.CannonBalls, b => b.Owner == ship)).Wait(50);
                // The second broadside fires the other side, and the total must reach two shots
                // above the baseline.
                Broadside(s, p[0], style, -1).Until(d => ship.ShotsFired == shots + 2).Do(d => p[0].Set(Axis.RightX, 0))
                    .Do(d => Assert.Equal(WeaponType.Basic, ship.weapon.CurrentWeapond))
                    .Press(p[0], Buttons.RightShoulder)
                    .Do(d => Assert.NotEqual(WeaponType.Basic, ship.weapon.CurrentWeapond))
                    .Do(d => Assert.True(ship.weapon.WeapondAmmo() > 0))
                    .Press(p[0], Buttons.LeftShoulder)
                    .Do(d => Assert.Equal(WeaponType.Basic, ship.weapon.CurrentWeapond));
                return s;
            }, 2500);
            Finish(d, s);
        }

        public static void WeaponsScenario()
        {
            Ship ship = null;
            CannonBall fired = null;
            float lowest = 0, depth = 0;
            bool bombs = false, bombSmoke = false, rocketSmoke = false, bounced = false;
            Script s = null;
            GameDriver d = GameDriver.Run(1, p =>
            {
                // The ship lies at the map's edge with its right broadside to the open sea, past the
                // islands, so that every shot comes down in the water. The bot is only a target
                // for the homing rocket: it is kept out of range.
                s = FullRound(p, 1).Do(d => ship = ShipOf(PlayerIndex.One))
                    .Do(d => { ship.position = new Vector3(0, 0, 8.5f); ship.Ships_heading = MathHelper.PiOver2; ship.velocity = Vector3.Zero; })
                    .Always(d => KeepBotsAway(ship));
                // Every Shoot starts with a 50-frame wait, so the weapons fire one after another
                // within a single script.
                Shoot(s, p[0], () => ship, WeaponType.Basic, typeof(CannonBall), b => fired = b);
                Shoot(s, p[0], () => ship, WeaponType.BigBomb, typeof(BigBomb), b => fired = b)
                    .Do(d => Assert.True(fired.damage > 20 && fired.explotionsize > 1));
                Shoot(s, p[0], () => ship, WeaponType.BottleOfRum, typeof(BottleOfRum), b => fired = b)
                    .Do(d => Assert.Equal(0, fired.damage));
                // The torpedo dives to the water line, then cruises there at a fixed depth.
                Shoot(s, p[0], () => ship, WeaponType.Torpedo, typeof(Torpedo), b => fired = b)
                    .Until(d => fired.position.Y < 0).Wait(10).Do(d => depth = fired.position.Y).Wait(20)
                    .Do(d => Assert.Equal(depth, fired.position.Y, 3));
                // The mine drops into the water and floats there, partly under.
                Shoot(s, p[0], () => ship, WeaponType.FloatingMine, typeof(Mine), b => fired = b)
                    .Until(d => ((Mine)fired).hitwater).Wait(60)
                    .Do(d => Assert.True(fired.status != BallStatus.dead && Math.Abs(fired.position.Y + 0.25f) < 0.1f, "mine at " + fired.position));
                // The rocket locks on to the bot and leaves a smoke trail.
                Shoot(s, p[0], () => ship, WeaponType.HomingRocket, typeof(HomingRocket), b => fired = b)
                    .Always(d => rocketSmoke |= (fired as HomingRocket)?.AddSmoke == true || d.Field<Engine>("engine").SimpleObjects.OfType<CloudSmoke>().Any())
                    .Until(d => rocketSmoke);
                // Rapid fire reloads in a fraction of the usual time.
                Shoot(s, p[0], () => ship, WeaponType.RapidFire, typeof(RapidFire), b => fired = b)
                    .Do(d => Assert.True(ship.weapon.ReloadTime() < 200));
                // The monkey bomb skips: it rises again after touching the water.
                Shoot(s, p[0], () => ship, WeaponType.MonkeyBomb, typeof(BouncingBomb), b => { fired = b; lowest = 1; })
                    .Always(d => { lowest = Math.Min(lowest, fired.position.Y); bounced |= lowest < 0.02f && fired.position.Y > lowest + 0.02f; })
                    .Until(d => bounced);
                // The air strike's marker lands, then bombs fall with a smoke trail.
                Shoot(s, p[0], () => ship, WeaponType.AirStrike, typeof(AirStrike), b => fired = b)
                    .Always(d => { bombs |= Engine.CannonBalls.OfType<AirStrike2>().Any(b => b.Owner == ship);
                                   bombSmoke |= d.Field<Engine>("engine").SimpleObjects.OfType<CloudSmoke>().Any(c =>
                                       Engine.CannonBalls.OfType<AirStrike2>().Any(b => Vector3.Distance(b.position, c.position) < 0.5f)); })
                    .Until(d => bombs && bombSmoke);
                return s;
            }, 6000);
            Finish(d, s);
        }

        /// <summary>Selects the weapon, fires the right broadside and waits for its projectile.</summary>
        static Script Shoot(Script s, VirtualPad pad, Func<Ship> ship, WeaponType weapon, Type projectile, Action<CannonBall> found)
        {
            int shots = 0;
            // Each call captures its own shots value, and it is read after the wait, so earlier
            // shots do not count toward this one.
            s.Wait(50).Do(d => { ship().weapon.CurrentWeapond = weapon; shots = ship().ShotsFired; });
            return Fire(s, pad, Axis.RightTrigger).Until(d =>
            {
                // The exact type match and the newest-first choice pick this weapon's latest
                // projectile. The step also waits for ShotsFired to change.
                CannonBall b = Engine.CannonBalls.LastOrDefault(c => c.Owner == ship() && c.GetType() == projectile);
                if (b == null || ship().ShotsFired == shots) return false;
                found(b);
                return true;
            });
        }

        public static void HitScenario()
        {
            Ship one = null, two = null;
            float health = 0;
            Script s = null;
            GameDriver d = GameDriver.Run(2, p =>
            {
                // Two human pads and no bots, so only the two players' ships take part.
                s = FullRound(p, 0).Do(d => { one = ShipOf(PlayerIndex.One); two = ShipOf(PlayerIndex.Two); health = two.health; })
                    .Until(d => two.safetime <= 0 && one.safetime <= 0)
                    // A ball fired by one lands on two: two loses health and one scores the hit.
                    .Do(d => HitWith(one, two, WeaponType.Basic))
                    .Until(d => two.health < health)
                    .Do(d => { Assert.Equal(health - 20, two.health); Assert.Equal(15, one.score); Assert.Equal(1, one.ShotsHit); })
                    .Do(d => Assert.Equal(15, d.Field<Engine>("engine").ScoreMatrix[one.scoreindex, two.scoreindex]))
                    // Rum does no harm but turns the steering around.
                    .Do(d => HitWith(one, two, WeaponType.BottleOfRum))
                    .Until(d => two.sailing == SailStatus.stering_reversed);
                // Up to six further Basic hits at 20 each cover the health left after the first
                // hit. Once two has sunk, the remaining steps do nothing.
                for (int i = 0; i < 6; i++)
                    s.Then(d => two.health <= 0 || HitWith(one, two, WeaponType.Basic)).Wait(2);
                s.Until(d => two.health <= 0)
                    .Do(d => { Assert.Equal(1, one.Kills); Assert.Equal(1, two.Deaths); })
                    .Do(d => Assert.Equal(100, d.Field<Engine>("engine").ScoreMatrix[one.scoreindex, two.scoreindex]))
                    // The wreck leaves debris and a chest.
                    .Until(d => d.Field<Engine>("engine").Animations.Any(o => o.GetType().Name == "ShipDebris"))
                    // Open Seas brings a sunk ship back with full health.
                    .Until(d => two.health == 100)
                    .Do(d => Assert.True(one.score >= 15 + 10 + 100, "score " + one.score))
                    // Holding Y shows the scores.
                    .Do(d => p[0].Set(Buttons.Y, true)).Until(d => d.Field<Engine>("engine").ShowCurrentScores)
                    // and the HUD's health and weapon panels.
                    .Do(d => Assert.True(one.HealthInfo && one.WeaponInfo && one.ScoresInfo)).Do(d => p[0].Set(Buttons.Y, false));
                return s;
            }, 9000);
            Finish(d, s);
        }

        /// <summary>Puts a ball of the owner's chosen weapon on the target, for the engine to collide.</summary>
        internal static bool HitWith(Ship owner, Ship target, WeaponType weapon)
        {
            // One unit of the weapon is added first, so the shot has ammo even when the owner
            // holds none.
            owner.weapon.Add(weapon, 1);
            owner.weapon.CurrentWeapond = weapon;
            // The shot starts 0.05 above the target with zero velocity, and adding it to
            // Engine.CannonBalls lets the engine's own collision handle the hit and the scoring.
            CannonBall ball = owner.weapon.FireWeapond(target.position + new Vector3(0, 0.05f, 0), Vector3.Zero, 0, owner, ZennoNor.R);
            Engine.CannonBalls.Add(ball);
            // It always returns true, so it can close a Then step, or pair with && false to keep
            // one open.
            return true;
        }

        public static void ChestScenario()
        {
            Ship ship = null, bot = null;
            TreasureChest chest = null;
            GameCollisionObject island = null;
            Vector2 heading = Vector2.Zero;
            float score = 0, health = 0, ammo = 0;
            Script s = null;
            // Three bots give the chest a contest, and one bot is kept as the target for the push
            // test.
            GameDriver d = GameDriver.Run(1, p => s = FullRound(p, 3)
                .Do(d => { ship = ShipOf(PlayerIndex.One); bot = Engine.Ships.First(x => x.AI); })
                .Until(d => (chest = Engine.Treasures.FirstOrDefault(t => t.GetType() == typeof(TreasureChest) && t.valid)) != null)
                .Do(d => { score = ship.score; health = ship.health -= 30; ammo = ship.weapon.SpecialAmmo() + ship.weapon.WeapondAmmo(WeaponType.FloatingMine)
                           + ship.weapon.WeapondAmmo(WeaponType.BottleOfRum) + ship.weapon.WeapondAmmo(WeaponType.AirStrike);
                           ship.position = new Vector3(chest.position.X, 0, chest.position.Z); })
                .Until(d => !chest.valid)
                .Do(d => Assert.True(ship.score > score || ship.health > health || ship.weapon.SpecialAmmo() + ship.weapon.WeapondAmmo(WeaponType.FloatingMine)
                           + ship.weapon.WeapondAmmo(WeaponType.BottleOfRum) + ship.weapon.WeapondAmmo(WeaponType.AirStrike) > ammo, "the chest gave nothing"))
                // Ships that touch push each other apart.
                .Do(d => ship.position = bot.position + new Vector3(0.15f, 0, 0)).Wait(30)
                .Do(d => Assert.True(Vector3.Distance(ship.position, bot.position) > 0.15f, "ships still at " + Vector3.Distance(ship.position, bot.position)))
                // Sailing into an island costs health and the ship is pushed off.
                .Do(d => p[0].Set(Axis.LeftY, 1)).Wait(60)
                .Do(d => { island = Level.Islands.Values[0]; health = ship.health;
                           heading = Vector2.Normalize(new Vector2(ship.velocity.X, ship.velocity.Z));
                           // The ship is placed 0.6 short of the first island's centre along its
                           // heading, so sailing on runs it into the island.
                           ship.position = island.position - new Vector3(heading.X, 0, heading.Y) * 0.6f; })
                .Until(d => ship.health < health)
                .Do(d => p[0].Set(Axis.LeftY, 0))
                // The clock counts down, about 1.2 round seconds a second.
                .Do(d => health = d.Field<Engine>("engine").LevelTime).Wait(60)
                .Do(d => Assert.InRange(health - d.Field<Engine>("engine").LevelTime, 0.5f, 2f)), 4000);
            Finish(d, s);
        }

        public static void CameraScenario()
        {
            Script s = null;
            GameDriver d = GameDriver.Run(2, p =>
            {
                // Two pads and two bots. The zoom setting starts at ZoomPlayers, which follows
                // only the human ships.
                s = FullRound(p, 2).Do(d => Assert.Equal(ZoomValues.ZoomPlayers, ZennoNor.AllowZoom)).Wait(60)
                    .Do(d => CameraOver(d, Engine.Ships.Where(sh => !sh.AI)))
                    // The zoom frame holds the players' ships.
                    .Do(d => Assert.All(Engine.Ships.Where(sh => !sh.AI), sh => Assert.False(d.Field<LevelMoving>("TheLevel").DetectZoomBoundary(sh.position))))
                    .Do(d => ZennoNor.AllowZoom = ZoomValues.ZoomAll).Wait(90)
                    .Do(d => CameraOver(d, Engine.Ships))
                    // Without zoom the camera keeps one height and still follows the players.
                    .Do(d => ZennoNor.AllowZoom = ZoomValues.NoZoom).Wait(90)
                    .Do(d => Assert.Equal(8.5f, ZennoNor.Zoom))
                    .Do(d => CameraOver(d, Engine.Ships.Where(sh => !sh.AI)));
                return s;
            }, 4000);
            Finish(d, s);
        }

        /// <summary>The camera centre lies among the ships it follows.</summary>
        static void CameraOver(GameDriver d, System.Collections.Generic.IEnumerable<Ship> ships)
        {
            // For ships at X = -2 and X = 3, the centre's X must lie in [-3, 4], because 1 is
            // added on each side; Z is checked the same way.
            Vector3 centre = d.Field<Vector3>("CenterPosition");
            float minX = ships.Min(x => x.position.X) - 1, maxX = ships.Max(x => x.position.X) + 1;
            float minZ = ships.Min(x => x.position.Z) - 1, maxZ = ships.Max(x => x.position.Z) + 1;
            Assert.InRange(centre.X, minX, maxX);
            Assert.InRange(centre.Z, minZ, maxZ);
        }

        public static void FullGameScenario()
        {
            Ship one = null, two = null;
            Script s = null;
            // Two pads and two bots make four ships, two of them bots.
            GameDriver d = GameDriver.Run(2, p => s = FullRound(p, 2)
                .Do(d => { one = ShipOf(PlayerIndex.One); two = ShipOf(PlayerIndex.Two); })
                .Do(d => Assert.Equal(4, Engine.Ships.Count))
                .Do(d => Assert.Equal(2, Engine.Ships.Count(x => x.AI)))
                .Until(d => two.safetime <= 0 && one.safetime <= 0)
                .Do(d => HitWith(one, two, WeaponType.Basic)).Until(d => one.score > 0)
                .Do(d => HitWith(two, one, WeaponType.Basic)).Until(d => two.score > 0)
                .Do(d =>
                {
                    // Each player's hit on the other must show in both directions of the matrix.
                    int[,] m = d.Field<Engine>("engine").ScoreMatrix;
                    Assert.True(m[one.scoreindex, two.scoreindex] > 0 && m[two.scoreindex, one.scoreindex] > 0);
                }), 4000);
            Finish(d, s);
        }

        public static void RoundEndScenario()
        {
            Script s = null;
            GameDriver d = GameDriver.Run(1, p => s = FullRound(p, 1)
                .Do(d => { Ship one = ShipOf(PlayerIndex.One); one.score = 777; one.ShotsFired = 4; one.ShotsHit = 3; })
                .Do(d => d.Field<Engine>("engine").LevelTime = 0.3f)
                .Until(GameDriver.In("HighScoreStatistics"))
                .Do(d =>
                {
                    HighScore table = d.Field<HighScore>("highscore");
                    // The table's private Scores list is read by reflection to reach each player's
                    // row.
                    var stats = (System.Collections.Generic.SortedList<int, HighScoreElement>)typeof(HighScore)
                        .GetField("Scores", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(table);
                    HighScoreElement mine = stats.Values.First(e => e.PlayerName == "Player One");
                    Assert.Equal(777, mine.Score);
                    Assert.Equal(75, mine.FiringAccuracy);
                    Assert.NotNull(mine.FavoriteTarget);
                    Assert.NotNull(mine.Nemesis);
                })
                .Press(p[0], Buttons.A).Until(GameDriver.In("HighScore"))
                .Until(d => HighScore.HighScoreStorage.Data.Any(e => e.Score == 777))
                .Press(p[0], Buttons.A).Until(GameDriver.AtTitle)
                // After a finished round, Y on the title shows that round's statistics.
                .Press(p[0], Buttons.Y).Until(GameDriver.In("HighScoreStatistics")), 4000);
            Finish(d, s);
        }

        public static void RestartScenario()
        {
            // No pad is used here. The run ends once the title shows and the storage has loaded a
            // row for Player One with 777, within 600 frames.
            GameDriver d = GameDriver.Run(d => GameDriver.AtTitle(d) && HighScore.HighScoreStorage.LoadPerformed
                && HighScore.HighScoreStorage.Data.Any(e => e.PlayerName == "Player One" && e.Score == 777), 600);
            Assert.True(d.Finished, "the saved table was not read back");
        }
    }
}
