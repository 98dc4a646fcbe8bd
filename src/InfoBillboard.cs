/*
 * Wraps a 3D Billboard that carries a blank 200 by 100 texture, and draws a line of text with a
 * SpriteBatch in screen space. The constructor stores the shared graphics objects, loads the font
 * and builds the Billboard around the new texture. Draw passes the world placement and camera
 * values on to that Billboard, while Draw2D places its text using the same texture's size. The
 * static LoadContent fills icon textures shared by all instances, and they stay null until it
 * runs.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ZennoNor
{
    public class InfoBillboard
    {
        Billboard InfoSurface;
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        RenderTarget2D TextureRenderTarget;
        Texture2D tex;
        SpriteFont font;

        static Texture2D HealthHeart;
        static Texture2D HealthHeartHalf;
        static Texture2D Coin;
        static Texture2D Rocket2d;
        static Texture2D Cannonball2d;
        static Texture2D BigBomb2d;
        static Texture2D BottleOfRum2d;
        static Texture2D Torpedo2d;
        static Texture2D AirBomb2d;
        static Texture2D RapidFire2d;
        static Texture2D Bannana2d;
        static Texture2D Mine2d;

        public static void LoadContent(ContentManager Content)
        {
            // Every icon is loaded from one asset path, so all twelve fields refer to whatever
            // texture ContentManager returns for it.
            HealthHeart = Content.Load<Texture2D>("Texture\\SmallMark");
            HealthHeartHalf = Content.Load<Texture2D>("Texture\\SmallMark");
            Coin = Content.Load<Texture2D>("Texture\\SmallMark");
            Rocket2d = Content.Load<Texture2D>("Texture\\SmallMark");
            Cannonball2d = Content.Load<Texture2D>("Texture\\SmallMark");
            BigBomb2d = Content.Load<Texture2D>("Texture\\SmallMark");
            BottleOfRum2d = Content.Load<Texture2D>("Texture\\SmallMark");

            Torpedo2d = Content.Load<Texture2D>("Texture\\SmallMark");
            AirBomb2d = Content.Load<Texture2D>("Texture\\SmallMark");
            RapidFire2d = Content.Load<Texture2D>("Texture\\SmallMark");
            Bannana2d = Content.Load<Texture2D>("Texture\\SmallMark");
            Mine2d = Content.Load<Texture2D>("Texture\\SmallMark");
        }

        public InfoBillboard(ContentManager Content, GraphicsDeviceManager graphics, GraphicsDevice Device, SpriteBatch spriteBatch, string FontName)
        {


            this.graphics = graphics;
            this.spriteBatch = spriteBatch;

            font = Content.Load<SpriteFont>(FontName);

            // The texture is created empty at 200 by 100 pixels, and Draw2D derives its text
            // position from these dimensions.
            tex = new Texture2D(Device, 200, 100);

            InfoSurface = new Billboard(Device, Content, tex);


        }

        public void Draw2D()
        {
            String text = "Hello";
            Vector2 textCenter = new Vector2(0, 0);
            // With textCenter at (0,0) the position is the texture's middle, 200/2 + 100*0 = 100
            // and 100/2 + 50*0 = 50; a textCenter of (-1,-1) would move it to (0,0).
            Vector2 textPosition = new Vector2(tex.Width / 2 + tex.Width / 2 * textCenter.X, tex.Height / 2 + tex.Height / 2 * textCenter.Y);
            Color textColor = Color.White;

            spriteBatch.Begin();
            
                  if (text != null)
                    {
                       // Resetter textCenter til at vaere relativt midt i teksten. Den er en distance fra venstre side af teksten, som teksten skal bevaege sig for at det relative midtpunkt antager dens oprindelige posiotion.
                        Vector2 textOrigin = font.MeasureString(text) / 2;


                        // Rotation 0 and scale 1 keep the measured size, so the half-size origin
                        // lands exactly on textPosition.
                        spriteBatch.DrawString(font, text, textPosition, textColor, 0, textOrigin, 1, SpriteEffects.None, 0.5f);
                    }
                

                spriteBatch.End();
        }

        public void Draw(Vector3 Position, float scale, Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraDirection, float aspectRatio)
        {
            
            // Only forwards the call; placement, scaling and camera handling all happen inside
            // Billboard.
            InfoSurface.Draw(Position, scale, cameraPosition, cameraTarget, cameraDirection, aspectRatio);
            
        }
    }
}
