using System;
using GamePlayMode = ZennoNor.ZennoNor.GamePlayMode;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace ZennoNor
{
    public class LevelMoving: Level
    {
        /// <summary>
        /// The field of view is 45 degrees.
        /// </summary>
        private const float FOV = MathHelper.PiOver4;               // Field of view view wherin the players are visible 
        public const float ViewAngle = 50f;                         // The viewing angle from the Z-axis
        /// <summary>
        /// 50 degrees in radians is about 0.873. It is derived from ViewAngle and also feeds the
        /// cos(50°) used in the zoom calculation.
        /// </summary>
        public const float Theta = MathHelper.Pi * ViewAngle / 180; // Converted value of the viewing angle that is used in calculations
        private const float ThetaX = MathHelper.Pi * 5f / 180;      // Amount that is being subtracted from ViewAngle for the angle between position and the X-axis
        private const float ThetaY = MathHelper.Pi * 85 / 180;      // Amount that is being subtracted from ViewAngle for the angle between position and the Y-axis
                                                
        public float CameraSpeed = 0.1f;                            // Speed at which the camera follows the centre of the players
        /// <summary>
        /// At 1e-8 the zoom speed has almost no effect.
        /// </summary>
        public float ZoomSpeed = 0.00000001f;                       // Speed at which the camera zooms in the viewing angle of the camera
        public float CloseToBoundary = 2.0f;                        //unit distance away from boundary...used to give more room before kracken attack mode
        /// <summary>
        /// The box is half-extents around the camera centre: ±2.3 in X and ±3.5 in Z. It only holds
        /// for the view angle and FOV it was measured with.
        /// </summary>
        private BoundingBox ScreenBoundary = new BoundingBox(       // Precalculated boundary of the visible screen, Depents on the view angle and the FOV values
                    new Vector3(-2.3f, -1f, -3.5f),
                    new Vector3(2.3f, 1f, 3.5f));

        /// <summary>
        /// DF is shared between the camera methods and DetectZoomBoundary. It stays null until a
        /// camera method has run.
        /// </summary>
        private Frame DF;
        public Vector3 TargetCamera;                                // Position that that camera is trying to reach
        public float TargetZoom;                                    // Zoom factor that that camera is trying to reach
        public float ZoomAcc;
    
        /// <summary>
        /// This eases the camera position and zoom one step toward a frame that fits the ships
        /// still in play. The result is returned through TargetCamera and TargetZoom.
        /// </summary>
        public void LevelCameraPositionZoom(List<Ship> Ships, Vector3 CurrentCameraPosition, float CurrentZoom, GamePlayMode KrudtMode, float aspectRatio)
        {
            TargetCamera = CurrentCameraPosition;
            TargetZoom = CurrentZoom;
            TargetCamera.Y = 0;

            // This floor changes only the zoom value used for the step calculation, not
            // TargetZoom, which was already copied above.
            if (CurrentZoom < 8.50f)
                CurrentZoom = 8.50f;

            //Calculates an average point of the players' positions. If one player is alive it takes that players position.
            //It no players are alive then it goes to the Mark.

            float PlayerMinRange = 3f; //Distance tolerance between players, used to calculate the TargetZoom
            // humanShip first counts the non-AI ships that are alive or are in a kraken Attack or
            // Arrived state.
            int humanShip = 0;

            if (Ships.Count > 0)
                for (int i = 0; i < Ships.Count; i++)
                {
                    // A ship in a kraken Attack or Arrived state counts even when it is invalid or
                    // has no health left. This keeps it in the framing.
                    bool inKrakenAttack = Ships[i].KrackenMark == KrackenState.Attack || Ships[i].KrackenMark == KrackenState.Arrived;
                    if ((Ships[i].valid && Ships[i].health > 0) || inKrakenAttack)
                        if (!Ships[i].AI)
                        {
                            humanShip++;
                        }
                }

            // In TheMark mode with no such ship, humanShip becomes the index of the last valid,
            // living ship, so that ship is framed even if it is AI. In all other cases it is -1,
            // so no index matches it.
            if (KrudtMode == GamePlayMode.TheMark && humanShip==0)
            {
                if (Ships.Count > 0)
                    for (int i = 0; i < Ships.Count; i++)
                    {
                        if (Ships[i].valid && Ships[i].health > 0)
                            humanShip = i;
                    }
            }
            else
                humanShip = -1;

            // shipsSphere starts as a radius-1 sphere at the camera, but the first ship that
            // qualifies replaces it. Each ship adds a sphere of radius PlayerMinRange, so a single
            // ship still produces a frame 3 units wide.
            BoundingSphere shipsSphere = new BoundingSphere(CurrentCameraPosition, 1);
            bool start = false;
            int NumShips = 0;

            if (Ships.Count > 0)
                for (int i = 0; i < Ships.Count; i++)
                {
                    bool inKrakenAttack = Ships[i].KrackenMark == KrackenState.Attack || Ships[i].KrackenMark == KrackenState.Arrived;
                    if ((Ships[i].valid && Ships[i].health > 0) || inKrakenAttack)
                        if ((!Ships[i].AI) || i == humanShip || ZennoNor.AllowZoom==ZoomValues.ZoomAll)
                        {
                            BoundingSphere shipSphere = new BoundingSphere(Ships[i].position, PlayerMinRange);
                            if (!start)
                                shipsSphere = shipSphere;
                            else
                                shipsSphere = BoundingSphere.CreateMerged(shipsSphere, shipSphere);
                            start = true;
                            NumShips++;
                        }
                }

            // With no qualifying ship, the method returns before the end of the method, so
            // TargetCamera and TargetZoom keep the current values that were copied at the start,
            // with TargetCamera.Y set to 0.
            if (NumShips == 0)
                return;

            // The extents start at the sphere centre rather than at a ship. Comparisons that allow
            // equality still let the first ship overwrite them.
            float minx = shipsSphere.Center.X;
            float maxx = shipsSphere.Center.X;
            float minz = shipsSphere.Center.Z;
            float maxz = shipsSphere.Center.Z;

            if (Ships.Count > 0)
                for (int i = 0; i < Ships.Count; i++)
                {
                    bool inKrakenAttack = Ships[i].KrackenMark == KrackenState.Attack || Ships[i].KrackenMark == KrackenState.Arrived;
                    if ((Ships[i].valid && Ships[i].health > 0) || inKrakenAttack)
                    {
                        if ((!Ships[i].AI) || i == humanShip || ZennoNor.AllowZoom==ZoomValues.ZoomAll)
                        {
                            if (Ships[i].position.X <= minx)
                                minx = Ships[i].position.X;
                            if (Ships[i].position.X >= maxx)
                                maxx = Ships[i].position.X;
                            if (Ships[i].position.Z <= minz)
                                minz = Ships[i].position.Z;
                            if (Ships[i].position.Z >= maxz)
                                maxz = Ships[i].position.Z;
                        }
                    }
                }

            float maxbz = shipsSphere.Center.Z;
            float minbz = shipsSphere.Center.Z;

            float phi = MathHelper.Pi/10;
            if (Ships.Count > 0)
                for (int i = 0; i < Ships.Count; i++)
                {
                    bool inKrakenAttack = Ships[i].KrackenMark == KrackenState.Attack || Ships[i].KrackenMark == KrackenState.Arrived;
                    if ((Ships[i].valid && Ships[i].health > 0) || inKrakenAttack)
                    {
                        if ((!Ships[i].AI) || i == humanShip || ZennoNor.AllowZoom==ZoomValues.ZoomAll)
                        {
                            
                            float bz = 0;

                            // bz moves each ship's Z toward the merged sphere centre. The shift is
                            // phi (pi/10) times the ship's X distance from maxx, and it stops at
                            // the centre. Example: a ship at Z = -4 that is 5 units left of maxx,
                            // with the centre at 0, gets bz = -4 + 0.314 * 5 ≈ -2.43.
                            if (Ships[i].position.Z < shipsSphere.Center.Z)
                            {
                                bz = Ships[i].position.Z + phi * System.Math.Abs(maxx - Ships[i].position.X);
                                if (bz>shipsSphere.Center.Z)
                                    bz = shipsSphere.Center.Z;
                            }
                            else
                            {
                                bz = Ships[i].position.Z - phi * System.Math.Abs(maxx - Ships[i].position.X);
                                if(bz<shipsSphere.Center.Z)
                                    bz = shipsSphere.Center.Z;
                            }

                            // bz is clamped to [minz, maxz], so the Z centre computed from maxbz
                            // and minbz stays between the outermost ships.
                            if (bz > maxz)
                                bz = maxz;
                            if (bz < minz)
                                bz = minz;

                            if (bz > maxbz)
                                maxbz = bz;
                            if (bz < minbz)
                                minbz = bz;
                        }
                    }
                }

            // DF reaches twice the sphere's radius from its centre on each side;
            // DetectZoomBoundary later pads this frame by 3.5 units in X and 3 in Z on each side.
            DF = new Frame(new Vector3(shipsSphere.Center.X - 2 * shipsSphere.Radius, 0, shipsSphere.Center.Z - 2 * shipsSphere.Radius), new Vector3(shipsSphere.Center.X + 2 * shipsSphere.Radius, 0, shipsSphere.Center.Z + 2 * shipsSphere.Radius));

            // zoomForZSpread comes from the Z spread and zoomForXSpread from the X spread, scaled
            // by cos(50°), which is about 0.643. Each has 4 added, so even one ship gives a base of
            // 4, and that is then raised to the 8.5 floor. Example: an X spread of 10 gives
            // zoomForXSpread = 10 * 0.643 * 1.75 + 4 ≈ 15.25.
            float zoomForZSpread = Math.Abs(maxz - minz) * 0.75f + 4;
            float zoomForXSpread = Math.Abs(maxx - minx) * (float)Math.Cos(Theta) * 1.75f + 4;
            Vector3 center = shipsSphere.Center;
            center.Z = (maxbz + minbz) / 2;
            // The X centre is moved left by 5% of zoomForXSpread, so wider X spreads shift the
            // framing further.
            center.X = ((maxx + minx) / 2) - 0.05f * zoomForXSpread;
            TargetZoom = Math.Max(zoomForXSpread, zoomForZSpread);

            // TargetZoom is clamped to [8.5, 25]. Because of the 8.5 floor, the check against 5
            // below is always true, so the UnitX offset always applies. For example, a zoom of 25
            // shifts the camera target by (25 - 5) * 0.125 = 2.5 in X.
            if (TargetZoom > 25f)
                TargetZoom = 25f;

            if (TargetZoom < 8.5f)
                TargetZoom = 8.5f;

            if(TargetZoom>5f)
                TargetCamera = center + (TargetZoom-5f) * 0.125f * Vector3.UnitX; //HACK to try to make horizontal camera movement feel better for different zoom levels
            else
                TargetCamera = center;

            // The step is capped in a 4D space of (X, Y, Z, zoom). Example: with CameraSpeed 0.1,
            // a combined distance of 1.0 gives t = 1.0 / 0.1 * 0.5 = 5, so one frame covers a
            // fifth of the X, Z and zoom gap. Once the total is under 0.2, t is at most 1 and the
            // camera snaps to the target.
            if (CurrentCameraPosition != TargetCamera || CurrentZoom != TargetZoom)
            {
                //Calculate the position between the current position of the camera and the target position
                Vector3 d = Vector3.Subtract(TargetCamera, CurrentCameraPosition);
                float dz = TargetZoom - CurrentZoom;
                Vector4 cameraZoomDelta = new Vector4(d, dz);
                float cameraZoomDeltaLength = cameraZoomDelta.Length();
                float t = cameraZoomDeltaLength / CameraSpeed;
                    t *= 0.5f;

                if (t > 1)
                {
                    // Only X, Z and zoom are scaled down, so any Y in d is added in full.
                    // TargetCamera.Y was set to 0 at the start, so this pulls the camera's Y to 0.
                    d.X = d.X / t;
                    d.Z = d.Z / t;
                    dz = dz / t;
                }

                //Move the camera to the intermediate position
                CurrentCameraPosition = Vector3.Add(CurrentCameraPosition, d);
                CurrentZoom += dz;

            }

            // Both targets are overwritten with the values after this frame's step. Callers read
            // the new camera position and zoom from these fields, because the parameters are
            // passed by value.
            TargetCamera = CurrentCameraPosition;
            TargetZoom = CurrentZoom;

        }
        //Deprecated Camera function
        public void LevelCameraPositionNoZoom(List<Ship> Ships, Vector3 CurrentCameraPosition, GamePlayMode KrudtMode, float aspectRatio)
        {
            TargetZoom = 8.5f;
            DF = Frame.Zero;
            if (Ships.Count > 0)
                foreach (Ship ship in Ships)
                {
                    // DF is seeded with the last visible non-AI ship. If none exists, it stays
                    // Frame.Zero.
                    if (ship.valid && ship.Visible() && !ship.AI)
                        DF = new Frame(ship.position, ship.position);
                }

                //Calculates an average point of the players' positions. If one player is alive it takes that players position.
                //It no players are alive then it goes to the Mark.
                int numofalive = 0;
                int numNotDead = 0;
                foreach (Ship ship in Ships)
                {
                    if (ship.valid && ship.Visible() && !ship.AI)
                    {
                        // The comparisons run reversed: MinLeft takes the larger coordinates and
                        // MaxRight the smaller ones. DF.CameraCenter and DetectZoomBoundary are
                        // applied to this orientation.
                        if (DF.MinLeft.X < ship.position.X)
                            DF.MinLeft.X = ship.position.X;
                        if (DF.MinLeft.Z < ship.position.Z)
                            DF.MinLeft.Z = ship.position.Z;
                        if (DF.MaxRight.X > ship.position.X)
                            DF.MaxRight.X = ship.position.X;
                        if (DF.MaxRight.Z > ship.position.Z)
                            DF.MaxRight.Z = ship.position.Z;
                        numofalive++;
                    }
                    // numNotDead counts valid non-AI ships that are not in the Dead kraken
                    // state. The camera goes to the mark only when this count is 0.
                    if (!ship.AI && ship.valid && ship.KrackenMark!=KrackenState.Dead)
                        numNotDead++;
                }


                if (numofalive >= 1)
                    TargetCamera = DF.CameraCenter();
                if (numofalive == 0)
                {
                    //Targets the mark incase all players are dead.
                    if (KrudtMode == GamePlayMode.TheMark && numNotDead==0)
                    {
                        foreach (Ship ship in Ships)
                        {
                            if (ship.AI && ship.valid && ship.Visible())
                                TargetCamera = ship.position;
                        }
                    }
                    else
                        TargetCamera = CurrentCameraPosition;
                }

                //Calculate the position between the current position of the camera and the target position
                Vector3 d;
                float length;
                if (CurrentCameraPosition != TargetCamera)
                {
                    //Calculate the position between the current position of the camera and the target position
                    d = Vector3.Subtract(TargetCamera, CurrentCameraPosition);
                    length = d.Length() / CameraSpeed;
                    // Any AllowZoom value other than 0 multiplies the step length by 0.2. This
                    // lets the camera move up to 5x further per frame before the cap is applied.
                    if ((int)ZennoNor.AllowZoom != 0)
                        length *= 0.2f;
                    if (length > 1)
                    {
                        d.X = d.X / length;
                        d.Z = d.Z / length;
                    }
                    //Move the camera to the intermediate position
                    CurrentCameraPosition = Vector3.Add(CurrentCameraPosition, d);
                }
                TargetCamera = CurrentCameraPosition;
            
        }
        //Outdated camera function
        public Vector3 LevelCameraPosition_old(List<Ship> Ships, Vector3 CurrentCameraPosition, GamePlayMode KrudtMode, float aspectRatio)
        {
            DF = Frame.Zero;
            if (Ships.Count > 0)
                foreach (Ship ship in Ships)
                {
                    if (ship.valid && ship.Visible())
                        DF = new Frame(ship.position, ship.position);
                }

            //Calculates an average point of the players' positions. If one player is alive it takes that players position.
            //It no players are alive then it goes to the Mark.
            Vector3 AveragePosition = Vector3.Zero;
            int numofalive = 0;
            int numNotDead = 0;
            foreach (Ship ship in Ships)
            {
                if (ship.valid && ship.Visible() )
                {
                    // Any AllowZoom value other than 0 also includes AI ships in the frame and in
                    // the average.
                    if (!ship.AI || ZennoNor.AllowZoom != 0)
                    {
                        if (DF.MinLeft.X < ship.position.X)
                            DF.MinLeft.X = ship.position.X;
                        if (DF.MinLeft.Z < ship.position.Z)
                            DF.MinLeft.Z = ship.position.Z;
                        if (DF.MaxRight.X > ship.position.X)
                            DF.MaxRight.X = ship.position.X;
                        if (DF.MaxRight.Z > ship.position.Z)
                            DF.MaxRight.Z = ship.position.Z;
                        AveragePosition = Vector3.Add(AveragePosition, ship.position);
                        numofalive++;
                    }
                }
                if (!ship.AI && ship.valid && ship.KrackenMark != KrackenState.Dead)
                    numNotDead++;
            }




            ZennoNor.txt.Clear();
            ZennoNor.txt.Update("   DF Max (X,Y,Z) = " + DF.MaxRight.X + " , " + DF.MaxRight.Y + " , " + DF.MaxRight.Z);
            ZennoNor.txt.Update("   DF Min (X,Y,Z) = " + DF.MinLeft.X + " , " + DF.MinLeft.Y + " , " + DF.MinLeft.Z);

            if (numofalive > 1)
            {
                // The divided average is overwritten straight away by the frame centre. With
                // exactly one ship alive, AveragePosition stays as the raw position of that ship.
                AveragePosition = Vector3.Divide(AveragePosition, numofalive);
                AveragePosition = DF.CameraCenter();
            }

            ZennoNor.txt.Update("   Camera Center (X,Z) = " + AveragePosition.X + " , " + AveragePosition.Z );





            // The camera's Y is used as the zoom value. A 0 becomes 1 so the scale division below
            // cannot divide by zero.
            float z = CurrentCameraPosition.Y;
            CurrentCameraPosition.Y = 1;

            if (z == 0)
                z = 1;

            if (numofalive == 0)
            {
                //Targets the mark incase all players are dead.
                if (KrudtMode == GamePlayMode.TheMark && numNotDead==0)
                {
                    foreach (Ship ship in Ships)
                    {
                        if (ship.AI && ship.valid && ship.Visible())
                            AveragePosition = ship.position;
                    }
                }
                else
                    AveragePosition = CurrentCameraPosition;
            }

            //Calculate the position between the current position of the camera and the target position
            Vector3 d;
            float length;

            if (CurrentCameraPosition != AveragePosition)
            {
                //Calculate the position between the current position of the camera and the target position
                d = Vector3.Subtract(AveragePosition, CurrentCameraPosition);
                length = d.Length() / CameraSpeed;
                if ((int)ZennoNor.AllowZoom != 0)
                    length *= 0.2f;
                if (length > 1)
                {
                    d.X = d.X / length;
                    d.Z = d.Z / length;
                }
                //Move the camera to the intermediate position
                CurrentCameraPosition = Vector3.Add(CurrentCameraPosition, d);
            }

            ZennoNor.txt.Update("  Current Camera Position (X,Y,Z) = " + CurrentCameraPosition.X + " , " + CurrentCameraPosition.Y + " , " + CurrentCameraPosition.Z);


            Frame FramePosition = new Frame(DF.MaxRight, DF.MinLeft);
            FramePosition.MaxRight.X += 2.5f;
            FramePosition.MaxRight.Z += 2;
            FramePosition.MinLeft.X -= 2.5f;
            FramePosition.MinLeft.Z -= 2;


            float MaxZoom = 1;
            {
                Vector3 newCameraPosition = Vector3.Add(CurrentCameraPosition, new Vector3(MaxZoom * 6f, MaxZoom * 7f, 0));
                Matrix view = Matrix.CreateLookAt(newCameraPosition, CurrentCameraPosition,
                                        Vector3.Up);
                Matrix projection = Matrix.CreatePerspectiveFieldOfView(
                                               ZennoNor.FieldOfView,
                                            1,
                                            1.0f, 10000.0f);
                {
                    float ScreenWidth = ZennoNor.GS.GraphicsDevice.Viewport.Width; ;
                    float ScreenWidthHalf = ScreenWidth / 2;
                    float ScreenHeight = ZennoNor.GS.GraphicsDevice.Viewport.Height; ;
                    float ScreenHeightHalf = ScreenHeight / 2;
                    if (numofalive > 1)
                    {
                        float alphaMaxX = 1;
                        float alphaMaxY = 1;
                        Vector3 TransformedPoint = ZennoNor.GS.GraphicsDevice.Viewport.Project(FramePosition.MaxRight, projection, view, Matrix.Identity);
                        ZennoNor.txt.Update("  Point in Screen coordinate = " + TransformedPoint.X + " , " + TransformedPoint.Y + " , " + TransformedPoint.Z);

                        if (TransformedPoint.X < 0)
                        {
                            // Each alpha is how far past the screen centre the projected corner
                            // lands, measured in half-screens. A value above 1 means the corner is
                            // off screen. Example: on an 800-wide screen, X = -200 gives (200 +
                            // 400) / 400 = 1.5.
                            alphaMaxX = (-TransformedPoint.X + ScreenWidthHalf) / ScreenWidthHalf;
                        }
                        ZennoNor.txt.Update("  alpha Max X = " + alphaMaxX);
                        if (TransformedPoint.X > ScreenWidth)
                        {
                            alphaMaxX = (TransformedPoint.X - ScreenWidthHalf) / ScreenWidthHalf;
                        }
                        ZennoNor.txt.Update("  alpha -Max X = " + alphaMaxX);
                        if (TransformedPoint.Y < 0)
                        {
                            alphaMaxY = (-TransformedPoint.Y + ScreenHeightHalf) / ScreenHeightHalf;
                        }
                        ZennoNor.txt.Update("  alpha Max Y = " + alphaMaxY);
                        if (TransformedPoint.Y > ScreenHeight)
                        {
                            alphaMaxY = (TransformedPoint.Y - ScreenHeightHalf) / ScreenHeightHalf;
                        }
                        ZennoNor.txt.Update("  alpha -Max Y = " + alphaMaxY);

                        MaxZoom = Math.Max(Math.Max(alphaMaxX, alphaMaxY), MaxZoom);


                        alphaMaxX = 1;
                        alphaMaxY = 1;

                        TransformedPoint = ZennoNor.GS.GraphicsDevice.Viewport.Project(FramePosition.MinLeft, projection, view, Matrix.Identity);
                        ZennoNor.txt.Update("  Point in Screen coordinate = " + TransformedPoint.X + " , " + TransformedPoint.Y + " , " + TransformedPoint.Z);

                        if (TransformedPoint.X < 0)
                        {
                            alphaMaxX = (-TransformedPoint.X + ScreenWidthHalf) / ScreenWidthHalf;
                        }
                        ZennoNor.txt.Update("  alpha Min X = " + alphaMaxX);
                        if (TransformedPoint.X > ScreenWidth)
                        {
                            alphaMaxX = (TransformedPoint.X - ScreenWidthHalf) / ScreenWidthHalf;
                        }
                        ZennoNor.txt.Update("  alpha -Min X = " + alphaMaxX);
                        if (TransformedPoint.Y < 0)
                        {
                            alphaMaxY = (-TransformedPoint.Y + ScreenHeightHalf) / ScreenHeightHalf;
                        }
                        ZennoNor.txt.Update("  alpha Min Y = " + alphaMaxY);
                        if (TransformedPoint.Y > ScreenHeight)
                        {
                            alphaMaxY = (TransformedPoint.Y - ScreenHeightHalf) / ScreenHeightHalf;
                        }
                        ZennoNor.txt.Update("  alpha -Min Y = " + alphaMaxY);
                        MaxZoom = Math.Max(Math.Max(alphaMaxX, alphaMaxY), MaxZoom);
                    }
                }
            }


            ZennoNor.txt.Update("  Target Zoom = " + MaxZoom);
            if (z != MaxZoom)
            {
                float scale = MaxZoom / z;
                // Per frame, zoom can shrink by at most 10% and grow by at most 5%.
                scale = MathHelper.Clamp(scale, 0.9f, 1.05f);
                z *= scale;
            }
            ZennoNor.txt.Update("  Zoom = " + z);
            CurrentCameraPosition.Y = z;
            // Y is reset to 1 here, so the returned position never carries the zoom that was
            // computed above.
            CurrentCameraPosition.Y = 1;

            return CurrentCameraPosition;

        }

        /// <summary>
        /// This returns a push back into the level Boundary on the X and Z plane, at 10% of the
        /// overshoot. When one axis is pushed, the other axis takes the object's own velocity, so
        /// the caller can use the result as a replacement velocity. Zero means the object is
        /// inside.
        /// </summary>
        public override Vector2 DetectBoundary(GameCollisionObject CurrentObject)
        {
            Vector2 GoOutwards = Vector2.Zero;

            float lengthLeft = CurrentObject.position.X - Boundary.Min.X;

            if (lengthLeft < 0)
            {
                // If an object were past both sides, which can only happen with an inverted box,
                // the later check would win.
                GoOutwards.X = -lengthLeft * 0.1f;
            }

            float lengthRight = CurrentObject.position.X - Boundary.Max.X;

            if (lengthRight > 0)
            {
                GoOutwards.X = -lengthRight * 0.1f;
            }

            float lengthBottom = CurrentObject.position.Z - Boundary.Min.Z;

            if (lengthBottom < 0)
            {
                GoOutwards.Y = -lengthBottom * 0.1f;
            }

            float lengthTop = CurrentObject.position.Z - Boundary.Max.Z;

            if (lengthTop > 0)
            {
                GoOutwards.Y = -lengthTop * 0.1f;
            }

            // An object exactly on the boundary gets a zero push and keeps its velocity.
            if (GoOutwards != Vector2.Zero)
            {
                if (GoOutwards.X == 0)
                    GoOutwards.X = CurrentObject.velocity.X;
                if (GoOutwards.Y == 0)
                    GoOutwards.Y = CurrentObject.velocity.Z;

            }

            return GoOutwards;

        }

        /// <summary>
        /// This reports true when the position is within CloseToBoundary (2 units) of any edge.
        /// With the box set in the constructor, X from -5 to 3 becomes a safe range of -3 to 1.
        /// </summary>
        public bool AIDetectBoundary(Vector3 position)
        {
            float lengthLeft = position.X - (Boundary.Min.X + CloseToBoundary);

            if (lengthLeft < 0)
            {
                return true;
            }

            float lengthRight = position.X - (Boundary.Max.X - CloseToBoundary);

            if (lengthRight > 0)
            {
                return true;
            }


            float lengthBottom = position.Z - (Boundary.Min.Z + CloseToBoundary);

            if (lengthBottom < 0)
            {
                return true;
            }

            float lengthTop = position.Z - (Boundary.Max.Z - CloseToBoundary);

            if (lengthTop > 0)
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// This works the same as DetectBoundary, but against ScreenBoundary moved to the camera
        /// centre. The centre is first shifted 0.5 left in X to match the camera's X offset.
        /// </summary>
        public Vector2 DetectScreenBoundary(GameCollisionObject CurrentObject, Vector3 CenterPosition)
        {
            // CenterPosition is a value copy, so this shift stays inside the method.
            CenterPosition -= 0.5f * Vector3.UnitX;


            Vector2 GoOutwards = Vector2.Zero;

            float lengthLeft = CurrentObject.position.X - ScreenBoundary.Min.X - CenterPosition.X;

            if (lengthLeft < 0)
            {
                GoOutwards.X = -lengthLeft * 0.1f;
            }

            float lengthRight = CurrentObject.position.X - ScreenBoundary.Max.X - CenterPosition.X;

            if (lengthRight > 0)
            {
                GoOutwards.X = -lengthRight * 0.1f;
            }

            float lengthBottom = CurrentObject.position.Z - ScreenBoundary.Min.Z - CenterPosition.Z;

            if (lengthBottom < 0)
            {
                GoOutwards.Y = -lengthBottom * 0.1f;
            }

            float lengthTop = CurrentObject.position.Z - ScreenBoundary.Max.Z - CenterPosition.Z;

            if (lengthTop > 0)
            {
                GoOutwards.Y = -lengthTop * 0.1f;
            }

            if (GoOutwards != Vector2.Zero)
            {
                if (GoOutwards.X == 0)
                    GoOutwards.X = CurrentObject.velocity.X;
                if (GoOutwards.Y == 0)
                    GoOutwards.Y = CurrentObject.velocity.Z;

            }

            return GoOutwards;

        }

        /// <summary>
        /// This uses the same box and 0.5 X shift as the velocity version above. Keep the two in
        /// step.
        /// </summary>
        public bool DetectScreenBoundary(Vector3 position, Vector3 CenterPosition)
        {
            CenterPosition -= 0.5f * Vector3.UnitX;

            float lengthLeft = position.X - ScreenBoundary.Min.X - CenterPosition.X;

            if (lengthLeft < 0)
            {
                return true;
            }

            float lengthRight = position.X - ScreenBoundary.Max.X - CenterPosition.X;

            if (lengthRight > 0)
            {
                return true;
            }


            float lengthBottom = position.Z - ScreenBoundary.Min.Z - CenterPosition.Z;

            if (lengthBottom < 0)
            {
                return true;
            }

            float lengthTop = position.Z - ScreenBoundary.Max.Z - CenterPosition.Z;

            if (lengthTop > 0)
            {
                return true;
            }

            return false;

        }


        /// <summary>
        /// This returns true when the position lies outside DF padded by 3.5 in X and 3 in Z. It
        /// depends on DF having been set by a camera call first. Strict comparisons count points
        /// that sit exactly on the edge as outside.
        /// </summary>
        public bool DetectZoomBoundary(Vector3 position)
        {

            Frame FramePosition = new Frame(DF.MaxRight, DF.MinLeft);
            FramePosition.MaxRight.X += 3.5f;
            FramePosition.MaxRight.Z += 3;
            FramePosition.MinLeft.X -= 3.5f;
            FramePosition.MinLeft.Z -= 3;
            //slightly bigger than FramePosition

            if (position.X < FramePosition.MaxRight.X && position.X > FramePosition.MinLeft.X &&
                position.Z < FramePosition.MaxRight.Z && position.Z > FramePosition.MinLeft.Z)
            {
                return false;
            }

            return true;

        }

        /// <summary>
        /// This constructor sets none of the level fields.
        /// </summary>
        public LevelMoving()
        {
        }

        /// <summary>
        /// This loads the islands, the wind indicator, wave settings, the sea boundary and spawn
        /// points for this level.
        /// </summary>
        public LevelMoving(ContentManager Content, GraphicsDeviceManager Graphics,float wind_angle, float wind_strength)
        {
            // Islands is a static field, so each new LevelMoving replaces the islands of every
            // level. Add throws on a duplicate key, but the fresh list prevents that.
            Level.Islands = new SortedList<string, GameCollisionObject>();
            graphics = Graphics;

            WindStrengthMaximum = wind_strength;
            WindAngle = TargetWindAngle = wind_angle;
            // The arrow is rotated by pi plus the wind angle, so it points opposite to the raw
            // angle.
            WindIndicator = new GameCollisionObject(Content.Load<Model>(@"Models\WindArrow"), new Vector3(0, 3.5f, 0), new Vector3(MathHelper.Pi + wind_angle, 0, 0), 1);
            Wave_height = 0.025f;
            Wave_frequency = 0.007f;
            Wave_length = 0.1f;

            // The box is asymmetric in X, running from -5 to 3, while Z runs from -5.5 to 5.5.
            // Spawn points at X = 2.5 leave only 0.5 of room, which is within CloseToBoundary.
            Boundary = new BoundingBox(new Vector3(-5f, -1f, -5.5f), new Vector3(3, 1f, 5.5f));

            Model modelA = Content.Load<Model>(@"Models\IslandLevel1_A");
            Model collisionA = Content.Load<Model>(@"Models\IslandA_collision");
            GameCollisionObject islandA = new GameCollisionObject(modelA, collisionA, Vector3.Zero, Vector3.Zero, 1);
            Level.Islands.Add("A", islandA);

            Model modelB = Content.Load<Model>(@"Models\IslandLevel1_B");
            Model collisionB = Content.Load<Model>(@"Models\IslandB_collision");
            GameCollisionObject islandB = new GameCollisionObject(modelB, collisionB, Vector3.Zero, Vector3.Zero, 0.5f);
            Level.Islands.Add("B", islandB);

            Model modelC = Content.Load<Model>(@"Models\IslandLevel1_C");
            Model collisionC = Content.Load<Model>(@"Models\IslandC_collision");
            GameCollisionObject islandC = new GameCollisionObject(modelC, collisionC, Vector3.Zero, Vector3.Zero, 0.1f);
            Level.Islands.Add("C", islandC);

            Model modelD = Content.Load<Model>(@"Models\IslandLevel1_D");
            Model collisionD = Content.Load<Model>(@"Models\IslandD_collision");
            GameCollisionObject islandD = new GameCollisionObject(modelD, collisionD, Vector3.Zero, Vector3.Zero, 0.1f);
            Level.Islands.Add("D", islandD);

            Model modelE = Content.Load<Model>(@"Models\IslandLevel1_E");
            Model collsionE = Content.Load<Model>(@"Models\IslandE_collision");
            GameCollisionObject islandE = new GameCollisionObject(modelE, collsionE, Vector3.Zero, Vector3.Zero, 0.1f);
            Level.Islands.Add("E", islandE);

            Model modelF = Content.Load<Model>(@"Models\IslandLevel1_F");
            Model collsionF = Content.Load<Model>(@"Models\IslandF_collision");
            GameCollisionObject islandF = new GameCollisionObject(modelF, collsionF, Vector3.Zero, Vector3.Zero, 0.1f);
            Level.Islands.Add("F", islandF);



            Collision_damage = 5f;


            ShipSpawnPoints = new List<Vector2>();
            // There is one spawn point per quadrant, at ±2.5 in X and ±3.5 in Z. These are 2D
            // points with Y standing for world Z.
            ShipSpawnPoints.Add(new Vector2(-2.5f, 3.5f));
            ShipSpawnPoints.Add(new Vector2(-2.5f, -3.5f));
            ShipSpawnPoints.Add(new Vector2(2.5f, 3.5f));
            ShipSpawnPoints.Add(new Vector2(2.5f, -3.5f));

            TreasureSpawnPoints = new List<Vector2>();
            TreasureSpawnPoints.Add(new Vector2(2, 0));
            TreasureSpawnPoints.Add(new Vector2(0, 2));
            TreasureSpawnPoints.Add(new Vector2(-2, 1));
            TreasureSpawnPoints.Add(new Vector2(0, -2));

            // The island lookup covers the boundary, which reaches 5.5 from the centre.
            LandGrid.LoadContent(300);
            SeaIslands = new LandGrid(300, 6, Level.Islands);
        }


    }


}
