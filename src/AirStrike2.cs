/*
 * Moves a pooled air bomb straight along its launch direction, at a speed proportional to power
 * and with a slight random wobble, until it nears the sea and starts sinking. Init copies the
 * static models loaded by LoadContent, so LoadContent must run first. Update then steps the
 * position by dt each frame and sets the public AddSmoke flag at random intervals.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ZennoNor
{
    public class AirStrike2 : CannonBall
    {
        public static MemoryManager<AirStrike2> MEM = new MemoryManager<AirStrike2>();
        public static Model RocketModel;
        public static Matrix[] RocketTransforms;
        private static Model RocketModelCollision;
        public bool AddSmoke = false;
        private float GenerateSmokeTime = 0f;

        /// <summary>
        /// Init sets it to this base speed times power.
        /// </summary>
        private float RocketSpeed = 0.005f;
        private Random R;

        public override void Free()
        {
            MEM.FREE(this);
        }

        public static void LoadContent(ContentManager Content)
        {
            RocketModel = Content.Load<Model>(@"Models\CannonBalls\AirBomb");
            RocketTransforms = new Matrix[RocketModel.Bones.Count];
            RocketModel.CopyAbsoluteBoneTransformsTo(RocketTransforms);
            RocketModelCollision = Content.Load<Model>(@"Models\CannonBalls\cannonball");
        }

        public AirStrike2()
        { }

        public void Init(Vector3 InitialPosition, Vector3 InitialDirection, float power, Ship owner, Random inR)
        {
            // Initializing
            status = BallStatus.flying;
            model = RocketModel;
            transforms = RocketTransforms;
            Collisionmodel = RocketModelCollision;
            initialPosition = InitialPosition;
            initialDirection = InitialDirection;
            yawPitchRoll = Vector3.Zero;
            velocity = new Vector3(0, 0, 0);
            scale = 1;
            alpha = 1;
            time = 0;
            R = inR;
            rotation = Vector3.Zero;
            // Power scales the speed here rather than the direction. Power 2 gives 0.01, so a unit
            // direction moves 0.16 per 16 ms frame.
            RocketSpeed = 0.005f * power;
            valid = true;

            // the others parameters
            weapond = WeaponType.Rocket;
            Owner = owner;
            position = initialPosition;
            // At 85 damage and 20 points, this is the strongest of these projectiles.
            damage = 85;
            points = 20;
            AddSmoke = false;
            GenerateSmokeTime = 0f;
        }

        public override void Update(GameTime t, List<Ship> ShipsInLevel, Level level)
        {
            if (status != BallStatus.none)
            {
                float dt = (float)t.ElapsedGameTime.TotalMilliseconds;
                time += dt * 0.003f;

                position.X += RocketSpeed * initialDirection.X * dt;
                position.Z += RocketSpeed * initialDirection.Z * dt;
                position.Y += RocketSpeed * initialDirection.Y * dt;

                // Orientation is rebuilt every frame: yaw and pitch jitter between -0.10 and 0.09
                // radians around a fixed roll of -π/2, independent of the flight direction.
                float yaw = (R.Next(-10, 10) / 100.0f);
                float pitch = (R.Next(-10, 10) / 100.0f);
                yawPitchRoll = new Vector3(yaw, pitch, -MathHelper.PiOver2);

                // Start sinking when approaching the sea's surface.
                if (position.Y < -0.05f)
                {
                    // It sinks at -0.05, which is higher than the -0.2 to -0.28 thresholds the
                    // other projectiles use.
                    status = BallStatus.sinking;
                }

                // The threshold of 25 to 99 is drawn anew each frame. Update only ever sets
                // AddSmoke, and within this class only Init clears it.
                float generateSmokeDuration = (float)R.Next(25, 100);
                if (AnimationObject.GetTime(t) - GenerateSmokeTime > generateSmokeDuration)
                {
                    GenerateSmokeTime = AnimationObject.GetTime(t);
                    AddSmoke = true;
                }
            }
        } // End void Update

    } // End class AirStrike2
} // End namespace ZennoNor
