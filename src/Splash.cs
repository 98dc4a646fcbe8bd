/*
 * Plays a short pooled splash animation at a point on the water. LoadContent builds the shared
 * five-frame list once. Init then points an instance at that list, gives it a single path key and
 * resets timing and frame state, so a reused instance starts again from frame 0. Free hands the
 * instance back to the MEM pool, and Draw renders it with DrawWater only while valid is set.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ZennoNor
  {
    public class Splash : AnimationObject
    {

        /// <summary>
        /// Base duration; the frames last 0.2 or 0.1 of it, i.e. 30, 30, 30, 15 and 30, totalling
        /// 135.
        /// </summary>
        public static float ts = 150f;

        public static MemoryManager<Splash> MEM;
        public static List<frame> Splash_frames;
        public override void Free() { MEM.FREE(this); }

        public static void LoadContent(ContentManager Content)
        {
            Splash_frames = new List<frame>();
            Splash_frames.Add(new frame(Content.Load<Model>("Models\\Splash\\Splash0"), ts * 0.2f, Vector3.Zero, Vector3.Zero));
            Splash_frames.Add(new frame(Content.Load<Model>("Models\\Splash\\Splash1"), ts * 0.2f, Vector3.Zero, Vector3.Zero));
            Splash_frames.Add(new frame(Content.Load<Model>("Models\\Splash\\Splash2"), ts * 0.2f, Vector3.Zero, Vector3.Zero));
            Splash_frames.Add(new frame(Content.Load<Model>("Models\\Splash\\Splash3"), ts * 0.1f, Vector3.Zero, Vector3.Zero));
            Splash_frames.Add(new frame(Content.Load<Model>("Models\\Splash\\Splash4"), ts * 0.2f, Vector3.Zero, Vector3.Zero));
        }

        public Splash() { }
        /// <summary>
        /// Requires LoadContent to have run, because frames is taken from the shared static list.
        /// </summary>
        public void Init(Vector3 StartPosition, GameTime StartTime)
        {
            frames = Splash_frames;

            path = new List<FixedPoints>();
            // The single path key lasts ts * 0.9 = 135, the same as the summed frame durations.
            path.Add(new FixedPoints(Vector3.Zero, Vector3.Zero, Vector3.Zero, ts * 0.9f));

            AnimationPosition = StartPosition;
            // Key and frame clocks start at the same moment, so path and frames advance together.
            KeyTime = GetTime(StartTime);
            FrameTime = GetTime(StartTime);
            valid = true;
            current_frame = 0;
            current_key = 0;

            // Applies the state for time 0 so the first Draw shows frame 0 at StartPosition.
            SetAnimationObject(0f);

            velocity = Vector3.Zero;
            rotation = Vector3.Zero;
            scale = 1f;
            alpha = 1.0f;




        }

        public override void Draw(Vector3 cameraPosition, Vector3 cameraDirection, float aspectRatio)
        {
            // Draw if model visible
            if (valid)
            {
                DrawWater(model, transforms, position, Vector3.Zero, scale, 1f, cameraPosition, cameraDirection, aspectRatio);
            }
        }
    }
    





}
