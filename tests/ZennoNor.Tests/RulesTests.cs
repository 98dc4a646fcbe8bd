using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace ZennoNor.Tests
{
    public class WeaponsSystemTests
    {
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

            w.Next();
            Assert.Equal(WeaponType.Torpedo, w.CurrentWeapond);
            w.Next();
            Assert.Equal(WeaponType.RapidFire, w.CurrentWeapond);
            w.Next();
            Assert.Equal(WeaponType.Basic, w.CurrentWeapond);
            w.Previous();
            Assert.Equal(WeaponType.RapidFire, w.CurrentWeapond);

            w.ClearLoad();
            w.Next();
            Assert.Equal(WeaponType.Basic, w.CurrentWeapond);
        }

        [Fact]
        public void ReloadIsShortWithRapidFireAndLongerForBots()
        {
            WeaponsSystem w = new WeaponsSystem();
            Assert.Equal(750f, w.ReloadTime());
            Assert.Equal(750f + 1200f, w.ReloadTime(AIType.easy));
            w.Add(WeaponType.RapidFire, 1);
            w.CurrentWeapond = WeaponType.RapidFire;
            Assert.Equal(160f + 60f, w.ReloadTime(AIType.hard));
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
            Assert.Equal("2:05", clock.GetTimeClock(125.9f));
            Assert.Equal("0:00", clock.GetTimeClock(0f));
            Assert.Equal("", clock.GetTimeClock(3600f));
        }

        [Fact]
        public void FrameOrdersCornersAndCentresWithTheCameraShift()
        {
            Frame f = new Frame(new Vector3(10, 1, 4), new Vector3(0, 2, -2));
            Assert.Equal(new Vector3(0, 1, -2), f.MinLeft);
            Assert.Equal(new Vector3(10, 2, 4), f.MaxRight);
            Assert.Equal(new Vector3(10, 0, 6), f.Size());
            Assert.Equal(new Vector3(5.5f, 0, 1), f.CameraCenter());
        }
    }
}
