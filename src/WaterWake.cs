/*
 * Draws a water ring that grows from MinScale to MaxScale, times an overall scale, over MaxTime.
 * The ring then marks itself invalid so Draw stops showing it. LoadContent must fill the static
 * model before Init, and Init must run before Update, because Update measures elapsed time from
 * the start time Init records.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ZennoNor
{
    public class WaterWake : GameObject
    {
        public static MemoryManager<WaterWake> MEM;

        static Model wakeModel;
        static Matrix[] wakeTransforms;

        float time;
        float MaxTime;
        /// <summary>
        /// The scale range is multiplied by overallscale, so 2.0 gives sizes from 1.0 to 1.8.
        /// </summary>
        float MinScale = .5f;
        float MaxScale = .9f;
        float expansion;
        float overallscale;

        public override void Free()
        {
            MEM.FREE(this);
        }

        public static void LoadContent(ContentManager Content)
        {
            wakeModel = Content.Load<Model>(@"Models\WaterRing");
            wakeTransforms = new Matrix[wakeModel.Bones.Count];
            wakeModel.CopyAbsoluteBoneTransformsTo(wakeTransforms);
        }

        public WaterWake()
        {
        }

        public void Init(Vector3 StartPosition, GameTime StartTime, float OverAllScale, float maxTime)
        {
            model = wakeModel;
            transforms = wakeTransforms;

            position = StartPosition;
            yawPitchRoll = Vector3.Zero;

            time = AnimationObject.GetTime(StartTime);
            valid = true;
            MaxTime = maxTime;

            overallscale = OverAllScale;

            velocity = new Vector3(0f, -.000005f, 0f);
            rotation = Vector3.Zero;
            scale = MinScale * overallscale;
            alpha = 1f;

            // Growth per time unit, e.g. MaxTime 400 gives 0.4 / 400 = 0.001. If MaxTime is 0,
            // Update finds no elapsed time below it and marks the ring invalid on its first call.
            expansion = (MaxScale - MinScale) / MaxTime;
        }

        public override void Update(GameTime t)
        {
            float timenow = AnimationObject.GetTime(t);
            if (timenow - time < MaxTime)
            {
                base.Update(t);
                // With MaxTime 400, 200 units after Init the scale is (0.5 + 0.2) * overallscale.
                scale = (MinScale + expansion * (timenow - time)) * overallscale;
            }
            else
                valid = false;
        }

        public override void Draw(Vector3 cameraPosition, Vector3 cameraDirection, float aspectRatio)
        {
            // The ring is drawn with zero rotation and full alpha, whatever yawPitchRoll and alpha
            // hold.
            if (valid)
                DrawWater(wakeModel, transforms, position, Vector3.Zero, scale, 1.0f, cameraPosition, cameraDirection, aspectRatio);
        }
    }
}
