/*
 * Plays and draws one skinned animated model. The constructor loads the model, requires
 * SkinningData in its Tag and starts the clip named "Take 001". The model, player and skinning
 * data are static, so every Squid shares one animation, and constructing another reloads and
 * restarts it. Update advances the shared player, reset restarts the clip, and Draw feeds the
 * current skin transforms and a fixed light setup to each mesh effect.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SkinnedModel;
using Microsoft.Xna.Framework.Media;


namespace ZennoNor
{
    public class Squid
    {
        static Model Model;
        static AnimationPlayer currentAnimationPlayer;
        static SkinningData skinningData;

        public Squid(ContentManager Content)
        {
            Model = Content.Load<Model>("Models\\Kracken");

            skinningData = Model.Tag as SkinningData;
            // Without SkinningData the animation player cannot be built, so construction stops
            // with an exception.
            if (skinningData == null)
            {
                throw new InvalidOperationException("This model does not contain a SkinningData tag.");
            }

            currentAnimationPlayer = new AnimationPlayer(skinningData);
            AnimationClip clip = skinningData.AnimationClips["Take 001"];
            currentAnimationPlayer.StartClip(clip);
        }
        public void reset()
        {
            AnimationClip clip = skinningData.AnimationClips["Take 001"];
            currentAnimationPlayer.StartClip(clip);
        }
        public void Update(GameTime t)
        {
            // Advances the shared player by this frame's elapsed time with an identity root
            // transform.
            currentAnimationPlayer.Update(t.ElapsedGameTime, true, Matrix.Identity);
        }

        public void Draw(Vector3 position, Vector3 yawPitchRoll, float scale, Vector3 cameraPosition, Vector3 cameraDirection, float aspectRatio)
        {
            // The skin transforms are read once and shared by every mesh in this draw.
            Matrix[] bones = currentAnimationPlayer.GetSkinTransforms();

            Matrix viewMatrix = Matrix.CreateLookAt(cameraPosition, cameraDirection, Vector3.Up);
            // The field of view is fixed at 45 degrees here, independent of ZennoNor.FieldOfView.
            Matrix projectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, 10000.0f);
            Vector3 lightDirection = new Vector3(.1f, .5f, .5f);


            foreach (ModelMesh mesh in Model.Meshes)
            {
                // World applies bone, then scale, then yaw-pitch-roll rotation, then translation;
                // worldstatic is the same without the translation.
                Matrix world = bones[mesh.ParentBone.Index] * Matrix.CreateScale(scale) * Matrix.CreateFromYawPitchRoll(yawPitchRoll.X, yawPitchRoll.Y, yawPitchRoll.Z) * Matrix.CreateTranslation(position);
                Matrix worldstatic = bones[mesh.ParentBone.Index] * Matrix.CreateScale(scale) * Matrix.CreateFromYawPitchRoll(yawPitchRoll.X, yawPitchRoll.Y, yawPitchRoll.Z);

                foreach (Effect effect in mesh.Effects)
                {

                    // The model's effect must define this technique and every parameter named
                    // below, since each is looked up by name.
                    effect.CurrentTechnique = effect.Techniques["AnimationPerPixelPhongTechnique"];
                    effect.Parameters["Bones"].SetValue(bones);
                    effect.Parameters["World"].SetValue(world);
                    effect.Parameters["WorldStatic"].SetValue(worldstatic);
                    effect.Parameters["WorldCameraViewProjection"].SetValue(world * viewMatrix * projectionMatrix);
                    effect.Parameters["CameraPosition"].SetValue(cameraPosition);
                    effect.Parameters["directionToLight"].SetValue(lightDirection);
                    effect.Parameters["ambientLightColor"].SetValue(new Vector4(0.45f, 0.45f, 0.45f, 1));
                    effect.Parameters["diffuseLightColor"].SetValue(new Vector4(0.45f, 0.45f, 0.45f, 1));
                    effect.Parameters["specularLightColor"].SetValue(new Vector4(0.35f, 0.3f, 0.3f, 1));
                    effect.Parameters["specularPower"].SetValue(15f);
                }
                mesh.Draw();
            }
        }
    }
}
