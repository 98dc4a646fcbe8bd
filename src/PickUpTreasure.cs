/*
 * A floating pickup that lasts a limited time. Init sets up a pooled instance with the caller's
 * model, transforms, position and scale, gives it an upward drift and a spin, and stamps its start
 * time. Update runs the base update until MaxTime units have passed, then marks the instance
 * invalid. Instances return to the static MEM pool through Free.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ZennoNor
{
    public class PickUpTreasure : GameObject
    {
        static private Model Plus;
        /// <summary>
        /// Compared against differences of AnimationObject.GetTime values, so it uses the same
        /// units.
        /// </summary>
        private float MaxTime = 600;
        private float time;

        static public MemoryManager<PickUpTreasure> MEM;


        #region Memory optimization
        public override void Free()
        {
            MEM.FREE(this);
        }

        public static void LoadContent(ContentManager Content)
        {
            Plus = Content.Load<Model>(@"Models\plus");
        }

        public PickUpTreasure()
        {
        }
        #endregion

        public void Init(Model InstanceModel, Matrix[] Transforms, Vector3 Position, float scaling,GameTime t)
        {
            model = InstanceModel;
            transforms = Transforms;
            position = Position;
            yawPitchRoll = Vector3.Zero;
            velocity = new Vector3(0f, 0.003f, 0f);
            rotation = new Vector3(0.005f, 0f, 0f);
            scale = scaling;
            alpha = 1f;
            valid = true;
            time = AnimationObject.GetTime(t);
        }
        public override void Update(GameTime t)
        {
            float current_time = AnimationObject.GetTime(t);
            // Once expired, the object stops moving and stays invalid until Init runs again.
            if (current_time - time < MaxTime)
            {
                base.Update(t);
            }
            else
            {
                valid = false;
            }
        }

        public override void Draw(Vector3 cameraPosition, Vector3 cameraDirection, float aspectRatio)
        {
            base.Draw(cameraPosition, cameraDirection, aspectRatio);
        }


    }
}
