/*
 * Draws a crown sprite above a 3D point. The texture is loaded once in the constructor. Draw
 * projects the world position to screen coordinates with a look-at view and perspective
 * projection. It then draws the texture centred 20 pixels above that point inside its own
 * SpriteBatch Begin and End pair. Update does nothing.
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
    public class KingsTreasure
    {
        Texture2D PirateCrown;
        GraphicsDevice device;
        SpriteBatch spriteBatch;
        
        public KingsTreasure(GraphicsDevice Device, ContentManager Content, SpriteBatch spriteBatch)
       {
           device = Device;
        this.spriteBatch = spriteBatch;
        PirateCrown = Content.Load<Texture2D>("Textures\\PirateCrown");
        }
        public void Update()
       {
    }
        public void Draw(Vector3 ScenePosition, Vector3 cameraPosition, Vector3 cameraDirection, float aspectRatio)
       {
           spriteBatch.Begin();
           Matrix worldMatrix = Matrix.Identity;
           Matrix viewMatrix = Matrix.CreateLookAt(cameraPosition, cameraDirection, Vector3.Up);
           Matrix projectionMatrix = Matrix.CreatePerspectiveFieldOfView(ZennoNor.FieldOfView, aspectRatio, 1.0f, 10000.0f);
           Vector3 crownPosition = device.Viewport.Project(ScenePosition, projectionMatrix, viewMatrix,
              worldMatrix);
           Vector2 CrownScreenPosition = new Vector2(crownPosition.X, crownPosition.Y);
           // A negative elevation moves the sprite up, since screen Y grows downward.
           float crownelevation = -20;
        // Flooring 63.75 and 52.5 gives a 63 by 52 pixel sprite.
        int crownWidth = (int)Math.Floor(63.75);
        int crownHeight = (int)Math.Floor(52.5);
        // Example: a point projected to (400,300) gives a rectangle whose top-left is (368,254).
        spriteBatch.Draw(PirateCrown, new Rectangle((int)Math.Floor(CrownScreenPosition.X - crownWidth / 2f),
                                                 (int)Math.Floor(CrownScreenPosition.Y + crownelevation - crownHeight / 2f), crownWidth, crownHeight), new Color(255, 255, 255, 250));
           spriteBatch.End();
       }

    }
}
