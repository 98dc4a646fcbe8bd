/*
 * Describes the play area, which holds islands, spawn points, two rectangular limits, wave
 * settings and a wind that drifts at random. The loading constructor puts four islands into a
 * static sorted list and builds a LandGrid over them. DetectCollision asks that grid for the
 * nearest island and turns the overlap into a push-back vector. DetectBoundary returns a push for
 * objects that have moved past the play-area edge. Update moves the wind by chance on each call,
 * so call it once per frame. Islands is static, so every new Level replaces the list that other
 * code reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace ZennoNor
{
    public class Level
    {
        /// <summary>
        /// Play area from -5 to 3 in X and -5.5 to 5.5 in Z; DetectBoundary ignores its Y range.
        /// </summary>
        public BoundingBox Boundary;
        /// <summary>
        /// Wider box used for weapons; DetectWeaponsBoundary checks only its X and Z.
        /// </summary>
        public BoundingBox WeaponsBoundary;
        public GraphicsDeviceManager graphics;
        public List<Vector2> TreasureSpawnPoints;
        public List<Vector2> ShipSpawnPoints;
        public List<Vector2> SharkSpawnPoints;

        public float Collision_damage;

        public float WindStrengthMaximum;
        /// <summary>
        /// Ramps between 0 and WindStrengthMaximum in Update.
        /// </summary>
        public float WindStrength;
        public float WindAngle;
        /// <summary>
        /// WindAngle turns toward this value in Update; both stay in the range 0 to 2 pi.
        /// </summary>
        public float TargetWindAngle;

        // detect collision
        public LandGrid SeaIslands;
        public SpawnGrid SeaSpawnpoints;
        public static SortedList<string, GameCollisionObject> Islands;
        public GameCollisionObject WindIndicator;

        public float Wave_height;
        public float Wave_frequency;
        public float Wave_length;
        public static Effect IslandEffect;

        /// <summary>
        /// Reused for every test; DoCollision fills its result fields, which are read straight
        /// after the call.
        /// </summary>
        private Collision Detect;

        // Wind
        public Vector3 Wind { get { 
            Matrix rotation_matrix = Matrix.CreateFromYawPitchRoll(WindAngle, 0.0f, 0.0f);
            Vector3 wind_vector = new Vector3(0.0f, 0.0f, -WindStrength);
            return Vector3.Transform(wind_vector, rotation_matrix);
        } }

        /// <summary>
        /// Unit vector along +Z, turned the same way, so Wind always equals this vector times
        /// -WindStrength.
        /// </summary>
        public Vector3 WindDirection { get { 
            Matrix rotation_matrix = Matrix.CreateFromYawPitchRoll(WindAngle, 0.0f, 0.0f);
            Vector3 wind_vector = new Vector3(0f, 0f, 1f);
            return Vector3.Transform(wind_vector, rotation_matrix);
        } }

        public int MaxBotCount = 4;

        /// <summary>
        /// Sets only the boundaries, the island list and the detector; SeaIslands, the wind
        /// indicator and the spawn lists stay null, so DetectCollision needs the loading
        /// constructor.
        /// </summary>
        public Level()
        {
            Islands = new SortedList<string, GameCollisionObject>();
            Detect = new Collision();
            Boundary = new BoundingBox(new Vector3(-5, -1.0f, -5.5f), new Vector3(3, 1.0f, 5.5f));
            WeaponsBoundary = new BoundingBox(new Vector3(-15, -1.0f, -15.5f), new Vector3(13, 1.0f, 15.5f));
            Collision_damage= 0.0f;
        }

        /// <summary>
        /// Wind strength starts at 0 and grows in Update, and the target angle starts equal to the
        /// current one, so the wind begins without turning.
        /// </summary>
        public Level(ContentManager Content, GraphicsDeviceManager Graphics, float wind_angle, float wind_strength)
        {
            Islands = new SortedList<string, GameCollisionObject>();
            Detect = new Collision();
            graphics = Graphics;
            WindStrength = 0;
            WindStrengthMaximum = wind_strength;
            WindAngle = TargetWindAngle = wind_angle;
            // The indicator floats at height 3.5; Update later overwrites its yaw with
            // TargetWindAngle alone.
            WindIndicator = new GameCollisionObject(Content.Load<Model>(@"Models\WindArrow"), new Vector3(0, 3.5f, 0), new Vector3(MathHelper.Pi+wind_angle, 0.0f, 0.0f), 1.0f);
            Wave_height = 0.025f; // to be multiplied with a factor
            Wave_frequency = 0.007f;
            Wave_length = 0.1f;
            Boundary = new BoundingBox(new Vector3(-5, -1.0f, -5.5f), new Vector3(3, 1.0f, 5.5f));
            WeaponsBoundary = new BoundingBox(new Vector3(-15, -1.0f, -15.5f), new Vector3(13, 1.0f, 15.5f));


            Model IslandModel = Content.Load<Model>(@"Models\Island0_small");
            Model IslandModelLarge = Content.Load<Model>(@"Models\Island0_large");
            Model IslandCollisionModel = Content.Load<Model>(@"Models\Island0_small_collision");
            Model IslandCollisionModelLarge = Content.Load<Model>(@"Models\Island_large_0_collision");
            

            // SortedList orders by key, so Values come back in key order, not the order of adding;
            // a repeated key would make Add throw.
            GameCollisionObject island = new GameCollisionObject(IslandModelLarge, IslandCollisionModelLarge, new Vector3(0, 0, 0), new Vector3(0, 0, 0), 0.4f);
            Islands.Add("Treasure Island", island);

            island = new GameCollisionObject(IslandModel, IslandCollisionModel, new Vector3(-5, 0, -3), new Vector3(0, 0, 0), 0.1f);
            Islands.Add("A", island);
            island = new GameCollisionObject(IslandModel, IslandCollisionModel, new Vector3(3, 0, -3f), new Vector3(2f, 0f, 0f), 0.1f);
            Islands.Add("B", island);
            island = new GameCollisionObject(IslandModel, IslandCollisionModel, new Vector3(-3, 0, 2), new Vector3(-1, 0, 0), 0.1f);
            Islands.Add("C", island);



            Collision_damage = 0.0f;

            // The four ship spawn points sit at the corners of a square at plus or minus 2.5; the
            // treasure points sit at distance 2 on the axes.
            ShipSpawnPoints = new List<Vector2>();
            ShipSpawnPoints.Add(new Vector2(2.5f, 2.5f));
            ShipSpawnPoints.Add(new Vector2(2.5f, -2.5f));
            ShipSpawnPoints.Add(new Vector2(-2.5f, -2.5f));
            ShipSpawnPoints.Add(new Vector2(-2.5f, 2.5f));

            TreasureSpawnPoints = new List<Vector2>();
            TreasureSpawnPoints.Add(new Vector2(2, 0));
            TreasureSpawnPoints.Add(new Vector2(0, 2));
            TreasureSpawnPoints.Add(new Vector2(-2, 0));
            TreasureSpawnPoints.Add(new Vector2(0, -2));

            // The island lookup covers the boundary, which reaches 5.5 from the centre.
            LandGrid.LoadContent(300);
            // LoadContent runs first, with the same 300 that this grid is built with.
            SeaIslands = new LandGrid(300, 6, Level.Islands);
        }

        /// <summary>
        /// Returns zero when there is no nearest island or no overlap. The result's Y holds world
        /// Z. With deformation 0.5 the factor is 0.5 * 0.5 * 0.1 = 0.025, so a centre vector of
        /// (0.4, 0, -0.2) gives (-0.025, 0.0125).
        /// </summary>
        public Vector2 DetectCollision(GameCollisionObject CurrentObject)
        {
            GameCollisionObject CurrentIsland = SeaIslands.GetClosestIsland(CurrentObject.position);
            if(CurrentIsland!=null){
                Detect.DoCollision(CurrentIsland, CurrentObject);

                if(Detect.collision)
                {
                    float deformation=Detect.Deformation*Detect.Deformation*0.1f;
                    // Blends the two distance vectors; at 0 only the centre-to-centre vector
                    // shapes the push.
                    float slidefactor = 0.0f;
                    float X = -(Detect.distance_vector.X * slidefactor + (1.0f - slidefactor) * Detect.center_distance_vector.X)*2.5f;
                    float Z = -(Detect.distance_vector.Z * slidefactor + (1.0f - slidefactor) * Detect.center_distance_vector.Z)*2.5f;
                    return new Vector2(X * deformation,Z * deformation);

                }
            }

            return Vector2.Zero;
        }
        /// <summary>
        /// True when the position lies outside the box in X or Z; a point exactly on an edge counts
        /// as inside.
        /// </summary>
        public virtual bool DetectWeaponsBoundary(Vector3 position)
        {
            float TestX = position.X - WeaponsBoundary.Min.X;
            if (TestX < 0)
            {
                return true;
            }
            TestX = position.X - WeaponsBoundary.Max.X;
            if (TestX > 0)
            {
                return true;
            }
            float TestZ = position.Z - WeaponsBoundary.Min.Z;
            if (TestZ < 0)
            {
                return true;
            }
            TestZ = position.Z - WeaponsBoundary.Max.Z;
            if (TestZ > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// For each axis past the edge, the result pushes back by 0.1 times the overshoot; its Y
        /// holds world Z.
        /// </summary>
        public virtual Vector2 DetectBoundary(GameCollisionObject CurrentObject)
        {
            Vector2 NewExternalVelocity=Vector2.Zero;
            float PerspectiveCorrection = 0.07f;
            float TestX = (CurrentObject.position.X)  - Boundary.Min.X;
            if (TestX < 0)
            {
                NewExternalVelocity.X = -TestX*0.1f;
            }
            
            TestX = (CurrentObject.position.X)  - Boundary.Max.X;
            if (TestX > 0)
            {
                NewExternalVelocity.X = -TestX*0.1f;
            }
            // Z is scaled by 1 + 0.07 * X, so the Z limit narrows toward positive X. At X 2 and Z
            // 5 the test value is 5.7, which overshoots 5.5 by 0.2 and gives -0.02. At X -2 the
            // same Z scales to 4.3, which is inside.
            float TestZ = (CurrentObject.position.Z * (1.0f+ PerspectiveCorrection*CurrentObject.position.X)) - Boundary.Min.Z;
            if (TestZ < 0)
            {
                NewExternalVelocity.Y = -TestZ*0.1f;
            }
            TestZ = (CurrentObject.position.Z * (1.0f + PerspectiveCorrection * CurrentObject.position.X)) - Boundary.Max.Z;
            if (TestZ > 0)
            {
                NewExternalVelocity.Y = -TestZ*0.1f;
            }
            // When either axis pushes, the other takes the object's current velocity (Z into Y),
            // so a caller can replace the whole velocity; otherwise zero comes back.
            if (NewExternalVelocity != Vector2.Zero)
            {
                if(NewExternalVelocity.X==0){
                    NewExternalVelocity.X=CurrentObject.velocity.X;
                }
                if(NewExternalVelocity.Y==0){
                    NewExternalVelocity.Y = CurrentObject.velocity.Z;
                }
            }
            return NewExternalVelocity;
        }
        /// <summary>
        /// Base levels return the origin; subclasses may override.
        /// </summary>
        public virtual Vector3 LevelCameraPosition(List<Ship> Ships)
        {
            return Vector3.Zero;
        }
#region Wind update
        /// <summary>
        /// Of the values 0 to 999, only 999 triggers a jump: a multiple of 0.2 pi from -2 pi to 1.8
        /// pi. The values 951 to 998 add a nudge of at most about 0.063 rad. One wrap per call is
        /// enough, because no jump exceeds 2 pi.
        /// </summary>
        public void Update(GameTime t)
        {
            Random R = ZennoNor.R;
            float ms = (float)t.ElapsedGameTime.TotalMilliseconds;

            int rn = R.Next(0, 1000); // random number
            if (rn>998)
            {
                TargetWindAngle += (R.Next(0, 20)-10) / 10.0f*2.0f*MathHelper.Pi;
            }
            else if (rn > 950)
            {
                TargetWindAngle += (R.Next(0, 100) - 50) / 5000.0f * 2.0f * MathHelper.Pi;
            }
            if (TargetWindAngle > 2 * MathHelper.Pi)
            {
                TargetWindAngle = TargetWindAngle - MathHelper.TwoPi;
            }
            if (TargetWindAngle < 0.0f)
            {
                TargetWindAngle = TargetWindAngle + MathHelper.TwoPi;
            }


            if (WindAngle > 2 * MathHelper.Pi)
            {
                WindAngle = WindAngle - MathHelper.TwoPi;
            }
            if (WindAngle < 0.0f)
            {
                WindAngle = WindAngle + MathHelper.TwoPi;
            }

            // Shortest way round the circle: target 0.1 and wind 6.2 differ by 6.1 directly but by
            // about 0.18 across the wrap, so 0.18 is used.
            float windAngleDifference = (float)Math.Min(Math.Abs(TargetWindAngle - WindAngle), 2 * Math.PI - Math.Abs(TargetWindAngle - WindAngle));
            float scaling = 0.00001f;
            // Past 0.3 rad the wind first dies away and turns only once its strength reaches 0,
            // moving 0.01 rad per call the shorter way. With target 0.1 and wind 6.2 the
            // difference is -6.1; its size exceeds pi, so the angle steps up toward the wrap.
            if (windAngleDifference > 0.3f)
            {
                // 0.01 * 0.00001 per millisecond is 0.0001 per second, for both the decay and the
                // growth.
                WindStrength -= 0.01f * scaling * ms;
                if (WindStrength < 0)
                {
                    WindStrength = 0;
                }
                if (WindStrength == 0f)
                {
                    float difference = TargetWindAngle - WindAngle;

                    if (Math.Abs(difference) < Math.PI)
                    {
                        WindAngle += 0.01f*Math.Sign(difference);
                    }
                    else
                    {
                        WindAngle += -0.01f * Math.Sign(difference);
                    }
                }
            }
            else if(WindStrength<WindStrengthMaximum)
            {
                WindStrength += 0.01f*scaling*ms;
            }
            // Also pulls strength down if WindStrengthMaximum is below the current value.
            WindStrength = MathHelper.Clamp(WindStrength, 0.0f, WindStrengthMaximum);

            // The arrow shows the target angle, not the wind that is actually blowing.
            WindIndicator.yawPitchRoll = new Vector3(TargetWindAngle, 0.0f, 0.0f);
        }
        #endregion

        #region Level Draw

        /// <summary>
        /// The reflection pass draws the islands the same way as the main pass.
        /// </summary>
        public virtual void DrawReflection(Vector3 cameraPosition, Vector3 cameraDirection, float aspectRatio)
        {
            foreach (GameCollisionObject island in Islands.Values)
            {
                island.DrawLambert(cameraPosition, cameraDirection, aspectRatio);
            }
        }


        public virtual void Draw(Vector3 cameraPosition, Vector3 cameraDirection, float aspectRatio)
        {
            GameCollisionObject island;
            for (int i = 0; i < Islands.Values.Count; i++)
            {
                island = Islands.Values[i];
                island.DrawLambert(cameraPosition, cameraDirection, aspectRatio);
            }
        }
        #endregion

    }
}
