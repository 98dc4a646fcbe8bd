/*
 * Renders a reflective water surface beneath a sky. DrawReflectionMap mirrors the camera across
 * the water height, redirects drawing to an off-screen target and draws the sky into it; DrawWater
 * then returns to the back buffer and draws the water mesh with that target as its reflection map.
 * Update advances a time value scaled by wind strength and stores the wind settings that DrawWater
 * hands to the effect. Each frame therefore needs Update, DrawReflectionMap and DrawWater in that
 * order, and since DrawWater clears the back buffer, the visible scene must be drawn after it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ZennoNor
{
    public class Water
    {
        //Water related content
        RenderTarget2D reflectionRenderTarget;
        /// <summary>
        /// Set to the render target in DrawWater; a RenderTarget2D is itself a Texture2D, so the
        /// same object feeds the effect.
        /// </summary>
        Texture2D reflectionMap;
        GraphicsDevice device;

        Model waterModel;
        Matrix[] waterTransforms;
        Texture2D waterBumpMap;
        Effect WaterEffect;

        Model Sky;
        Matrix[] SkyTransforms;

        /// <summary>
        /// Written by DrawReflectionMap and read by DrawWater, which reuses the mirrored camera
        /// from the latest reflection pass.
        /// </summary>
        public Vector3 reflectionCameraPosition, reflectionCameraTarget, reflectionCameraUpVector;

        public Matrix reflectionViewMatrix;

        public float waterHeight;

        /// <summary>
        /// Grows by elapsed milliseconds times wind strength, so a strength of 0 leaves Time
        /// unchanged between frames.
        /// </summary>
        float time;

        Vector3 WindDirection;
        float WindForce;
        float WindStrength;
        /// <summary>
        /// Divisor of rippleStrength in DrawWater; a maximum of 0 makes that ratio infinite or NaN.
        /// </summary>
        float WindStrengthMaximum;

        public Water(GraphicsDevice Device, ContentManager Content)
        {
            device = Device;

            PresentationParameters pp = device.PresentationParameters;

            // Matches the back buffer's size and depth format, so the reflection covers the screen
            // pixel for pixel.
            reflectionRenderTarget = new RenderTarget2D(device, pp.BackBufferWidth, pp.BackBufferHeight, false, device.DisplayMode.Format, pp.DepthStencilFormat);

            Sky = Content.Load<Model>("Models\\Sky");
            SkyTransforms = new Matrix[Sky.Bones.Count];
            Sky.CopyAbsoluteBoneTransformsTo(SkyTransforms);

            waterModel = Content.Load<Model>("Models\\water");
            waterTransforms = new Matrix[waterModel.Bones.Count];
            waterModel.CopyAbsoluteBoneTransformsTo(waterTransforms);

            WaterEffect = Content.Load<Effect>("Water");
            waterBumpMap = Content.Load<Texture2D>("Textures\\waterbump");

            // Every water mesh part gets the water effect, so DrawWater can set its parameters by
            // walking mesh.Effects.
            foreach (ModelMesh mesh in waterModel.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    part.Effect = WaterEffect;
                }
            }

            time = 0.0f;
        }

        public static bool once = true;

        /// <summary>
        /// Normal and height form plane coefficients, negated when clipSide is true, then carried
        /// into clip space by the inverse-transpose of view times a 45° projection, the usual way
        /// to move a plane between spaces.
        /// </summary>
        private Plane CreatePlane(float aspectRatio, float height, Vector3 planeNormalDirection, Matrix currentViewMatrix, bool clipSide)
        {
            planeNormalDirection.Normalize();
            Vector4 planeCoeffs = new Vector4(planeNormalDirection, height);

            if (clipSide)
                planeCoeffs *= -1.0f;

            Matrix viewProjection = currentViewMatrix * (Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, 10000.0f));
            Matrix invClipMatrix = Matrix.Invert(viewProjection);
            invClipMatrix = Matrix.Transpose(invClipMatrix);
            planeCoeffs = Vector4.Transform(planeCoeffs, invClipMatrix);

            return new Plane(planeCoeffs);

        }

        /// <summary>
        /// WindForce is set to 1 on every call, whatever the arguments.
        /// </summary>
        public void Update(GameTime t, Vector3 windDirection, float windStrength, float windStrengthMaximum)
        {
            time += (float)t.ElapsedGameTime.TotalMilliseconds * windStrength;

            WindDirection = windDirection;
            WindStrength = windStrength;
            WindStrengthMaximum = windStrengthMaximum;
            WindForce = 1;
        }

        public void DrawReflectionMap(float WaterHeight, Vector3 cameraPosition, Vector3 cameraTarget, float aspectRatio)
        {

            waterHeight = WaterHeight;

            reflectionCameraPosition = cameraPosition;
            // Mirrors Y across the water: y' = 2h - y, e.g. a camera at 10 over water at 2 moves
            // to -6; the target is mirrored the same way.
            reflectionCameraPosition.Y = -cameraPosition.Y + (WaterHeight * 2);

            reflectionCameraTarget = cameraTarget;
            reflectionCameraTarget.Y = -cameraTarget.Y + (WaterHeight * 2);

            Vector3 UpVector = new Vector3(0, 0, -1);
            // For a view along +X, (0,0,-1) crossed with (1,0,0) gives (0,-1,0), an upside-down up
            // vector as a mirror needs; a view parallel to Z gives a zero vector.
            reflectionCameraUpVector = Vector3.Cross(UpVector, reflectionCameraTarget - reflectionCameraPosition);

            reflectionViewMatrix = Matrix.CreateLookAt(reflectionCameraPosition, reflectionCameraTarget, reflectionCameraUpVector);

            Plane waterPlane = CreatePlane(aspectRatio, WaterHeight, new Vector3(0, -1, 0), reflectionViewMatrix, true);

            // Everything drawn until DrawWater goes into the reflection texture.
            device.SetRenderTarget(reflectionRenderTarget);

            // Indigo shows wherever the sky does not cover the reflection.
            device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Indigo, 1.0f, 0);

            // The sky goes in at a fixed height of 2, seen from the mirrored camera, not at
            // WaterHeight.
            DrawSky(2, reflectionCameraPosition, reflectionCameraTarget, reflectionCameraUpVector, aspectRatio);
        }

        public void DrawSky(float SkyHeight, Vector3 cameraPosition, Vector3 cameraTarget, Vector3 UpVector, float aspectRatio)
        {
            foreach (ModelMesh mesh in Sky.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.Alpha = 1;
                    effect.EnableDefaultLighting();
                    // Bone transform, then scale by 4, then lift by SkyHeight, so the lift is
                    // applied after scaling and is not itself scaled.
                    effect.World = SkyTransforms[mesh.ParentBone.Index] * Matrix.CreateScale(4) * Matrix.CreateTranslation(0, SkyHeight, 0);
                    effect.View = Matrix.CreateLookAt(cameraPosition, cameraTarget, UpVector);
                    effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1, 10000.0f);
                }
                mesh.Draw();
            }
        }

        public void DrawWater(Vector3 cameraPosition, Vector3 cameraTarget, float aspectRatio)
        {


            // Returning to the back buffer ends the reflection pass; only then can the target be
            // bound as a texture.
            device.SetRenderTarget(null);
            reflectionMap = reflectionRenderTarget;

            device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.CornflowerBlue, 1.0f, 0);

            foreach (ModelMesh mesh in waterModel.Meshes)
            {
                foreach (Effect current in mesh.Effects)
                {

                    current.CurrentTechnique = WaterEffect.Techniques["Water"];

                    // The water is scaled by 3 and placed at the stored height under the camera
                    // target, offset 5 on X, so it follows the camera; the reflection matrix uses
                    // the same placement with the mirrored view, so both project the same surface
                    // points.
                    current.Parameters["WorldViewProjection"].SetValue(
                    Matrix.CreateScale(3) *
                    Matrix.CreateTranslation(cameraTarget.X - 5, waterHeight, cameraTarget.Z) *
                    Matrix.Identity *
                    Matrix.CreateLookAt(cameraPosition, cameraTarget, Vector3.Up) *
                    Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, 10000.0f));

                    current.Parameters["ReflectionViewProjection"].SetValue(
                    Matrix.CreateScale(3) *
                    Matrix.CreateTranslation(cameraTarget.X - 5, waterHeight, cameraTarget.Z) *
                    Matrix.Identity *
                    Matrix.CreateLookAt(reflectionCameraPosition, reflectionCameraTarget, reflectionCameraUpVector) *
                    Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, 10000.0f));

                    current.Parameters["ReflectionMap"].SetValue(reflectionMap);
                    current.Parameters["WaterBumpMap"].SetValue(waterBumpMap);

                    current.Parameters["WaveLength"].SetValue(3.5f);

                    current.Parameters["WaveHeight"].SetValue(0.02f);

                    current.Parameters["Time"].SetValue(time);

                    current.Parameters["WindForce"].SetValue(WindForce);

                    current.Parameters["WindDirection"].SetValue(WindDirection);

                    current.Parameters["LightDirection"].SetValue(new Vector3(-0.5f, -0.5f, -0.2f));
                    current.Parameters["ambientLightColor"].SetValue(new Vector4(0.2f, 0.2f, 0.6f, 1));

                    current.Parameters["diffuseLightColor"].SetValue(new Vector4(0.1f, 0.1f, 0.1f, 1));

                    current.Parameters["specularLightColor"].SetValue(new Vector4(0.4f, 0.4f, 0.4f, 1));

                    current.Parameters["CameraPosition"].SetValue(cameraPosition);

                    current.Parameters["specularPower"].SetValue(100f);

                    // Ripples scale with wind relative to its maximum, e.g. 5 of 10 gives 0.5.
                    current.Parameters["rippleStrength"].SetValue(WindStrength / WindStrengthMaximum);

                }
                //Draw the mesh
                mesh.Draw();
            }


        }



    }

}
