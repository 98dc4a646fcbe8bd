/*
 * Three text printers share one SpriteFont-and-SpriteBatch pattern and differ in how they choose
 * the screen point. PrintRelative maps a -1..1 offset onto the viewport, Print2D takes a pixel
 * position, and Print3D projects a scene point with the same camera setup as the digit models.
 * Each Draw wraps its single string in its own Begin and End, so none may be called while the same
 * SpriteBatch is already between Begin and End. Null text draws nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input; 

namespace ZennoNor
{
    public class PrintRelative
    {
        private SpriteFont font;
        private SpriteBatch spriteBatch;
        private GraphicsDeviceManager graphics;

        public PrintRelative(ContentManager Content, GraphicsDeviceManager graphics, SpriteBatch spriteBatch, string FontName)
        {
            font = Content.Load<SpriteFont>(FontName);
            this.spriteBatch = spriteBatch;
            this.graphics = graphics;
        }

        public void Draw(Vector2 Offset,string text, bool centralized, Color TextColor)
        {
            Vector2 FontPos, orgin;

            Viewport viewport = graphics.GraphicsDevice.Viewport;
            // Offset (0, 0) is the viewport centre and (-1, -1) its top-left corner. With a width
            // of 800, Offset.X = -0.5 gives 400 + 400 * -0.5 = 200. The halving is integer
            // division, so an odd size loses half a pixel.
            FontPos = new Vector2( viewport.Width / 2 + graphics.GraphicsDevice.Viewport.Width / 2 * Offset.X,
            graphics.GraphicsDevice.Viewport.Height / 2 + graphics.GraphicsDevice.Viewport.Height / 2 * Offset.Y);

            spriteBatch.Begin();

            if (text != null)
            {
                
                if (centralized)
                {
                    // Using half the measured size as the origin puts the centre of the text on
                    // the computed point.
                    orgin = font.MeasureString(text) / 2;
                }
                else
                {
                    orgin = Vector2.Zero;
                }
                spriteBatch.DrawString(font, text, FontPos,
                    TextColor, 0, orgin, 1.0f, SpriteEffects.None, 0.5f);
            }

            spriteBatch.End();
        }


    }

    public class Print2D
    {
        private SpriteFont font;
        private SpriteBatch spriteBatch;
        private GraphicsDeviceManager graphics;

        public Print2D(ContentManager Content, GraphicsDeviceManager graphics, SpriteBatch spriteBatch, string FontName)
        {
            font = Content.Load<SpriteFont>(FontName);
            this.spriteBatch = spriteBatch;
            this.graphics = graphics;
        }

        /// <summary>
        /// ScreenPosition is in pixels from the viewport's top-left corner, with y growing
        /// downward.
        /// </summary>
        public void Draw(Vector2 ScreenPosition, string text, bool centralized, Color TextColor)
        {
           

            Vector2 orgin;

            spriteBatch.Begin();

            if (text != null)
            {
                
                if (centralized)
                {
                    orgin = font.MeasureString(text) / 2;
                }
                else
                {
                    orgin = Vector2.Zero;
                }
                spriteBatch.DrawString(font, text, ScreenPosition,
                    TextColor, 0, orgin, 1.0f, SpriteEffects.None, 0.5f);
            }

            spriteBatch.End();
        }


    }

    public class Print3D
    {
        private SpriteFont font;
        private SpriteBatch spriteBatch;
        private GraphicsDeviceManager graphics;

        public Print3D(ContentManager Content, GraphicsDeviceManager graphics, SpriteBatch spriteBatch, string FontName)
        {
            font = Content.Load<SpriteFont>(FontName);
            this.spriteBatch = spriteBatch;
            this.graphics = graphics;
        }

        public void Draw(Vector3 ScenePosition, string text, bool centralized, Color TextColor, Vector3 cameraPosition, Vector3 cameraDirection, float aspectRatio)
        {
            Matrix world = Matrix.Identity;
            Matrix view = Matrix.CreateLookAt(cameraPosition, cameraDirection, Vector3.Up);
            Matrix projection = Matrix.CreatePerspectiveFieldOfView(ZennoNor.FieldOfView, aspectRatio,
                            1.0f, 10000.0f);
            // The view and projection repeat those that Numbers uses, so text lines up with the
            // digit models. World is identity because ScenePosition is already in scene
            // coordinates.
            Vector3 ScreenPosition3 = graphics.GraphicsDevice.Viewport.Project(ScenePosition, projection,view,world);
            // A projected depth outside 0..1 means the point is behind the camera or beyond the
            // near/far range; no text is drawn for it below.
            Vector2 ScreenPosition = new Vector2(ScreenPosition3.X, ScreenPosition3.Y);
            

            Vector2 orgin;

            spriteBatch.Begin();

            if (text != null && ScreenPosition3.Z >= 0 && ScreenPosition3.Z <= 1)
            {

                if (centralized)
                {
                    orgin = font.MeasureString(text) / 2;
                }
                else
                {
                    orgin = Vector2.Zero;
                }
                spriteBatch.DrawString(font, text, ScreenPosition,
                    TextColor, 0, orgin, 1.0f, SpriteEffects.None, 0.5f);
            }
            spriteBatch.End();
            // SpriteBatch.Begin changes the device's depth, blend and rasterizer states, so they
            // are set back here for later 3D drawing to use depth testing and opaque blending.
            // PrintRelative and Print2D leave those states changed.
            graphics.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            graphics.GraphicsDevice.BlendState = BlendState.Opaque;
            graphics.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
        }
    }

}
