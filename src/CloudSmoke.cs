/*
 * Defines a pooled smoke cloud that shrinks linearly from 1.5 times its overall scale to zero over
 * MaxTime, then marks itself invalid. Time is measured on the clock read by
 * AnimationObject.GetTime. Init records the start time and sets the shared model. Update derives
 * the scale from the time elapsed since the start instead of accumulating it, so frame-rate
 * changes do not alter the result.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ZennoNor
{
public class CloudSmoke : GameObject
    {
        public static MemoryManager<CloudSmoke> MEM;

    static Model CloudModel;
    public static Matrix[] CloudTransforms;

    float time, MaxTime;
    
    float maxScale = 1.5f;
    float minScale = 0.0f;
    float shrinkRate;

    float overallscale;

    public override void Free() { MEM.FREE(this); }
    public static void LoadContent(ContentManager Content)
    {
        CloudModel = Content.Load<Model>("Models\\cloud");
        CloudTransforms = new Matrix[CloudModel.Bones.Count];
        CloudModel.CopyAbsoluteBoneTransformsTo(CloudTransforms);
    }
    public CloudSmoke()
{
    }

    /// <summary>
    /// maxTime must be above zero, since shrinkRate divides by it.
    /// </summary>
    public void Init(Vector3 StartPosition, GameTime StartTime, float OverAllScale, float maxTime)
{
    this.model = CloudModel;
    this.transforms = CloudTransforms;

    this.position = StartPosition;
    this.yawPitchRoll = Vector3.Zero;

    this.time = AnimationObject.GetTime(StartTime);
    valid = true;

    MaxTime = maxTime;

    overallscale = OverAllScale;

    velocity = new Vector3(0, 0.0001f, 0);
    rotation = Vector3.Zero;
    
    // minScale is 0, so the cloud has zero size until the first Update sets it near full size.
    scale = minScale * overallscale;
    alpha = 1;

    // Example: maxTime 1000 gives a shrinkRate of 0.0015, so halfway through the scale is 0.75
    // times overallscale.
    shrinkRate = (maxScale - minScale) / MaxTime;

    }
public override void Update(GameTime t)
    {

    float totalMs = AnimationObject.GetTime(t);


    if (totalMs - time < MaxTime)
    {
        base.Update(t);
        // At the start this gives 1.5 times overallscale, and it reaches 0 exactly at MaxTime.
        scale = (maxScale - shrinkRate * (totalMs - time)) * overallscale;
    }
    else
    {
        // Once MaxTime has passed, the cloud is marked invalid and is neither moved nor rescaled
        // again.
        valid = false;
        return;

        }

    }

    public override void Draw(Vector3 cameraPosition, Vector3 cameraDirection, float aspectRatio)
    {
        base.Draw(cameraPosition, cameraDirection, aspectRatio);
    }
    
    }
}
