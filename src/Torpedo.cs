/*
 * Moves a pooled torpedo through two phases. It arcs through the air like a shell, then, once
 * below the sea surface, cruises straight at a fixed depth with a spinning propeller. Update
 * chooses the phase by TorpedoStatus, and the cruising step raises the AddWakeAnim trigger at
 * random intervals. Init copies the static models, so LoadContent must run first.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ZennoNor
{
    public class Torpedo : CannonBall
    {
        public static MemoryManager<Torpedo> MEM = new MemoryManager<Torpedo>();
        /// <summary>
        /// Phase selector, using the nested status2nd enum; Init sets it back to flying.
        /// </summary>
        public status2nd TorpedoStatus = status2nd.flying;
        public Trigger AddWakeAnim = Trigger.Zero;
        public static Model TorpedoModel;
        public static Matrix[] TorpedoTransforms;
        public static Model PropelModel;
        public static Matrix[] PropelTransforms;
        private static Model TorpedoModelCollision;
        /// <summary>
        /// Time of the last wake event, which the cruising step compares against
        /// AnimationObject.GetTime.
        /// </summary>
        private float GenerateWakeTime;
        /// <summary>
        /// Accumulated propeller angle; it grows by propelspeed per millisecond while cruising.
        /// </summary>
        private float angle;
        private float torpedospeed = 0.003f;
        private float propelspeed = 0.05f;
        private Random R;

        public enum status2nd { flying, cruising, homing };

        public override void Free()
        {
            MEM.FREE(this);
        }

        public static void LoadContent(ContentManager Content)
        {
            TorpedoModel = Content.Load<Model>(@"Models\CannonBalls\torpedo");
            TorpedoTransforms = new Matrix[TorpedoModel.Bones.Count];
            TorpedoModel.CopyAbsoluteBoneTransformsTo(TorpedoTransforms);

            PropelModel = Content.Load<Model>(@"Models\CannonBalls\torpedo_propel");
            PropelTransforms = new Matrix[PropelModel.Bones.Count];
            PropelModel.CopyAbsoluteBoneTransformsTo(PropelTransforms);

            TorpedoModelCollision = Content.Load<Model>(@"Models\CannonBalls\cannonball"); 
        }

        public Torpedo()
        { }

        public void Init(Vector3 InitialPosition, Vector3 InitialDirection, float power, Ship owner, Random inR)
        {
            // Initializing
            status = BallStatus.flying;
            TorpedoStatus = status2nd.flying;
            model = TorpedoModel;
            transforms = TorpedoTransforms;
            Collisionmodel = TorpedoModelCollision;
            initialPosition = InitialPosition;
            initialDirection = Vector3.Multiply(InitialDirection, power);
            yawPitchRoll = Vector3.Zero;
            velocity = new Vector3(0, 0, 0); 
            rotation = new Vector3(0.05f, 0, 0);
            scale = 1;
            alpha = 1;
            time = 0;

            // the others parameters
            weapond = WeaponType.Torpedo;
            Owner = owner;
            position = initialPosition;
            damage = 55;
            points = 10;
            R = inR;
        }

        public override void Update(GameTime t, List<Ship> ShipsInLevel, Level level)
        {
            if (status != BallStatus.none)
            {
                float dt = (float)t.ElapsedGameTime.TotalMilliseconds;
                time += dt * 0.003f; // Time scaled to seconds

                // Uses the same slowing horizontal curve as the homing rocket's launch,
                // 3·log10(time/3 + 1), so at time 3 it has covered about 0.9 of initialDirection.
                if (TorpedoStatus == status2nd.flying)
                {
                    // Update position in flight
                    position.X = (float)(initialPosition.X + Math.Log10(time / 3f + 1) * 3f * initialDirection.X);
                    position.Z = (float)(initialPosition.Z + Math.Log10(time / 3f + 1) * 3f * initialDirection.Z);
                    position.Y = initialPosition.Y + time * initialDirection.Y + time * time * Gravity;

                    // Update yaw, pitch and roll
                    yawPitchRoll = GetYawPitchRoll(initialDirection);

                    // When approaching the surface of the sea, start cruising
                    if (position.Y < -0.28f)
                    {
                        TorpedoStatus = status2nd.cruising;
                        // Snaps the torpedo to a cruising depth of -0.26. Cruising never changes
                        // Y, so the torpedo stays level.
                        position.Y = -0.26f;
                    }
                }
                // This is a separate if, not an else, so the frame that enters cruising also takes
                // the first cruising step.
                if (TorpedoStatus == status2nd.cruising)
                {
                    // Cruising in the sea

                    // Update position
                    position.X += torpedospeed * initialDirection.X * dt;
                    // Stepped by dt: with power 1 and a unit direction, a 16.7 ms frame moves
                    // 0.003 × 16.7 ≈ 0.05.
                    position.Z += torpedospeed * initialDirection.Z * dt;

                    // Update rotation
                    yawPitchRoll = GetYawPitchRoll(new Vector3(initialDirection.X, 0, initialDirection.Z));

                    // Propeller spin
                    angle += (propelspeed * dt);
                    // The heading above uses only the horizontal direction, so the upward launch
                    // component does not tilt the torpedo. The Y component is then replaced by the
                    // propeller angle, which grows 0.05 per ms, about 0.83 per 16.7 ms frame.
                    yawPitchRoll.Y = angle;

                    // Wake animation
                    if (AddWakeAnim == Trigger.One)
                    {
                        // A One is cleared back to Zero. Only from Zero can the timer below raise
                        // a new Event, so an Event that is still set blocks further wakes.
                        AddWakeAnim = Trigger.Zero;
                    }
                    // A random threshold of 5 to 39, drawn each frame, gives irregular wake
                    // spacing.
                    float generateWakeDuration = R.Next(5, 40);
                    if (AnimationObject.GetTime(t) - GenerateWakeTime > generateWakeDuration && AddWakeAnim == Trigger.Zero)
                    {
                        GenerateWakeTime = AnimationObject.GetTime(t);
                        AddWakeAnim = Trigger.Event;
                    }
                }
            }
        } // End void Update
    } // End class Torpedo
} // End namespace ZennoNor
