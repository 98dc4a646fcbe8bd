/*
 * Defines a pooled shark, derived from TreasureChest, that circles near its spawn point and flees
 * from the nearest ship with health above zero. Init places it at a fixed depth with a random
 * heading and sets both a dive time and a dive range. Each Update first chooses a heading, then
 * moves the shark along it at a per-millisecond speed. Once diving, it sinks until it passes -1 in
 * height and is marked invalid. LoadContent supplies the shared model, collision model and Random,
 * and it must run before any Shark is built or initialised.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ZennoNor
{
    public class Shark : TreasureChest
    {
        public static MemoryManager<Shark> MEM;

        public static Model SharkModel;
        public static Matrix[] SharkTransforms;
        public static Random R;

        public Vector3 InitialPosition;
        public float TargetHeading;

        /// <summary>
        /// TimeDive is the clock time after which the shark dives; DiveRange is the distance from
        /// InitialPosition beyond which it dives.
        /// </summary>
        float TimeDive, DiveRange;
        public enum SharkState { Swimming, Attacking };
        SharkState SharkAttack;

        /// <summary>
        /// A ship nearer than EscapeRange makes the shark flee; a ship nearer than AttackRange also
        /// makes it dive.
        /// </summary>
        private float EscapeRange = 2;
        private float AttackRange = 1;

        /// <summary>
        /// Turn rate is radians per millisecond; with TurnCorrection 1, a 16 ms frame turns 0.024
        /// radians.
        /// </summary>
        private float NormalCircling_angle = 0.0015f;
        private float SharkTurnSpeed = 0.001f;
        /// <summary>
        /// Speeds are distance per millisecond, so 0.0004 covers 0.4 units per second and 0.0006
        /// covers 0.6.
        /// </summary>
        private float SharkSpeed = 0.0004f;
        private float SharkMaxSpeed = 0.0006f;

        /// <summary>
        /// left is always +1 or -1 and flips the circling direction each time TurnTime passes.
        /// </summary>
        private float left = -1;
        private float TurnTime;

        /// <summary>
        /// CourseCorrection is an offset added to the flee direction, and it is re-rolled whenever
        /// TimeCourseCorrection passes.
        /// </summary>
        private float TimeCourseCorrection;
        Vector3 CourseCorrection;

        Ship target_ship;
        float heading;

        public static Model SharkCollisionModel;

        public override void Free() { MEM.FREE(this); }
        public static void LoadContent(GraphicsDevice Device, ContentManager Content, Random r)
        {
            SharkModel = Content.Load<Model>("Models\\Shark");
            SharkTransforms = new Matrix[SharkModel.Bones.Count];
            SharkModel.CopyAbsoluteBoneTransformsTo(SharkTransforms);

            SharkCollisionModel = Content.Load<Model>("Models\\Shark_Collision");
            R = r;
        }

        /// <summary>
        /// The constructor leaves the shark invalid, so Update does nothing until Init is called.
        /// </summary>
        public Shark()
    {
            treasure = false;
            //Initialize Shark
            model = SharkModel;
            transforms = SharkTransforms;
            position = Vector3.Zero;
            valid = false;

            yawPitchRoll = Vector3.Zero;
            velocity = Vector3.Zero;
            rotation = Vector3.Zero;
            scale = 1f;
            alpha = 1f;
    }
        public void Init(Vector3 initialPosition, float LifeTime, GameTime t, float range)
    {
            valid = true;
            treasure = false;

            //Initialize Shark
            model = SharkModel;
            Collisionmodel = SharkCollisionModel;

            transforms = SharkTransforms;

            InitialPosition = initialPosition;
            ship_collision = false;
            // Y is forced to -0.312 whatever height is passed in.
            InitialPosition.Y = -0.312f;

            position = InitialPosition;
            // R.Next(1, 360) gives 1..359 degrees, so the start heading is any direction.
            TargetHeading = R.Next(1, 360) / 360f * MathHelper.TwoPi;

            yawPitchRoll = Vector3.Zero;
            velocity = Vector3.Zero;
            rotation = Vector3.Zero;
            scale = 1f;
            alpha = 1f;

            SharkAttack = SharkState.Swimming;

            // LifeTime is added to the current clock, so callers pass a duration, not an absolute
            // time.
            TimeDive = LifeTime + AnimationObject.GetTime(t);
            DiveRange = range;
            // Resetting diving is needed because a pooled shark may still carry the flag from its
            // last use.
            diving = false;

    }
        /// <summary>
        /// diving stays true until the next Init. On a fresh object, TurnCorrection is 0, so the
        /// first frame of circling does not turn.
        /// </summary>
        bool diving;
        float TurnCorrection;
        public override void Update(GameTime t, Level L)
    {
            float elapsedTimeMs = (float)t.ElapsedGameTime.TotalMilliseconds;
            float totalMs = AnimationObject.GetTime(t);
            float speed = SharkSpeed;

            Vector3 DivingVelocity = Vector3.Zero;



            if (valid)
        {
                // SharkAttack is only ever set to Swimming, so this block runs on every valid
                // frame and the Attacking case does nothing.
                if (SharkAttack != SharkState.Attacking)
            {
                    if (totalMs > TimeDive)
                    diving = true;

                    // The offset from the spawn point is compared with DiveRange.
                    Vector3 distance = Vector3.Zero;
                    distance.X = position.X - InitialPosition.X;
                    distance.Y = position.Y - InitialPosition.Y;
                    distance.Z = position.Z - InitialPosition.Z;
                    if (distance.Length() > DiveRange)
                    diving = true;


                    // Below -1 the shark is marked invalid, but the rest of this frame still runs.
                    if (position.Y < -1)
                    {
                        valid = false;
                    }

                    switch (SharkAttack)
                    {
                        case SharkState.Swimming:

                            // Picks the nearest ship with health above zero from Engine.Ships;
                            // target_ship stays null when none qualify.
                            target_ship = null;
                            float range = float.PositiveInfinity;

                            foreach (Ship s in Engine.Ships)
                            {
                                if (s.health > 0)
                                {
                                    distance = Vector3.Zero;
                                    distance.X = s.position.X - position.X;
                                    distance.Y = s.position.Y - position.Y;
                                    distance.Z = s.position.Z - position.Z;

                                    float r = distance.Length();
                                    if (r < range)
                                    {
                                        target_ship = s;
                                        range = r;
                                    }
                                }
                            }

                            bool New_Course_Found = false;

                            if (target_ship != null)
                    {

                                // Inside AttackRange the shark dives but also keeps fleeing, since
                                // AttackRange lies within EscapeRange.
                                if (range < AttackRange)
                        {
                            diving = true;

                        }
                                if (range < EscapeRange)
                        {
                                    Vector3 targetDirection = Vector3.Subtract(target_ship.position, this.position);
                                    float tdlength = targetDirection.Length();
                                    // The UnitX fallback avoids normalising a zero vector when the
                                    // shark sits exactly on the ship.
                                    Vector3 targetDirectionNormal = Vector3.UnitX; //set default
                                    if (targetDirection != Vector3.Zero)
                        {
                                        targetDirectionNormal = Vector3.Normalize(targetDirection);
                        }

                                    //Flip it.
                                    targetDirectionNormal = -targetDirectionNormal;
                                    targetDirectionNormal.X = (targetDirectionNormal.X + CourseCorrection.X);
                                    targetDirectionNormal.Z = (targetDirectionNormal.Z + CourseCorrection.Z);
                        targetDirectionNormal = Vector3.Normalize(targetDirectionNormal);

                                    // The added quarter turn lines up the yaw from GetYawPitchRoll
                                    // with the UnitZ forward used below.
                                    if (targetDirectionNormal.Length() > 0)
                                    TargetHeading = GameObject.GetYawPitchRoll(targetDirectionNormal).X + (float)Math.PI / 2;

                        // The offset is re-rolled only when its timer expires, so the flee path
                        // wobbles steadily instead of changing every frame.
                        if (TimeCourseCorrection < totalMs)
                        {
                                        // R.Next(100, 300) * 10 puts the next re-roll 1000 to 2990
                                        // clock units ahead.
                                        TimeCourseCorrection = totalMs + R.Next(100, 300) * 10;
                                        // R.Next(-15, 15) / 20 gives -0.75 to 0.7 on each axis.
                                        CourseCorrection.X = R.Next(-15, 15) / 20f;
                                        CourseCorrection.Z = R.Next(-15, 15) / 20f;
                        }

                                    New_Course_Found = true;
                                    // Fleeing uses SharkMaxSpeed instead of the normal speed.
                                    speed = SharkMaxSpeed;
                        }

                    }


                            // Any non-zero collision value starts a dive.
                            if (collision != Vector2.Zero)
                            {
                                diving = true;
                            }


                            //Normal Circling
                            if (!New_Course_Found)
                            {
                                // Example: with left at -1, TurnCorrection 2 and a 16 ms frame,
                                // TargetHeading drops by 0.048 radians.
                                TargetHeading = TargetHeading + left * NormalCircling_angle * elapsedTimeMs * TurnCorrection;

                            if (totalMs > TurnTime)
                            {
                                left *= -1;
                                // The next flip is 250 to 4999 clock units away, and
                                // TurnCorrection becomes 0.2 to 1.8.
                                TurnTime = totalMs + R.Next(250, 5000);
                                    TurnCorrection = R.Next(1, 10) / 5f;

                                }
                                speed = SharkSpeed;

                            }



                            break;

                        case SharkState.Attacking:
                            break;
                    }

                    // The shark sinks 0.0002 per millisecond, so going from -0.312 to below -1
                    // takes about 3440 ms.
                    if (diving)
                        velocity.Y = -0.0002f;
                    else
                        velocity.Y = 0;
            }




                // The heading is applied directly as yaw; pitch and roll stay zero.
                yawPitchRoll.X = TargetHeading;
                yawPitchRoll.Z = 0;
                yawPitchRoll.Y = 0;

                Matrix rotationMatrix = Matrix.CreateFromYawPitchRoll(yawPitchRoll.X, yawPitchRoll.Y, yawPitchRoll.Z);
                // Forward is UnitZ rotated by the yaw, so heading 0 moves along +Z.
                Vector3 forward = Vector3.UnitZ;
                forward = Vector3.Transform(forward, rotationMatrix);

                // Horizontal velocity is rebuilt every frame from heading and speed, so no
                // momentum carries over.
                velocity.X = (forward.X * speed);
                velocity.Z = (forward.Z * speed);

                // Position integrates velocity over the frame's elapsed milliseconds.
                position.X = position.X + (velocity.X * elapsedTimeMs);
                position.Y = position.Y + (velocity.Y * elapsedTimeMs);
                position.Z = position.Z + (velocity.Z * elapsedTimeMs);

            }

    }





    }
}
