/*
 * Plays the muzzle flash as a four-frame animation held in place by a one-step path. LoadContent
 * fills the shared Flash_frames list, and Init must come after it because Init points the instance
 * at that list. Each instance builds its own path list once, in the constructor, and Init only
 * rewrites the single point's orientation and duration. This keeps the list and point for the next
 * Init.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
namespace ZennoNor
{

    class CannonFire : AnimationObject
    {

        List<FixedPoints> Mypath;
        FixedPoints MyFPoint;
        public static MemoryManager<CannonFire> MEM;
        public static List<frame> Flash_frames;
        /// <summary>
        /// Time scale for the flash; the frame lengths come to 12, 20, 10 and 4 time units.
        /// </summary>
        public static float ts = 40.0f;

        public static void LoadContent(ContentManager Content)
        {
            //hardcode
            Flash_frames = new List<frame>();
            // Frame durations are fractions of ts, so changing ts stretches the whole flash
            // evenly.
            Flash_frames.Add(new frame(Content.Load<Model>(@"Models\CannonFire\CannonFire0"), ts * .3f, Vector3.Zero, Vector3.Zero));
            Flash_frames.Add(new frame(Content.Load<Model>(@"Models\CannonFire\CannonFire1"), ts * .5f, Vector3.Zero, Vector3.Zero));
            Flash_frames.Add(new frame(Content.Load<Model>(@"Models\CannonFire\CannonFire2"), ts * .25f, Vector3.Zero, Vector3.Zero));
            Flash_frames.Add(new frame(Content.Load<Model>(@"Models\CannonFire\CannonFire3"), ts * .1f, Vector3.Zero, Vector3.Zero));
        }
        
        //hard-coded sequence

        public CannonFire()
        {
            Mypath = new List<FixedPoints>();
            MyFPoint = new FixedPoints();  //the barrel fire has only one step
            Mypath.Add(MyFPoint);
        }

        public void Init(Vector3 StartPosition, Vector3 Direction, GameTime StartTime)
        {
            //sending the ship direction
            frames = Flash_frames;
            //set the orientation
            MyFPoint.Orientation = new Vector3(Direction.X + MathHelper.PiOver2, Direction.Y - .31415927f , Direction.Z);
            // With ts at 40, the path step lasts 36 units.
            MyFPoint.DeltaTime = ts * 0.9f;
            //make a path  
            path = Mypath;

            // set initial position
            AnimationPosition = StartPosition;
            //set keytime to start
            KeyTime = GetTime(StartTime);
            // Key time and frame time start from the same moment, so path and frames run from one
            // clock.
            FrameTime = GetTime(StartTime);
            //make an object valid for drawing
            valid = true;
            // Both counters are reset before SetAnimationObject runs, so it is called with both
            // indices at zero.
            current_frame = 0;
            current_key = 0;
            SetAnimationObject(0f);
            
            velocity = Vector3.Zero;
            rotation = Vector3.Zero;
            scale = 1f;
            alpha = 1.0f;
        }

        public override void Free()
        {
            MEM.FREE(this);
        }
    }
}
