/*
 * Defines a pooled cannonball variant that skips across the water a set number of times before
 * sinking. Init sets it flying with half the given power and a forward spin. Update moves it along
 * a closed-form ballistic path measured from initialPosition. Each time the height drops below the
 * water line, Update restarts that path from the last position with a slightly jittered direction.
 * AddBounceAnim is raised on each bounce, and only Init clears it.
 */
using System;

using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ZennoNor
{
public class BouncingBomb : CannonBall
{
        public static MemoryManager<BouncingBomb> MEM;
        
    public static Model BounceModel;
    public static Matrix[] BounceTransforms;
    static Model BounceModelCollision;

        public bool AddBounceAnim;
        Random R;
        int NumberOfBounces;

    public override void Free() { MEM.FREE(this); }
    public static void LoadContent(ContentManager Content)
    {
        BounceModel = Content.Load<Model>("Models\\CannonBalls\\banana");
        BounceTransforms = new Matrix[BounceModel.Bones.Count];
        BounceModel.CopyAbsoluteBoneTransformsTo(BounceTransforms);
            
            BounceModelCollision = Content.Load<Model>("Models\\CannonBalls\\cannonball");

    }
    public BouncingBomb() { }

   public void Init(Vector3 InitialPosition, Vector3 InitialDirection, float power, int NBounce, Ship owner, Random inR)
{
    status = BallStatus.flying;
    model = BounceModel;
        Collisionmodel = BounceModelCollision;

        transforms = BounceTransforms;

    initialPosition = InitialPosition;
    // Power is halved, so power 10 gives a launch velocity five times the direction vector.
    initialDirection = Vector3.Multiply(InitialDirection, power / 2);

        yawPitchRoll = Vector3.Zero;
    velocity = Vector3.Zero; 

        rotation = new Vector3(.05f, 0 , 0);

        scale = 1f;
    alpha = 1f;
    time = 0f;

    weapond = WeaponType.MonkeyBomb;

    Owner = owner;
    position = initialPosition;

    damage = 75;
    points = 30;

        NumberOfBounces = NBounce;
        R = inR;

        AddBounceAnim = false;
    }

   public override void Update(GameTime t, List<Ship> ShipsInLevel, Level level)
{
    if (status != BallStatus.dead)
    {
        Vector3 previousPosition = position;
        float milliSeconds = (float)t.ElapsedGameTime.TotalMilliseconds;
        // time is scaled game time: a 16 ms frame adds 0.048.
        time += milliSeconds * .003f;
        position.X = initialPosition.X + time * initialDirection.X;
        position.Z = initialPosition.Z + time * initialDirection.Z;
        // Height follows y0 + t*vy + t*t/2*Gravity, so it depends only on time since the last
        // restart, not on previous frames.
        position.Y = initialPosition.Y + time * initialDirection.Y + time * time / 2 * Gravity;

        // Once height falls below -0.15, the ball either bounces or, with no bounces left, starts
        // sinking.
        if (position.Y < -.15f)
        {
                if (NumberOfBounces > 0)
                {
                    // The new arc starts at time 0 from last frame's position and keeps the
                    // original vertical velocity, so each bounce repeats the rise of the first
                    // arc.
                    initialPosition = previousPosition;
                    time = 0;
                    NumberOfBounces--;

                    // R.Next(-10, 10) / 20 shifts each horizontal component by -0.5 to 0.45 per
                    // bounce.
                    initialDirection.X += (R.Next(-10, 10) / 20f);
                    initialDirection.Z += (R.Next(-10, 10) / 20f);
                    // Spin about X shrinks by a tenth per bounce, for example 0.05 then 0.045.
                    rotation.X = rotation.X * .9f;

                    AddBounceAnim = true;

                }
                else
                {
            status = BallStatus.sinking;

        }
                
            }

        // Spin rates are per millisecond, so they are scaled by elapsed milliseconds rather than
        // by the scaled time.
        yawPitchRoll.X += rotation.X * milliSeconds;
        yawPitchRoll.Y += rotation.Y * milliSeconds;
        yawPitchRoll.Z += rotation.Z * milliSeconds;
    }
    }

}
}
