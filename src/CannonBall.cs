/*
 * Moves a cannon ball fired from a ship along a ballistic arc and then down through the water.
 * Init resets a pooled instance with its start point, its direction scaled by power, and its
 * owner. Update then advances a time parameter each frame and recomputes the position from that
 * start state, so position is never built up step by step. Instances come from and return to the
 * static MEM pool through Free, which is why both the constructor and Init reset every per-shot
 * field. LoadContent must run before any instance is built, because the constructor copies the
 * static models.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
namespace ZennoNor
{
    public class CannonBall : GameCollisionObject
    {
        /// <summary>
        /// Pool shared by every cannon ball; Free hands this instance back to it.
        /// </summary>
        public static MemoryManager<CannonBall> MEM;
    
        public
            WeaponType weapond;
            
    
        public BallStatus status;
        public Vector3 initialPosition;
        public Vector3 initialDirection;
        public float time;
        static public Model cannonBall;
        static public Matrix[] cannonBallTransforms;
        static public Model cannonBallCollision;
        /// <summary>
        /// Coefficient of time squared in the height, so at time 2 the ball sits 4 * -0.5 = -2
        /// below its straight-line path.
        /// </summary>
        protected float Gravity = -0.5f;
        /// <summary>
        /// Downward speed per unit of time once the ball is below the water threshold.
        /// </summary>
        protected float Gravity_in_water = -0.3f;

        public int damage;
        public int points;
        public float explotionsize;

        public Ship Owner;


        #region Memory optimization
        public override void Free()
        {
            MEM.FREE(this);
        }

        /// <summary>
        /// The same asset serves as both the draw model and the collision model, and its bone
        /// transforms are computed once and shared by every instance.
        /// </summary>
        public static void LoadContent(ContentManager Content)
        {
            cannonBall = Content.Load<Model>(@"Models\CannonBalls\cannonball");
            cannonBallTransforms = new Matrix[cannonBall.Bones.Count];
            cannonBall.CopyAbsoluteBoneTransformsTo(cannonBallTransforms);
            cannonBallCollision = Content.Load<Model>(@"Models\CannonBalls\cannonball");
        }

        public CannonBall()
        {
            status = BallStatus.flying;
            model = cannonBall;
            transforms = cannonBallTransforms;
            Collisionmodel = cannonBallCollision;
            yawPitchRoll = Vector3.Zero;
            velocity = Vector3.Zero;
            rotation = Vector3.Zero;
            scale = 1.0f;
            alpha = 1.0f;
            time = 0f;

            damage = 20;
            points = 15;
            explotionsize = 1;
        }
        #endregion

        public void Init(Vector3 InitialPosition, Vector3 InitialDirection, float power,Ship owner)
        {
            status = BallStatus.flying;
            model = cannonBall;
            Collisionmodel = cannonBallCollision;
            initialPosition = InitialPosition;
            // Power turns the direction into a velocity per unit of time, so direction (1,0,0)
            // with power 3 moves 3 along X per unit.
            initialDirection = Vector3.Multiply(InitialDirection, power);
            yawPitchRoll = Vector3.Zero;
            velocity = Vector3.Zero;
            rotation = Vector3.Zero;
            scale = 1.0f;
            alpha = 1.0f;
            time = 0f;
            weapond = WeaponType.Basic;
            Owner = owner;
            position = initialPosition;

            damage = 20;
            points = 15;
            explotionsize = 1;
        
        }
        public virtual void Update(GameTime t, List<Ship> S,Level level)
        {
            if (status != BallStatus.landed)
            {
                float elapsedTimeMillis = (float)t.ElapsedGameTime.TotalMilliseconds;
                // Each millisecond adds 0.0035 to time, so one second of game time adds 3.5.
                time += elapsedTimeMillis * 0.0035f;
                position.X = initialPosition.X + time * initialDirection.X;
                position.Z = initialPosition.Z + time * initialDirection.Z;
                // Worked case: start Y 0 and direction Y 1 give height 0.5 at time 1, 0 at time 2
                // and -1.5 at time 3, which is below -0.2 and starts sinking.
                position.Y = initialPosition.Y + time * initialDirection.Y + time * time * Gravity;
                if (status == BallStatus.sinking)
                {
                    // Once sinking, Y follows a straight line down from the impact point,
                    // replacing the arc, while X and Z keep moving.
                    position.Y = initialPosition.Y + time * Gravity_in_water;
                }
                // Landed balls skip this whole block, but Update never sets landed itself.
                if (position.Y < -0.2f)
                {
                    // The line's start height is set once, so that it passes the impact point.
                    if (status != BallStatus.sinking)
                        initialPosition.Y = position.Y - time * Gravity_in_water;
                    status = BallStatus.sinking;
                }
                // Rotation is a spin per millisecond; both setup paths zero it, so the ball turns
                // only if a caller sets rotation.
                yawPitchRoll.X += rotation.X * elapsedTimeMillis;
                yawPitchRoll.Y += rotation.Y * elapsedTimeMillis;
                yawPitchRoll.Z += rotation.Z * elapsedTimeMillis;
            }
        }

        public override void Draw(Vector3 cameraPosition, Vector3 cameraDirection, float aspectRatio)
        {
            base.Draw(cameraPosition, cameraDirection, aspectRatio);
        }


    }
}
