/*
 * Draws whole numbers in the 3D scene as a row of digit models, plus a colon, each loaded once at
 * construction. Both Draw overloads take the number apart with % 10 and / 10. The units digit is
 * drawn first at the given position, and each further digit is placed TextSize further along Z.
 * The second overload also pads with zeros up to a minimum digit count. Every model goes through
 * NumberDraw, which sets the lighting, world, view and projection on each BasicEffect before
 * drawing the meshes.
 */
#region Using Statements
using System;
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
    public class Numbers
    {
       
        Model Tal_0;
        Model Tal_1;
        Model Tal_2;
        Model Tal_3;
        Model Tal_4;
        Model Tal_5;
        Model Tal_6;
        Model Tal_7;
        Model Tal_8;
        Model Tal_9;
        Model Tal_colon;

       
        /// <summary>
        /// Gap along Z between neighbouring digits, set to 0.11 in the constructor.
        /// </summary>
        float TextSize;

        public Numbers(ContentManager Content)
        {
            Tal_0 = Content.Load<Model>("Models\\Numbers\\tal_0");
            Tal_1 = Content.Load<Model>("Models\\Numbers\\tal_1");
            Tal_2 = Content.Load<Model>("Models\\Numbers\\tal_2");
            Tal_3 = Content.Load<Model>("Models\\Numbers\\tal_3");
            Tal_4 = Content.Load<Model>("Models\\Numbers\\tal_4");
            Tal_5 = Content.Load<Model>("Models\\Numbers\\tal_5");
            Tal_6 = Content.Load<Model>("Models\\Numbers\\tal_6");
            Tal_7 = Content.Load<Model>("Models\\Numbers\\tal_7");
            Tal_8 = Content.Load<Model>("Models\\Numbers\\tal_8");
            Tal_9 = Content.Load<Model>("Models\\Numbers\\tal_9");
            Tal_colon = Content.Load<Model>("Models\\Numbers\\tal_colon");
            TextSize = 0.11f;
            
        }

        public void Update(GameTime t) 
        {            
        }



        /// <summary>
        /// Reads every bone's absolute transform on each call so that each mesh can be placed
        /// relative to the model root.
        /// </summary>
        private void NumberDraw(Model Tal_model,Vector3 cameraPosition, Vector3 cameraDirection, float aspectRatio, Vector3 position, Vector3 yawPitchRoll)
        { 
            Matrix[] transForms = new Matrix[Tal_model.Bones.Count];
            Tal_model.CopyAbsoluteBoneTransformsTo(transForms);
            foreach (ModelMesh mesh in Tal_model.Meshes)
            {
                // The foreach casts each effect to BasicEffect, so a model built with any other
                // effect type throws InvalidCastException here.
                foreach (BasicEffect effect in mesh.Effects)
                {
                    // The same colours and lighting are written to every effect each time a digit
                    // is drawn, overwriting whatever the model file carried.
                    effect.DiffuseColor = new Vector3(0.65f, 0.50f, 0.20f);
                    effect.SpecularColor = new Vector3(0.7f, 0.7f, 0.5f);
                    effect.SpecularPower = 15;
                    effect.AmbientLightColor = new Vector3(0.035f, 0.035f, 0);
                    effect.Alpha = 1.0f;
                    effect.EnableDefaultLighting();
                    // The world matrix applies the bone transform, then a scale of 0.065, then a
                    // rotation with yaw raised by PiOver2, then a move to position. XNA multiplies
                    // row vectors, so this left-to-right order is the order in which they are
                    // applied.
                    effect.World = (transForms[mesh.ParentBone.Index])             
                        * Matrix.CreateScale(0.065f) *
                        Matrix.CreateFromYawPitchRoll(yawPitchRoll.X + MathHelper.PiOver2, yawPitchRoll.Y, yawPitchRoll.Z) *
                        Matrix.CreateTranslation(position);
                    
                    // cameraDirection is passed as CreateLookAt's target, so it is used as the
                    // point the camera looks at.
                    effect.View = Matrix.CreateLookAt(cameraPosition, cameraDirection, Vector3.Up);
                    // The near and far planes of 1 and 10000 match those used by Print3D.
                    effect.Projection = Matrix.CreatePerspectiveFieldOfView(ZennoNor.FieldOfView, aspectRatio,
                        1.0f, 10000.0f);
                }
                mesh.Draw();
            }

        }

        public void Draw(Vector3 cameraPosition, Vector3 cameraDirection, float aspectRatio, int number, Vector3 Position,Vector3 Orientaion)
        {
            Vector3 pos = Position;

            // Zero is handled on its own because the loop below would not run for it and nothing
            // would be drawn.
            if (number == 0)
            {
                NumberDraw(Tal_0, cameraPosition, cameraDirection, aspectRatio,
                          pos, Orientaion);
                return;
            }

            // A negative number also skips this loop and draws nothing. For 472 the loop draws 2
            // at Position, 7 at Z + 0.11 and 4 at Z + 0.22.
            while (number > 0)
            {
                Model Tal_model = Tal_0;

                int digit = number%10;

                switch (digit)
                {
                    case 0: Tal_model = Tal_0; break;
                    case 1: Tal_model = Tal_1; break;
                    case 2: Tal_model = Tal_2; break;
                    case 3: Tal_model = Tal_3; break;
                    case 4: Tal_model = Tal_4; break;
                    case 5: Tal_model = Tal_5; break;
                    case 6: Tal_model = Tal_6; break;
                    case 7: Tal_model = Tal_7; break;
                    case 8: Tal_model = Tal_8; break;
                    case 9: Tal_model = Tal_9; break;
                }

                NumberDraw(Tal_model,cameraPosition,  cameraDirection, aspectRatio,
                          pos, Orientaion);

                // Every digit from 0 to 9 takes a branch here, so each drawn digit moves pos one
                // TextSize step along Z.
                switch (digit)
                {
                    case 0: Tal_model = Tal_0; pos.Z += TextSize; break;
                    case 1: Tal_model = Tal_1; pos.Z += TextSize; break;
                    case 2: Tal_model = Tal_2; pos.Z += TextSize; break;
                    case 3: Tal_model = Tal_3; pos.Z += TextSize; break;
                    case 4: Tal_model = Tal_4; pos.Z += TextSize; break;
                    case 5: Tal_model = Tal_5; pos.Z += TextSize; break;
                    case 6: Tal_model = Tal_6; pos.Z += TextSize; break;
                    case 7: Tal_model = Tal_7; pos.Z += TextSize; break;
                    case 8: Tal_model = Tal_8; pos.Z += TextSize; break;
                    case 9: Tal_model = Tal_9; pos.Z += TextSize; break;
                }

                number = number / 10;
            }
        }
        /// <summary>
        /// Draws the colon at exactly the position given, and returns no position, so callers must
        /// do any spacing themselves.
        /// </summary>
        public void ColonDraw(Vector3 cameraPosition, Vector3 cameraDirection, float aspectRatio, Vector3 Position, Vector3 Orientaion)
        {
            NumberDraw(Tal_colon, cameraPosition, cameraDirection, aspectRatio,
                      Position, Orientaion);
        }
        /// <summary>
        /// Draws the number as the other overload does, then adds trailing zeros along Z until
        /// mindigit digits are shown. A mindigit at or below the number's digit count adds nothing.
        /// </summary>
        public void Draw(Vector3 cameraPosition, Vector3 cameraDirection, float aspectRatio, int number, int mindigit, Vector3 Position, Vector3 Orientaion)
        {
            int digitsDrawn = 0;
            bool lastDigitDrawn = false;
            Vector3 pos = Position;

            // With number at 0 this still runs once and draws a single 0, because lastDigitDrawn
            // is only set after the first digit. A negative number skips the loop and gets only the
            // padding zeros.
            while (number >= 0 && !lastDigitDrawn)
            {
                digitsDrawn++;
                Model Tal_model = Tal_0;

                int digit = number % 10;

                switch (digit)
                {
                    case 0: Tal_model = Tal_0; break;
                    case 1: Tal_model = Tal_1; break;
                    case 2: Tal_model = Tal_2; break;
                    case 3: Tal_model = Tal_3; break;
                    case 4: Tal_model = Tal_4; break;
                    case 5: Tal_model = Tal_5; break;
                    case 6: Tal_model = Tal_6; break;
                    case 7: Tal_model = Tal_7; break;
                    case 8: Tal_model = Tal_8; break;
                    case 9: Tal_model = Tal_9; break;
                }

                NumberDraw(Tal_model, cameraPosition, cameraDirection, aspectRatio,
                          pos, Orientaion);

                switch (digit)
                {
                    case 0: Tal_model = Tal_0; pos.Z += TextSize; break;
                    case 1: Tal_model = Tal_1; pos.Z += TextSize; break;
                    case 2: Tal_model = Tal_2; pos.Z += TextSize; break;
                    case 3: Tal_model = Tal_3; pos.Z += TextSize; break;
                    case 4: Tal_model = Tal_4; pos.Z += TextSize; break;
                    case 5: Tal_model = Tal_5; pos.Z += TextSize; break;
                    case 6: Tal_model = Tal_6; pos.Z += TextSize; break;
                    case 7: Tal_model = Tal_7; pos.Z += TextSize; break;
                    case 8: Tal_model = Tal_8; pos.Z += TextSize; break;
                    case 9: Tal_model = Tal_9; pos.Z += TextSize; break;
                }

                number = number / 10;

                // With number 7 and mindigit 2, this ends the loop after one digit, and the
                // padding loop then draws a 0 at Z + 0.11.
                if (number == 0)
                {
                    lastDigitDrawn = true;
                }
            }


            // digitsDrawn counts the digits drawn so far, and zeros are added after them until
            // there are mindigit of them.
            while (digitsDrawn < mindigit)
            {
                digitsDrawn++;
                NumberDraw(Tal_0, cameraPosition, cameraDirection, aspectRatio,
                    pos, Orientaion);
                pos.Z += TextSize;
            }
        }
    }
}
