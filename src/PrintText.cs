/*
 * Collects lines of text with Update and draws them all as a stacked list in Wheat at a fixed
 * margin, and Clear empties the list. Lines stay until Clear is called, so a caller that adds
 * lines every frame must clear them every frame or the list keeps growing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ZennoNor
{
    public class PrintText
    {
        private SpriteFont font;
        private List<string> text;

        private int marginX;
        private int marginY;

        public PrintText(ContentManager Content, GraphicsDeviceManager graphics, string FontName, int MarginX, int MarginY)
        {
            font = Content.Load<SpriteFont>(FontName);
            marginX = MarginX;
            marginY = MarginY;
            // Calling Clear here means text is never null when Draw runs.
            Clear();
        }

        public void Update(string output)
        {
            text.Add(output);
        }

        public void Clear()
        {
            text = new List<string>();
        }


        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();

            Vector2 orgin = Vector2.Zero;

            if (text.Count > 0)
            {
                for (int index = 0; index < text.Count; index++)
                {
                    Vector2 offset = Vector2.Zero;
                    offset.X = marginX;
                    offset.Y = (int)Math.Floor(font.MeasureString(text[index]).Y * 0.8f * index) + marginY;

                    spriteBatch.DrawString(font, text[index], offset,
                        Color.Wheat, 0, orgin, 1.0f, SpriteEffects.None, 0.5f);
                }
            }
            spriteBatch.End();
        }
    }
}
