/*
 * Draws a per-ship overlay in screen space. The ship's world position is projected through a
 * camera built from the passed position and direction, and a column of labels, bars and icons is
 * stacked upward from that point. The constructor loads every texture and the font once and caches
 * a text line height. Draw wraps all its drawing in one Begin/End pair and uses WeaponDraw to pick
 * the icon for the ship's weapon. A running vertical offset is lowered after most visible blocks
 * so that later blocks sit above earlier ones, and Update does nothing.
 */
using System;
using GamePlayMode = ZennoNor.ZennoNor.GamePlayMode;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;


namespace ZennoNor
{
    public class InfoTexture
    {
        SpriteFont font;

        Texture2D HealthBar;
        Texture2D Coin;
        Texture2D Rocket2d;
        Texture2D Cannonball2d;
        Texture2D BigBomb2d;
        Texture2D BottleOfRum2d;
        Texture2D Torpedo2d;
        Texture2D AirBomb2d;
        Texture2D RapidFire2d;
        Texture2D Bannana2d;
        Texture2D Mine2d;
        Texture2D MarkedBar;

        Texture2D MarkLeft;
        Texture2D MarkRight;
        Texture2D TheMark;
        Texture2D CrownArrow;
        Texture2D PirateCrown;

        GraphicsDevice device;
        SpriteBatch spriteBatch;
        DisplayNumber DN;

        /// <summary>
        /// Line height used to space rows and to center numbers vertically on their icons. It is
        /// 92% of the measured height of "A" and is computed once, because the font is only
        /// assigned in the constructor.
        /// </summary>
        float TxtH;
        
        public InfoTexture(GraphicsDevice Device,ContentManager Content, SpriteBatch spriteBatch, string FontName)
        {
            device = Device ;
            this.spriteBatch = spriteBatch;
            HealthBar = Content.Load<Texture2D>("Textures\\HealthBar");
            Coin = Content.Load<Texture2D>("Textures\\CoinIcon");
            Rocket2d = Content.Load<Texture2D>("Textures\\RocketIcon");
            Cannonball2d = Content.Load<Texture2D>("Textures\\CannonballIcon");
            BigBomb2d = Content.Load<Texture2D>("Textures\\BigbombIcon");
            BottleOfRum2d = Content.Load<Texture2D>("Textures\\RumIcon");
            Torpedo2d = Content.Load<Texture2D>("Textures\\TorpedoIcon");
            AirBomb2d = Content.Load<Texture2D>("Textures\\ClusterbombIcon");
            RapidFire2d = Content.Load<Texture2D>("Textures\\RapidfireIcon");
            Bannana2d = Content.Load<Texture2D>("Textures\\BannaIcon");
            Mine2d = Content.Load<Texture2D>("Textures\\MineIcon");
            MarkedBar = Content.Load<Texture2D>("Textures\\MarkedBar");
            TheMark = Content.Load<Texture2D>("Textures\\TheMark");
            MarkLeft = Content.Load<Texture2D>("Textures\\MarkLeft");
            MarkRight = Content.Load<Texture2D>("Textures\\MarkRight");
            CrownArrow = Content.Load<Texture2D>("Textures\\GoldArrow");
            PirateCrown = Content.Load<Texture2D>("Textures\\PirateCrown");
            font = Content.Load<SpriteFont>(FontName);
            DN = new DisplayNumber();

            TxtH = font.MeasureString("A").Y * 0.92f;
          
        }

        public void Update()
        {
        }

