/*
 * Holds the two data records an animation is built from: a frame pairs a model with its absolute
 * bone transforms, captured once at construction, plus a lifetime and offsets, while FixedPoints
 * is one path segment with velocity, orientation, rotation and duration.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ZennoNor;
 

namespace ZennoNor
{
    public struct frame
    {
        public Model model;
        /// <summary>
        /// Indexed by bone index and sized to the model's bone count when the frame is built.
        /// </summary>
        public Matrix[] transforms;

        public float DeltaTime; //How long does this cube live
        public Vector3 skew;
        public Vector3 displacement;

        /// <summary>
        /// Since frame is a struct holding an array reference, copies of a frame share one
        /// transforms array.
        /// </summary>
        public frame(Model M, float Delta,Vector3 Skew,Vector3 Displacement)
        {
            model = M;
            transforms = new Matrix[M.Bones.Count];
            M.CopyAbsoluteBoneTransformsTo(transforms);
            DeltaTime = Delta;

            skew = Skew;
            displacement = Displacement;
        }
    }

    public class FixedPoints
    {
        public Vector3 Velocity;
        public Vector3 Orientation;
        public Vector3 Rotation;
        public float DeltaTime;

        public FixedPoints()
        {
            Velocity = Vector3.Zero;
            Orientation = Vector3.Zero;
            Rotation = Vector3.Zero;
            DeltaTime = 0;
        }

        public FixedPoints(Vector3 velocity, Vector3 orientation, Vector3 rotation, float deltaTime)
        {
            Velocity = velocity;
            Orientation = orientation;
            Rotation = rotation;
            DeltaTime = deltaTime;
        }

    }
 
    
}
