/*
 * Holds one string and draws it in Violet at a point fixed when the object is built, optionally
 * centred on that point. Draw(spriteBatch, output) replaces the stored text and draws it, while
 * Draw(spriteBatch) redraws whatever Update stored last.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input; 

namespace ZennoNor
{
    public class PrintX
    {
        private SpriteFont font;
        private Vector2 FontPos;
        private bool centralized = false;
        private string text;

        public PrintX(ContentManager Content, GraphicsDeviceManager graphics, string FontName, float xpos,float ypos,bool Centralized  )
        {
            font = Content.Load<SpriteFont>(FontName);
            centralized = Centralized;
            // The position is worked out once from the viewport size at construction, mapping xpos
            // and ypos from -1..1 onto the viewport edges. A later change of viewport size does
            // not move the text.
            FontPos = new Vector2(graphics.GraphicsDevice.Viewport.Width / 2 + graphics.GraphicsDevice.Viewport.Width / 2*xpos,
                graphics.GraphicsDevice.Viewport.Height / 2 + graphics.GraphicsDevice.Viewport.Height/2*ypos);
            // While text is null, Draw only begins and ends the batch.
            text = null;
        }

        public void Update(string output)
        {
            text = output;
        }

        public void Draw(SpriteBatch spriteBatch, string output)
        {
            Update(output);
            Draw(spriteBatch);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            
            if (text != null)
            {
                Vector2 orgin;

                if (centralized)
                {
                    orgin = font.MeasureString(text) / 2;
                }
                else
                {
                    orgin = Vector2.Zero;
                }
                spriteBatch.DrawString(font, text, FontPos,
                    Color.Violet, 0, orgin, 1.0f, SpriteEffects.None, 0.5f);
            }

            spriteBatch.End();
        }
    }
}
