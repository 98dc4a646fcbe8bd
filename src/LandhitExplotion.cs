/*
 * Describes a three-frame explosion animation whose frame list is loaded once into a static field
 * and shared by every instance, so LoadContent has to run before any Init. Instances are taken
 * from and returned to the static pool MEM, so Init resets every piece of animation state that a
 * reused object may still carry.
 */
#region Using Statements
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace ZennoNor
{
    internal class LandhitExplotion: AnimationObject
    {
        public static float ts = 150;

        public static MemoryManager<LandhitExplotion> MEM;

        public static List<frame> Explotion_frames;

        /// <summary>
        /// Hands this object back to MEM instead of dropping it. MEM must be assigned before the
        /// first call, or this throws a NullReferenceException.
        /// </summary>
        public override void Free()
        {
            MEM.FREE(this);
        }

        public static void LoadContent(ContentManager Content)
        {
            Explotion_frames = new List<frame>();
            
            // The three frame time values come to 30, 45 and 60, which add up to 135. That is the
            // same as the single path point's ts*0.9f.
            Explotion_frames.Add(new frame(Content.Load<Model>("Models\\Landhit\\LandExplotion0"), ts*0.2f, Vector3.Zero, Vector3.Zero));
            Explotion_frames.Add(new frame(Content.Load<Model>("Models\\Landhit\\LandExplotion1"), ts * 0.3f, Vector3.Zero, Vector3.Zero));
            Explotion_frames.Add(new frame(Content.Load<Model>("Models\\Landhit\\LandExplotion2"), ts * 0.4f, Vector3.Zero, new Vector3(0, 0, 0)));

        }

        /// <summary>
        /// MemoryManager's new() constraint needs this public parameterless constructor.
        /// </summary>
        public LandhitExplotion()
        {
        }

       

        public void Init(Vector3 StartPosition, GameTime StartTime)
        {
            frames = Explotion_frames;
            path = new List<FixedPoints>();
            path.Add(new FixedPoints(Vector3.Zero, Vector3.Zero, Vector3.Zero, ts*0.9f));
            AnimationPosition = StartPosition;

            KeyTime = GetTime(StartTime);
            FrameTime = GetTime(StartTime);

            valid = true;
            current_frame = 0;
            current_key = 0;

            SetAnimationObject(0);

            velocity = Vector3.Zero;
            rotation = Vector3.Zero;
            scale = 1;
            alpha = 1;



        }


        
    }
}
