/*
 * Flies a pooled homing rocket in two phases. For 1.5 time units it arcs like a shell while
 * spinning; then it picks the nearest living ship other than its owner and steers toward it every
 * frame. The switch happens once, is recorded in status2nd and is announced through the
 * RocketLaunch trigger. With no target the rocket flies straight and detonates after 2.5 units.
 * Below the sea surface every branch gives way to a shared sinking rule. LoadContent must run
 * before Init, which copies its static models.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ZennoNor
{
    public class HomingRocket : CannonBall
    {
        public static MemoryManager<HomingRocket> MEM = new MemoryManager<HomingRocket>();
        private Ship TargetShip;
        public RocketStatus status2nd = RocketStatus.launch;
        public static Model RocketModel;
        public static Matrix[] RocketTransforms;
        private static Model RocketModelCollision;

        private Random R;
        public bool AddSmoke = false;
        public Trigger RocketLaunch = Trigger.Zero;
        public Trigger Detonate = Trigger.Zero;

        private float GenerateSmokeTime = 0f;

        private float launch_time = 1.5f;
        private float explode_time = 2.5f;
        /// <summary>
        /// Step length per Update call: velocity is added to position once per call and is not
        /// multiplied by dt.
        /// </summary>
        public float RocketSpeed = 0.14f;
        
        public override void Free()
        {
            MEM.FREE(this);
        }

        public static void LoadContent(ContentManager Content)
        {
            RocketModel = Content.Load<Model>(@"Models\CannonBalls\Rocket");
            RocketTransforms = new Matrix[RocketModel.Bones.Count];
            RocketModel.CopyAbsoluteBoneTransformsTo(RocketTransforms);
            RocketModelCollision = Content.Load<Model>(@"Models\CannonBalls\cannonball");
        }

        public HomingRocket()
        { }

        public void Init(Vector3 InitialPosition, Vector3 InitialDirection, float power, Ship owner, Random r)
        {
            // Initializing
            status = BallStatus.flying;
             status2nd = RocketStatus.launch;
            model = RocketModel;
            transforms = RocketTransforms;
            Collisionmodel = RocketModelCollision;
            initialPosition = InitialPosition;
            // Power is doubled into the launch direction, so power 1 with a unit direction gives
            // length 2.
            initialDirection = Vector3.Multiply(InitialDirection, power * 2);
            yawPitchRoll = Vector3.Zero;
            velocity = new Vector3(0, 0, 0);
            R = r;
            TargetShip = null;
            Detonate = Trigger.Zero;

            // Each axis gets a random spin of -0.033 to 0.03 per millisecond, which the spin step
            // at the end of Update adds to the orientation.
            rotation.X = R.Next(-10, 10) / 300.0f;
            rotation.Y = R.Next(-10, 10) / 300.0f;
            rotation.Z = R.Next(-10, 10) / 300.0f;
            scale = 1;
            alpha = 1;
            time = 0;

            // the others parameters
            weapond = WeaponType.HomingRocket;
            Owner = owner;
            position = initialPosition;
            damage = 34;
            points = 10;
            AddSmoke = false;
            GenerateSmokeTime = 0f;
            RocketLaunch = Trigger.Zero;
        }

        public override void Update(GameTime t, List<Ship> ShipsInLevel, Level level)
        {
            if (status != BallStatus.none)
            {
                float dt = (float)t.ElapsedGameTime.TotalMilliseconds;
                time += dt * 0.003f; // Time scaled to seconds

                // Horizontal travel follows 3·log10(time/3 + 1), which slows over time; at time
                // 1.5 it has covered about 0.53 of initialDirection. Height keeps the parabola.
                if (time < launch_time)
                {
                    // Launch phase - flying like a shell
                    position.X = (float)(initialPosition.X + Math.Log10(time / 3f + 1) * 3f * initialDirection.X);
                    position.Z = (float)(initialPosition.Z + Math.Log10(time / 3f + 1) * 3f * initialDirection.Z);
                    position.Y = initialPosition.Y + time * initialDirection.Y + time * time * Gravity;
                }
                else
                {
                    // This branch runs exactly once. It picks the target and switches to homing,
                    // and the rocket does not move on this frame.
                    if (status2nd == RocketStatus.launch)
                    {
                        TargetShip = null;
                        float MinDistance = float.PositiveInfinity;
                        foreach (Ship s in ShipsInLevel)
                        {
                            float dist = Vector3.Distance(position, s.position);
                            // The owner and ships with no health are skipped. The strict
                            // comparison means a tie keeps the first ship in list order.
                            if (dist < MinDistance && s != Owner && s.health > 0)
                            {
                                MinDistance = dist;
                                TargetShip = s;
                            }
                        }
                        if (TargetShip == null)
                        {
                            // Without a target, the rocket heads along the X axis turned by
                            // whatever orientation the launch spin built up from zero, moving
                            // RocketSpeed per update.
                            velocity = Vector3.Transform(Vector3.UnitX, Matrix.CreateFromYawPitchRoll(yawPitchRoll.X, yawPitchRoll.Y, yawPitchRoll.Z));
                            velocity = Vector3.Multiply(velocity, RocketSpeed);
                        }
                        status2nd = RocketStatus.homing;
                        // Zeroing rotation ends the spin, so from now on orientation comes only
                        // from the steering below. The target chosen above is never re-picked.
                        rotation = Vector3.Zero;
                        RocketLaunch = Trigger.Event;
                    }
                    else
                    {
                        if (TargetShip != null)
                        {
                            // Homing phase
                            Vector3 Direction = Vector3.Subtract(TargetShip.position, position);
                            // Speed grows slowly with time: at time 1.5 it is 0.14 × log10(4.5) ≈
                            // 0.091 per update, and it reaches 0.14 at time 7.
                            float SpeedModifier = (float)(RocketSpeed * Math.Log10(time + 3));
                            if (Direction.Length() > 0.00001f)
                            {
                                velocity = Vector3.Multiply(Direction, SpeedModifier / Direction.Length());
                                yawPitchRoll = GetYawPitchRoll(velocity);
                            }
                            else
                            {
                                velocity = Vector3.Zero;
                            }

                            // Vertical speed is capped at half of RocketSpeed, 0.07, so the rocket
                            // cannot climb or dive steeply toward the target.
                            if (Math.Abs(velocity.Y) > RocketSpeed * 0.5f)
                            {
                                velocity.Y = Math.Sign(velocity.Y) * RocketSpeed * 0.5f;
                            }
                        }
                        else if (time > explode_time)
                        {
                            // Only a rocket without a target reaches this point. It flies straight
                            // until 2.5 time units, then dies and raises Detonate once.
                            status = BallStatus.dead;
                            if (Detonate == Trigger.Zero)
                                Detonate = Trigger.Event;
                        }
                        position.X += velocity.X;
                        position.Z += velocity.Z;
                        position.Y += velocity.Y;

                        // Uses the same random interval of 5 to 99 as the air strike; AddSmoke is
                        // only ever set here.
                        float generateSmokeDuration = (float)R.Next(5, 100);
                        if (AnimationObject.GetTime(t) - GenerateSmokeTime > generateSmokeDuration)
                        {
                            GenerateSmokeTime = AnimationObject.GetTime(t);
                            AddSmoke = true;
                        }
                    }
                }

                // Bobbing in water
                if (status == BallStatus.sinking)
                {
                    // While sinking, height falls in a straight line from the impact point,
                    // overriding any movement above.
                    position.Y = initialPosition.Y + (time * Gravity_in_water);
                }

                // Start sinking when approaching the sea's surface.
                if (position.Y < -0.2f)
                {
                    // The line's start height is set once, so that it passes the impact point.
                    if (status != BallStatus.sinking)
                        initialPosition.Y = position.Y - time * Gravity_in_water;
                    status = BallStatus.sinking;
                }

                // Spin the projectile
                yawPitchRoll.X += rotation.X * dt;
                yawPitchRoll.Y += rotation.Y * dt;
                yawPitchRoll.Z += rotation.Z * dt;

            }
        }
    }
}
