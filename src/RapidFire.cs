/*
 * Sets up a small pooled cannonball for rapid fire. It overrides no Update, so its flight comes
 * from the CannonBall class it extends. Init must follow LoadContent, because it copies the static
 * models.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ZennoNor
{
    public class RapidFire : CannonBall
    {
        public static MemoryManager<RapidFire> MEM = new MemoryManager<RapidFire>();
        public static Model RapidFireModel;
        public static Matrix[] RapidFireTransforms;
        private static Model RapidFireModelCollision;

        public override void Free()
        {
            MEM.FREE(this);
        }

        public static void LoadContent(ContentManager Content)
        {
            // It is drawn with the small cannonball model but collides through the standard
            // cannonball model.
            RapidFireModel = Content.Load<Model>(@"Models\CannonBalls\CannonBallSmall");
            RapidFireTransforms = new Matrix[RapidFireModel.Bones.Count];
            RapidFireModel.CopyAbsoluteBoneTransformsTo(RapidFireTransforms);
            RapidFireModelCollision = Content.Load<Model>(@"Models\CannonBalls\cannonball");
        }

        public RapidFire()
        { }

        public void Init(Vector3 InitialPosition, Vector3 InitialDirection, float power, Ship owner, Random R)
        {
            // Initializing
            status = BallStatus.flying;
            model = RapidFireModel;
            transforms = RapidFireTransforms;
            Collisionmodel = RapidFireModelCollision;
            initialPosition = InitialPosition;
            // Launch speed is power times the given direction, without the extra factor that the
            // air strike (0.91) or the homing rocket (2) applies.
            initialDirection = Vector3.Multiply(InitialDirection, power);
            yawPitchRoll = Vector3.Zero;
            velocity = new Vector3(0, 0, 0);
            // Each axis gets a random spin of -10 to 9 over 300, roughly -0.033 to 0.03.
            rotation.X = R.Next(-10, 10) / 300.0f;
            rotation.Y = R.Next(-10, 10) / 300.0f;
            rotation.Z = R.Next(-10, 10) / 300.0f;
            scale = 1;
            alpha = 1;
            time = 0;

            // the others parameters
            weapond = WeaponType.RapidFire;
            Owner = owner;
            position = initialPosition;
            // The lowest damage here apart from the air strike, which sets 0.
            damage = 17;
            points = 12;
        }
    }
}