        /// <summary>
        /// Maps a weapon type to its icon by switch. Any value without a case returns null, and
        /// Draw uses the returned texture's height, so every weapon that can be displayed needs a
        /// case here.
        /// </summary>
        Texture2D WeaponDraw(WeaponType myWeapon)
        {
            Texture2D Draw2d=null;
            switch (myWeapon)
            {
                case WeaponType.Basic:         
                    Draw2d = Cannonball2d; break;
                case WeaponType.BigBomb:       
                    Draw2d = BigBomb2d; break;
                case WeaponType.BottleOfRum:   
                    Draw2d = BottleOfRum2d; break;
                case WeaponType.HomingRocket:  
                    Draw2d = Rocket2d; break;
                case WeaponType.Torpedo:       
                    Draw2d = Torpedo2d; break;
                case WeaponType.AirStrike:     
                    Draw2d = AirBomb2d; break;
                case WeaponType.RapidFire:     
                    Draw2d = RapidFire2d; break;
                case WeaponType.MonkeyBomb:    
                    Draw2d = Bannana2d; break;
                case WeaponType.FloatingMine: 
                    Draw2d = Mine2d; break;
            }
            return Draw2d;
        }
        /// <summary>
        /// positions and displays the texts which follows boat in screen space
        /// </summary>
        public void Draw(Vector3 ScenePosition,Ship CurrentShip, GamePlayMode PiratePlayMode, int KrackenTime, float? ToCrownAngle, Vector3 cameraPosition, Vector3 cameraDirection, float aspectRatio)
        {
            spriteBatch.Begin();

            // the text following the boat in 3d world
            Matrix projection, view, world;
            world = Matrix.Identity;
            // CreateLookAt treats its second argument as the point being looked at, so
            // cameraDirection is used here as a target position rather than as a direction vector.
            view = Matrix.CreateLookAt(cameraPosition, cameraDirection, Vector3.Up);
            // The near plane of 1, the far plane of 10000 and the field of view must match the
            // projection used to render the scene, or the labels will not sit over the ship.
            projection = Matrix.CreatePerspectiveFieldOfView(ZennoNor.FieldOfView, aspectRatio, 1f, 10000);

            // Project returns pixel coordinates with depth in Z. Only X and Y are kept on the next
            // line.
            Vector3 screenPos = device .Viewport.Project(ScenePosition, projection, view, world); //place of center boat
            Vector2 screenPos2d = new Vector2(screenPos.X, screenPos.Y);

            // Pixel offset from the projected ship center. Negative values move up the screen, and
            // it starts at 0 so the first line is centered on the ship.
            float txtLocY = 0f;

            // AI ships and ships with a connected controller show just their name. Other ships
            // show a reconnect prompt instead. Both texts are centered on the ship by using half
            // their measured size as the origin.
            if (CurrentShip.AI || CurrentShip.ControllerConnected)
            {//show playername
                Vector2 textOrigin = font.MeasureString(CurrentShip.name) / 2;
                spriteBatch.DrawString(font, CurrentShip.name, screenPos2d + new Vector2(0, txtLocY), Color.WhiteSmoke, 0, textOrigin, 1, SpriteEffects.None, 0.5f);
            }
            else
            {
                String AlertText = CurrentShip.name + " please reconnect controller";
                Vector2 textOrigin = font.MeasureString(AlertText) / 2;
                spriteBatch.DrawString(font, AlertText, screenPos2d + new Vector2(0, txtLocY), Color.WhiteSmoke, 0, textOrigin, 1, SpriteEffects.None, 0.5f);
            }

            // The step is only 80% of a line height, so the rows overlap slightly and the stack
            // stays compact.
            txtLocY -= TxtH*0.8f;

            if (CurrentShip.HealthInfo)
            {
                // The bar width scales with health as a percentage, and the rectangle is centered
                // by subtracting half the width. For example, health 50 on a 120 px texture gives
                // floor(120*50/100) = 60 px, starting 30 px left of center. Health 0 gives a
                // zero-width bar.
                int Width = (int) Math.Floor(HealthBar.Width * CurrentShip.health / 100f);
                spriteBatch.Draw(HealthBar, new Rectangle((int)Math.Floor(screenPos2d.X - Width / 2f),(int) Math.Floor(screenPos2d.Y + txtLocY - HealthBar.Height / 2f), Width, HealthBar.Height), new Color(255, 255, 255, 250));
                txtLocY -= HealthBar.Height;
            }

            if (CurrentShip.WeaponInfo)
            {
                //Show weapon
                WeaponType WeaponDrawType = CurrentShip.weapon.CurrentWeapond;
                // The ammo count of the current weapon is replaced by the count for WeaponToShow
                // when that nullable value is set.
                int weaponNum = CurrentShip.weapon.WeapondAmmo();
                if (CurrentShip.WeaponToShow != null)
                {
                    WeaponDrawType = (WeaponType)CurrentShip.WeaponToShow;
                    weaponNum = CurrentShip.weapon.WeapondAmmo(WeaponDrawType);
                }

                // Negative ammo counts are shown as "inf". With the origin X at the full text
                // width, the number ends at the ship's center X, and the icon drawn next starts at
                // that same X to its right.
                if (weaponNum >= 0)
                {
                    Vector2 textOrigin = new Vector2(font.MeasureString(DN.Get(weaponNum)).X, TxtH / 2);
                    spriteBatch.DrawString(font, DN.Get(weaponNum), screenPos2d + new Vector2(0, txtLocY), Color.WhiteSmoke, 0, textOrigin, 1, SpriteEffects.None, 0.5f);
                }
                else
                {
                    Vector2 textOrigin = new Vector2(font.MeasureString("inf").X, TxtH / 2);
                    spriteBatch.DrawString(font, "inf", screenPos2d + new Vector2(0, txtLocY), Color.WhiteSmoke, 0, textOrigin, 1, SpriteEffects.None, 0.5f);
                }

                // draw weapon icon
               
                Texture2D Draw2d = WeaponDraw(WeaponDrawType);

                spriteBatch.Draw(Draw2d, screenPos2d + new Vector2(0, txtLocY - Draw2d.Height / 2f), new Color(255, 255, 255, 250));
                // A fixed 30 px step is used here instead of the icon's height.
                txtLocY -= 30;
            }
            // The coin score is skipped for the pirate king, who gets the crown block below, and
            // for kraken-marked ships. A marked ship gets the mark bar instead, but only in
            // TheMark mode.
            if (CurrentShip.ScoresInfo&&!CurrentShip.PirateKing&&!CurrentShip.KrackenMarked())
            {
                // Casting to int drops any fractional part of the score before formatting.
                Vector2 textOrigin = new Vector2(font.MeasureString(DN.Get((int)CurrentShip.score)).X, TxtH / 2);
                spriteBatch.DrawString(font, DN.Get((int)CurrentShip.score), screenPos2d + new Vector2(0, txtLocY), Color.WhiteSmoke, 0, textOrigin, 1, SpriteEffects.None, 0.5f);
                spriteBatch.Draw(Coin, screenPos2d + new Vector2(0, txtLocY - Coin.Height / 2f), new Color(255, 255, 255, 250));
                txtLocY -= Coin.Height*0.8f;
            }
            if (CurrentShip.PirateKing)
            {
                // The extra 1 px in the origin leaves a gap between the right-aligned score and
                // the crown.
                Vector2 textOrigin = new Vector2(font.MeasureString(DN.Get((int)CurrentShip.score)).X+1, TxtH / 2);
                spriteBatch.DrawString(font, DN.Get((int)CurrentShip.score), screenPos2d + new Vector2(0, txtLocY), Color.WhiteSmoke, 0, textOrigin, 1, SpriteEffects.None, 0.5f);
               
                //fit image to screen                
                int width = (int)Math.Floor(75f*0.85f);
                int height = (int)Math.Floor(75f*0.7f);
                spriteBatch.Draw(PirateCrown, new Rectangle((int)Math.Floor(screenPos2d.X), (int)Math.Floor(screenPos2d.Y + txtLocY - height / 2f - 7), width, height), new Color(255, 255, 255, 250));
            }
            // The crown-direction arrow is only drawn for non-king ships in PirateLord mode when
            // an angle is supplied. It sits below the ship center, half its height plus 8 px down,
            // and is rotated about its own center by the negated angle.
            if (CurrentShip.OtherInfo && !CurrentShip.PirateKing && PiratePlayMode == GamePlayMode.PirateLord&&ToCrownAngle!=null)
            {//show where the crown is
                spriteBatch.Draw(CrownArrow, screenPos2d + new Vector2(0, CrownArrow.Height / 2f + 8), null, new Color(255, 255, 255, 250), -(float)ToCrownAngle, new Vector2(CrownArrow.Width / 2f, CrownArrow.Height / 2f), 1, SpriteEffects.None, 0);
            }
            if (CurrentShip.KrackenMarked() && PiratePlayMode == GamePlayMode.TheMark)
            {
                if (CurrentShip.KrackenMark == KrackenState.Marked || CurrentShip.KrackenMark == KrackenState.Arrived)
                {
                    // The bar width shrinks in proportion to KrackenTime out of 60. For example,
                    // 30 on a 200 px texture gives 100 px, and values above 60 make it wider than
                    // the texture. Its height and vertical placement use HealthBar's height, so
                    // both bars line up.
                    int Width = (int)Math.Floor(MarkedBar.Width * KrackenTime / (60f));

                    spriteBatch.Draw(MarkedBar, new Rectangle((int)Math.Floor(screenPos2d.X - Width / 2f), (int)Math.Floor(screenPos2d.Y + txtLocY - HealthBar.Height / 2f), Width, HealthBar.Height), new Color(255, 255, 255, 250));
                    // The left and right caps sit 2 px outside each end of the bar and 3 px
                    // higher, so they stay bracketing the bar as it shrinks.
                    spriteBatch.Draw(MarkLeft, new Rectangle((int)Math.Floor(screenPos2d.X -  Width / 2f - MarkLeft.Width- 2), (int)Math.Floor(screenPos2d.Y + txtLocY - MarkLeft.Height / 2f - 3), MarkLeft.Width, MarkLeft.Height), new Color(255, 255, 255, 250));
                    spriteBatch.Draw(MarkRight, new Rectangle((int)Math.Floor(screenPos2d.X + Width / 2f + 2), (int)Math.Floor(screenPos2d.Y + txtLocY - MarkRight.Height / 2f - 3), MarkRight.Width, MarkRight.Height), new Color(255, 255, 255, 250));
                    txtLocY -= MarkedBar.Height;
                }
            }
            spriteBatch.End();
        }

    }
}
