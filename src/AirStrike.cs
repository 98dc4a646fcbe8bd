/*
 * Drives one pooled air-strike projectile in one of two roles chosen at Init. As a marker it arcs
 * to the sea and then waits; as a rocket it flies in a straight line until it sinks. LoadContent
 * must run before Init, because Init copies the static marker or rocket models and bone transforms
 * into the instance. Each frame, Update advances a scaled clock and the position. It also raises
 * the Strike trigger when the marker lands and sets AddSmoke at random intervals while a rocket
 * flies.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ZennoNor
{
    public class AirStrike : CannonBall
    {
        /// <summary>
        /// Pool shared by every AirStrike; Free hands this instance back to it, and Init is what
        /// prepares a reused instance.
        /// </summary>
        public static MemoryManager<AirStrike> MEM = new MemoryManager<AirStrike>();
        public static int StrikePower = 6;
        public static float StrikeRange = 1.3f;
        public static float StrikePerturbation = 0.25f;
        public static Model MarkerModel;
        public static Matrix[] MarkerTransforms;
        public static Model RocketModel;
        public static Matrix[] RocketTransforms;
        private static Model MarkerModelCollision;
        private static Model RocketModelCollision;
        public AirStrikeStatus status2nd = AirStrikeStatus.launch;
        public Trigger Strike = Trigger.Zero;
        private bool AddSmoke = false;
        private float GenerateSmokeTime = 0f;

        /// <summary>
        /// Distance per millisecond per unit of initialDirection in the strike role. With power 10
        /// and a unit direction, a 16.7 ms frame moves the rocket about 9.1 × 0.0001 × 16.7 ≈
        /// 0.015.
        /// </summary>
        private float RocketSpeed = 0.0001f;
        private Random R;
        /// <summary>
        /// Clock value at which a landed marker is declared dead; it only means something after
        /// Strike has left Zero.
        /// </summary>
        private float ImpactTimeDelay = 0;

        public override void Free()
        {
            MEM.FREE(this);
        }

        public static void LoadContent(ContentManager Content)
        {
            // Marker model
            MarkerModel = Content.Load<Model>(@"Models\CannonBalls\AirStrikeMarker");
            // Bone transforms are computed once here and shared by every instance that draws this
            // model.
            MarkerTransforms = new Matrix[MarkerModel.Bones.Count];
            MarkerModel.CopyAbsoluteBoneTransformsTo(MarkerTransforms);
            // Rockets
            RocketModel = Content.Load<Model>(@"Models\CannonBalls\Rocket");
            RocketTransforms = new Matrix[RocketModel.Bones.Count];
            RocketModel.CopyAbsoluteBoneTransformsTo(RocketTransforms);
            // Collision models
            MarkerModelCollision = Content.Load<Model>(@"Models\CannonBalls\cannonball");
            RocketModelCollision = Content.Load<Model>(@"Models\CannonBalls\cannonball");
        }

        public AirStrike()
        { }

        public void Init(Vector3 InitialPosition, Vector3 InitialDirection, float power, Ship owner, Random inR, AirStrikeStatus StrikeState)
        {
            // Check which state is being weaponed
            status = BallStatus.flying;
            status2nd = StrikeState;
            if (status2nd == AirStrikeStatus.launch)
            {
                model = MarkerModel;
                Collisionmodel = MarkerModelCollision;
                transforms = MarkerTransforms;
            }
            else
            {
                model = RocketModel;
                Collisionmodel = RocketModelCollision;
                transforms = RocketTransforms;
            }

            // Initializing
            initialPosition = InitialPosition;
            // Launch speed scales with power, reduced by 0.91; power 10 with a unit direction
            // gives a direction of length 9.1.
            initialDirection = Vector3.Multiply(InitialDirection, power * 0.91f);
            yawPitchRoll = Vector3.Zero;
            velocity = new Vector3(0, 0, 0);
            scale = 1;
            alpha = 1;
            time = 0;
            R = inR;
            if (status2nd == AirStrikeStatus.launch)
            {
                // Only the marker gets a random spin; R.Next(-100, 100) returns -100 to 99, so
                // each axis falls between about -0.33 and 0.33.
                rotation.X = R.Next(-100, 100) / 300.0f;
                rotation.Y = R.Next(-100, 100) / 300.0f;
                rotation.Z = R.Next(-100, 100) / 300.0f;
            }
            else
            {
                rotation = Vector3.Zero;
            }
            valid = true;

            // the others parameters
            weapond = WeaponType.AirStrike;
            Owner = owner;
            position = initialPosition;
            damage = 0;
            points = 0;
            AddSmoke = false;
            GenerateSmokeTime = 0f;
            // Reset so that a reused instance can raise a fresh impact event.
            Strike = Trigger.Zero;
        }

        public override void Update(GameTime t, List<Ship> ShipsInLevel, Level level)
        {
            if (status != BallStatus.none)
            {
                // Elapsed milliseconds. At 0.003 per ms a 16.7 ms frame adds 0.05 to time, so 6
                // time units take 2000 ms.
                float dt = (float)t.ElapsedGameTime.TotalMilliseconds;
                time += dt * 0.003f; // Time scaled to seconds

                switch (status2nd)
                {
                    case AirStrikeStatus.launch:
                        // Marker flying
                        // Update position
                        if (position.Y > -0.2f)
                        {
                            // Position is recomputed from the launch point and the total time
                            // rather than stepped, so it stays on the same parabola whatever the
                            // frame rate.
                            position.X = initialPosition.X + time * initialDirection.X;
                            position.Z = initialPosition.Z + time * initialDirection.Z;
                            position.Y = initialPosition.Y + time * initialDirection.Y + time * time * Gravity;

                            // Update yaw, pitch and roll
                            yawPitchRoll = GetYawPitchRoll(initialDirection);
                        }
                        else
                        {
                            // Once below -0.2 the marker stops moving. The Zero check makes only
                            // the first such frame fix the deadline, so the marker lingers 6 time
                            // units, 2 seconds of game time, before it dies.
                            if (Strike == Trigger.Zero)
                            {
                                Strike = Trigger.Event;
                                ImpactTimeDelay = time + 6f;
                            }
                            if (time > ImpactTimeDelay)
                                status = BallStatus.dead;
                        }
                        break;
                    // The rocket is stepped by dt along its direction with no gravity term, so it
                    // keeps a constant straight-line speed.
                    case AirStrikeStatus.strike:
                        // Rocket flying
                        position += initialDirection * RocketSpeed * dt;
                        yawPitchRoll = GetYawPitchRoll(initialDirection);

                        // Start sinking when approaching the sea's surface.
                        if (position.Y < -0.28f)
                        {
                            status = BallStatus.sinking;
                        }

                        // Insert smoke-emitter
                        float generateSmokeDuration = (float)R.Next(5, 100);
                        // A new threshold of 5 to 99 is drawn every frame, so the gaps between
                        // smoke puffs vary.
                        if (AnimationObject.GetTime(t) - GenerateSmokeTime > generateSmokeDuration)
                        {
                            GenerateSmokeTime = AnimationObject.GetTime(t);
                            AddSmoke = true;
                        }
                        break;
                    default:
                        break;
                }
            }
        } // End void Update

    } // End class AirStrike
} // End namespace ZennoNor
