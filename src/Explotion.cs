using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ZennoNor
{
    /// <summary>
    /// Plays an explosion as four model frames at a fixed position with a scale given per call.
    /// LoadContent must fill the shared frame list before Init assigns it. Each Init builds a new
    /// one-step path whose duration matches the sum of the frame durations, then resets timing,
    /// counters and draw state.
    /// </summary>
    class Explotion : AnimationObject
    {
        public static MemoryManager<Explotion> MEM;
        public static List<frame> Explotion_frames;
        /// <summary>
        /// Frame lengths come to 24, 40, 20 and 8 units, a total of 92.
        /// </summary>
        public static float ts = 80.0f;

        public override void Free()
        {
            MEM.FREE(this);
        }

        public static void LoadContent(ContentManager Content)
        {
            //hardcode
            Explotion_frames = new List<frame>();
            Explotion_frames.Add(new frame(Content.Load<Model>(@"Models\Explotion\Explotion0"), ts * .3f, Vector3.Zero, Vector3.Zero));
            Explotion_frames.Add(new frame(Content.Load<Model>(@"Models\Explotion\Explotion1"), ts * .5f, Vector3.Zero, Vector3.Zero));
            Explotion_frames.Add(new frame(Content.Load<Model>(@"Models\Explotion\Explotion2"), ts * .25f, Vector3.Zero, Vector3.Zero));
            Explotion_frames.Add(new frame(Content.Load<Model>(@"Models\Explotion\Explotion3"), ts * .1f, Vector3.Zero, Vector3.Zero));
        }

        public Explotion()
        {
        }
        
        public void Init(Vector3 StartPosition, GameTime StartTime, float  Scale)
        {
            frames = Explotion_frames;
            //make a path  
            path = new List<FixedPoints>();
            // 1.15 is the sum of the frame fractions 0.3 + 0.5 + 0.25 + 0.1, so this step lasts 92
            // units, the same as the full frame sequence.
            path.Add(new FixedPoints(Vector3.Zero, Vector3.Zero, Vector3.Zero, ts * 1.15f));
            // set initial position
            AnimationPosition = StartPosition;
            //set keytime to start
            KeyTime = GetTime(StartTime);
            FrameTime = GetTime(StartTime);
            //make it valid for drawing
            valid = true;
            current_frame = 0;
            current_key = 0;
            // Counters are zeroed first, so SetAnimationObject is called with both indices at
            // zero.
            SetAnimationObject(0f);
            velocity = Vector3.Zero;
            rotation = Vector3.Zero;
            // Scale is the only per-call size, so different explosion sizes share one set of frame
            // models.
            scale = Scale;
            alpha = 1.0f;
        }
    }
}
