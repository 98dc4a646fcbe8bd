/*
 * Spawns a splinter thrown off by a hit, set up like ShipDebris with different numbers. The time
 * scale is 700, the key is shorter, and the splinter drifts at 0.002 along a random heading while
 * rising at 0.001. It spins about two axes and starts exactly at the given point. Pooling goes
 * through MEM, and LoadContent must run before Init.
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
    class Shiphit : AnimationObject
    {
        static public MemoryManager<Shiphit> MEM;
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

        public Shiphit() { }
        #endregion

        /// <summary>
        /// The frame lasts ts * 100 = 70000 units, well past the longest key of 1050.
        /// </summary>
        static public float ts = 700.0f;
        public void Init(Vector3 StartPosition, System.Random R, GameTime StartTime)
        {

            frames = new List<frame>();
            path = new List<FixedPoints>();

            // Both angles lie between -6.0 and 5.94 rad.
            float direction_value = R.Next(-100, 100)*0.06f;
            float rotation_value = R.Next(-100, 100)*0.06f;
            // Each spin component lies between -0.02 and 0.0198.
            float spinX = R.Next(-100, 100)*0.0002f;
            float spinY = R.Next(-100, 100)*0.0002f;
            // R.Next(2, 10) gives 2 to 9, so lifetimeFactor is about 0.33 to 1.5 and the key lasts
            // about 233 to 1050 units.
            float lifetimeFactor = R.Next(2,10)/6f;

            // ========= Frame definition - see interpolate.cs ===============
            int shapeIndex = R.Next(0, 6);
            // Values 0 to 5 each pick one of the debris models; the default branch covers 5.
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
            // Fifty times the ShipDebris drift.
            Vector3 drift=Vector3.Multiply(transformed_direction,2E-03f); // the drift velocity
            // Set after scaling, so the rise is the same whatever the heading.
            drift.Y = 1.0E-03f;
            Vector3 vec_rotation_value = new Vector3(rotation_value, 0.0f, 0.0f);
            Vector3 spin = new Vector3(spinX, spinY, 0.0f);

            path.Add(new FixedPoints(drift, vec_rotation_value, spin, ts * lifetimeFactor));

            // ========= Misc. ===============
            AnimationPosition = StartPosition; // its real position
            // Key and frame clocks both start at the moment of the hit.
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
