/*
 * Defines the drawable scene objects. GameObject holds a model, its bone transforms and a pose,
 * advances that pose by per-millisecond rates, and renders it through static BasicEffect helpers
 * that build world, view and projection matrices for each mesh. GameCollisionObject adds a radius
 * and a second model for collision, and can read a bounding sphere from that model's Tag
 * dictionary. TreasureChest is a pooled collision object: LoadContent must fill its static models
 * before either Init prepares a reused instance. Its Update drifts the chest with collision pushes
 * and level wind, bobs it on the level's waves and, for chests from ships, sinks it and clears
 * valid after a time limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace ZennoNor
{
    /// <summary>
    /// Base for anything placed in the scene; subclasses reuse its fields and the static Draw
    /// helpers.
    /// </summary>
    public class GameObject
    {
        /// <summary>
        /// Instance Draw and DrawLambert skip the object while this is false, and subclasses clear
        /// it to mark the object as finished.
        /// </summary>
        public bool valid;
        public Model model;
        public Matrix[] transforms;
        /// <summary>
        /// velocity and rotation are rates per millisecond that Update adds into position and
        /// yawPitchRoll; yawPitchRoll holds yaw in X, pitch in Y and roll in Z, matching the
        /// argument order of CreateFromYawPitchRoll.
        /// </summary>
        public Vector3 position, yawPitchRoll, velocity, rotation;
        public float scale, alpha;

        public GameObject()
        {
            model = null;
            transforms = null;
            position = Vector3.Zero;
            yawPitchRoll = Vector3.Zero;
            velocity = Vector3.Zero;
            rotation = Vector3.Zero;
            scale = 1;
            alpha = 1;
            valid = true;
        }

        /// <summary>
        /// The transforms array is stored by reference, so several objects built from one model can
        /// share one bone array.
        /// </summary>
        public GameObject(Model Mymodel, Matrix[] transforms, Vector3 Position, Vector3 YawPitchRoll)
        {
            model = Mymodel;
            this.transforms = transforms;
            position = Position;
            yawPitchRoll = YawPitchRoll;
            velocity = Vector3.Zero;
            rotation = Vector3.Zero;
            scale = 1;
            alpha = 1;
            valid = true;
        }

        public virtual void Free()
        {
        }

        public virtual void Update(GameTime t) //Updates position of a 'moving' object. Used by Projectile objects
        {
            // Elapsed milliseconds of this frame, so motion does not depend on frame rate: a
            // velocity.X of 0.01 over a 16 ms frame moves the object 0.16 units.
            float dtime = (float)(t.ElapsedGameTime.TotalMilliseconds);
            position.X += velocity.X * dtime;
            position.Y += velocity.Y * dtime;
            position.Z += velocity.Z * dtime; //Update translation

            yawPitchRoll.X += rotation.X * dtime;
            yawPitchRoll.Y += rotation.Y * dtime;
            yawPitchRoll.Z += rotation.Z * dtime; //Update rotation

        }

        /// <summary>
        /// Turns a direction into angles for drawing: a heading around the vertical axis goes into
        /// the yaw slot and a tilt from asin(Y / horizontal length) goes into the roll slot, with
        /// pitch left at zero.
        /// </summary>
        public static Vector3 GetYawPitchRoll(Vector3 Direction) //Used to get the angle values from a velocity vector
        {
            Vector2 horizontal = new Vector2(Direction.X, Direction.Z);
            float vs_angle = (float)Math.Asin(Direction.Y / horizontal.Length());

            // Atan only covers -pi/2 to pi/2, so pi/2 is added and pi more when Z is positive. For
            // (0,0,-1): atan(0) + pi/2 = pi/2. For (0,0,1): pi/2 + pi = 3pi/2. For (1,0,0):
            // atan(+infinity) = pi/2, giving pi.
            float hs_angle = (float)Math.Atan(Direction.X / Direction.Z) + (float)(Math.PI / 2);
            if (Direction.Z > 0)
                hs_angle += (float)Math.PI; //Arc tan is only in frame {-pi/2,,,pi/2

            // The vertical angle sits in Z, so CreateFromYawPitchRoll applies it as roll, not
            // pitch.
            return new Vector3(hs_angle, 0, vs_angle);
        }

        /// <summary>
        /// Draws with this object's own fields, and only while it is valid.
        /// </summary>
        public virtual void Draw(Vector3 cameraPosition, Vector3 cameraDirection, float aspectRatio)
        {
            if (valid)
            {
                Draw(model, transforms, position, yawPitchRoll, scale, alpha, cameraPosition, cameraDirection, aspectRatio);
            }
        }

        /// <summary>
        /// Sets every BasicEffect of every mesh in the model each call, because the model's effects
        /// are shared state and keep whatever the last draw left in them.
        /// </summary>
        public static void Draw(Model myModel, Matrix[] transforms, Vector3 position, Vector3 yawPitchRoll, float scale, float alpha, Vector3 cameraPosition, Vector3 cameraDirection, float aspectRatio) //Draws an object
        {
            foreach (ModelMesh mesh in myModel.Meshes)
            {
                // The foreach cast throws InvalidCastException if a mesh uses an effect that is
                // not a BasicEffect.
                foreach (BasicEffect effect in mesh.Effects) //Standard lighting settings
                {
                    effect.SpecularColor = new Vector3(0.7f, 0.7f, 0.5f);
                    effect.SpecularPower = 15;
                    effect.DirectionalLight0.Enabled = false;
                    effect.DirectionalLight0.DiffuseColor = Vector3.One;
                    effect.DirectionalLight0.Direction = Vector3.Normalize(new Vector3(1, 1, -1));
                    effect.DirectionalLight0.SpecularColor = Vector3.One;

                    effect.DirectionalLight1.Enabled = false;
                    effect.DirectionalLight1.DiffuseColor = new Vector3(0.5f, 0.5f, 0.5f);
                    effect.DirectionalLight1.Direction = Vector3.Normalize(new Vector3(-1, 1, 1));
                    effect.DirectionalLight1.SpecularColor = new Vector3(0.5f, 0.5f, 0.5f);

                    // EnableDefaultLighting, called after LightingEnabled is set to false, turns
                    // lighting back on, so the mesh is always drawn lit.
                    effect.LightingEnabled = false;
                    effect.Alpha = alpha;
                    effect.EnableDefaultLighting();
                    // XNA multiplies row vectors left to right: the bone transform places the mesh
                    // part, then it is scaled, rotated about its own origin and finally moved to
                    // position. Translating before rotating would swing the model around the world
                    // origin.
                    effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateScale(scale) //order of matrix creation is vital
                        * Matrix.CreateFromYawPitchRoll(yawPitchRoll.X, yawPitchRoll.Y, yawPitchRoll.Z) * Matrix.CreateTranslation(position);

                    // cameraDirection is passed as the look-at target, so callers must give a
                    // point in the world, not a unit direction.
                    effect.View = Matrix.CreateLookAt(cameraPosition, cameraDirection, Vector3.Up);
                    // Anything nearer than 1 or farther than 10000 units from the camera is
                    // clipped.
                    effect.Projection = Matrix.CreatePerspectiveFieldOfView(ZennoNor.FieldOfView, aspectRatio, 1, 10000);
                }
                mesh.Draw();
            }
        }
        /// <summary>
        /// Same as Draw, but applies two rotations in turn: yawPitchRoll first, then yawPitchRoll2
        /// about the already rotated result, both before translation.
        /// </summary>
        public static void Draw(Model myModel, Matrix[] transforms, Vector3 position, Vector3 yawPitchRoll, Vector3 yawPitchRoll2, float scale, float alpha, Vector3 cameraPosition, Vector3 cameraDirection, float aspectRatio) //Draws an object
        {
            foreach (ModelMesh mesh in myModel.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects) //Standard lighting settings
                {
                    effect.SpecularColor = new Vector3(0.7f, 0.7f, 0.5f);
                    effect.SpecularPower = 15;
                    effect.DirectionalLight0.Enabled = false;
                    effect.DirectionalLight0.DiffuseColor = Vector3.One;
                    effect.DirectionalLight0.Direction = Vector3.Normalize(new Vector3(1, 1, -1));
                    effect.DirectionalLight0.SpecularColor = Vector3.One;

                    effect.DirectionalLight1.Enabled = false;
                    effect.DirectionalLight1.DiffuseColor = new Vector3(0.5f, 0.5f, 0.5f);
                    effect.DirectionalLight1.Direction = Vector3.Normalize(new Vector3(-1, 1, 1));
                    effect.DirectionalLight1.SpecularColor = new Vector3(0.5f, 0.5f, 0.5f);

                    effect.LightingEnabled = false;
                    effect.Alpha = alpha;
                    effect.EnableDefaultLighting();
                    // Swapping the two yaw-pitch-roll matrices changes the final orientation,
                    // since rotations do not commute.
                    effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateScale(scale) //order of matrix creation is vital
                        * Matrix.CreateFromYawPitchRoll(yawPitchRoll.X, yawPitchRoll.Y, yawPitchRoll.Z)
                        * Matrix.CreateFromYawPitchRoll(yawPitchRoll2.X, yawPitchRoll2.Y, yawPitchRoll2.Z) * Matrix.CreateTranslation(position);

                    effect.View = Matrix.CreateLookAt(cameraPosition, cameraDirection, Vector3.Up);
                    effect.Projection = Matrix.CreatePerspectiveFieldOfView(ZennoNor.FieldOfView, aspectRatio, 1, 10000);
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Same gate on valid as Draw, routed to the Lambert lighting setup.
        /// </summary>
        public virtual void DrawLambert(Vector3 cameraPosition, Vector3 cameraDirection, float aspectRatio)
        {
            if (valid)
            {
                DrawLambert(model, transforms, position, yawPitchRoll, scale, alpha, cameraPosition, cameraDirection, aspectRatio);
            }
        }

        public static void DrawLambert(Model myModel, Matrix[] transforms, Vector3 position, Vector3 yawPitchRoll, float scale, float alpha, Vector3 cameraPosition, Vector3 cameraDirection, float aspectRatio)
        {
            foreach (ModelMesh mesh in myModel.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects) //Same as draw, except for light
                {
                    // Differs from Draw only in a weaker, wider specular highlight and light
                    // directions whose Y points down instead of up.
                    effect.SpecularColor = new Vector3(0.45f, 0.45f, 0.3f);
                    effect.SpecularPower = 9;
                    effect.DirectionalLight0.Enabled = false;
                    effect.DirectionalLight0.DiffuseColor = Vector3.One;
                    effect.DirectionalLight0.Direction = Vector3.Normalize(new Vector3(1, -1, -1));
                    effect.DirectionalLight0.SpecularColor = Vector3.One;

                    effect.DirectionalLight1.Enabled = false;
                    effect.DirectionalLight1.DiffuseColor = new Vector3(0.5f, 0.5f, 0.5f);
                    effect.DirectionalLight1.Direction = Vector3.Normalize(new Vector3(-1, -1, 1));
                    effect.DirectionalLight1.SpecularColor = new Vector3(0.5f, 0.5f, 0.5f);

                    effect.LightingEnabled = false;
                    effect.Alpha = alpha;
                    effect.EnableDefaultLighting();
                    effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateScale(scale) //order of matrix creation is vital
                        * Matrix.CreateFromYawPitchRoll(yawPitchRoll.X, yawPitchRoll.Y, yawPitchRoll.Z) * Matrix.CreateTranslation(position);

                    effect.View = Matrix.CreateLookAt(cameraPosition, cameraDirection, Vector3.Up);
                    effect.Projection = Matrix.CreatePerspectiveFieldOfView(ZennoNor.FieldOfView, aspectRatio, 1, 10000);
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Lighting for water surfaces: sets a blue ambient, diffuse and specular material with a
        /// tight highlight of power 50. It has no instance wrapper, so callers pass every value and
        /// handle valid themselves.
        /// </summary>
        public static void DrawWater(Model myModel, Matrix[] transforms, Vector3 position, Vector3 yawPitchRoll, float scale, float alpha, Vector3 cameraPosition, Vector3 cameraDirection, float aspectRatio)
        {
            foreach (ModelMesh mesh in myModel.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects) //Same as draw, except for light
                {
                    effect.AmbientLightColor = new Vector3(0, .4f, .5f);
                    effect.DiffuseColor = new Vector3(.2f, .3f, .7f);
                    effect.SpecularColor = new Vector3(.3f, .5f, .6f);
                    effect.SpecularPower = 50;
                    effect.Alpha = alpha;
                    effect.EnableDefaultLighting();
                    effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateScale(scale) //order of matrix creation is vital
                        * Matrix.CreateFromYawPitchRoll(yawPitchRoll.X, yawPitchRoll.Y, yawPitchRoll.Z) * Matrix.CreateTranslation(position);
                    effect.View = Matrix.CreateLookAt(cameraPosition, cameraDirection, Vector3.Up);
                    effect.Projection = Matrix.CreatePerspectiveFieldOfView(ZennoNor.FieldOfView, aspectRatio, 1, 10000);
                }
                mesh.Draw();
            }
        }
    }

    /// <summary>
    /// Adds a radius, a separate model used for collision, and a bounding sphere taken from that
    /// model.
    /// </summary>
    public class GameCollisionObject : GameObject
    {
        public float radius;
        public Model Collisionmodel;
        public BoundingSphere CollisionSphere;
        public GameCollisionObject()
            :
            base()
        {
            // Re-sets the values base() already set and adds radius 1; Collisionmodel stays null,
            // so DrawCollision draws nothing for this object.
            radius = 1;
            model = null;
            position = Vector3.Zero;
            yawPitchRoll = Vector3.Zero;
            velocity = Vector3.Zero;
            rotation = Vector3.Zero;
            scale = 1;
            alpha = 1;
            valid = true;
        }

        /// <summary>
        /// transforms is left null and Collisionmodel is set to null, so this object cannot be
        /// drawn by the static Draw helpers and has no CollisionSphere until a caller sets one.
        /// </summary>
        public GameCollisionObject(Model Mymodel, Vector3 Position, Vector3 YawPitchRoll, float radius)
        {
            model = Mymodel;
            position = Position;
            yawPitchRoll = YawPitchRoll;
            velocity = Vector3.Zero;
            rotation = Vector3.Zero;
            scale = 1;
            alpha = 1;
            this.radius = radius;
            Collisionmodel = null;
            valid = true;
        }

        public GameCollisionObject(Model Mymodel, Model MyCollisionModel, Vector3 Position, Vector3 YawPitchRoll, float radius)
        {
            model = Mymodel;
            // Absolute bone transforms are computed once here and reused by every later Draw call.
            transforms = new Matrix[Mymodel.Bones.Count];
            Mymodel.CopyAbsoluteBoneTransformsTo(transforms);

            Collisionmodel = MyCollisionModel;
            position = Position;
            yawPitchRoll = YawPitchRoll;
            velocity = Vector3.Zero;
            rotation = Vector3.Zero;
            scale = 1;
            alpha = 1;
            this.radius = radius;
            valid = true;


            Dictionary<string, object> tags;
            // The collision model's Tag must be a Dictionary<string, object>: another type makes
            // this cast throw InvalidCastException, and null throws the exception below.
            tags = (Dictionary<string, object>)MyCollisionModel.Tag;
            if (tags == null)
            {
                throw new InvalidOperationException("ModelB.Tag is not set correctly. Make sure the model was built using the custom CollisionProcessor.");
            }
            // The sphere is copied as stored in the Tag, in model space; position, rotation and
            // scale are not applied here. A missing "BoundingSphere" key throws
            // KeyNotFoundException.
            CollisionSphere = (BoundingSphere)tags["BoundingSphere"];

        }

        /// <summary>
        /// Renders the collision model with the object's pose. It uses only default lighting, not
        /// the material settings of Draw.
        /// </summary>
        public void DrawCollision(Vector3 cameraPosition, Vector3 cameraDirection, float aspectRatio)
        {
            if (Collisionmodel!=null)
            {
                Model myModel = Collisionmodel;
                // Bone transforms are recomputed into a new array on every call instead of being
                // cached like transforms.
                Matrix[] transforms = new Matrix[myModel.Bones.Count];
                myModel.CopyAbsoluteBoneTransformsTo(transforms);

                foreach (ModelMesh mesh in myModel.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.Alpha = alpha;
                        effect.EnableDefaultLighting();
                        effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateScale(scale) //order of matrix creation is vital
                            * Matrix.CreateFromYawPitchRoll(yawPitchRoll.X, yawPitchRoll.Y, yawPitchRoll.Z) * Matrix.CreateTranslation(position);

                        effect.View = Matrix.CreateLookAt(cameraPosition, cameraDirection, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView(ZennoNor.FieldOfView, aspectRatio, 1, 10000);
                    }
                    mesh.Draw();
                }
            }
        }
    }

    /// <summary>
    /// A floating chest whose instances come from the shared MEM pool and are reset by Init, so
    /// every field a reused chest needs must be set there.
    /// </summary>
    public class TreasureChest : GameCollisionObject //A treasure, which can create a collision event with a ship.
    {
        /// <summary>
        /// Shared by all chests; Free hands an instance back to it.
        /// </summary>
        public static MemoryManager<TreasureChest> MEM; //memory management
        private static Model TreasureModel; //visual
        private static Matrix[] TreasureTransforms;
        private static Model TreasureModelCollision; //bounding
        public bool crown;
        public bool treasure;
        public float HS_angle; // Forward direction
        public float VS_angle;
        public float HS_rotation; //How fast the chest rotates left/right
        public Vector2 collision;
        public bool ship_collision;
        public Treasure TreasureContent;  //Result of the collision
        /// <summary>
        /// Chosen by Init; only chests from ships sink once EndTime has passed.
        /// </summary>
        bool fromShip;  //If the treasure chest came from a ship. If so, it sinks and disappears after a while.
        /// <summary>
        /// Absolute game time in milliseconds after which a chest from a ship starts sinking.
        /// </summary>
        float EndTime;
        /// <summary>
        /// Sinking depth added to the wave height; Update clears valid once it drops below -0.2.
        /// </summary>
        float Yoffset;

        /// <summary>
        /// Returns this chest to the pool instead of leaving it to the garbage collector.
        /// </summary>
        public override void Free()
        {
            MEM.FREE(this);
        }

        /// <summary>
        /// Must run before any Init, which copies these static models into the chest; the visual
        /// bone transforms are computed once and shared by every chest.
        /// </summary>
        public static void LoadContent(ContentManager Content)
        {
            TreasureModel = Content.Load<Model>("Models\\TreasureChest");
            TreasureTransforms = new Matrix[TreasureModel.Bones.Count];
            TreasureModel.CopyAbsoluteBoneTransformsTo(TreasureTransforms);
            TreasureModelCollision = Content.Load<Model>("Models\\TreasureChest_Collision");
        }
        /// <summary>
        /// A chest placed this way is not one from a ship, so it floats and does not sink, even
        /// when the pooled chest came from a ship before.
        /// </summary>
        public void Init(Vector3 Position, float direction, float HS_Rotation, Treasure T)
        {
            // EndTime is left from any earlier use, which does not matter because fromShip is
            // false here.
            crown = false;
            treasure = true;
            model = TreasureModel;
            Collisionmodel = TreasureModelCollision;
            transforms = TreasureTransforms;
            position = Position;
            HS_angle = direction; //Set the angle of a treasure chest
            VS_angle = 0;
            HS_rotation = HS_Rotation;
            // 0.6 is the radius used by both Init overloads.
            radius = 0.6f; //Radius of bounding sphere
            fromShip = false;
            Yoffset = 0;
            ship_collision = false; //Collision of ship and treasure chest
            valid = true;
            yawPitchRoll.X = HS_angle;
            yawPitchRoll.Z = VS_angle;
            yawPitchRoll.Y = 0;
            // The caller supplies the contents, unlike the random Init below.
            TreasureContent = T; //Contains the treasure valued, but no reference to which chest it is.
            collision = Vector2.Zero;
            velocity = Vector3.Zero;
            rotation = Vector3.Zero;
            scale = 1;
            alpha = 1;
        }
        /// <summary>
        /// Upper limit for each component of the push stored in collision, applied in Update.
        /// </summary>
        public float max_acceleration = 0.0001f;
        
        /// <summary>
        /// Runs before LoadContent may have been called, so only treasure is set and the rest is
        /// left to Init.
        /// </summary>
        public TreasureChest() : base()
        {
            treasure = true;
        }

        /// <summary>
        /// Prepares a chest with a random heading, spin and contents; the Random is passed in so
        /// callers control the sequence.
        /// </summary>
        public void Init(Vector3 Position, Random R, bool FromShip, GameTime T) //Overloads the Init function
        {
            crown = false;
            model = TreasureModel;
            Collisionmodel = TreasureModelCollision;
            position = Position;
            transforms = TreasureTransforms;
            // R.Next(-180, 180) gives whole degrees from -180 to 179, converted to radians in
            // [-pi, pi). For example 90 gives 90 / 360 * 2pi = pi/2.
            HS_angle = (float)R.Next(-180, 180) / 360 * 2 * MathHelper.Pi; //Sets a random forward direction of the treasure chest
            VS_angle = 0;
            // R.Next gives -100 to 99, so the spin is within about ±0.0002 radians per
            // millisecond; a draw of 50 gives 0.0001, about 0.1 radians per second.
            HS_rotation = ((float)R.Next(-100, 100)) / 500000;  //Random rotation speed. It is far from realistic, but it looks much better visually.
            radius = 0.6f; //Radius of bounding sphere
            fromShip = FromShip;
            // The chest floats 11 seconds from now before sinking can begin.
            EndTime = AnimationObject.GetTime(T) + 11000; //Time span until it vanishes
            Yoffset = 0;
            valid = true;
            yawPitchRoll.X = HS_angle;
            yawPitchRoll.Z = VS_angle;
            yawPitchRoll.Y = 0;

            // R.Next(0, 5) gives 0 to 4: 0 is health (one in five), 1 or 2 is ammo (two in five),
            // and 3 or 4 falls to default, plain treasure (two in five).
            int R_element = R.Next(0, 5);
            switch (R_element) //Random content of the treasure chest
            {
                case 0:
                    {
                        TreasureContent = new HealthTreasure(40);
                        break;
                    }
                case 1:
                case 2:
                    {
                        // Values 0 to 6 pick the weapon and amount; 6 reaches the default case.
                        int R_second_element = R.Next(0, 7);
                        switch (R_second_element)
                        {
                            case 0:
                                {
                                    TreasureContent = new AmmoTreasure(WeaponType.BigBomb, 2);
                                    break;
                                }
                            case 1:
                                {
                                    TreasureContent = new AmmoTreasure(WeaponType.BottleOfRum, 2);
                                    break;
                                }
                            case 2:
                                {
                                    TreasureContent = new AmmoTreasure(WeaponType.HomingRocket, 6);
                                    break;
                                }
                            case 3:
                                {
                                    TreasureContent = new AmmoTreasure(WeaponType.RapidFire, 10);
                                    break;
                                }
                            case 4:
                                {
                                    TreasureContent = new AmmoTreasure(WeaponType.FloatingMine, 2);
                                    break;
                                }
                            case 5:
                                {
                                    TreasureContent = new AmmoTreasure(WeaponType.Torpedo, 4);
                                    break;
                                }
                            default:
                                {
                                    TreasureContent = new AmmoTreasure(WeaponType.MonkeyBomb, 4);
                                    break;
                                }
                        }
                        break;
                    }
                default:
                    {
                        // Treasure value from 15 to 44, since the upper bound of Next is
                        // exclusive.
                        TreasureContent = new Treasure(R.Next(15, 45));
                        break;
                    }
            }
            collision = Vector2.Zero;
            velocity = Vector3.Zero;
            rotation = Vector3.Zero;
            // Random chests are drawn 1.25 times larger than chests placed with the other Init.
            scale = 1.25f;
            alpha = 1;
        }

        /// <summary>
        /// A separate overload, not an override: calling Update(GameTime) alone runs the base
        /// integration and skips the wind, waves and sinking below.
        /// </summary>
        public virtual void Update(GameTime t, Level level)
        {
            if (valid)
            {
                switch (fromShip)
                {
                    case true:
                        {
                            float dtime = (float)(t.ElapsedGameTime.TotalMilliseconds);
                            float counter = AnimationObject.GetTime(t);
                            // Past EndTime the chest sinks 0.0001 units per ms, so it passes -0.2
                            // and is cleared about 2000 ms later, about 13 seconds after Init.
                            if (counter > EndTime) //Once its time span is over, the chest slowly sinks
                            {
                                Yoffset += -0.0001f * dtime;
                            }
                            if (Yoffset < -0.2f)
                            {
                                // The rest of this update still runs, so the chest is moved one
                                // final time before callers see it as invalid.
                                valid = false;
                            }
                            break;
                        }
                    case false:
                        break;
                }
                float dtim = (float)(t.ElapsedGameTime.TotalMilliseconds);
                // The pose is rebuilt from HS_angle and VS_angle each update, so the wave roll
                // added below never builds up across frames.
                yawPitchRoll.X = HS_angle;
                yawPitchRoll.Z = VS_angle;
                yawPitchRoll.Y = 0;
                Vector3 wind = level.Wind;

                //Calculates the velocity of the chest. A combination of collision and wind power
                float speed = velocity.Length();
                // The speed above is taken from the velocity before this update changes it.
                float WindSpeedConst = 0.75f;
                // collision carries a push with world X in X and world Z in Y. It is clamped to
                // ±max_acceleration for each axis, so a push of (0.0005, -0.00002) becomes
                // (0.0001, -0.00002).
                if(collision != Vector2.Zero)
                {
                    if(Math.Abs(collision.X)>max_acceleration)
                        collision.X = (float)Math.Sign(this.collision.X)*max_acceleration;
                    if(Math.Abs(collision.Y)>max_acceleration)
                        collision.Y = (float)Math.Sign(this.collision.Y)*max_acceleration;
                    // During a push the wind adds only in proportion to the current speed, so a
                    // chest at rest moves by the push alone.
                    velocity.X = collision.X + 0.3f * wind.X * speed;
                    velocity.Z = collision.Y + 0.3f * wind.Z * speed;
                    // The push is cleared after use, so it acts for a single update unless it is
                    // set again.
                    collision = Vector2.Zero;
                }
                else
                {
                    {
                        // The chest only spins when it is not being pushed.
                        HS_angle += HS_rotation * dtim;
                        // Blends toward the wind each call: v = 0.75v + 0.125 wind, which settles
                        // at half the wind. With wind.X = 0.002 from rest, velocity.X goes
                        // 0.00025, 0.0004375, and on toward 0.001. The blend runs once per call,
                        // not per millisecond.
                        velocity.X = WindSpeedConst * velocity.X + (1 - WindSpeedConst) * wind.X / 1.5f * WindSpeedConst;
                        velocity.Z = WindSpeedConst * velocity.Z + (1 - WindSpeedConst) * wind.Z / 1.5f * WindSpeedConst;
                    }
                }
                // Height comes only from the wave formula below, never from velocity.
                velocity.Y = 0;
                position.X += velocity.X * dtim;
                position.Z += velocity.Z * dtim; //Speed at X and y-axis

                //Updates the waves per time frame. The water rolls to the left
                double current_time = t.TotalGameTime.TotalMilliseconds;
                // Rolls the chest with the wave. Its phase runs at 1 / 1.25 the speed of the
                // bobbing below and shifts with position.X, so chests at different X roll out of
                // step.
                yawPitchRoll.Z += level.Wave_height * (float)Math.Sin(level.Wave_frequency * (current_time / (2 * Math.PI * 1.25f) - level.Wave_length * position.X));
                // Floats 0.05 above the wave line, lowered by Yoffset while sinking, and bobs at
                // 0.7 of the level's wave height.
                position.Y = 0.05f + Yoffset + level.Wave_height * 0.7f * (float)Math.Sin(level.Wave_frequency * (current_time / (2 * Math.PI) - level.Wave_length * position.X)); //y-axis
            }
        }
    }
}
