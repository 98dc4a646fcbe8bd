/*
 * Tests for the game's rules: weapon ammo, cycling and reload times; projectile, chest and mine
 * motion advanced by hand-built GameTime steps; spawn-grid lookup; trigger and thumbstick edge
 * detection; clock text and frame geometry. Each test builds its objects and drives Update or the
 * queries itself, so expected values follow from the inputs shown.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace ZennoNor.Tests
{
    public class WeaponsSystemTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so the static projectile pools are replaced
        /// before every test.
        /// </summary>
        public WeaponsSystemTests()
        {
            CannonBall.MEM = new MemoryManager<CannonBall>(1);
            BigBomb.MEM = new MemoryManager<BigBomb>(1);
        }

        [Fact]
        public void FiringUsesOneRoundThenFallsBackToBasic()
        {
            WeaponsSystem w = new WeaponsSystem();
            w.Add(WeaponType.BigBomb, 1);
            w.CurrentWeapond = WeaponType.BigBomb;

            // With one BigBomb round selected, the first shot returns a BigBomb and empties it;
            // the second shot, with no rounds left, comes out as Basic and leaves the count at
            // zero.
            Assert.IsType<BigBomb>(w.FireWeapond(Vector3.Zero, Vector3.Forward, 1f, null, new System.Random(1)));
            Assert.Equal(0, w.WeapondAmmo(WeaponType.BigBomb));
            CannonBall basic = w.FireWeapond(Vector3.Zero, Vector3.Forward, 1f, null, new System.Random(1));
            Assert.Equal(WeaponType.Basic, basic.weapond);
            Assert.Equal(0, w.WeapondAmmo(WeaponType.BigBomb));
            // One big bomb and one basic shot: the tie goes to Basic.
            Assert.Equal(WeaponType.Basic, w.FavoriteWeapon());
        }

        [Fact]
        public void CyclingSkipsEmptyWeaponsAndWraps()
        {
            WeaponsSystem w = new WeaponsSystem();
            w.Add(WeaponType.Torpedo, 2);
            w.Add(WeaponType.RapidFire, 3);

            // Starting on Basic, Next visits only weapons that have ammo and wraps back to Basic;
            // Previous steps back from Basic to RapidFire.
            w.Next();
            Assert.Equal(WeaponType.Torpedo, w.CurrentWeapond);
            w.Next();
            Assert.Equal(WeaponType.RapidFire, w.CurrentWeapond);
            w.Next();
            Assert.Equal(WeaponType.Basic, w.CurrentWeapond);
            w.Previous();
            Assert.Equal(WeaponType.RapidFire, w.CurrentWeapond);

            // After ClearLoad no weapon but Basic has ammo, so Next stays on Basic.
            w.ClearLoad();
            w.Next();
            Assert.Equal(WeaponType.Basic, w.CurrentWeapond);
        }

        [Fact]
        public void ReloadIsShortWithRapidFireAndLongerForBots()
        {
            WeaponsSystem w = new WeaponsSystem();
            // Worked numbers: Basic alone is 750; an easy bot adds 1200; RapidFire is 160 and a
            // hard bot adds 60 to it.
            Assert.Equal(750f, w.ReloadTime());
            Assert.Equal(750f + 1200f, w.ReloadTime(AIType.easy));
            w.Add(WeaponType.RapidFire, 1);
            w.CurrentWeapond = WeaponType.RapidFire;
            Assert.Equal(160f + 60f, w.ReloadTime(AIType.hard));
        }
    }

    /// <summary>Projectiles, chests and mines as the engine updates them, frame by frame.</summary>
    public class ProjectileTests
    {
        static GameTime Step(int frame)
        {
            return new GameTime(TimeSpan.FromMilliseconds(16 * frame), TimeSpan.FromMilliseconds(16));
        }

        [Fact]
        public void BallFromAHeightSinksOnDownFromWhereItHitTheWater()
        {
            CannonBall ball = new CannonBall();
            ball.Init(new Vector3(0, 1, 0), new Vector3(1, 0.5f, 0), 1f, null);
            int frame = 0;
            while (ball.status != BallStatus.sinking) ball.Update(Step(++frame), null, null);
            // From the frame it hit the water up to frame 200, each update must put Y strictly
            // below the previous frame's value.
            for (float y = ball.position.Y; frame < 200; y = ball.position.Y)
            {
                ball.Update(Step(++frame), null, null);
                Assert.True(ball.position.Y < y, "the ball rose from " + y + " to " + ball.position.Y);
            }
        }

        [Fact]
        public void AirStrikeRocketFliesDownIntoTheSea()
        {
            AirStrike rocket = new AirStrike();
            rocket.Init(new Vector3(0, 0.5f, 0), new Vector3(0.2f, -1, 0), 1f, null, new Random(1), AirStrikeStatus.strike);
            // The 2000-frame cap makes a rocket that never sinks fail the assert instead of
            // looping forever.
            for (int frame = 1; frame < 2000 && rocket.status != BallStatus.sinking; frame++) rocket.Update(Step(frame), null, null);
            Assert.Equal(BallStatus.sinking, rocket.status);
            Assert.True(rocket.position.X > 0.1f, "rocket at " + rocket.position);
        }

        [Fact]
        public void PlacedChestAndMinesFloatWhateverTheirLastUse()
        {
            Level sea = new Level();
            TreasureChest chest = new TreasureChest();
            chest.Init(Vector3.Zero, new Random(1), true, Step(0));
            // A 2.5 s step at 14 s leaves the randomly initialised chest invalid, which is the
            // used state the next Init must undo.
            chest.Update(new GameTime(TimeSpan.FromSeconds(14), TimeSpan.FromSeconds(2.5)), sea);
            Assert.False(chest.valid);
            // Placing the chest again with a Treasure brings it back: one 16 ms update later it is
            // valid.
            chest.Init(new Vector3(1, 0, 1), 0.5f, 0f, new Treasure(20));
            chest.Update(new GameTime(TimeSpan.FromSeconds(14.016), TimeSpan.FromMilliseconds(16)), sea);
            Assert.True(chest.valid);

            Mine reused = new Mine();
            reused.Init(Vector3.Zero, Vector3.UnitX, 1f, null, new Random(1));
            // Marks a used mine dead so SetMine is checked on both a new mine and one with
            // leftover state.
            reused.status = BallStatus.dead;
            foreach (Mine mine in new[] { new Mine(), reused })
            {
                mine.SetMine(new Vector3(2, 0, 3), 0.5f, 0f);
                mine.Update(Step(1), null, sea);
                Assert.Equal(new Vector3(2, -0.25f, 3), mine.position);
            }
        }

        [Fact]
        public void SpawnGridGivesThePointNearestTheCellThatHoldsThePosition()
        {
            SpawnGrid.LoadContent(10);
            SpawnGrid grid = new SpawnGrid(10, 5, new List<Vector2> { new Vector2(0.5f, 0.5f), new Vector2(1.6f, 1.6f) });
            // (0.8, 0.8) gets the point at (0.5, 0.5); a position at negative X gets null instead
            // of a point.
            Assert.Equal(new Vector2(0.5f, 0.5f), grid.GetClosestPoint(new Vector3(0.8f, 0, 0.8f)));
            Assert.Null(grid.GetClosestPoint(new Vector3(-5.2f, 0, 0)));
        }
    }

    public class InputEdgeTests
    {
        static GamePadState Pad(float leftTrigger, Vector2 leftStick)
        {
            return new GamePadState(new GamePadThumbSticks(leftStick, Vector2.Zero), new GamePadTriggers(leftTrigger, 0f),
                new GamePadButtons(), new GamePadDPad());
        }

        [Fact]
        public void TriggerFiresOnceAndRearmsOnlyBelowTheLowThreshold()
        {
            TriggerState left = TriggerState.Zero, right = TriggerState.Zero;
            InputInterface.TriggerUpdate(Pad(0.7f, Vector2.Zero), ref left, ref right);
            Assert.Equal(TriggerState.Active, left);
            Assert.Equal(TriggerState.Zero, right);

            // After a query has turned Active into One, dropping to 0.3 is not low enough to
            // rearm, so pressing to 0.7 leaves One; only 0.05 rearms the trigger to Active.
            left = TriggerState.One; // consumed by a query
            InputInterface.TriggerUpdate(Pad(0.3f, Vector2.Zero), ref left, ref right);
            InputInterface.TriggerUpdate(Pad(0.7f, Vector2.Zero), ref left, ref right);
            Assert.Equal(TriggerState.One, left);

            InputInterface.TriggerUpdate(Pad(0.05f, Vector2.Zero), ref left, ref right);
            InputInterface.TriggerUpdate(Pad(0.7f, Vector2.Zero), ref left, ref right);
            Assert.Equal(TriggerState.Active, left);
        }

        [Fact]
        public void StickQueryConsumesThePushAndAFlickRearmsTheOtherSide()
        {
            InputInterface.PlayerFourLeftThumb = new InputInterface.ThumbTrigger();
            InputInterface.PlayerFourRightThumb = new InputInterface.ThumbTrigger();
            // The first positive-X query after a push is true and the repeat false, because the
            // query consumes the push; a flick to -0.8 rearms the positive side.
            InputInterface.ThumbStickUpdate(Pad(0, new Vector2(0.8f, 0)), ref InputInterface.PlayerFourLeftThumb, ref InputInterface.PlayerFourRightThumb);
            Assert.True(InputInterface.INX360LeftThumbXPos(PlayerIndex.Four));
            Assert.False(InputInterface.INX360LeftThumbXPos(PlayerIndex.Four));

            InputInterface.ThumbStickUpdate(Pad(0, new Vector2(-0.8f, 0)), ref InputInterface.PlayerFourLeftThumb, ref InputInterface.PlayerFourRightThumb);
            Assert.True(InputInterface.INX360LeftThumbXNeg(PlayerIndex.Four));
            InputInterface.ThumbStickUpdate(Pad(0, new Vector2(0.8f, 0)), ref InputInterface.PlayerFourLeftThumb, ref InputInterface.PlayerFourRightThumb);
            Assert.True(InputInterface.INX360LeftThumbXPos(PlayerIndex.Four));
        }
    }

    public class ClockAndFrameTests
    {
        [Fact]
        public void ClockShowsMinutesAndPaddedSecondsBelowAnHour()
        {
            TimeClock clock = new TimeClock();
            // 125.9 s truncates to 125 s, 2 minutes and 5 seconds padded to two digits; 3600 s, a
            // full hour, gives an empty string.
            Assert.Equal("2:05", clock.GetTimeClock(125.9f));
            Assert.Equal("0:00", clock.GetTimeClock(0f));
            Assert.Equal("", clock.GetTimeClock(3600f));
        }

        [Fact]
        public void FrameOrdersCornersAndCentresWithTheCameraShift()
        {
            // Corners are the per-axis minimum and maximum of the two vectors; Size zeroes Y;
            // CameraCenter is the Z midpoint 1 and the X midpoint 5 moved by 0.5.
            Frame f = new Frame(new Vector3(10, 1, 4), new Vector3(0, 2, -2));
            Assert.Equal(new Vector3(0, 1, -2), f.MinLeft);
            Assert.Equal(new Vector3(10, 2, 4), f.MaxRight);
            Assert.Equal(new Vector3(10, 0, 6), f.Size());
            Assert.Equal(new Vector3(5.5f, 0, 1), f.CameraCenter());
        }
    }
}
