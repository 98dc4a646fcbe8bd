/*
 * Moves a cluster-bomb projectile through its flight each frame, and defines the treasure payload
 * types. The shared static models must be loaded by LoadContent before any ClusterBomb is built,
 * because the constructor copies them into the instance. Update advances an internal clock and
 * follows a launch arc until launch_time. On the first frame past it, Update switches status2nd to
 * deployed, swaps in the small model and pins initialPosition at the current point. Dropping below
 * the water line turns the ball to sinking. The Treasure classes only pair a content kind with an
 * amount.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace ZennoNor
{
    /// <summary>
    /// Extended CannonBall Class
    /// </summary>
    public class ClusterBomb : CannonBall
    {
        /// <summary>
        /// Kept apart from the inherited status: launch until the clock first passes launch_time in
        /// Update, then deployed for the rest of the ball's life.
        /// </summary>
        public ClusterBombStatus status2nd;
        // static loaded once for efficieny
        private static Model CannonBallModel;
        private static Model SmallCannonBallModel;
        private static Model CannonBallCollision;

        Random Rbomb;

        /// <summary>
        /// Must run before any constructor call, otherwise model and Collisionmodel are copied as
        /// null.
        /// </summary>
        public static void LoadContent(ContentManager Content)
        {
            CannonBallModel = Content.Load<Model>("Models\\CannonBalls\\cannonball");
            SmallCannonBallModel = Content.Load<Model>("Models\\CannonBalls\\CannonBallSmall");
            CannonBallCollision = Content.Load<Model>("Models\\CannonBalls\\cannonball");
        }

        public ClusterBomb(Vector3 InitialPosition, Vector3 InitialDirection, float power, Ship owner,Random R)
        {
            status2nd = ClusterBombStatus.launch;

            model = CannonBallModel;
            Collisionmodel = CannonBallCollision;
            initialPosition = InitialPosition;

            // The direction is scaled by power, e.g. (1, 0.5, 0) with power 2 gives (2, 1, 0),
            // which Update multiplies by terms of the clock.
            initialDirection = Vector3.Multiply(InitialDirection, power);

            // cannonball angle set to 0 as the ball's rotation is fixed.
            yawPitchRoll = Vector3.Zero;
            velocity = Vector3.Zero;
            rotation.X = 0f;
            rotation.Y = 0f;
            rotation.Z = 0f;

            scale = 1f;
            alpha = 1f;
            time = 0f;
            weapond = WeaponType.HomingRocket;

            Owner = owner;
            position = initialPosition;

            Rbomb = R;
        }

        /// <summary>
        /// With the 0.003 factor in Update this is 600 ms of game time, about 36 frames at 16.7 ms
        /// each.
        /// </summary>
        float launch_time = 1.8f;

        public override void Update(GameTime t, List<Ship> ShipsInLevel, Level level)
        {
            if (status != BallStatus.dead)
            {
                // How fast are we going?

                float dt = (float)t.ElapsedGameTime.TotalMilliseconds;
                // The clock holds total scaled time since construction and is never reset, so the
                // sinking formula below reads the same running value.
                time += dt * 0.003f;

                if (time < launch_time)
                {
                    // Horizontal travel grows with a logarithm, so the ball slows as it flies: at
                    // time 1.8, Log10(1.6) * 3 is about 0.61 times the direction component.
                    position.X = initialPosition.X + (float)(Math.Log10(time / 3 + 1)) * 3 * initialDirection.X;
                    position.Z = initialPosition.Z + (float)(Math.Log10(time / 3 + 1)) * 3 * initialDirection.Z;
                    // Vertical position is a quadratic in time, so the sign and size of Gravity
                    // decide how the arc bends.
                    position.Y = initialPosition.Y + time * initialDirection.Y + time * time * Gravity;
                }
                else if (status2nd == ClusterBombStatus.launch)
                {
                    // Runs once, since status2nd is no longer launch afterwards; from then on no
                    // branch changes X or Z, so the ball holds where the arc ended.
                    status2nd = ClusterBombStatus.deployed;
                    model = SmallCannonBallModel;
                    initialPosition = position;
                }
                if (status == BallStatus.sinking)
                {
                    // Checked after the launch branch, so on the same frame the sinking Y replaces
                    // the arc Y; it uses the total clock, not time since sinking began.
                    position.Y = initialPosition.Y + time * Gravity_in_water;
                }
                // Once Y is below -0.05 the ball is marked sinking, and the sinking branch drives
                // Y from the next frame.
                if (position.Y < -0.05f)
                {
                    status = BallStatus.sinking;
                }

            }
        }
    }

    #region Treasures
    /// <summary>
    /// The default constructor gives Gold with amount 0; each subclass constructor runs it first
    /// and then overwrites both fields.
    /// </summary>
    public class Treasure
    {
        public TreasureInsideContent ValuableContent;
        public int amount;


        public Treasure()
        {
            ValuableContent = TreasureInsideContent.Gold;
            amount = 0;
        }

        public Treasure(int amountofgold)
        {
            ValuableContent = TreasureInsideContent.Gold;
            amount = amountofgold;
        }
    }

    public class AmmoTreasure : Treasure
    {
        /// <summary>
        /// Names the weapon that amount counts ammunition for.
        /// </summary>
        public WeaponType ammo;
        public AmmoTreasure(WeaponType Ammo, int AmountOfAmmo)
        {
            ValuableContent = TreasureInsideContent.Weapond;
            amount = AmountOfAmmo;
            ammo = Ammo;
        }
    }

    public class HealthTreasure : Treasure
    {
        public HealthTreasure(int AmountOfHealth)
        { ValuableContent = TreasureInsideContent.Health; amount = AmountOfHealth; }
    }

    public class AztecTreasure : Treasure
    {
        public AztecTreasure(int AmountOfCoins)
        { ValuableContent = TreasureInsideContent.AztecGold; amount = AmountOfCoins; }
    }

    public class DiamondTreasure : Treasure
    {
        public DiamondTreasure(int AmountOfDiamonds)
        { ValuableContent = TreasureInsideContent.Diamond; amount = AmountOfDiamonds; }
    }
    #endregion

}
