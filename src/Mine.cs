/*
 * Models a floating mine built on the cannonball machinery: it either flies from a launch point
 * until it lands in the water, or is placed directly on the surface, and then drifts with the wind
 * while bobbing on the level's waves. Instances come from the shared MEM pool and go back through
 * Free. Init prepares a thrown mine and SetMine a mine already afloat, and the hitwater flag they
 * set picks the branch Update runs. Other code can push a mine by writing the collision field,
 * which Update applies once and clears. LoadContent must run before either set-up, since both read
 * its static models.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System.Collections.Generic;

namespace ZennoNor
{
    public class Mine : CannonBall
    {
        public static MemoryManager<Mine> MEM;

        public Boolean hitwater;
        public Trigger AddSplash;
        public static Model MineModel;
        public static Matrix[] MineTransforms;
        static Model MineModelCollision;
        public float HS_angle;
        public float VS_angle;
        public float HS_rotation;
        public Vector2 collision;
        /// <summary>
        /// Per-axis cap on a collision push; larger components are clamped to plus or minus this
        /// value.
        /// </summary>
        public float max_acceleration = 0.0001f;
        private float direction;

        public override void Free()
        {
            MEM.FREE(this);
        }
        public static void LoadContent(ContentManager Content)
        {
            MineModel = Content.Load<Model>("Models\\CannonBalls\\Mine");
            MineTransforms = new Matrix[MineModel.Bones.Count];
            MineModel.CopyAbsoluteBoneTransformsTo(MineTransforms);
            MineModelCollision = Content.Load<Model>("Models\\CannonBalls\\Mine");
        }

        public Mine()
        {
        }
        public void Init(Vector3 InitialPosition, Vector3 InitialDirection, float power, Ship owner, Random inR)
        {
            status = BallStatus.flying;
            model = MineModel;
            transforms = MineTransforms;
            Collisionmodel = MineModelCollision;
            valid = true;
            initialPosition = InitialPosition;
            initialDirection = Vector3.Multiply(InitialDirection, power);
            yawPitchRoll = Vector3.Zero;
            velocity = Vector3.Zero;
            rotation = new Vector3(0.05f, 0, 0);
            scale = 1.25f;
            alpha = 1.0f;
            time = 0;
            weapond = WeaponType.FloatingMine;
            Owner = owner;
            position = initialPosition;
            damage = 50;
            points = 10;
            collision = Vector2.Zero;
            // Random spin from -0.0002 to 0.000198 radians per millisecond, applied once the mine
            // floats.
            HS_rotation = (inR.Next(-100, 100)) * 0.000002f;
            // Landing heading from -π/2 up to just under π/2, since Next excludes 180.
            direction = (inR.Next(-180, 180) / 360.0f) * (float)Math.PI;
            // This later assignment leaves damage at 150.
            damage = 150;
            hitwater = false;
            AddSplash = Trigger.Zero;
        }
        public void SetMine(Vector3 Position, float direction, float HS_Rotation)
        {
            model = MineModel;
            Collisionmodel = MineModelCollision;
            position = Position;

            HS_angle = direction;
            VS_angle = 0.0f;
            HS_rotation = HS_Rotation;

            radius = 0.6f;

            valid = true;
            yawPitchRoll.X = HS_angle;
            yawPitchRoll.Z = VS_angle;
            yawPitchRoll.Y = 0;
            collision = Vector2.Zero;
            velocity = Vector3.Zero;
            rotation = Vector3.Zero;
            scale = 1f;
            alpha = 1.0f;
            // It is on the water already, so it floats from the first update.
            status = BallStatus.flying;
            hitwater = true;
            time = 0;
        }
        public override void Update(GameTime t, List<Ship> ShipsInLevel, Level level)
        {
            if (status != BallStatus.dead)
            {
                float delta = (float)t.ElapsedGameTime.TotalMilliseconds;
                // Time advances 0.003 per millisecond, so one second of play adds 3.
                time += delta * 0.003f;

                if (hitwater == false)
                {
                    position.Y = initialPosition.Y + time * initialDirection.Y + time * time * Gravity;
                    if (position.Y > -0.2f)
                    {
                        // Horizontal travel eases off logarithmically: at time 3 the offset is
                        // log10(2)*3 ≈ 0.9 times the launch direction, and it stops changing once
                        // the mine is below -0.2.
                        position.X = initialPosition.X + (float)Math.Log10(time / 3 + 1) * 3 * initialDirection.X;
                        position.Z = initialPosition.Z + (float)Math.Log10(time / 3 + 1) * 3 * initialDirection.Z;
                    }

                    yawPitchRoll.X += rotation.X * delta;
                    yawPitchRoll.Y += rotation.Y * delta;
                    yawPitchRoll.Z += rotation.Z * delta;

                    // The splash fires once per throw, because AddSplash leaves Zero the first
                    // time the mine dips below -0.2.
                    if (position.Y < -0.2f && AddSplash == Trigger.Zero)
                    {
                        AddSplash = Trigger.Event;
                    }

                    // Below -0.35 the mine snaps onto the wave surface and takes its landing
                    // heading, so the next update runs the floating branch.
                    if (position.Y < -0.35f)
                    {
                        position.Y = -0.25f + level.Wave_height * 0.7f * (float)Math.Sin(level.Wave_frequency * (t.TotalGameTime.TotalMilliseconds / (2.0 * Math.PI) - level.Wave_length * position.X));
                        HS_angle = direction;
                        VS_angle = 0.0f;
                        hitwater = true;
                    }
                }
                else
                {
                    // Yaw and roll are rebuilt from HS_angle and VS_angle each frame, so the wave
                    // roll added below never accumulates.
                    yawPitchRoll.X = HS_angle;
                    yawPitchRoll.Z = VS_angle;
                    yawPitchRoll.Y = 0;

                    Vector3 wind = level.Wind;
                    // Speed is read before velocity changes, so a push is scaled by the previous
                    // frame's drift.
                    float speed = velocity.Length();



                    float _Filter = 0.75f;


                    if(collision != Vector2.Zero)
                    {
                        
                            if (Math.Abs(collision.X) > max_acceleration)
                            {
                                collision.X = Math.Sign(collision.X) * max_acceleration;
                            }
                            if (Math.Abs(collision.Y) > max_acceleration)
                            {
                                collision.Y = Math.Sign(collision.Y) * max_acceleration;
                            }
                        
                        velocity.X = collision.X + 0.3f * wind.X * speed;
                        velocity.Z = collision.Y + 0.3f * wind.Z * speed;
                        // Cleared so a push lasts one frame; another must be written before the
                        // next update to keep pushing.
                        collision = Vector2.Zero;
                    }
                    else
                    {
                        HS_angle += HS_rotation * delta;
                        // Low-pass filter toward the wind: each frame v becomes 0.75v + 0.125w,
                        // which settles at v = 0.5w.
                        velocity.X = (_Filter * velocity.X) + (((1 - _Filter) * wind.X) / 1.5f) * _Filter;
                        velocity.Z = _Filter * velocity.Z + (((1 - _Filter) * wind.Z) / 1.5f) * _Filter;
                    }
                    velocity.Y = 0;

                    position.X += velocity.X * delta;
                    position.Z += velocity.Z * delta;

                    // The whole game time in milliseconds drives the wave phase.
                    float elapsedTime = (float)t.TotalGameTime.TotalMilliseconds;
                    // The roll's wave argument grows 1.25 times slower than the bobbing height's
                    // below, giving a longer period.
                    yawPitchRoll.Z += level.Wave_height * (float)(Math.Sin(level.Wave_frequency * (elapsedTime / (2 * Math.PI * 1.25f) - level.Wave_length * position.X)));

                    position.Y = -0.25f + level.Wave_height * 0.7f * (float)Math.Sin(level.Wave_frequency * (elapsedTime / (2.0 * Math.PI) - level.Wave_length * position.X));
                }
            }
        }

        public void Draw(Vector3 cameraPosition, Vector3 cameraDirection, float aspectRatio)
        {
            // Only valid mines are drawn, using the shared model and its precomputed bone
            // transforms.
            if (valid)
                Draw(MineModel, MineTransforms, position, yawPitchRoll, 1.0f, 1f, cameraPosition, cameraDirection, aspectRatio);
        }
    }
}
