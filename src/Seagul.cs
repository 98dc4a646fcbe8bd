/*
 * Simulates seagulls that circle at a fixed height, turn at random, call out now and then and
 * expire after a few seconds. All gulls share one random source, one skinned model and one
 * animation player prepared by LoadContent, which must run before any gull is initialised or
 * drawn. Init places a gull and schedules its lifetime and first call; Update steers it, advances
 * the shared animation at most once per game time and moves it; Draw poses the shared model with
 * the animation bones and this gull's own transform. Instances come from the MEM pool and return
 * through Free.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace ZennoNor
{
    class Seagul : GameObject
    {
        public static MemoryManager<Seagul> MEM;


        static Random R;
        public static float ts = 70;
        float speed = 0.0024f;
        float NormalCircling_angle = 0.0045f;
        static Model Model;
        /// <summary>
        /// A single player serves every gull, so all gulls flap in step.
        /// </summary>
        static SkinnedModel.AnimationPlayer currentAnimationPlayer;
        static TimeSpan AnimatedAt;

        float TargetHeading;
        float TurnCorrection;
        float TurnTime;
        float shreektime;
        float LifeTime;

        public override void Free()
        {
            MEM.FREE(this);
        }
        public Seagul()
        {

        }
        public static void LoadContent(ContentManager Content, Random r)
        {
            R = r;


            Model = Content.Load<Model>("Models\\Seagul");

            SkinnedModel.SkinningData skinningData = Model.Tag as SkinnedModel.SkinningData;
            if (skinningData == null)
                throw new System.InvalidOperationException("This model does not contain a SkinningData tag.");

            // Hook up our animation player.
            currentAnimationPlayer = new SkinnedModel.AnimationPlayer(skinningData);

            // The model must contain a clip named Take 001, or the dictionary lookup throws.
            SkinnedModel.AnimationClip clip = skinningData.AnimationClips["Take 001"];
            currentAnimationPlayer.StartClip(clip);
        }
        public void Init(GameTime StartTime)
        {
            shreektime = 0;
            // Start X and Z run from -5.0 to 4.9, as Next(0, 100) yields 0 to 99.
            float px = (R.Next(0, 100) - 50) / 10.0f;
            float pz = (R.Next(0, 100) - 50) / 10.0f;
            position = new Vector3(px, 1.4f, pz);

            // Lives 5000 to 9999 GetTime units past the start; Update clears valid once this
            // passes.
            LifeTime = AnimationObject.GetTime(StartTime) + R.Next(5000, 10000);
            valid = true;

            float startTime = AnimationObject.GetTime(StartTime);
            shreektime = startTime + R.Next(2500, 10000);
            velocity = Vector3.Zero;
            rotation = Vector3.Zero;
            scale = 1f;
            alpha = 1.0f;
            // Next(1, 360) gives 1 to 359, so the heading runs from just above 0 to just under 2π
            // radians.
            TargetHeading = (R.Next(1, 360) / 180f) * (float)Math.PI;


        }

        public override void Update(GameTime t)
        {
            float delta = (float)t.ElapsedGameTime.TotalMilliseconds;
            float currentTime = AnimationObject.GetTime(t);

            // At a correction of 1 and a 16 ms frame the heading moves 0.0045*16 = 0.072 radians.
            // Init does not reset TurnCorrection or TurnTime, so a reused gull keeps its last turn
            // until TurnTime passes.
            TargetHeading += NormalCircling_angle * delta * TurnCorrection;


            if (currentTime > LifeTime)
            {
                valid = false;
            }

            // When the timer expires, a coin flip picks either a turn of 150 to 499 units with a
            // correction between -1 and 0.98, or straight flight for 150 to 2499 units.
            if (currentTime > TurnTime)
            {
                if (R.Next(0, 2) == 0)
                {
                    TurnTime = currentTime + R.Next(150, 500);
                    TurnCorrection = (R.Next(0, 100) - 50) / 50f;
                }
                else
                {
                    TurnTime = currentTime + R.Next(150, 2500);
                    TurnCorrection = 0;
                }
            }
            if (currentTime > shreektime)
            {
                shreektime = currentTime + R.Next(2500, 10000);
                SoundSystem.PlaySound("Shreek", position);
            }

            // The shared animation is advanced once a frame, however many gulls there are.
            if (t.TotalGameTime != AnimatedAt)
            {
                AnimatedAt = t.TotalGameTime;
                currentAnimationPlayer.Update(t.ElapsedGameTime, true, Matrix.Identity);
            }

            yawPitchRoll.X = TargetHeading;
            // Banks against the turn, by at most 1/1.2 ≈ 0.83 radians.
            yawPitchRoll.Z = -(TurnCorrection / 1.2f);
            yawPitchRoll.Y = 0;

            Matrix matrix = Matrix.CreateFromYawPitchRoll(yawPitchRoll.X, yawPitchRoll.Y, yawPitchRoll.Z);
            Vector3 initdirection = Vector3.UnitZ;
            // Rotating UnitZ by the yaw gives the forward direction; velocity.Y stays zero, so the
            // height set in Init never changes.
            initdirection = Vector3.Transform(initdirection, matrix);

            velocity.Y = 0;
            velocity.X = initdirection.X * speed;
            velocity.Z = initdirection.Z * speed;

            position.X += velocity.X * delta;
            position.Y += velocity.Y * delta;
            position.Z += velocity.Z * delta;


        }

        public override void Draw(Vector3 cameraPosition, Vector3 cameraDirection, float aspectRatio)
        {
            Matrix[] bones = currentAnimationPlayer.GetSkinTransforms();

            // cameraDirection is used as the look-at target point here.
            Matrix view = Matrix.CreateLookAt(cameraPosition, cameraDirection, Vector3.Up);
            Matrix projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, 10000.0f);
            Vector3 directionToLight = new Vector3(0.1f, 0.5f, 0.5f);

            // The model and its effects are shared by all gulls, so every parameter is set again
            // for this gull just before mesh.Draw.
            foreach (ModelMesh mesh in Model.Meshes)
            {
                Matrix worldAnim = bones[mesh.ParentBone.Index] * Matrix.CreateScale(scale) * Matrix.CreateFromYawPitchRoll(yawPitchRoll.X, yawPitchRoll.Y, yawPitchRoll.Z) * Matrix.CreateTranslation(position);
                // The same transform as worldAnim without the translation.
                Matrix worldAnimStatic = bones[mesh.ParentBone.Index] * Matrix.CreateScale(scale) * Matrix.CreateFromYawPitchRoll(yawPitchRoll.X, yawPitchRoll.Y, yawPitchRoll.Z);

                foreach (Effect effect in mesh.Effects)
                {
                    // The effect must provide this technique and each parameter named below; a
                    // missing name returns null and SetValue then throws.
                    effect.CurrentTechnique = effect.Techniques["AnimationPerPixelPhongTechnique"];
                    effect.Parameters["Bones"].SetValue(bones);
                    effect.Parameters["World"].SetValue(worldAnim);
                    effect.Parameters["WorldStatic"].SetValue(worldAnimStatic);
                    effect.Parameters["WorldCameraViewProjection"].SetValue(worldAnim * view * projection);
                    effect.Parameters["CameraPosition"].SetValue(cameraPosition);
                    effect.Parameters["directionToLight"].SetValue(directionToLight);
                    effect.Parameters["ambientLightColor"].SetValue(new Vector4(0.3f, 0.3f, 0.35f, 1.0f));
                    effect.Parameters["diffuseLightColor"].SetValue((new Vector4(0.5f, 0.5f, 0.5f, 1.0f)));
                    effect.Parameters["specularLightColor"].SetValue(new Vector4(0.25f, 0.2f, 0.2f, 1.0f));
                    effect.Parameters["specularPower"].SetValue(5f);
                }
                mesh.Draw();
            }
        }
    }
}
