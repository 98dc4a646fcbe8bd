/*
 * Builds a random sea level of islands, treasure, shark and ship spawn points, and draws the
 * placed islands. The constructor loads fifteen island templates keyed by letter into
 * LoadedIslands and sets the shared Level.IslandEffect. CreateLevel then fills Level.Islands, the
 * spawn lists and SeaIslands, which Draw and the rest of the game read. Placement uses rejection
 * sampling: a random point is tested with Isblocked against the Blocked spheres, and each accepted
 * item adds its own spheres so later items keep clear. Temporary blockers (ocean zones,
 * separators) are removed between phases, so they only constrain the phases run while they are
 * present.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ZennoNor
  {
    public class LevelGenerator : LevelMoving
    {
        /// <summary>
        /// Templates keyed "A" to "P" without "K"; a SortedList keeps keys in order, so Keys[j] and
        /// Values[j] in CreateLevel always refer to the same template.
        /// </summary>
        SortedList<string, GameCollisionObject> LoadedIslands;
        Random R;

        public LevelGenerator(ContentManager Content, GraphicsDeviceManager Graphics, float wind_angle, float wind_strength,Random r)
        {
            graphics = Graphics;
            R = r;
            Wave_height = 0.025f;
            Wave_frequency = 0.007f;
            Wave_length = 0.10f;

            WindStrengthMaximum = wind_strength;
            WindAngle = TargetWindAngle = wind_angle;
            WindIndicator = new GameCollisionObject(Content.Load<Model>(@"Models\WindArrow"), new Vector3(0, 3.5f, 0), new Vector3((float)Math.PI + wind_angle, 0f, 0f), 1f);

            LoadedIslands = new SortedList<string, GameCollisionObject>();

            // The effect is stored statically on Level and swapped into every template model; Draw
            // depends on its technique and parameter names.
            Level.IslandEffect = Content.Load<Effect>("PhongColorTexture");
            
            Model model = Content.Load<Model>(@"Models\IslandLevel1_A");
            Material.ChangeEffectUsedByModel(model, Level.IslandEffect);
            Model CollisionModel = Content.Load<Model>("Models\\IslandA_collision");
            // Only the template's model, collision model and collision sphere are read later;
            // CreateLevel uses the sphere's radius and center to size and offset each placed
            // island.
            GameCollisionObject Island = new GameCollisionObject(model, CollisionModel, Vector3.Zero, Vector3.Zero, 1f);
            LoadedIslands.Add("A", Island);

            model = Content.Load<Model>(@"Models\IslandLevel1_B");
            Material.ChangeEffectUsedByModel(model, Level.IslandEffect);
            CollisionModel = Content.Load<Model>("Models\\IslandB_collision");
            Island = new GameCollisionObject(model, CollisionModel, Vector3.Zero, Vector3.Zero, 0.5f);
            LoadedIslands.Add("B", Island);

            model = Content.Load<Model>(@"Models\IslandLevel1_C");
            Material.ChangeEffectUsedByModel(model, Level.IslandEffect);
            CollisionModel = Content.Load<Model>("Models\\IslandC_collision");
            Island = new GameCollisionObject(model, CollisionModel, Vector3.Zero, Vector3.Zero, 0.1f);
            LoadedIslands.Add("C", Island);

            model = Content.Load<Model>(@"Models\IslandLevel1_D");
            Material.ChangeEffectUsedByModel(model, Level.IslandEffect);
            CollisionModel = Content.Load<Model>("Models\\IslandD_collision");
            Island = new GameCollisionObject(model, CollisionModel, Vector3.Zero, Vector3.Zero, 0.1f);
            LoadedIslands.Add("D", Island);

            model = Content.Load<Model>(@"Models\IslandLevel1_E");
            Material.ChangeEffectUsedByModel(model, Level.IslandEffect);
            CollisionModel = Content.Load<Model>("Models\\IslandE_collision");
            Island = new GameCollisionObject(model, CollisionModel, Vector3.Zero, Vector3.Zero, 0.1f);
            LoadedIslands.Add("E", Island);

            model = Content.Load<Model>(@"Models\IslandLevel1_F");
            Material.ChangeEffectUsedByModel(model, Level.IslandEffect);
            CollisionModel = Content.Load<Model>("Models\\IslandF_collision");
            Island = new GameCollisionObject(model, CollisionModel, Vector3.Zero, Vector3.Zero, 0.1f);
            LoadedIslands.Add("F", Island);

            model = Content.Load<Model>(@"Models\G_Island");
            Material.ChangeEffectUsedByModel(model, Level.IslandEffect);
            CollisionModel = Content.Load<Model>("Models\\G_collision");
            Island = new GameCollisionObject(model, CollisionModel, Vector3.Zero, Vector3.Zero, 0.1f);
            LoadedIslands.Add("G", Island);

            model = Content.Load<Model>(@"Models\H_Island");
            Material.ChangeEffectUsedByModel(model, Level.IslandEffect);
            CollisionModel = Content.Load<Model>("Models\\H_collision");
            Island = new GameCollisionObject(model, CollisionModel, Vector3.Zero, Vector3.Zero, 0.1f);
            LoadedIslands.Add("H", Island);

            model = Content.Load<Model>(@"Models\I_Island");
            Material.ChangeEffectUsedByModel(model, Level.IslandEffect);
            CollisionModel = Content.Load<Model>("Models\\I_collision");
            Island = new GameCollisionObject(model, CollisionModel, Vector3.Zero, Vector3.Zero, 0.1f);
            LoadedIslands.Add("I", Island);

            model = Content.Load<Model>(@"Models\J_Island");
            Material.ChangeEffectUsedByModel(model, Level.IslandEffect);
            CollisionModel = Content.Load<Model>("Models\\J_collision");
            Island = new GameCollisionObject(model, CollisionModel, Vector3.Zero, Vector3.Zero, 0.1f);
            LoadedIslands.Add("J", Island);

            model = Content.Load<Model>(@"Models\L_Island");
            Material.ChangeEffectUsedByModel(model, Level.IslandEffect);
            CollisionModel = Content.Load<Model>("Models\\L_collision");
            Island = new GameCollisionObject(model, CollisionModel, Vector3.Zero, Vector3.Zero, 0.1f);
            LoadedIslands.Add("L", Island);

            model = Content.Load<Model>(@"Models\M_Island");
            Material.ChangeEffectUsedByModel(model, Level.IslandEffect);
            CollisionModel = Content.Load<Model>("Models\\M_collision");
            Island = new GameCollisionObject(model, CollisionModel, Vector3.Zero, Vector3.Zero, 0.1f);
            LoadedIslands.Add("M", Island);

            model = Content.Load<Model>(@"Models\N_Island");
            Material.ChangeEffectUsedByModel(model, Level.IslandEffect);
            CollisionModel = Content.Load<Model>("Models\\N_collision");
            Island = new GameCollisionObject(model, CollisionModel, Vector3.Zero, Vector3.Zero, 0.1f);
            LoadedIslands.Add("N", Island);

            model = Content.Load<Model>(@"Models\O_Island");
            Material.ChangeEffectUsedByModel(model, Level.IslandEffect);
            CollisionModel = Content.Load<Model>("Models\\O_collision");
            Island = new GameCollisionObject(model, CollisionModel, Vector3.Zero, Vector3.Zero, 0.1f);
            LoadedIslands.Add("O", Island);

            model = Content.Load<Model>(@"Models\P_Island");
            Material.ChangeEffectUsedByModel(model, Level.IslandEffect);
            CollisionModel = Content.Load<Model>("Models\\P_collision");
            Island = new GameCollisionObject(model, CollisionModel, Vector3.Zero, Vector3.Zero, 0.1f);
            LoadedIslands.Add("P", Island);

            Collision_damage = 5f;

            // Default spawn points; CreateLevel replaces all three lists with generated ones.
            ShipSpawnPoints = new List<Vector2>();
            ShipSpawnPoints.Add(new Vector2(-2.5f, 3.5f));
            ShipSpawnPoints.Add(new Vector2(-2.5f, -3.5f));
            ShipSpawnPoints.Add(new Vector2(2.5f, 3.5f));
            ShipSpawnPoints.Add(new Vector2(2.5f, -3.5f));

            TreasureSpawnPoints = new List<Vector2>();
            TreasureSpawnPoints.Add(new Vector2(2.0f, 0f));
            TreasureSpawnPoints.Add(new Vector2(0f, 2.0f));
            TreasureSpawnPoints.Add(new Vector2(-2.0f, 1.0f));
            TreasureSpawnPoints.Add(new Vector2(0f, -2.0f));

            SharkSpawnPoints = new List<Vector2>();
            SharkSpawnPoints.Add(new Vector2(2.0f, 0f));
            SharkSpawnPoints.Add(new Vector2(0f, 2.0f));
            SharkSpawnPoints.Add(new Vector2(-2.0f, 1.0f));
            SharkSpawnPoints.Add(new Vector2(0f, -2.0f));
            
            // Uses the same 300 that CreateLevel passes when it builds SeaIslands.
            LandGrid.LoadContent(300);

        }

        /// <summary>
        /// Named spheres that block placement; the key prefixes (Ocean, Island, Seperator,
        /// Treasure, Shark) let each phase drop a whole group with StartsWith.
        /// </summary>
        private SortedList<string, BoundingSphere> Blocked;

        /// <summary>
        /// True if the test sphere touches, overlaps or encloses any blocker. Spheres are Disjoint
        /// only when their centers are farther apart than the sum of the radii, e.g. radii 0.5 and
        /// 4 need more than 4.5 units; an empty Blocked gives false.
        /// </summary>
        private bool Isblocked(BoundingSphere TestSphere)
        {
            bool isBlocked = false;
            foreach (BoundingSphere BS in Blocked.Values)
            {
                if (TestSphere.Contains(BS) != ContainmentType.Disjoint) { isBlocked = true; }
            }
            return isBlocked;
        }
        
        /// <summary>
        /// SizeX and SizeZ are half-extents; the playable box spans -SizeX to SizeX and -SizeZ to
        /// SizeZ.
        /// </summary>
        public void CreateLevel(int SizeX, int SizeZ)
        {
           
            // Random items are sampled within SizeX - 2 and SizeZ - 2 of the origin, so they sit
            // at least two units inside Boundary.
            int boundaryoffset = 2;
            this.MaxBotCount = 8;

            Boundary = new BoundingBox(new Vector3(-SizeX, -1, -SizeZ), new Vector3(SizeX, 1, SizeZ));
            // The weapons box reaches 10 units beyond the play box on every side.
            WeaponsBoundary = new BoundingBox(new Vector3(-(10 + SizeX), -1, -(SizeZ + 10)), new Vector3((SizeX + 10), 1, (SizeZ + 10)));

            int mapSizeX = SizeX - boundaryoffset;
            int mapSizeZ = SizeZ - boundaryoffset;

            Level.Islands = new SortedList<string, GameCollisionObject>();
            // All spawn lists are rebuilt here. Sharks rarely fit between the treasure separators
            // below, so a map may have no shark points.
            ShipSpawnPoints = new List<Vector2>();
            TreasureSpawnPoints = new List<Vector2>();
            SharkSpawnPoints = new List<Vector2>();

            Blocked = new SortedList<string, BoundingSphere>();


            int OceanCount = 2;
            float OceanRadius = 4f;
            for (int i = 0; i < OceanCount; i++)
            {
                int Factor = 100;
                // Example mapSizeX 10: Next(-1000, 1000) yields -1000 to 999, so X runs from
                // -10.00 to 9.99 in steps of 0.01; the upper end is excluded.
                float PositionX = (float)R.Next(-mapSizeX * Factor, mapSizeX * Factor) / Factor;
                float PositionZ = (float)R.Next(-mapSizeZ * Factor, mapSizeZ * Factor) / Factor;
                // Two radius-4 zones of open water that islands must avoid; they are removed
                // before treasure is placed.
                Blocked.Add(string.Format("Ocean" + i), new BoundingSphere(new Vector3(PositionX, 0f, PositionZ), OceanRadius));
            }

            int IslandCount = 8;
            float IslandRadius = 0.5f;
            int maxRetries = 20;

            List<int> usedIslandTypes = new List<int>();
            for (int i = 0; i < IslandCount; i++)
            {
                int j = 0;
                bool unusedTemplate = false;
                // Draws template indices until one not yet used appears; with fifteen templates
                // and at most seven already taken, an unused index exists on every pass, so each
                // island gets a distinct template. The index is recorded even if placement then
                // fails.
                while (!unusedTemplate && usedIslandTypes.Count < IslandCount)
                {
                    j = R.Next(0, LoadedIslands.Count);
                    unusedTemplate = !usedIslandTypes.Contains(j);
                }
                usedIslandTypes.Add(j);
                Vector3 Orient = new Vector3((float)R.Next(-180, 180) / 360f, 0, 0);

                int retries = 0;
                bool isBlocked = false;

                do
                {
                    retries += 1;
                    int Factor = 100;
                    float PositionX = (float)R.Next(-mapSizeX * Factor, mapSizeX * Factor) / Factor;
                    float PositionZ = (float)R.Next(-mapSizeZ * Factor, mapSizeZ * Factor) / Factor;
                    float PositionY = 0f;
                    // The blocker radius is the template's collision radius plus a 0.5 margin,
                    // keeping islands apart from each other and from the ocean zones.
                    BoundingSphere BS = new BoundingSphere(new Vector3(PositionX, PositionY, PositionZ), LoadedIslands.Values[j].CollisionSphere.Radius + IslandRadius);
                    isBlocked = Isblocked(BS);
                    
                    // are there no collisions => add to level
                    if (!isBlocked)
                    {
                        Blocked.Add(string.Format("Island" + i), BS);

                        Model model = LoadedIslands.Values[j].model;
                        Model CollisionModel = LoadedIslands.Values[j].Collisionmodel;
                        // Subtracting the template's sphere center places the collision sphere,
                        // not the model origin, on the sampled point.
                        Vector3 islandPosition = new Vector3(PositionX - LoadedIslands.Values[j].CollisionSphere.Center.X, PositionY, PositionZ - LoadedIslands.Values[j].CollisionSphere.Center.Z);
                        GameCollisionObject Island = new GameCollisionObject(model, CollisionModel, islandPosition, Vector3.Zero, 1f);
                        // Key is template letter plus pass index, e.g. template "C" on pass 3
                        // gives "C3", unique because each pass adds at most one island.
                        Level.Islands.Add(string.Format(LoadedIslands.Keys[j] + i), Island);
                    }
                } while (isBlocked && retries < maxRetries);
                
            }

            SortedList<string, BoundingSphere> keptBlockers = new SortedList<string, BoundingSphere>(); 
            // Copies every blocker except the ocean zones, so treasure and sharks may be placed in
            // those zones.
            for (int i = 0; i < Blocked.Count; i++)
            {
                if (!Blocked.Keys[i].StartsWith("Ocean"))
                    keptBlockers.Add(Blocked.Keys[i], Blocked.Values[i]);
            }
            Blocked = keptBlockers;


            int TreasureCount = 10;
            float TreasureRadius = 0.5f;
            float SeperatorRadius = 4f;
            
            for (int i = 0; i < TreasureCount; i++)
            {
                int retries = 0;
                bool isBlocked = false;

                do
                {
                    retries += 1;
                    int Factor = 100;
                    float PositionX = (float)R.Next(-mapSizeX * Factor, mapSizeX * Factor) / Factor;
                    float PositionZ = (float)R.Next(-mapSizeZ * Factor, mapSizeZ * Factor) / Factor;
                    float PositionY = 0f;
                    BoundingSphere BS = new BoundingSphere(new Vector3(PositionX, PositionY, PositionZ), TreasureRadius);
                    isBlocked = Isblocked(BS);
                    
                    // are there no collisions => add to level
                    if (!isBlocked)
                    {
                        // A radius-4 separator around each accepted treasure keeps later treasure
                        // and sharks away: a new 0.5 treasure needs its center more than 4.5 units
                        // from this one.
                        BoundingSphere BSS = new BoundingSphere(new Vector3(PositionX, PositionY, PositionZ), SeperatorRadius);
                        Blocked.Add(string.Format("Seperator" + i), BSS);
                        Blocked.Add(string.Format("Treasure" + i), BS);
                        // The treasure sphere itself stays in Blocked after separators are
                        // dropped, so ship spawn points avoid it.
                        TreasureSpawnPoints.Add(new Vector2(PositionX, PositionZ));
                    }
                } while (isBlocked && retries < maxRetries);
                
            }

            int SharkCount = 5;
            // Shark radius is 0.75.
            float SharkRadius = 1.5f * TreasureRadius;
            
            for (int i = 0; i < SharkCount; i++)
            {
                int Retries = 0;
                bool isBlocked = false;
                do
                {
                    Retries += 1;
                    int Factor = 100;
                    float PositionX = (float)R.Next(-mapSizeX * Factor, mapSizeX * Factor) / Factor;
                    float PositionZ = (float)R.Next(-mapSizeZ * Factor, mapSizeZ * Factor) / Factor;
                    
                    BoundingSphere BS = new BoundingSphere(new Vector3(PositionX, 0f, PositionZ), SharkRadius);

                    isBlocked = Isblocked(BS);
                    if (!isBlocked)
                    {
                        BoundingSphere BS2 = new BoundingSphere(new Vector3(PositionX, 0f, PositionZ), SeperatorRadius*1.5f);
                        // The key is built by left-to-right string concatenation, e.g. i = 2 gives
                        // "Seperator2" + "10" = "Seperator210", which differs from the treasure
                        // keys "Seperator0" to "Seperator9", so SortedList.Add never meets a
                        // duplicate.
                        Blocked.Add(string.Format("Seperator" + i + TreasureCount), BS2);
                        Blocked.Add(string.Format("Shark" + i), BS);
                        SharkSpawnPoints.Add(new Vector2(PositionX, PositionZ));
                    }
                }
                while (isBlocked && Retries < maxRetries);
            }
            
            // Drops all separators; island, treasure and shark spheres remain to filter the ship
            // grid.
            keptBlockers = new SortedList<string, BoundingSphere>();
            for (int i = 0; i < Blocked.Count; i++)
            {
                if (!Blocked.Keys[i].StartsWith( "Seperator"))
                    keptBlockers.Add(Blocked.Keys[i], Blocked.Values[i]);
            }
            Blocked = keptBlockers;


            int spawnGridSize = 20;
            float ShipRadius = 0.5f;
            float shipSeparatorRadius = 1.5f;

            // Example SizeX 12: spacing 1.2, so cell centers run from -11.4 at i = 1 to 11.4 at i
            // = 20, covering the full Boundary rather than the inset sampling area.
            float ShipSpacingX = 2f * SizeX / spawnGridSize;
            float ShipSpacingZ = 2f * SizeZ / spawnGridSize;

            int ShipSpawnCount = 0;

            for (int i = 1; i <= spawnGridSize; i++)
            {
                for (int j = 1; j <= spawnGridSize; j++)
                {
                    bool isBlocked = false;

                    float PositionX = i * ShipSpacingX - SizeX - 0.5f * ShipSpacingX;
                    float PositionZ = j * ShipSpacingZ - SizeZ - 0.5f * ShipSpacingZ;
                    BoundingSphere BS = new BoundingSphere(new Vector3(PositionX, 0f, PositionZ), ShipRadius);

                    // Accepted points are not added to Blocked, so neighbouring spawn points can
                    // be one cell apart; at most 400 points result.
                    isBlocked = Isblocked(BS);
                    // are there no collisions => add to level
                    if (!isBlocked)
                    {
                        BoundingSphere BS2 = new BoundingSphere(new Vector3(PositionX, 0f, PositionZ), shipSeparatorRadius);
                         ShipSpawnCount += 1;
                        ShipSpawnPoints.Add(new Vector2(PositionX, PositionZ));
                    }
                }
            }
            // Ensure a world size 
            int maxSize = Math.Max(SizeX, SizeZ);
            // The grid is built from the islands placed above, so CreateLevel must finish
            // placement first.
            SeaIslands = new LandGrid(300, maxSize, Level.Islands);
            // Forces a collection after generation, once the temporary lists and spheres are no
            // longer referenced.
            GC.Collect();
        }

        /// <summary>
        /// The reflection pass reuses the normal island draw with whatever camera values it
        /// receives.
        /// </summary>
        public override void DrawReflection(Vector3 cameraPosition, Vector3 cameraDirection, float aspectRatio)
        { Draw(cameraPosition, cameraDirection, aspectRatio); }
        public override void Draw(Vector3 cameraPosition, Vector3 cameraDirection, float aspectRatio)
        {
            // The second argument is used as the point the camera looks at.
            Matrix View = Matrix.CreateLookAt(cameraPosition, cameraDirection, Vector3.UnitY);
            Matrix Projection = Matrix.CreatePerspectiveFieldOfView(ZennoNor.FieldOfView, aspectRatio, 1, 10000);

            for (int i = 0; i < Level.Islands.Values.Count; i++)
            {
                GameCollisionObject GCO = Level.Islands.Values[i];
                Model model = GCO.model;

                Matrix[] transforms = GCO.transforms;
                foreach (ModelMesh mesh in model.Meshes)
                {
                    // Applies scale, then rotation, then translation; WorldStatic is the same
                    // chain without the translation.
                    Matrix World = transforms[mesh.ParentBone.Index] * Matrix.CreateScale(GCO.scale) * Matrix.CreateFromYawPitchRoll(GCO.yawPitchRoll.X, GCO.yawPitchRoll.Y, GCO.yawPitchRoll.Z) * Matrix.CreateTranslation(GCO.position);
                    Matrix WorldStatic = transforms[mesh.ParentBone.Index] * Matrix.CreateScale(GCO.scale) * Matrix.CreateFromYawPitchRoll(GCO.yawPitchRoll.X, GCO.yawPitchRoll.Y, GCO.yawPitchRoll.Z);
                    foreach (Effect effect in mesh.Effects)
                    {
                        // The technique and every parameter named here must exist in the effect
                        // swapped in by the constructor; Parameters returns null for an unknown
                        // name, and SetValue then throws.
                        effect.CurrentTechnique = effect.Techniques["PerPixelDiffuseAndPhong"];
                        effect.Parameters["World"].SetValue(World);
                        effect.Parameters["WorldStatic"].SetValue(WorldStatic);
                        effect.Parameters["WorldCameraViewProjection"].SetValue(World * View * Projection);
                        effect.Parameters["CameraPosition"].SetValue(cameraPosition);
                        // Light direction and colours are fixed and reset on every effect each
                        // frame.
                        Vector3 directionToLight = new Vector3(0.1f, 0.5f, 0.5f);

                        effect.Parameters["directionToLight"].SetValue(directionToLight);
                        effect.Parameters["ambientLightColor"].SetValue(new Vector4(0.35f, 0.35f, 0.4f, 1.0f));
                        effect.Parameters["diffuseLightColor"].SetValue(new Vector4(0.65f, 0.65f, 0.6f, 1.0f));
                        effect.Parameters["specularLightColor"].SetValue(new Vector4(0.05f, 0.01f, 0.01f, 1.0f));
                        effect.Parameters["specularPower"].SetValue(1.0f);
                        effect.Parameters["specularIntensity"].SetValue(0.9f);
                    }

                    mesh.Draw();

                }
            }
        }
    }


}
