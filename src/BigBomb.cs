/*
 * Defines the heavy bomb projectile: LoadContent loads a render model, its bone transforms and a
 * separate collision model into static fields. The parameterless constructor sets nothing, so Init
 * must run after LoadContent and before each use. Init resets every per-shot field, including a
 * small random spin, and sets this weapon's damage, points and explosion size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ZennoNor
{
    public class BigBomb : CannonBall
    {
        /// <summary>
        /// Shared by all bombs; Free hands the instance back through this manager's FREE.
        /// </summary>
        public static MemoryManager<BigBomb> MEM;
        public static Model BigBombModel;
        public static Matrix[] BigBombTransforms;
        static Model BigBombModelCollision;
        
        public override void Free()
        {
            MEM.FREE(this);
        }
        
        public static void LoadContent(ContentManager Content)
        {
            BigBombModel = Content.Load<Model>(@"Models\CannonBalls\BigBomb");
            BigBombTransforms = new Matrix[BigBombModel.Bones.Count];
            BigBombModel.CopyAbsoluteBoneTransformsTo(BigBombTransforms);
            // Collision uses the cannonball model, not the bomb model, so hit tests follow a
            // different shape from what is drawn.
            BigBombModelCollision = Content.Load<Model>(@"Models\CannonBalls\cannonball");
        }

        public BigBomb()
        {
        }
        
        public void Init(Vector3 InitialPosition, Vector3 InitialDirection, float power,  Ship owner, System.Random R)
        {
            status = BallStatus.flying;
            valid = true;
            model = BigBombModel;
            transforms = BigBombTransforms;
            Collisionmodel = BigBombModelCollision;
            initialPosition = InitialPosition;
            // The launch vector carries the power as its length, e.g. direction (0,1,0) with power
            // 3 gives (0,3,0).
            initialDirection = Vector3.Multiply(InitialDirection, power);
            yawPitchRoll = Vector3.Zero;
            velocity = Vector3.Zero;
            // Next(-10, 10) returns -10 to 9, so each spin axis falls between -0.0333 and 0.03; a
            // roll of 6 gives 0.02.
            rotation.X = R.Next(-10, 10) / 300.0f;
            rotation.Y = R.Next(-10, 10) / 300.0f;
            rotation.Z = R.Next(-10, 10) / 300.0f;
            scale = 1f;
            alpha = 1f;
            time = 0f;

            weapond = WeaponType.BigBomb;

            Owner = owner;
            position = initialPosition;
            damage = 105;
            points = 20;
            explotionsize = 1.8f;
        }
    }
}
