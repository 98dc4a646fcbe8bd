/*
 * Defines a cannonball variant that shares one model, one set of bone transforms and one collision
 * mesh across all instances, loaded once by LoadContent. Instances are taken from and returned to
 * a static MemoryManager pool through Free, so Init must reset every field a previous shot left
 * behind. Init starts the ball flying from the given point with a small random spin, zero damage
 * and ten points.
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
public class BottleOfRum : CannonBall
{
        public static MemoryManager<BottleOfRum> MEM;
        
    public static Model BottleOfRumModel;
    public static Matrix[] BottleOfRumTransforms;
        static Model BottleOfRumModelCollision;

    public override void Free() { MEM.FREE(this); }
    public static void LoadContent(ContentManager Content)
    {
        BottleOfRumModel = Content.Load<Model>("Models\\CannonBalls\\BottleOfRum");
        BottleOfRumTransforms = new Matrix[BottleOfRumModel.Bones.Count];
        BottleOfRumModel.CopyAbsoluteBoneTransformsTo(BottleOfRumTransforms);
            
            // Collision uses the plain cannonball mesh, not the bottle's own model.
            BottleOfRumModelCollision = Content.Load<Model>("Models\\CannonBalls\\cannonball");

    }
    public BottleOfRum( )
{


}

   public void Init(Vector3 InitialPosition, Vector3 InitialDirection, float power, Ship owner, Random R)
{

    this.status = BallStatus.flying;

    this.valid = true;
        model = BottleOfRumModel;
        transforms = BottleOfRumTransforms;
        Collisionmodel = BottleOfRumModelCollision;

    initialPosition = InitialPosition;
    // Power scales the direction vector, so power 2 on direction (1,1,0) gives a launch velocity
    // of (2,2,0).
    initialDirection = InitialDirection * power;
        
        yawPitchRoll = Vector3.Zero;
    velocity = Vector3.Zero;

        // R.Next(-10, 10) yields -10 to 9, so each spin component lies between -0.0333 and 0.03.
        rotation.X = R.Next(-10, 10) / 300f;
        rotation.Y = R.Next(-10, 10) / 300f;
        rotation.Z = R.Next(-10, 10) / 300f;
        scale = 1f;
    alpha = 1f;
    time = 0f;

    weapond = WeaponType.BottleOfRum;

    Owner = owner;
    position = initialPosition;

    damage = 0;
    points = 10;

    }


}
}
