/*
 * Spawns one floating piece of wreckage. Init picks one of six debris models, a random heading,
 * offset, spin and lifetime. It describes the motion as one frame and one path key for the
 * AnimationObject base, starting at height -0.2 near the given point. Instances are pooled through
 * MEM, and LoadContent must run before Init so that the models exist.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;

namespace ZennoNor
{
    class ShipDebris : AnimationObject
    {
        static public MemoryManager<ShipDebris> MEM;
        static private Model M0, M1, M2, M3, M4, M5;

        #region Memory optimization
        public override void Free()
        {
            MEM.FREE(this);
        }

        public static void LoadContent(ContentManager Content)
        {
            M0 = Content.Load<Model>(@"Models\ShipDebris\ShipDebris0");
            M1 = Content.Load<Model>(@"Models\ShipDebris\ShipDebris1");
            M2 = Content.Load<Model>(@"Models\ShipDebris\ShipDebris2");
            M3 = Content.Load<Model>(@"Models\ShipDebris\ShipDebris3");
            M4 = Content.Load<Model>(@"Models\ShipDebris\ShipDebris4");
            M5 = Content.Load<Model>(@"Models\ShipDebris\ShipDebris5");
        }

        public ShipDebris() { }
        #endregion

        /// <summary>
        /// Shared time scale: the frame lasts ts * 100 = 50000 units, far longer than the path key.
        /// </summary>
        static public float ts = 500.0f;
        public void Init(Vector3 StartPosition, System.Random R, GameTime StartTime)
        {

            frames = new List<frame>();
            path = new List<FixedPoints>();

            // R.Next(-100, 100) gives -100 to 99, so these angles lie between -6.0 and 5.94 rad.
            float rotation_value = R.Next(-100, 100)*0.06f;
            float direction_value = R.Next(-100, 100)*0.06f;
            // Spin lies between -0.0002 and 0.000198, and the position offsets lie within plus or
            // minus 0.3.
            float spinX = R.Next(-100, 100)*2.0E-06f;
            float position_x = R.Next(-100, 100)*0.003f;
            float position_z = R.Next(-100, 100)*0.003f;
            float lifetimeFactor = R.Next(4, 10);

            // ========= Frame definition - see interpolate.cs ===============
            int shapeIndex = R.Next(0, 6);
            // Values 0 to 5 each pick one model; the default branch covers 5.
            switch (shapeIndex)
            {
                case 0: frames.Add(new frame(M0, ts * 100.0f, Vector3.Zero, Vector3.Zero)); break;
                case 1: frames.Add(new frame(M1, ts * 100.0f, Vector3.Zero, Vector3.Zero)); break;
                case 2: frames.Add(new frame(M2, ts * 100.0f, Vector3.Zero, Vector3.Zero)); break;
                case 3: frames.Add(new frame(M3, ts * 100.0f, Vector3.Zero, Vector3.Zero)); break;
                case 4: frames.Add(new frame(M4, ts * 100.0f, Vector3.Zero, Vector3.Zero)); break;
                default: frames.Add(new frame(M5, ts * 100.0f, Vector3.Zero, Vector3.Zero)); break;
            }

            // ========= Path definition - see interpolate.cs ===============
            Vector3 direction=new Vector3(0.0f, 0.0f, 1.0f);
            Matrix rotation_matrix = Matrix.CreateFromYawPitchRoll(direction_value, 0.0f, 0.0f);
            Vector3 transformed_direction = Vector3.Transform(direction, rotation_matrix);
            // A yaw turn keeps Y at 0, so the piece drifts only across the water, at 0.00004 per
            // time unit.
            Vector3 drift=Vector3.Multiply(transformed_direction,4.0E-05f); // the drift velocity
            Vector3 vec_rotation_value = new Vector3(rotation_value, 0.0f, 0.0f);
            Vector3 spin = new Vector3(spinX, 0.0f, 0.0f);

            // The key duration is ts * lifetimeFactor, with lifetimeFactor 4 to 9, so 2000 to 4500
            // time units.
            path.Add(new FixedPoints(drift, vec_rotation_value, spin, ts * lifetimeFactor));

            // ========= Misc. ===============
            AnimationPosition = new Vector3(StartPosition.X+position_x, -0.2f, StartPosition.Z+position_z); // its real position
            // Key and frame clocks both start at spawn time.
            KeyTime = AnimationObject.GetTime(StartTime);              // time between e.g. acceleration
            FrameTime = AnimationObject.GetTime(StartTime);               // frame time
            valid = true;                 // is it still running ?;
            current_frame = 0;            // active frame
            current_key = 0;              // active key (see drawing routine)
            SetAnimationObject(0.0f);       //Update position etc.

            // ========= Normal path definition ===============
            velocity = Vector3.Zero;    //  velocity
            rotation = Vector3.Zero; // rotation
            scale = 1.0f;
            alpha = 1.0f;

        }
    }
}
