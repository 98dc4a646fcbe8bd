/*
 * Spawns a debris piece at a landing point. LoadContent has to run first to fill five shared
 * debris models; Init then rebuilds an instance with one randomly picked model and a single path
 * segment with random heading, starting yaw and spin. Instances are pooled through a shared
 * MemoryManager, and Free hands one back to it, which is why Init rebuilds the lists and resets
 * the state fields instead of relying on constructor values.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Content;

namespace ZennoNor
{
    class Landhit : AnimationObject
    {

        static Model M0;
        static Model M1;
        static Model M2;
        static Model M3;
        static Model M4;

        /// <summary>
        /// Time scale used for both the frame lifetime and the path duration: with 15, a frame
        /// lasts 1500 and the path 30 to 135.
        /// </summary>
        public static float ts = 15;


        /// <summary>
        /// Must be assigned before any Free call, or Free throws on the null reference.
        /// </summary>
        public static MemoryManager<Landhit> MEM;

        public override void Free()
        {
            MEM.FREE(this);
        }




        public static void LoadContent(ContentManager Content)
        {
            M0 = Content.Load<Model>("Models\\Landhit\\Debris0");
            M1 = Content.Load<Model>("Models\\Landhit\\Debris1");
            M2 = Content.Load<Model>("Models\\Landhit\\Debris2");
            M3 = Content.Load<Model>("Models\\Landhit\\Debris3");
            M4 = Content.Load<Model>("Models\\Landhit\\Debris4");
        }



        public Landhit() { }

        public void Init(Vector3 StartPosition, Random R, GameTime StartTime)
        {
            //Reset
            frames = new List<frame>();
            path = new List<FixedPoints>();

            //Speed
            
            float startYaw = R.Next(-100, 100) * 0.06f; 
            float heading = R.Next(-100, 100) * 0.06f; 
            float spinRate = R.Next(-100,100) * 0.0002f;

            float PlayTimeX = (float)R.Next(2, 10); //How long should it take

            //Random Shape
            int ShapeIndex = R.Next(0, 5);


            // Next(0, 5) yields 0 to 4, so the default branch receives only index 4.
            switch (ShapeIndex)
            {
                case 0: frames.Add(new frame(M0, ts * 100f, Vector3.Zero,Vector3.Zero)); break;
                case 1: frames.Add(new frame(M1, ts * 100f, Vector3.Zero,Vector3.Zero)); break;
                case 2: frames.Add(new frame(M2, ts * 100f, Vector3.Zero,Vector3.Zero)); break;
                case 3: frames.Add(new frame(M3, ts * 100f, Vector3.Zero,Vector3.Zero)); break;
                default: frames.Add(new frame(M4, ts * 100f, Vector3.Zero,Vector3.Zero)); break;
            }



            // Rotating +Z by the heading about Y gives a horizontal direction, e.g. heading 0
            // gives (0,0,1), scaled to 0.002; Y is then set to 0.003, so every piece climbs at the
            // same rate whatever its heading.
            var v = new Vector3(0, 0, 1);
            var m = Matrix.CreateFromYawPitchRoll(heading, 0, 0);
            var direction = Vector3.Transform(v, m);


            direction = Vector3.Multiply(direction, 0.002f);

            Vector3 orientation = new Vector3(startYaw, 0, 0);
            Vector3 spin = new Vector3(spinRate, 0, 0);
            direction.Y = 0.003f;

            //Velocity
            path.Add(new FixedPoints(direction, orientation, spin, ts * PlayTimeX));



            // Key and frame timers both start at the spawn time, so the first path segment and the
            // first frame begin together.
            AnimationPosition = StartPosition;
            KeyTime = AnimationObject.GetTime(StartTime);
            FrameTime = AnimationObject.GetTime(StartTime);

            valid = true;
            current_frame = 0;
            current_key = 0;
            SetAnimationObject(0f);
            velocity = Vector3.Zero;
            rotation = Vector3.Zero;
            scale = 1.0f;
            alpha = 1.0f;

        }
    }
}
