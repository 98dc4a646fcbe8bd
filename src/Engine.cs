/*
 * Runs one match of ship combat. The constructor loads models and textures and creates the object
 * pools. StartGame places the players' ships and resets per-match state, Update advances the
 * simulation once per frame, and Draw renders the world with its overlays. Update works in a fixed
 * order: collisions, firing, hits, spawning and pickups, returning dead objects to their pools,
 * updating the remaining objects, and finally the per-mode rules for respawn, the crown and the
 * mark. The static lists CannonBalls, Ships, Treasures and Seaguls hold the shared world state.
 * StartGame must run before Update or Respawn, because both read the level and the respawn scratch
 * arrays it creates.
 */
using System;
using GamePlayMode = ZennoNor.ZennoNor.GamePlayMode;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;


namespace ZennoNor
    {
    public class Engine
        {
        /// <summary>
        /// Static, so every Engine instance shares one list; the constructor and StartGame each
        /// replace it with a new empty list.
        /// </summary>
        public static List<CannonBall> CannonBalls;
        public static List<Ship> Ships;
        /// <summary>
        /// Holds sharks as well as chests, so its Count feeds the chest spawn limit and every chest
        /// pass also visits sharks.
        /// </summary>
        public static List<TreasureChest> Treasures;
        /// <summary>
        /// Unlike the other shared lists, StartGame leaves this one in place, so seagulls carry
        /// over from one match into the next.
        /// </summary>
        public static List<GameObject> Seaguls;
        /// <summary>
        /// Short-lived effects such as muzzle flashes, splashes, explosions and debris; each one is
        /// freed back to its pool once its valid flag clears.
        /// </summary>
        public List<AnimationObject> Animations;
        /// <summary>
        /// Pickup icons, wakes and rocket smoke; pruned like Animations and updated before the
        /// cannon balls each frame.
        /// </summary>
        public List<GameObject> SimpleObjects;

        /// <summary>
        /// Static mode for the current match, set by StartGame; Update and Draw branch on it for
        /// scoring, respawn and overlay rules.
        /// </summary>
        public static GamePlayMode PiratePlayMode;
        Model HealthHearthModel;
        Model HealthHearthBigModel;
        Matrix[] HealthHearthTransforms;

        Model CoinModel;
        Matrix[] CoinTransforms;

        /// <summary>
        /// Muzzle offset in ship space; firing rotates it by the ship's yaw, pitch and roll and
        /// adds it to the ship position. RightCannon mirrors it in X.
        /// </summary>
        Vector3 LeftCannon;
        /// <summary>
        /// Launch direction in ship space; the 0.65 in Y angles shots upward, and the same vector
        /// scaled by -0.0001 becomes the recoil.
        /// </summary>
        Vector3 LeftCannonDirection;

        Vector3 RightCannon;
        Vector3 RightCannonDirection;

        Model PirateCrown;
        Matrix[] PirateCrownTransforms;

        Model CrownArrow;
        Matrix[] CrownArrowTransforms;

        Texture2D PirateCrownTex;

        /// <summary>
        /// Whole-second game time of the last chest spawn; the next spawn waits until the gap
        /// exceeds three seconds per item in Treasures, plus one.
        /// </summary>
        float TreasureGenerationTime;
        /// <summary>
        /// Absolute whole-second time at which the next seagull appears; each spawn moves it 5 to
        /// 11 seconds ahead.
        /// </summary>
        float SeagulGenerationTime;
        /// <summary>
        /// Absolute whole-second time of the next shark attempt; moved 6 to 19 seconds ahead on
        /// each attempt.
        /// </summary>
        float SharkGenerationTime;
        PrintText Ptxt;
        Print3D Name;
        Numbers Score;

        // Audio
        SoundBank soundBank;

        VibrationManager VibrationSystem;

        /// <summary>
        /// Shared countdown for the mark in TheMark mode. Assigning a mark starts it at
        /// StartKrackenTime, and it drops by 7 per second of Play while a ship is marked. At 5 the
        /// mark becomes Arrived, and at 0 the Kraken attacks.
        /// </summary>
        public static float KrackenTime;
        /// <summary>
        /// Set to 100 by StartGame; at 7 units per second that gives about 13.6 seconds to Arrived
        /// and 14.3 seconds to the attack.
        /// </summary>
        public float StartKrackenTime;
        /// <summary>
        /// Chest cap per ship. Update spawns only while Treasures.Count is below 1.1 times the ship
        /// count, so with 4 ships a fifth item can still appear, because 4 &lt; 4.4.
        /// </summary>
        float MaxTreasures = 1.1f;
        /// <summary>
        /// Pending-crown flag for PirateLord. While it is true, the next chest spawn ignores both
        /// the cap and the delay and becomes the crown chest. It is set again whenever a crown
        /// chest is removed while still holding the crown.
        /// </summary>
        public bool KingsTreasure;
        /// <summary>
        /// Advanced by 0.0003 per millisecond in PirateLord, which is 0.3 radians per second.
        /// </summary>
        public float CrownAngle;
        /// <summary>
        /// Checked before every SoundSystem call in Update.
        /// </summary>
        bool PlayAudio = true;
        /// <summary>
        /// Request for a new mark in TheMark; the assignment step at the end of the play branch
        /// retries every frame until it marks a living ship.
        /// </summary>
        public bool AssignTheMark;
        /// <summary>
        /// Static count of marks still to hand out in the current round. It starts at the player
        /// count, drops as marked ships die, and refills to the ship count when it reaches 1 or
        /// less.
        /// </summary>
        public static int MarksLeft;

        /// <summary>
        /// Remaining match time, drained on each unpaused frame. At or below zero ships stop
        /// moving, regular chests stop spawning and pickups stop. Firing already stops once it
        /// falls to 1 or below.
        /// </summary>
        public float LevelTime;
        public float LevelTrialTime;
        /// <summary>
        /// Recomputed by every Draw call: true when any ship has OtherInfo set while play is true.
        /// </summary>
        public bool ShowCurrentScores;

        GameObject HealthHeart;
        public Billboard UserInfo;
        public InfoTexture PlayerInfo;
        public KingsTreasure TreasureInfo;

        public Billboard TheMarkModel;
        public Billboard SmallMarkModel;
        public Squid Kracken;

        Collision Detect;
        System.Random R;
        Level level;
        /// <summary>
        /// Indexed [shooter scoreindex, target scoreindex]. Each hit stores that ball's points and
        /// each kill stores 100, so an entry holds the latest value rather than a sum.
        /// </summary>
        public int[,] ScoreMatrix;

        /// <summary>
        /// True in PirateLord while a crown chest is waiting to be spawned; recomputed near the end
        /// of every unpaused Update.
        /// </summary>
        public bool NoTreasure;
        /// <summary>
        /// True in TheMark when no human ship remains that is valid and not Dead; false in the
        /// other modes.
        /// </summary>
        public bool WaitForTurn;

        /// <summary>
        /// Counts calls to Respawn and Respawn_old.
        /// </summary>
        int respawncount;

        /// <summary>
        /// Loads every shared model and texture, builds the overlay billboards, and gives each
        /// pooled type its own static MEM pool with the capacity shown. Update takes objects with
        /// MEM.NEW() and returns them with Free() when they are pruned. The Random passed in is
        /// used until StartGame swaps in ZennoNor.R.
        /// </summary>
        public Engine(GraphicsDevice Device, ContentManager Content, SpriteBatch spriteBatch, SoundBank Soundbank, PrintText ptxt, Random Rr, Print3D name)
            {
            Ptxt = ptxt;
            Name = name;
            soundBank = Soundbank;
            CannonBalls = new List<CannonBall>();
            Ships = new List<Ship>();
            Treasures = new List<TreasureChest>();
            Animations = new List<AnimationObject>();
            SimpleObjects = new List<GameObject>();
            Seaguls = new List<GameObject>();

            LeftCannon = new Vector3( 0.4f, 0.01f, 0.05f);
            LeftCannonDirection = new Vector3( 2.0f, 0.65f, 0.0f);

            RightCannon = new Vector3( -0.4f, 0.01f, 0.05f);
            RightCannonDirection = new Vector3( -2.0f, 0.65f, 0.0f);

            CannonBall.LoadContent(Content);
            HomingRocket.LoadContent(Content);
            BigBomb.LoadContent(Content);
            BottleOfRum.LoadContent(Content);
            RapidFire.LoadContent(Content);
            BouncingBomb.LoadContent(Content);
            Mine.LoadContent(Content);
            Torpedo.LoadContent(Content);
            AirStrike.LoadContent(Content);
            AirStrike2.LoadContent(Content);

            PickUpTreasure.LoadContent(Content);
            CloudSmoke.LoadContent(Content);

            Ship.LoadContent(Device, Content);
            WaterWake.LoadContent(Content);

            HealthHearthModel = Content.Load<Model>("Models\\Heart");
            HealthHearthBigModel = Content.Load<Model>("Models\\HeartBig");
            // Sized from the big heart's bone count; the same matrices later draw the health
            // pickup icon.
            HealthHearthTransforms = new Matrix[HealthHearthBigModel.Bones.Count];
            HealthHearthBigModel.CopyAbsoluteBoneTransformsTo(HealthHearthTransforms);

            HealthHeart = new GameObject(HealthHearthBigModel, HealthHearthTransforms, Vector3.Zero, new Vector3(0, -0.6f,0));
            UserInfo = new Billboard(Device, Content, "Textures\\NamePlate");
            PlayerInfo = new InfoTexture(Device, Content, spriteBatch, "PF24");
            TreasureInfo = new KingsTreasure(Device, Content, spriteBatch);
            TheMarkModel = new Billboard(Device, Content, "Textures\\TheMark");
            SmallMarkModel = new Billboard(Device, Content, "Textures\\SmallMark");

            CoinModel = Content.Load<Model>("Models\\Coin");
            CoinTransforms = new Matrix[CoinModel.Bones.Count];
            CoinModel.CopyAbsoluteBoneTransformsTo(CoinTransforms);

            PirateCrown = Content.Load<Model>("Models\\Crown");
            PirateCrownTransforms = new Matrix[PirateCrown.Bones.Count];
            PirateCrown.CopyAbsoluteBoneTransformsTo(PirateCrownTransforms);

            CrownArrow = Content.Load<Model>("Models\\GoldArrow");
            CrownArrowTransforms = new Matrix[CrownArrow.Bones.Count];
            CrownArrow.CopyAbsoluteBoneTransformsTo(CrownArrowTransforms);

            // All mode flags start false; StartGame sets KingsTreasure or AssignTheMark again,
            // depending on the mode.
            KingsTreasure = false;
            AssignTheMark = false;
            NoTreasure = false;
            WaitForTurn = false;

            TreasureChest.LoadContent(Content);

            VibrationSystem = new VibrationManager(Ptxt);

            Score = new Numbers(Content);

            // Starting above 10 lets every countdown bell in Draw, from the 10 mark down to 0,
            // ring once.
            secondsleft = 11;

            Detect = new Collision();

            CannonFire.MEM = new MemoryManager<CannonFire>(1000);
            BigBomb.MEM = new MemoryManager<BigBomb>(100);
            BottleOfRum.MEM = new MemoryManager<BottleOfRum>(100);
            Torpedo.MEM = new MemoryManager<Torpedo>(100);
            Mine.MEM = new MemoryManager<Mine>(200);
            HomingRocket.MEM = new MemoryManager<HomingRocket>(100);
            AirStrike.MEM = new MemoryManager<AirStrike>(100);
            AirStrike2.MEM = new MemoryManager<AirStrike2>(200);
            RapidFire.MEM = new MemoryManager<RapidFire>(150);
            BouncingBomb.MEM = new MemoryManager<BouncingBomb>(100);
            CannonBall.MEM = new MemoryManager<CannonBall>(300);
            Explotion.MEM = new MemoryManager<Explotion>(100);
            Shiphit.MEM = new MemoryManager<Shiphit>(100);
            LandhitExplotion.MEM = new MemoryManager<LandhitExplotion>(200);
			Landhit.MEM = new MemoryManager<Landhit>(100);
			Seagul.MEM = new MemoryManager<Seagul>(200);
			Splash.MEM = new MemoryManager<Splash>(400);
			WaterWake.MEM = new MemoryManager<WaterWake>(1000);
			TreasureChest.MEM = new MemoryManager<TreasureChest>(200);
			PickUpTreasure.MEM = new MemoryManager<PickUpTreasure>(100);
            CloudSmoke.MEM = new MemoryManager<CloudSmoke>(300);
            ShipDebris.MEM = new MemoryManager<ShipDebris>(100);
            Shark.MEM = new MemoryManager<Shark>(100);

            CannonFire.LoadContent(Content);
			Splash.LoadContent(Content);
			Landhit.LoadContent(Content);
            LandhitExplotion.LoadContent(Content);
            Shiphit.LoadContent(Content);
            Explotion.LoadContent(Content);
			Seagul.LoadContent(Content, Rr);
            Shark.LoadContent(Device, Content, Rr);

            ShipDebris.LoadContent(Content);

            Kracken = new Squid(Content);
         
            // Kept as the engine's Random until StartGame replaces it with ZennoNor.R.
            R = Rr;
            }

        /// <summary>
        /// Resets the per-match lists and records the level and timers. It then gives each player's
        /// ship its starting ammunition, places the ship on a random spawn point and assigns its
        /// scoreindex, and finally builds the score matrix. SimpleObjects and Seaguls are kept from
        /// the previous match.
        /// </summary>
        public void StartGame(GamePlayMode KrudtMode, List<Player> Players, Level Thelevel, int levelTime, int levelTrialTime, Vector3 centerPosition)
            {
            R = ZennoNor.R;
            CannonBalls = new List<CannonBall>();
            Ships = new List<Ship>();
            Treasures = new List<TreasureChest>();
            Animations = new List<AnimationObject>();

            level = Thelevel;
            StartKrackenTime = 100;

            // Scratch arrays for Respawn, one slot per spawn point; they are rebuilt here so their
            // length always matches the current level.
            ValidRespawn1 = new bool[level.ShipSpawnPoints.Count];
            ValidRespawn2 = new bool[level.ShipSpawnPoints.Count];

            PiratePlayMode = KrudtMode;
            // PirateLord opens with a crown pending, so the first unpaused Update spawns the crown
            // chest at once.
            if (PiratePlayMode == GamePlayMode.PirateLord)
                KingsTreasure = true;

            // TheMark starts with one mark to hand out per player and a mark request already
            // raised.
            if (PiratePlayMode == GamePlayMode.TheMark)
                {
                AssignTheMark = true;
                MarksLeft = Players.Count;
                }

            int playerIndex = 0;
            foreach (Player p in Players)
                {
                // Starting ammunition for every ship, human or AI, given before placement.
                p.myShip.weapon.Add(WeaponType.RapidFire, 10);
                p.myShip.weapon.Add(WeaponType.BigBomb, 3);
                p.myShip.weapon.Add(WeaponType.BottleOfRum, 3);
                p.myShip.weapon.Add(WeaponType.HomingRocket, 2);
                p.myShip.weapon.Add(WeaponType.RapidFire, 10);
                p.myShip.weapon.Add(WeaponType.MonkeyBomb, 2);
                p.myShip.weapon.Add(WeaponType.FloatingMine, 2);
                p.myShip.weapon.Add(WeaponType.Torpedo, 3);
                p.myShip.weapon.Add(WeaponType.AirStrike, 2);

                p.myShip.name = p.name;

                // R.Next's upper bound is exclusive, so sp is always a valid index into
                // ShipSpawnPoints.
                int sp = R.Next(0, level.ShipSpawnPoints.Count);

                Vector3 position = new Vector3(level.ShipSpawnPoints[sp].X, 0, level.ShipSpawnPoints[sp].Y);

                bool startCheck = true;
                int tryout = 0;
                // Retries random spawn points until the candidate passes both checks. In
                // fixed-zoom mode a human ship's point must lie inside the screen boundary around
                // centerPosition, and any ship's point must be at least 2.75 from the ships
                // already placed. Ships holds only earlier players at this point, because this
                // ship is added after the loop.
                while (startCheck)
                    {
                    tryout++;
                    startCheck = false;

                    if (ZennoNor.AllowZoom == 0)
                        {
                        if (!p.myShip.AI)
                            if (((LevelMoving)level).DetectScreenBoundary(position, centerPosition))
                                startCheck = true;
                        }

                    // After 199 attempts the spacing check is dropped so that crowded maps still
                    // place the ship; the screen check has no such limit.
                    if (tryout < 200) // No start collision with other ships 
                        foreach (Ship ship in Ships)
                            if (p.myShip != ship)
                                {
                                float len = (position - ship.position).Length();
                                if (len < 2.75f) // Two ships can not be closer than this value
                                    {
                                    startCheck = true;
                                    }
                                }

                    if (startCheck)
                        {
                        sp = R.Next(0, level.ShipSpawnPoints.Count);
                        position = new Vector3(level.ShipSpawnPoints[sp].X, 0, level.ShipSpawnPoints[sp].Y);
                        }
                    }

                Ships.Add(p.myShip);
                p.myShip.position = position;

                // The heading is one of 30 evenly spaced angles. R.Next(0, 30) gives 0 to 29, so
                // 15 yields 15/30 × 2π = π.
                p.myShip.Ships_heading = (R.Next(0, 30) / 30f) * 2 * (float)Math.PI;

                // scoreindex stays fixed for the match; ScoreMatrix is indexed by it because
                // Update reorders the Ships list every frame.
                p.myShip.scoreindex = playerIndex;
                playerIndex++;
                }

            // Indexed by the scoreindex values 0 to Players.Count - 1 assigned above.
            ScoreMatrix = new int[Players.Count, Players.Count];
            for (int i = 0; i < Players.Count; i++)
                for (int j = 0; j < Players.Count; j++)
                    ScoreMatrix[i, j] = 0;

            this.LevelTime = levelTime;
            this.LevelTrialTime = levelTrialTime;

            // Resets the bell countdown so the final-seconds cues ring again in the new match.
            secondsleft = 11;
            }

        /// <summary>
        /// Returns false in every case.
        /// </summary>
        public bool GameOver()
            {
            return false;
            }
        
        /// <summary>
        /// Sphere overlap test. When the centres are closer than the summed radii, it returns the
        /// unit vector from B toward A, keeping its X and Z. Otherwise it returns Vector2.Zero.
        /// Example: A at (0,0,0) and B at (1.5,0,0), both with radius 1, are 1.5 apart, which is
        /// less than 2, so the result is (-1, 0).
        /// </summary>
        Vector2 DetectCollision(Vector3 A_Position, Vector3 A_Velocity, float A_Radius, Vector3 B_Position, Vector3 B_Velocity, float B_Radius)
            {
            Vector3 distant = Vector3.Subtract(A_Position, B_Position);
            if (distant.Length() < A_Radius + B_Radius)
                {
                distant = Vector3.Multiply(distant, 1 / distant.Length());
                return new Vector2(distant.X, distant.Z);
                }
            return Vector2.Zero;
            }

        /// <summary>
        /// Advances one frame. A disconnected human controller forces the pause path. Otherwise the
        /// play branch runs, in order: ship collisions with land, boundary and each other; firing;
        /// ball hits on ships; ball hits on land; water effects; seagull, shark and chest spawns;
        /// pickups; pruning; object updates; ship physics; and the mode rules. The vibration update
        /// and the X-order sort run on every call, paused or not.
        /// </summary>
        public void Update(GameTime t, PlayStyle play, Vector3 centerPosition)
            {
            // Timestamp for the vibration events queued during this frame.
            float now = AnimationObject.GetTime(t);

            // Check input
            float milliseconds = (float)t.ElapsedGameTime.TotalMilliseconds;

            // A human ship whose controller reports disconnected forces pause for this frame,
            // overriding the play style passed in.
            bool AllControllerConnected = true;

            foreach (Ship s in Ships)
                if ((s.AI == false) && (s.ControllerConnected == false))
                    AllControllerConnected = false;

            if (AllControllerConnected == false)
                {
                play = PlayStyle.Pause;

                // Controller state is refreshed only on this path, while the game is held.
                foreach (Ship s in Ships)
                    s.UpdateController();
                }


            switch (play)
            {
                // Paused frames change no game state; only the vibration update and the sort after
                // the switch still run.
                case (PlayStyle.Pause):
                    {
                    }
                    break;

                default:
                    {
                    // TotalSeconds and TotalMilliseconds / 1000 each hold the whole frame span. A
                    // 16 ms frame therefore subtracts (0.016 + 0.016) / 1.7 ≈ 0.0188, so LevelTime
                    // falls by about 1.18 per real second.
                    LevelTime -= (float)((t.ElapsedGameTime.Minutes * 60) + t.ElapsedGameTime.TotalSeconds + t.ElapsedGameTime.TotalMilliseconds / 1000.0f) / 1.7f;

                    for (int i = 0; i < Ships.Count; i++)
                        {
                        if (Ships[i].Alive())
                            {
                            // The level returns Vector2.Zero when nothing is hit. The stored value
                            // may be overwritten later this frame by a boundary, screen or ship
                            // push.
                            Ships[i].collision = level.DetectCollision(Ships[i]);
                            // Health before any damage, so the wreck penalty below applies only on
                            // the frame health first falls to zero or below.
                            float OldHealth = Ships[i].health;

                            #region landscape_collision
                            if (Ships[i].collision != Vector2.Zero)
                                {
                                Ships[i].ShowHealth.Event();
                                // Damage applies only when the ship's XZ velocity points against
                                // the collision vector, giving a negative dot product, and not
                                // while the ship moves away from the rock.
                                if (Vector2.Dot(new Vector2(Ships[i].velocity.X, Ships[i].velocity.Z), Ships[i].collision) < 0)
                                    {
                                    // Damage is Collision_damage × (|velocity| × 1500 +
                                    // |collision| × 5000). With Collision_damage 0.01, |velocity|
                                    // 0.01 and |collision| 0.002 that is 0.01 × (15 + 10) = 0.25
                                    // health.
                                    Ships[i].health -= (level.Collision_damage * ((Ships[i].velocity.Length() * 1500) + ((Ships[i].collision.Length()) * 5000)));
                                    }

                                // Running aground to zero health costs 50 points, or 200 in
                                // TheMark; shipwrek stops the penalty from repeating.
                                if (Ships[i].health <= 0 && OldHealth > 0 && Ships[i].shipwrek == false)
                                    {
                                    if( PiratePlayMode != GamePlayMode.TheMark )
                                        Ships[i].score -= 50;
                                    else
                                        Ships[i].score -= 200;

                                    Ships[i].shipwrek = true;
                                    }
                            }

                                if (Ships[i].collision != Vector2.Zero)
                                    {
                                    if (!Ships[i].AI)
                                        VibrationSystem.AddLandscapeCollision(Ships[i].PlayerData.player, now);
                                    }

                            // The rock sound also needs health of at least zero and play exactly
                            // equal to Play.
                            if (Ships[i].collision != Vector2.Zero && Ships[i].health >= 0 && PlayAudio && play == PlayStyle.Play) {
                                SoundSystem.PlaySound("rockhit", Ships[i].position);
                                    }

                            // out of level run in to the barrier
                            if (Ships[i].collision == Vector2.Zero)
                                {
                                // The level boundary is tested only when no rock was hit, so a
                                // rock push takes priority over the barrier.
                                Ships[i].collision = level.DetectBoundary(Ships[i]);

                                if (Ships[i].collision != Vector2.Zero)
                                    {
                                    if (!Ships[i].AI)
                                        if (play == PlayStyle.Play)
                                            VibrationSystem.AddLevelCollision(Ships[i].PlayerData.player, now);
                                    }
                                }

                            // run outside the camera view circle
                            if (ZennoNor.AllowZoom == 0)
                                {
                                // In fixed-zoom mode human ships are also held inside the camera
                                // circle, again only if nothing else set a collision this frame;
                                // AI ships may leave the view.
                                if (Ships[i].AI == false)
                                    if (Ships[i].collision == Vector2.Zero)
                                        if (play != PlayStyle.Pause) Ships[i].collision = ((LevelMoving)level).DetectScreenBoundary(Ships[i], centerPosition);
                                }
                            #endregion
                            }
                        }

                    #region ship_collision

                    // Each unordered pair of living ships is tested once, because j starts at i +
                    // 1.
                    for (int i = 0; i < Ships.Count; i++)
                        if ( Ships[i].Alive() )
                            for( int j = i+1; j < Ships.Count; j++)
                                if ( Ships[j].Alive() )
                                    {
                                    Detect.DoCollision(Ships[i], Ships[j]);
                                    if(Detect.collision)
                                        {
                                        // The push strength is 10% of Detect.Deformation, negated.
                                        // Its direction is an even blend of the contact distance
                                        // vector and the centre-to-centre vector.
                                        float d = -Detect.Deformation * 0.1f;

                                        float BalanceFactor = 0.5f;

                                        float pushX = (Detect.distance_vector.X*BalanceFactor + (1-BalanceFactor)*Detect.center_distance_vector.X);

                                        float pushZ = (Detect.distance_vector.Z*BalanceFactor + (1-BalanceFactor)*Detect.center_distance_vector.Z);

                                        Vector2 NewVec = new Vector2(pushX * d, pushZ * d);

                                        // Ship i takes the push and ship j its opposite, replacing
                                        // any landscape collision set above; a ship touching
                                        // several ships keeps only the last pair's push.
                                        Ships[i].collision = NewVec;
                                        Ships[j].collision = -NewVec;

                                        if (!Ships[i].AI)
                                            VibrationSystem.AddShipCollision(Ships[i].PlayerData.player, now);

                                        if (!Ships[j].AI)
                                            VibrationSystem.AddShipCollision(Ships[j].PlayerData.player, now);
                                        }
                                    }

                    #endregion

                    #region cannon_ball_generation

                    // Shots are spawned only from ships with health above zero, and only while
                    // LevelTime is above 1.
                    for (int i = 0; i < Ships.Count; i++)
                        if (Ships[i].health > 0 && LevelTime > 1)
                            {

                            // The fire request is switched to fired at once, so the same request
                            // is not handled again next frame.
                            if (Ships[i].left_cannon == fire_status.fire)
                                {
                                Ships[i].ShotsFired++;

                                Ships[i].left_cannon = fire_status.fired;

				                // Rotating the muzzle offset and direction by the full ship
				                // orientation makes shots follow the hull's tilt.
				                Matrix WorldMatrix = Matrix.CreateFromYawPitchRoll(Ships[i].yawPitchRoll.X, Ships[i].yawPitchRoll.Y, Ships[i].yawPitchRoll.Z);

				                Vector3 tranformedLeftCannon = Vector3.Transform(LeftCannon, WorldMatrix);
				                Vector3 muzzlePosition = Ships[i].position + tranformedLeftCannon;

				                Vector3 tranformedLeftCannonDirection = Vector3.Transform(LeftCannonDirection, WorldMatrix);
				                // Ship velocity is scaled by 400 before it is added, so a ship
				                // velocity of 0.001 adds 0.4 to the launch velocity.
				                Vector3 vel = Vector3.Add(tranformedLeftCannonDirection, Vector3.Multiply(Ships[i].velocity, 400));

			                    // The recoil points opposite the launch direction and is applied
			                    // only when a ball is actually produced.
			                    Vector3 Recoil = Vector3.Multiply(tranformedLeftCannonDirection, -0.0001f);

                                // Positive Z roll adds range on this side. The roll is clamped to
                                // 0..0.5 and scaled by 1.15, so a roll of 0.3 passes 1.345, and
                                // any roll of 0.5 or more passes 1.575.
                                float rollPower = 0;
                                if (Ships[i].yawPitchRoll.Z > 0)
                                    rollPower = 1.15f * MathHelper.Clamp(Ships[i].yawPitchRoll.Z, 0, 0.5f);

                                // A null result means no ball was produced; that case plays the
                                // reload sound instead of the firing effects.
                                CannonBall ball = Ships[i].weapon.FireWeapond( muzzlePosition, vel, 1 + rollPower, Ships[i], R);

                                // Any non-basic weapon flashes the weapon display, whether or not
                                // a ball came out.
                                if (Ships[i].weapon.CurrentWeapond != WeaponType.Basic)
                                    Ships[i].ShowWeapon.Event();

                                if (ball != null)
                                    {
                                    Ships[i].velocity = Vector3.Add(Ships[i].velocity, Recoil );
                                    
                                    CannonBalls.Add(ball);

                                    // The muzzle flash comes from the CannonFire pool and is
                                    // pruned with the other animations once it is invalid.
                                    CannonFire animation = CannonFire.MEM.NEW();
                                    animation.Init(muzzlePosition, Ships[i].yawPitchRoll, t);
                                    Animations.Add(animation);

                                    if (PlayAudio)
                                        {
                                        SoundSystem.PlaySound("FireCannon", Ships[i].position);
                                        if (ball.weapond == WeaponType.AirStrike)
                                            SoundSystem.PlaySound("PlaneDive", Ships[i].position);
                                        }

                                    VibrationSystem.AddCannonFire(Ships[i].PlayerData.player, now);
                                    }
                                else
                                    {
                                    if (PlayAudio)
                                        {
                                        SoundSystem.PlaySound("Gun_Reload", Ships[i].position);
                                        }
                                    }
                                }

                            // Mirror of the left cannon, using the right-side offset and
                            // direction.
                            if (Ships[i].right_cannon == fire_status.fire)
                                {
                                Ships[i].ShotsFired++;

                                Ships[i].right_cannon = fire_status.fired;

                                Matrix WorldMatrix = Matrix.CreateFromYawPitchRoll(Ships[i].yawPitchRoll.X, Ships[i].yawPitchRoll.Y, Ships[i].yawPitchRoll.Z);

                                Vector3 tranformedRightCannon = Vector3.Transform(RightCannon, WorldMatrix);
                                Vector3 muzzlePosition = Ships[i].position + tranformedRightCannon;

                                Vector3 tranformedRightCannonDirection = Vector3.Transform(RightCannonDirection, WorldMatrix);
                                Vector3 vel = Vector3.Add(tranformedRightCannonDirection, Vector3.Multiply(Ships[i].velocity, 400));

                                Vector3 Recoil = Vector3.Multiply(tranformedRightCannonDirection, -0.0001f);

                                float rollPower = 0;
                                // Here only negative roll adds range, using its magnitude, so a
                                // roll of -0.3 also gives 1.345.
                                if (Ships[i].yawPitchRoll.Z < 0)
                                    rollPower = 1.15f * MathHelper.Clamp(-Ships[i].yawPitchRoll.Z, 0, 0.5f);

                                CannonBall ball = Ships[i].weapon.FireWeapond( muzzlePosition, vel, 1 + rollPower, Ships[i], R);

                                if (Ships[i].weapon.CurrentWeapond != WeaponType.Basic)
                                    Ships[i].ShowWeapon.Event();

                                if (ball != null)
                                    {
                                    Ships[i].velocity = Vector3.Add(Ships[i].velocity, Recoil );
                                    CannonBalls.Add(ball);

                                    // The smoke on this side is turned a further π/4 in pitch
                                    // compared with the left cannon.
                                    Vector3 smokeRotation = new Vector3(Ships[i].yawPitchRoll.X, Ships[i].yawPitchRoll.Y + ((float)Math.PI / 4f), Ships[i].yawPitchRoll.Z);

                                    CannonFire animation = CannonFire.MEM.NEW();
                                    animation.Init(muzzlePosition, smokeRotation, t);
                                    Animations.Add(animation);

                                    if (PlayAudio)
                                        {
                                        SoundSystem.PlaySound("FireCannon", Ships[i].position);
                                        if (ball.weapond == WeaponType.AirStrike)
                                            SoundSystem.PlaySound("PlaneDive", Ships[i].position);
                                        }

                                    VibrationSystem.AddCannonFire(Ships[i].PlayerData.player, now);
                                    }
                                else
                                    {
                                    if (PlayAudio)
                                        {
                                        SoundSystem.PlaySound("Gun_Reload", Ships[i].position);
                                        }
                                    }
                                }
                            }
                    
                    #endregion

                    #region sea_balls_vs_ships_collision

                    // Ships with safetime left, or with no health, cannot be hit.
                    for (int i = 0; i < Ships.Count; i++)
                        {
                        if (Ships[i].health > 0 && Ships[i].safetime <= 0)
                            {
                            foreach (CannonBall ball in CannonBalls)
                                {
                                // A ship ignores its own balls, except floating mines; airstrike
                                // markers never hit ships in this pass.
                                bool checkCollide = Ships[i] != ball.Owner || ball.weapond == WeaponType.FloatingMine;
                                // Only balls still flying are tested. A ball that hits is set dead
                                // below, so the later ships in this loop skip it.
                                if (ball.status == BallStatus.flying)
                                    if (checkCollide && ball.weapond != WeaponType.AirStrike)
                                        {
                                        Detect.DoCollision(Ships[i], ball);
                                        if (Detect.collision)
                                            {
                                            bool explode = true;

                                            // A mine that has not yet reached the water is
                                            // collected instead of exploding. The ship gains one
                                            // FloatingMine and a mine icon rises above it, and the
                                            // ball still dies at the end of the hit.
                                            if (ball.weapond == WeaponType.FloatingMine)
                                                if (((Mine)ball).hitwater == false)
                                                {
                                                explode = false;
                                                Ships[i].weapon.Add(WeaponType.FloatingMine, 1);
                                                Vector3 pickupPosition = new Vector3(Ships[i].position.X, Ships[i].position.Y + 0.5f, Ships[i].position.Z);
                                                PickUpTreasure Replenish = PickUpTreasure.MEM.NEW();
                                                Replenish.Init(Mine.MineModel, Mine.MineTransforms, pickupPosition, 1.5f, t);
                                                SimpleObjects.Add(Replenish);

                                                if (PlayAudio)
                                                    SoundSystem.PlaySound("coin", Ships[i].position);
                                                }

                                            if (explode)
                                                {
                                                // The hit push uses 20% of Detect.Deformation, twice
                                                // the ship-to-ship factor, with the same 50/50 blend
                                                // of directions.
                                                float d = -Detect.Deformation * 0.2f;

                                                float BalanceFactor = 0.5f;

                                                float pushX = (Detect.distance_vector.X*BalanceFactor + (1-BalanceFactor)*Detect.center_distance_vector.X);
                                                float pushZ = (Detect.distance_vector.Z*BalanceFactor + (1-BalanceFactor)*Detect.center_distance_vector.Z);

                                                Ships[i].collision = new Vector2(pushX * d, pushZ * d);

                                                // A hit resets the owner's LastShootHitLand, which
                                                // the land-hit stage increments.
                                                if (ball.Owner != null)
                                                    {
                                                    ball.Owner.ShotsHit++;
                                                    ball.Owner.LastShootHitLand = 0;
                                                    }

                                                // A ship for which KrackenMarked() is true takes
                                                // damage only from floating mines.
                                                if (Ships[i].KrackenMarked() == false || ball.weapond == WeaponType.FloatingMine)
                                                    Ships[i].health -= ball.damage;

                                                if (PiratePlayMode == GamePlayMode.TheMark)
                                                    {
                                                    // In TheMark, a shooter holding the mark (Marked or
                                                    // Arrived) passes it to the ship it hits and drops
                                                    // back to NONE.
                                                    bool check = ( ball.Owner.KrackenMark == KrackenState.Marked || ball.Owner.KrackenMark == KrackenState.Arrived );

                                                    if (check)
                                                        if (ball.Owner != Ships[i])
                                                            {
                                                            ball.Owner.KrackenMark = KrackenState.NONE;
                                                            Ships[i].KrackenMark = KrackenState.Marked;
                                                            if (PlayAudio)
                                                                SoundSystem.PlaySound("Explotion", Ships[i].position);
                                                            }
                                                    }

                                                // Scoring for a hit the ship survives. In OpenSea
                                                // the shooter gains ball.points for hitting another
                                                // ship and loses them for hitting itself. In the
                                                // other modes only ScoreMatrix and ShipHitUs change.
                                                if (Ships[i].health > 0)
                                                    {
                                                    if (ball.Owner != null)
                                                        {
                                                        if (PiratePlayMode == GamePlayMode.OpenSea)
                                                            ball.Owner.ShowScores.Event();

                                                        if (ball.Owner != Ships[i])
                                                            {
                                                            int scoreIndex = Ships[i].scoreindex;
                                                            int whohit = ball.Owner.scoreindex;
                                                            ScoreMatrix[whohit, scoreIndex] = ball.points;
                                                            
                                                            if (PiratePlayMode == GamePlayMode.OpenSea)
                                                                ball.Owner.score += ball.points;
                                                            
                                                            Ships[i].ShipHitUs = ball.Owner;
                                                            }
                                                        else
                                                            if (PiratePlayMode == GamePlayMode.OpenSea)
                                                                ball.Owner.score -= ball.points;
                                                        }
                                                    
                                                    Ships[i].ShowHealth.Event();

                                                    // Only BottleOfRum adds an effect: steering is
                                                    // reversed until 5000 past the current
                                                    // AnimationObject time.
                                                    switch (ball.weapond)
                                                        {
                                                        case WeaponType.AirStrike:
                                                            {

                                                            }
                                                            break;
                                                        case WeaponType.BottleOfRum:
                                                            {
                                                            Ships[i].SailEffectEndTime = AnimationObject.GetTime(t) + 5000;
                                                            Ships[i].sailing = SailStatus.stering_reversed;
                                                            }
                                                            break;
                                                        }
                                                    }

                                                // Every hit, fatal or not, spawns one explosion
                                                // sized by the ball and two Shiphit effects.
                                                Explotion explosion = Explotion.MEM.NEW();
                                                explosion.Init(ball.position, t, ball.explotionsize);
                                                Animations.Add(explosion);

                            #region cannon_hit_ship
                                                Shiphit animate = Shiphit.MEM.NEW();
                                                animate.Init(ball.position, R, t);
                                                Animations.Add(animate);

                                                animate = Shiphit.MEM.NEW();
                                                animate.Init(ball.position, R, t);
                                                Animations.Add(animate);

                                                if (PlayAudio)
                                                    SoundSystem.PlaySound("Explotion", Ships[i].position);

                                                if (!Ships[i].AI)
                                                    VibrationSystem.AddCannonHit(Ships[i].PlayerData.player, now);

                                                // On a fatal hit, Kills, Deaths and ScoreMatrix are
                                                // updated in every mode. In OpenSea, sinking another
                                                // ship is worth 100 to the shooter and sinking your
                                                // own ship costs 50.
                                                if (Ships[i].health <= 0 )
                                                    {
                                                    if (ball.Owner != null)
                                                        {
                                                        if (PiratePlayMode == GamePlayMode.OpenSea)
                                                            ball.Owner.ShowScores.Event();

                                                        if (ball.Owner != Ships[i])
                                                            {
                                                            int scoreIndex = Ships[i].scoreindex;
                                                            int whohit = ball.Owner.scoreindex;
                                                            ScoreMatrix[whohit, scoreIndex] = 100;
                                                            ball.Owner.Kills++;
                                                            Ships[i].Deaths++;

                                                            if (PiratePlayMode == GamePlayMode.OpenSea)
                                                                ball.Owner.score += 100;
                                                            
                                                            Ships[i].ShipHitUs = ball.Owner;
                                                            }
                                                        else
                                                            {
                                                            if (PiratePlayMode == GamePlayMode.OpenSea)
                                                                ball.Owner.score -= 50;
                                                            }
                                                        }

                                                    // Random sinking spin. R.Next(-20, 20) gives -20 to
                                                    // 19, so X lies in -2..1.9, Y in -10..9.5 and Z in
                                                    // about -2.86..2.71.
                                                    Ships[i].Sinking_rotation.X = R.Next(-20, 20) / 10f;
                                                    Ships[i].Sinking_rotation.Y = R.Next(-20, 20) / 2f;
                                                    Ships[i].Sinking_rotation.Z = R.Next(-20, 20) / 7f;

                                                    if (PlayAudio)
                                                        SoundSystem.PlaySound("Explotion", Ships[i].position);

                                                    if (PlayAudio)
                                                        SoundSystem.PlaySound("ShipSinking", Ships[i].position);

                                                    if (!Ships[i].AI)
                                                        VibrationSystem.AddShipSink(Ships[i].PlayerData.player, now);
                                                    }
                                                #endregion
                                                }
                                                // Any ball that touched a ship dies here, including
                                                // a mine that was collected.
                                                ball.status = BallStatus.dead;
                                            }
                                        }
                                }
                            }
                        }

                    #endregion

                    #region sea_balls_landscape_collision

                    // A live ball that hits land dies, adds one to its owner's LastShootHitLand,
                    // and spawns one land explosion, three Landhit effects and a sound.
                    foreach (CannonBall ball in CannonBalls)
                        if (ball.status != BallStatus.dead )
                            {
                            if (level.DetectCollision(ball) != Vector2.Zero)
                                {
                                if (ball.Owner != null)
                                    ball.Owner.LastShootHitLand++;

                                ball.status = BallStatus.dead;

                                LandhitExplotion animation = LandhitExplotion.MEM.NEW();
                                animation.Init(ball.position, t);
                                Animations.Add(animation);

                                Landhit animation2 = Landhit.MEM.NEW();
                                animation2.Init(ball.position, R, t);
                                Animations.Add(animation2);

                                animation2 = Landhit.MEM.NEW();
                                animation2.Init(ball.position, R, t);
                                Animations.Add(animation2);

                                animation2 = Landhit.MEM.NEW();
                                animation2.Init(ball.position, R, t);
                                Animations.Add(animation2);


                                if (PlayAudio)
                                    SoundSystem.PlaySound("Landhit", ball.position);
                                }

                            // Balls beyond the weapons boundary are killed with no effect or
                            // sound.
                            if (level.DetectWeaponsBoundary(ball.position))
                                ball.status = BallStatus.dead;
                            }
                    #endregion

                    #region sea_balls_water_conflict

                    // The count is read once, at the start. Airstrike bombs appended to
                    // CannonBalls inside this loop are therefore first visited next frame. Adding
                    // to a List while a foreach enumerates it would throw, which is why this loop
                    // uses an index.
                    for (int j = CannonBalls.Count, i = 0; i < j; ++i)
                        {
                        CannonBall ball = CannonBalls[i];

                        // A sinking ball dies with a splash at the water line (Y -0.02) and resets
                        // its owner's LastShootHitLand.
                        if (ball.status == BallStatus.sinking)
                            {
                            if (ball.Owner != null)
                                ball.Owner.LastShootHitLand = 0;

                            ball.status = BallStatus.dead;
                            Vector3 splashPosition = new Vector3(ball.position.X, -0.02f, ball.position.Z);
                            Splash splash = Splash.MEM.NEW();
                            splash.Init(splashPosition, t);
                            Animations.Add(splash);

                            if (PlayAudio)
                                SoundSystem.PlaySound("wateresplashshort", ball.position);
                            }

                        // Each time a bouncing bomb raises AddBounceAnim, it gets one small wake
                        // (size 0.5, time 350), and the flag is cleared.
                        if (ball.weapond == WeaponType.MonkeyBomb && ((BouncingBomb)ball).AddBounceAnim)
                            {
                            ((BouncingBomb)ball).AddBounceAnim = false;
                            Vector3 wakePosition = new Vector3(ball.position.X, -0.09f, ball.position.Z);
                            WaterWake wake = WaterWake.MEM.NEW();
                            wake.Init(wakePosition, t, 0.5f, 350);
                            SimpleObjects.Add(wake);
                            }

                        // The event is handled here and moved to Trigger.One, so each torpedo
                        // request yields exactly one wake.
                        if (ball.weapond == WeaponType.Torpedo && ((Torpedo)ball).AddWakeAnim == Trigger.Event)
                            {
                            ((Torpedo)ball).AddWakeAnim = Trigger.One;
                            Vector3 wakePosition = new Vector3(ball.position.X, -0.09f, ball.position.Z);
                            WaterWake wake = WaterWake.MEM.NEW();
                            wake.Init(wakePosition, t, 0.25f, 350);
                            SimpleObjects.Add(wake);
                            }

                         // When the marker strikes, it splashes, plays two sounds and releases
                         // AirStrike.StrikePower bombs around its position.
                         if (ball.weapond == WeaponType.AirStrike && ((AirStrike)ball).Strike == Trigger.Event)
                            {
                            ((AirStrike)ball).Strike = Trigger.One;
                            Vector3 splashPosition = new Vector3(ball.position.X, -0.02f, ball.position.Z);
                            Splash water = Splash.MEM.NEW();
                            water.Init(splashPosition, t);
                            Animations.Add(water);

                            if (PlayAudio)
                                {
                                SoundSystem.PlaySound("wateresplashshort", ball.position);
                                SoundSystem.PlaySound("bomb_drop", ball.position);
                                }

                            for (int k = 0; k < AirStrike.StrikePower; k++)
                                {
                                // Each bomb starts 5 units up, offset in X and Z by StrikeRange ×
                                // R.Next(-100, 100) / 200, which is -0.5 to 0.495 of StrikeRange.
                                // With StrikeRange 2, a draw of 50 gives 0.5. The fall vector gets
                                // a similar spread scaled by StrikePerturbation, with Y fixed at
                                // -1.
                                Vector3 strikePosition = new Vector3(AirStrike.StrikeRange * R.Next(-100, 100) / 200f, 5, AirStrike.StrikeRange * R.Next(-100, 100) / 200f);
                                strikePosition += ball.position;
                                Vector3 perturbation = new Vector3( AirStrike.StrikePerturbation * R.Next(-100, 100) / 200f, -1, AirStrike.StrikePerturbation * R.Next(-100, 100) / 200f);

                                AirStrike2 air = AirStrike2.MEM.NEW();

                                // The scale argument R.Next(98, 110) / 100 lies between 0.98 and
                                // 1.09, and the marker's owner is passed on to each bomb.
                                air.Init(strikePosition, perturbation, R.Next(98, 110)/100.0f, ball.Owner, R);
                                CannonBalls.Add(air);
                                }
                           }
                        }

                    #endregion

                    // Seagul generatation
                    float GlobalTime = (int)t.TotalGameTime.TotalSeconds;
                    // GlobalTime is truncated to whole seconds, so all spawn timers work in whole
                    // seconds.
                    if (GlobalTime - SeagulGenerationTime > 0)
                        {
                        // R.Next's upper bound is exclusive, so the next seagull comes 5 to 11
                        // seconds later.
                        SeagulGenerationTime = GlobalTime + R.Next(5, 12);

                        Seagul seagul = Seagul.MEM.NEW();
                        seagul.Init(t);
                        Seaguls.Add(seagul);
                        }

                    // Sharks go into Treasures, so they are collided, updated, drawn and freed
                    // along with chests. If level is null or its map has no shark points, the
                    // pooled shark from NEW() is never added to any list.
                    if (GlobalTime - SharkGenerationTime > 0)
                        {
                        // Next shark attempt 6 to 19 seconds later.
                        SharkGenerationTime = GlobalTime + R.Next(6, 20);

                        Shark shark = Shark.MEM.NEW();
                        if (level != null && level.SharkSpawnPoints.Count > 0)
                            {
                            Vector2 spawn = level.SharkSpawnPoints[R.Next(level.SharkSpawnPoints.Count)];
                            shark.Init(new Vector3(spawn.X, 0, spawn.Y), 15000, t, 4.0f);
                            Treasures.Add(shark);
                            }
                        }

                    #region treasure_generation

                    // Without a pending crown, chests spawn only while LevelTime remains and
                    // Treasures, sharks included, holds fewer than 1.1 items per ship. The spacing
                    // grows with the count: with 2 items the next spawn waits more than 2 × 3 + 1
                    // = 7 seconds.
                    if ((Treasures.Count < MaxTreasures * Ships.Count && LevelTime>0) || KingsTreasure)
                        if ((GlobalTime - TreasureGenerationTime > (Treasures.Count * 3) + 1) || KingsTreasure)
                            {
                            TreasureGenerationTime = GlobalTime;
                            // Chests spawned here pass false to Init, while chests dropped by sunk
                            // ships pass true.
                            Vector2 spawnPoint = level.TreasureSpawnPoints[R.Next(level.TreasureSpawnPoints.Count)];
                            TreasureChest tr = TreasureChest.MEM.NEW();

                            tr.Init(new Vector3(spawnPoint.X, 0.02f, spawnPoint.Y), R , false, t);

                            // A pending crown turns this chest into the crown chest and clears the
                            // flag, so each request yields one crown.
                            if (KingsTreasure && PiratePlayMode == GamePlayMode.PirateLord)
                                {
                                tr.crown = true;
                                KingsTreasure = false;
                                }

                            Treasures.Add(tr);
                            }

                    #endregion
                    #region ship_vs_treasure_interaction
                    // Scale factor from the camera zoom, used to size the coin icon.
                    float real_size = ZennoNor.Zoom / 8.5f;

                    // Pickups stop once LevelTime runs out.
                    for ( int i = 0; i < Ships.Count; i++ )
                        if (Ships[i].health > 0 && LevelTime>0)
                            {
                            foreach (TreasureChest tchest in Treasures)
                                if (tchest.valid)
                                    {
                                    tchest.ship_collision = false;

                                    Detect.DoCollision(Ships[i], tchest);
                                    if (Detect.collision)
                                        {
                                        tchest.ship_collision = true;
                                        // Touching the crown chest makes the ship PirateKing and
                                        // invalidates the chest. crown is cleared first, so the
                                        // removal step does not queue a new crown.
                                        if (PiratePlayMode == GamePlayMode.PirateLord && tchest.crown)
                                            {
                                            Ships[i].PirateKing = true;
                                            tchest.crown = false;
                                            tchest.valid = false;
                                            if (PlayAudio)
                                                SoundSystem.PlaySound("Crown", Ships[i].position);
                                            }
                                        else
                                            if (tchest.TreasureContent != null)
                                                {
                                                // An ordinary chest is consumed on first contact; a
                                                // chest with null TreasureContent stays in play.
                                                tchest.valid = false;
                                                switch (tchest.TreasureContent.ValuableContent)
                                                    {
                                                    case TreasureInsideContent.Gold:
                                                        {
                                                        // Gold adds the amount straight to score.
                                                        Ships[i].score += tchest.TreasureContent.amount;
                                                        Vector3 coinPosition = new Vector3(Ships[i].position.X, Ships[i].position.Y + 0.5f, Ships[i].position.Z);
                                                        PickUpTreasure ReplenishG = PickUpTreasure.MEM.NEW();
                                                        ReplenishG.Init(CoinModel, CoinTransforms, coinPosition, 0.6f * real_size, t);
                                                        SimpleObjects.Add(ReplenishG);

                                                        Ships[i].ShowScores.Event();

                                                        if (PlayAudio)
                                                            SoundSystem.PlaySound("coin", Ships[i].position);
                                                        }
                                                        break;

                                                    case TreasureInsideContent.Weapond:
                                                        {
                                                        // Ammo is added to the ship's stock; the weapon
                                                        // display switches to this weapon only if it was not
                                                        // already showing.
                                                        Ships[i].weapon.Add(((AmmoTreasure)tchest.TreasureContent).ammo, tchest.TreasureContent.amount);

                                                        if (Ships[i].ShowWeapon.Active() == false)
                                                            {
                                                            Ships[i].ShowWeapon.Event();
                                                            Ships[i].WeaponToShow = ((AmmoTreasure)tchest.TreasureContent).ammo;
                                                            }

                                                        Vector3 pickupPosition = new Vector3(Ships[i].position.X, Ships[i].position.Y + 0.5f, Ships[i].position.Z);
                                                        PickUpTreasure Replenish = PickUpTreasure.MEM.NEW();

                                                        // The pickup icon matches the ammo type.
                                                        switch (((AmmoTreasure)tchest.TreasureContent).ammo)
                                                            {
                                                            case (WeaponType.BigBomb):
                                                                Replenish.Init(BigBomb.BigBombModel, BigBomb.BigBombTransforms, pickupPosition, 1.5f, t);
                                                                break;
                                                            case (WeaponType.BottleOfRum):
                                                                Replenish.Init(BottleOfRum.BottleOfRumModel, BottleOfRum.BottleOfRumTransforms, pickupPosition, 1.5f, t);
                                                                break;

                                                            case (WeaponType.HomingRocket):
                                                                Replenish.Init(HomingRocket.RocketModel, HomingRocket.RocketTransforms, pickupPosition, 1.5f, t);
                                                                break;

                                                            case (WeaponType.RapidFire):
                                                                Replenish.Init(RapidFire.RapidFireModel, RapidFire.RapidFireTransforms, pickupPosition, 1.5f, t);
                                                                break;

                                                            case (WeaponType.MonkeyBomb):
                                                                Replenish.Init(BouncingBomb.BounceModel, BouncingBomb.BounceTransforms, pickupPosition, 1.5f, t);
                                                                break;

                                                            case (WeaponType.AirStrike):
                                                                Replenish.Init(AirStrike2.RocketModel, AirStrike2.RocketTransforms, pickupPosition, 1.5f, t);
                                                                break;

                                                            case (WeaponType.FloatingMine):
                                                                Replenish.Init(Mine.MineModel, Mine.MineTransforms, pickupPosition, 1.5f, t);
                                                                break;

                                                            case (WeaponType.Torpedo):
                                                                Replenish.Init(Torpedo.TorpedoModel, Torpedo.TorpedoTransforms, pickupPosition, 1.5f, t);
                                                                break;
                                                            }
                                                        if (Replenish != null)
                                                            SimpleObjects.Add(Replenish);

                                                        if (PlayAudio)
                                                            SoundSystem.PlaySound("coin", Ships[i].position);

                                                       }
                                                        break;

                                                    case TreasureInsideContent.Health:
                                                        {
                                                        // Healing is capped at max_health.
                                                        Ships[i].health += tchest.TreasureContent.amount;
                                                        if (Ships[i].health > Ships[i].max_health)
                                                            Ships[i].health = Ships[i].max_health;

                                                        Ships[i].ShowHealth.Event();

                                                        Vector3 pickupPosition = new Vector3(Ships[i].position.X, Ships[i].position.Y + 0.5f, Ships[i].position.Z);
                                                        PickUpTreasure Replenish = PickUpTreasure.MEM.NEW();
                                                        Replenish.Init(HealthHearthBigModel, HealthHearthTransforms, pickupPosition, 0.8f, t);
                                                        SimpleObjects.Add(Replenish);

                                                        if (PlayAudio)
                                                            SoundSystem.PlaySound("coin", Ships[i].position);
                                                        }
                                                        break;
                                                    }
                                                }
                                        }
                                    }
                        }

                    #endregion

                    #region update_landscape_collision

                    // Chests pushed past the level boundary are invalidated and removed later in
                    // this frame.
                    foreach (TreasureChest tchest in Treasures)
                        if (tchest.valid)
                            if (level != null)
                                {
                                tchest.collision = level.DetectCollision(tchest);

                                // out of level run in to the barrier

                                if (level.DetectBoundary(tchest) != Vector2.Zero)
                                {
                                tchest.valid = false;
                                }
                                }

                    #endregion

                    // Remove landscape collided pickups
                    for (int i= 0; i < SimpleObjects.Count; )
                        {
                        // In-place removal. i advances only when the item is kept, because
                        // RemoveAt shifts the next item into slot i. Removed items go back to
                        // their pool through Free().
                        GameObject go = SimpleObjects[i];
                        if (go.valid) i++;
                        else
                            {
                            go.Free();
                            SimpleObjects.RemoveAt(i);
                            }
                        }

                    // clean seaguls
                    for (int i = 0; i < Seaguls.Count;)
                        {
                        GameObject go = Seaguls[i];
                        if (go.valid) i++;
                        else
                            {
                            go.Free();
                            Seaguls.RemoveAt(i);
                            }
                        }

                    // check cannon balls
                    for (int i = 0; i < CannonBalls.Count;)
                        {
                        // Same in-place removal for cannon balls.
                        CannonBall ball = CannonBalls[i];
                        if (ball.status == BallStatus.dead)
                            {
                            ball.status = BallStatus.dead;
                            // The owner is cleared before the ball is freed, so a pooled ball
                            // holds no reference to a ship.
                            ball.Owner = null;
                            ball.Free();
                            CannonBalls.RemoveAt(i);
                            }
                        else
                            i++;
                        }

                    for (int i = 0; i < Treasures.Count; )
                        if (Treasures[i].valid == false)
                        {
                            // A crown chest removed while still holding the crown, for example one
                            // pushed past the boundary, queues the crown again for the next frame.
                            if (PiratePlayMode == GamePlayMode.PirateLord && Treasures[i].crown)
                                KingsTreasure = true;

                            Treasures[i].Free();
                            Treasures.RemoveAt(i);
                        }
                        else
                            i++;

                    for (int i = 0; i < Animations.Count; )
                        if (Animations[i].valid)
                            i++;
                        else
                            {
                            Animations[i].Free();
                            Animations.RemoveAt(i);
                            }

                    // The Kraken animation advances only in TheMark.
                    if (PiratePlayMode == GamePlayMode.TheMark)
                        {
                        if (play != PlayStyle.Pause)
                            Kracken.Update(t);
                        }

                    if (PiratePlayMode == GamePlayMode.PirateLord)
                        {
                        CrownAngle += 0.0003f * milliseconds;
                        }

                    // update levels
                    if( level != null)
                        level.Update(t);

                    // Objects are updated after pruning, so nothing freed this frame is updated.
                    foreach (GameObject go in SimpleObjects)
                        go.Update(t);

                    foreach (GameObject go in Seaguls)
                        go.Update(t);

                    // update cannon balls
                    foreach (CannonBall ball in CannonBalls)
                        {
                        // Each ball is updated with the ship list and level; the flags checked
                        // below are read after this update.
                        ball.Update(t, Ships, level);
                        if (ball.weapond == WeaponType.HomingRocket)
                            {
                            if (((HomingRocket)ball).AddSmoke)
                                {
                                ((HomingRocket)ball).AddSmoke = false;

                                CloudSmoke animate = CloudSmoke.MEM.NEW();
                                animate.Init(ball.position, t, 1, 500);
                                SimpleObjects.Add(animate);
                                }
                            // Each trigger below follows the same pattern: the effect is produced
                            // on the Event frame, and the trigger then moves to One so it fires
                            // once.
                            if( ((HomingRocket)ball).RocketLaunch == Trigger.Event )
                                {
                                if (PlayAudio)
                                    SoundSystem.PlaySound("ROCKET", ball.position);

                                ((HomingRocket)ball).RocketLaunch = Trigger.One;
                                }

                            if( ((HomingRocket)ball).Detonate == Trigger.Event )
                                {
                                Explotion explosion = Explotion.MEM.NEW();
                                explosion.Init(ball.position, t, ball.explotionsize);
                                Animations.Add(explosion);

                                if (PlayAudio)
                                    SoundSystem.PlaySound("Explotion", ball.position);


                                ((HomingRocket)ball).Detonate = Trigger.One;
                                }                                
                            }
                        // Balls of type Rocket are handled as AirStrike2 and leave smoke when they
                        // ask for it.
                        if (ball.weapond == WeaponType.Rocket  )
                            {
                            if (((AirStrike2)ball).AddSmoke == true)
                                {
                                ((AirStrike2)ball).AddSmoke = false;

                                CloudSmoke animate = CloudSmoke.MEM.NEW();
                                animate.Init(ball.position, t, 1, 500);
                                SimpleObjects.Add(animate);
                                }
                            }
                        if (ball.weapond == WeaponType.FloatingMine)
                            {
                            if (((Mine)ball).AddSplash == Trigger.Event)
                                {
                                ((Mine)ball).AddSplash = Trigger.One;

                                Vector3 splashPosition = new Vector3(ball.position.X, -0.02f, ball.position.Z);
                                Splash water = Splash.MEM.NEW();
                                water.Init(splashPosition, t);
                                Animations.Add(water);

                                if (PlayAudio)
                                    SoundSystem.PlaySound("wateresplashshort", ball.position);
                                }
                            }
                        }

                    // update treasures
                    foreach (TreasureChest tchest in Treasures)
                        tchest.Update(t, level);

                    
                    foreach (AnimationObject anim in Animations)
                        {
                        anim.Update(t);
                        }

                    // update Physics
                    foreach (Ship S in Ships)
                        {
                         // Ships move after every collision push for this frame has been set.
                         S.Update(t, level, R);

                         // This branch never runs with play equal to Pause, so moving stays true
                         // until LevelTime reaches zero.
                         if (play != PlayStyle.Pause)
                             S.moving = true;
                         else
                             S.moving = false;


                         if (LevelTime <= 0)
                             S.moving = false;

                         // A sunk ship leaves a chest where it went down, plus three debris
                         // effects. A crown holder drops the crown chest and loses PirateKing; any
                         // other ship drops a chest with true passed to Init.
                         if (S.Add_debris == Trigger.Event)
                             {
                             TreasureChest tr = TreasureChest.MEM.NEW();

                             if (PiratePlayMode == GamePlayMode.PirateLord && S.PirateKing)
                                 {
                                 tr.Init(new Vector3(S.position.X, 0.02f, S.position.Z), R , false, t);
                                 tr.crown = true;
                                 S.PirateKing = false;
                                 }
                             else
                                 tr.Init(new Vector3(S.position.X, 0.02f, S.position.Z), R, true, t);

                             Treasures.Add(tr);

                             ShipDebris debris = ShipDebris.MEM.NEW();
                             debris.Init(S.position, R, t);
                             Animations.Add(debris);

                             debris = ShipDebris.MEM.NEW();
                             debris.Init(S.position, R, t);
                             Animations.Add(debris);

                             debris = ShipDebris.MEM.NEW();
                             debris.Init(S.position, R, t);
                             Animations.Add(debris);

                             S.Add_debris = Trigger.One;
                             }

                         // GenerateWake is a one-frame request. The wake gets a random offset of
                         // R.Next(-10, 10) / 200, which is -0.05 to 0.045, in X and Z.
                         if ( S.GenerateWake )
                             {
                             float x = R.Next(-10, 10) / 200f;
                             float z = R.Next(-10, 10) / 200f;


                             Vector3 wakePosition = new Vector3(S.position.X + x, -0.09f, S.position.Z + z);

                             // Wake lifetime falls as speed rises. At rest 400/0.07 ≈ 5714, and at
                             // |v|=0.01 400/1.07 ≈ 374. The 0.07 keeps the division away from
                             // zero.
                             float wakeTime = 400.0f / (100.0f * S.velocity.Length() + 0.07f);

                             WaterWake wake = WaterWake.MEM.NEW();
                             wake.Init(wakePosition, t, 1.00f, wakeTime);
                             SimpleObjects.Add(wake);

                             S.GenerateWake = false;
                             }
                        }

                    // Per-mode rules, applied after physics.
                    foreach (Ship S in Ships)
                        {
                        // respawn ships
                        if (PiratePlayMode == GamePlayMode.OpenSea)
                            if (S.TimeToRespawn == true)
                                {
                                // OpenSea respawns as soon as the ship asks, with a vibration
                                // pulse for human players.
                                Respawn(S, centerPosition);

                                if ( !S.AI)
                                    VibrationSystem.AddCannonHit(S.PlayerData.player, now);
                                }

                        // treasure collected	
                        if (PiratePlayMode == GamePlayMode.PirateLord)
                            {
                            if (S.PirateKing == true && play == PlayStyle.Play)
                                {
                                // The crown holder earns 0.005 × ms × ln(2 × ship count) points.
                                // With 4 ships, ln 8 ≈ 2.08, which is about 10.4 points per
                                // second. It also heals 7 health per second while its health is
                                // between 0 and 100.
                                S.score += 0.005f * milliseconds * (float)Math.Log((double)2 * Ships.Count);

                                if (S.health < 100 && S.health > 0)
                                    {
                                    S.health += 0.007f * milliseconds;
                                    S.ShowHealth.Event();
                                    }
                                }

                            // respawn ships
                            if (S.TimeToRespawn == true)
                                {
                                // PirateLord respawns without a vibration pulse.
                                Respawn(S, centerPosition);
                                }
                            }


                        // The Kracken Mode
                        if (PiratePlayMode == GamePlayMode.TheMark)
                            {
                            if (S.KrackenMarked() == true)
                                {
                                // KrackenTime drains by 7 per second only during Play; the Kraken
                                // is held at reset while more than 5 remains.
                                if (play == PlayStyle.Play)
                                    KrackenTime -= 0.007f * milliseconds;

                                if (KrackenTime > 5)
                                    Kracken.reset();

                                if (KrackenTime <= 5 && S.KrackenMark == KrackenState.Marked)
                                    S.KrackenMark = KrackenState.Arrived;
                                
                                // A marked ship whose health falls below zero skips the wait. It
                                // becomes Arrived and the timer jumps to 0, so the attack step
                                // below runs in the same frame.
                                if (S.health < 0 && S.KrackenMark == KrackenState.Marked)
                                    {
                                    S.KrackenMark = KrackenState.Arrived;
                                    KrackenTime = 0;
                                    }


                                // Attack: the marked ship's health is set to 0, and every ship
                                // holding no mark gets 100 points.
                                if (KrackenTime <= 0 && S.KrackenMark == KrackenState.Arrived)
                                    {
                                    S.KrackenMark = KrackenState.Attack;

                                    if( S.health > 0)
                                        VibrationSystem.AddShipSink(S.PlayerData.player, now);

                                    S.health = 0;

                                    if (PlayAudio)
                                        SoundSystem.PlaySound("Kracken", S.position);

                                    foreach (Ship s in Ships)
                                        if (s.KrackenMark == KrackenState.NONE)
                                            {
                                            s.score += 100;
                                            s.ShowScores.Event();
                                            }
                                    }

                                // Once the attacked ship is ready to respawn, or its RespawnTimer
                                // is under 2.5, it is marked Dead for the round. One mark is used
                                // up and a new mark is requested.
                                if (S.TimeToRespawn || S.RespawnTimer < 2.5f )
                                    {
                                    S.KrackenMark = KrackenState.Dead;
                                    MarksLeft--;
                                    AssignTheMark = true;
                                    }
                                }
                            // Unmarked ships respawn normally; Dead ships wait for the round
                            // reset.
                            if (S.TimeToRespawn && S.KrackenMark == KrackenState.NONE)
                                Respawn(S, centerPosition);
                            }
                        }

                    if (PiratePlayMode == GamePlayMode.PirateLord && KingsTreasure)
                        NoTreasure = true;
                    else
                        NoTreasure = false;

                    if (PiratePlayMode == GamePlayMode.TheMark)
                        {
                        // Counts the human ships still taking part in the round.
                        int PlayersLeftInGame = 0;
                        foreach (Ship s in Ships)
                            if ((s.AI == false) && s.valid && (s.KrackenMark != KrackenState.Dead))
                                PlayersLeftInGame++;

                        if (PlayersLeftInGame >= 1)
                            WaitForTurn = false;
                        else
                            WaitForTurn = true;
                        }
                    else
                        {
                        WaitForTurn = false;
                        }

                    // With one mark or none left, the round ends. MarksLeft refills to the ship
                    // count, ships still at NONE get 50 points, and all others are cleared and
                    // respawned. A new mark is then requested.
                    if ( PiratePlayMode == GamePlayMode.TheMark)
                        if (MarksLeft <= 1)
                            {
                            MarksLeft = Ships.Count;

                            foreach (Ship s in Ships)
                                if (s.KrackenMark == KrackenState.NONE)
                                    s.score += 50;
                                else
                                    {
                                    s.KrackenMark = KrackenState.NONE;
                                    Respawn(s, centerPosition);
                                    }

                            AssignTheMark = true;
                            }

                    if (AssignTheMark && PiratePlayMode == GamePlayMode.TheMark)
                        {
                        // Picks the Choise-th living ship in list order. With Choise 1, the first
                        // living ship lowers it to 0 and the second living ship is marked. If
                        // fewer than Choise + 1 ships are alive, nobody is marked and
                        // AssignTheMark stays true for the next frame.
                        int Choise = R.Next(0, MarksLeft);
                        foreach (Ship s in Ships)
                            if (s.Alive())
                                if (Choise >= 0)
                                    {
                                    if (Choise == 0)
                                        {
                                        s.KrackenMark = KrackenState.Marked;
                                        KrackenTime = StartKrackenTime;
                                        AssignTheMark = false;
                                        }
                                    Choise--;
                                    }
                        }

                	}
                    break;
                }

            // Runs on every call, paused or not.
            VibrationSystem.Update(now, true, true, true, true);

            // Clear() is called whenever time is up or play is anything other than Play.
            if( LevelTime <= 0 || play != PlayStyle.Play)
                VibrationSystem.Clear();

            // Sort ships by X position
            for (int i = 0; i < Ships.Count - 1; i++)
                {
                for (int j = i + 1; j < Ships.Count; j++)
                    {
                    Ship S = Ships[i];
                    Ship N = Ships[j];

                    // Exchange sort, ascending, done every frame. scoreindex travels with each
                    // ship, so the reordering leaves ScoreMatrix unaffected.
                    if (N.position.X < S.position.X)
                        {
                        Ships[i] = N;
                        Ships[j] = S;
                        }
                    }
                }

            }
           

        /// <summary>
        /// Tries up to 20 random spawn points, rejecting any within 2.75 of another valid ship with
        /// health above zero. With zoom enabled the point must not hit the zoom boundary. In fixed
        /// zoom a human ship's point must lie inside the screen boundary, while AI ships skip that
        /// check. If all 20 tries fail, the ship is not respawned. A success respawns it with one
        /// of 30 headings.
        /// </summary>
        public void Respawn_old(Ship S, Vector3 centerPosition)
            {
            respawncount++;

            bool Checked;

            int j = 0;
            do // do until can check it out
                {
                j++;
                Checked = true;
                
                int sp = R.Next(0, level.ShipSpawnPoints.Count);
                Vector3 position = new Vector3(level.ShipSpawnPoints[sp].X, 0, level.ShipSpawnPoints[sp].Y);

               	foreach (Ship ship in Ships)
	                if ((S != ship) && ship.valid && (ship.health>0))
    		            {
                        float len = (position - ship.position).Length();
                        if (len < 2.75f) // Two ships can not be closer than this value
                            {
                            Checked = false;
                            }
		                }

				if (Checked)
					{
					if (ZennoNor.AllowZoom != 0)
						if (!((LevelMoving)level).DetectZoomBoundary(position))
							{
							S.Respawn(position, R.Next(0, 30) / 30f * 2 * (float)Math.PI, 100);
							}
						else
							Checked = false;
					else
						if (S.AI == false)
							if (!((LevelMoving)level).DetectScreenBoundary(position, centerPosition))
								{
								S.Respawn(position, R.Next(0, 30) / 30f * 2 * (float)Math.PI, 100);
								}
							else
								Checked = false;
						else
							{
							S.Respawn(position, R.Next(0, 30) / 30f * 2 * (float)Math.PI, 100);
							}
					}
					} while (j<20 && !Checked);
            }

        /// <summary>
        /// Scratch flags for Respawn. The first marks spawn points allowed by the view check, the
        /// second those also clear of ships. StartGame sizes both.
        /// </summary>
        bool[] ValidRespawn1, ValidRespawn2;
        /// <summary>
        /// Lowest countdown bell already rung; Draw rings a bell only when its second is below this
        /// value.
        /// </summary>
        int secondsleft;

        /// <summary>
        /// Chooses a spawn point with two filters. The first keeps each point if the ship is AI or
        /// the point lies inside the screen boundary around centerPosition. The second also
        /// requires the point to be at least 2.75 from every other valid ship with health above
        /// zero. A point is drawn uniformly from the second set or, if that is empty, from the
        /// first. If no point passes the first filter, S.Respawn is not called.
        /// </summary>
        public void Respawn(Ship S, Vector3 centerPosition)
            {
            respawncount++;

            int inViewCount = 0;
            for (int i = 0; i < level.ShipSpawnPoints.Count; i++)
                {

                bool validSpawn = true;

                Vector3 spawnPoint = new Vector3(level.ShipSpawnPoints[i].X, 0, level.ShipSpawnPoints[i].Y);

                if( S.AI == false)
                    if (((LevelMoving)level).DetectScreenBoundary(spawnPoint, centerPosition))
                        validSpawn = false;

                if (validSpawn)
                    {
                    ValidRespawn1[i] = true;
                    inViewCount++;
                    }
                else
                    ValidRespawn1[i] = false;
                }

            int clearOfShipsCount = 0;
            for (int i = 0; i < level.ShipSpawnPoints.Count; i++)
                if (ValidRespawn1[i])
                    {
                    bool validSpawn = true;

                    Vector3 spawnPoint = new Vector3(level.ShipSpawnPoints[i].X, 0, level.ShipSpawnPoints[i].Y);

                    foreach (Ship ship in Ships)
                        if ((S != ship) && ship.valid && (ship.health > 0))
                            {
                            float len = (spawnPoint - ship.position).Length();
                            if (len < 2.75f) // Two ships can not be closer than this value
                                {
                                validSpawn = false;
                                }
                            }

                    if (validSpawn)
                        {
                        ValidRespawn2[i] = true;
                        clearOfShipsCount++;
                        }
                    else
                        ValidRespawn2[i] = false;
                    }

            if (clearOfShipsCount > 0)
                {
                // Walks the flags, counting index down at each set slot until it reaches 0. With
                // ValidRespawn2 = [F, T, F, T, T] and index 1, slot 1 lowers index to 0 and slot 3
                // is picked. Setting i to Count ends the loop.
                int index = R.Next(0, clearOfShipsCount);
                int pickout = 0;

                for (int i = 0; i < level.ShipSpawnPoints.Count; i++)
                    if (ValidRespawn2[i])
                        {
                        if (index == 0)
                            {
                            pickout = i;
                            i = level.ShipSpawnPoints.Count;
                            }
                        index--;
                        }
                Vector3 spawnPoint = new Vector3(level.ShipSpawnPoints[pickout].X, 0, level.ShipSpawnPoints[pickout].Y);
                S.Respawn(spawnPoint, R.Next(0, 30) / 30f * 2 * (float)Math.PI, 100);
                }
            else
                if (inViewCount > 0)
                    {
                    // The same pick over the in-view set, used when every in-view point is within
                    // 2.75 of a ship, so ships may start close together.
                    int index = R.Next(0, inViewCount);   // No valid respawn location
                    int pickout = 0;

                    for (int i = 0; i < level.ShipSpawnPoints.Count; i++)
                        if (ValidRespawn1[i])
                            {
                            if (index == 0)
                                {
                                pickout = i;
                                i = level.ShipSpawnPoints.Count;
                                }
                            index--;
                            }

                    Vector3 spawnPoint = new Vector3(level.ShipSpawnPoints[pickout].X, 0, level.ShipSpawnPoints[pickout].Y);
                    S.Respawn(spawnPoint, R.Next(0, 30) / 30f * 2 * (float)Math.PI, 100);
                    }
            }        

        /// <summary>
        /// Heart scale grows with the square root of health: 100 gives 1, 25 gives 0.5 and 50 gives
        /// about 0.707.
        /// </summary>
        private float heartsize(int health)
            {
            return (float)Math.Sqrt(health / 100f);
            }

        #region Draw stuff

        /// <summary>
        /// Maps the ship's current weapon to the model that shows it. The airstrike shows its
        /// marker model, and any type not listed returns null.
        /// </summary>
        private Model WeaponDraw(WeaponsSystem myWeaponSys)
            {
            Model m = null;

            switch (myWeaponSys.CurrentWeapond)
                {
                case (WeaponType.Basic):
                    {
                    m = CannonBall.cannonBall;
                    }
                    break;

                case (WeaponType.BigBomb):
                    {
                    m = BigBomb.BigBombModel;
                    }
                    break;

                case (WeaponType.BottleOfRum):
                    {
                    m = BottleOfRum.BottleOfRumModel;
                    }
                    break;

                case (WeaponType.HomingRocket):
                    {
                    m = HomingRocket.RocketModel;
                    }
                    break;


                case (WeaponType.Torpedo):
                    {
                    m = Torpedo.TorpedoModel;
                    }
                    break;

                case (WeaponType.AirStrike):
                    {
                    m = AirStrike.MarkerModel;
                    }
                    break;


                case (WeaponType.RapidFire):
                    {
                    m = RapidFire.RapidFireModel;
                    }
                    break;


                case (WeaponType.MonkeyBomb):
                    {
                    m = BouncingBomb.BounceModel;
                    }
                    break;

                case (WeaponType.FloatingMine):
                    {
                    m = Mine.MineModel;
                    }
                    break;
               }

            return m;
            }

        /// <summary>
        /// Bone matrices for the same weapon as WeaponDraw, null for types not listed; the two
        /// switches must list the same cases to stay paired.
        /// </summary>
        private Matrix[] WeaponTransform(WeaponsSystem myWeaponSys)
            {
            Matrix[] t = null;

            switch (myWeaponSys.CurrentWeapond)
                {
                case (WeaponType.Basic):
                    {
                    t = CannonBall.cannonBallTransforms;
                    }
                    break;

                case (WeaponType.BigBomb):
                    {
                    t = BigBomb.BigBombTransforms;
                    }
                    break;

                case (WeaponType.BottleOfRum):
                    {
                    t = BottleOfRum.BottleOfRumTransforms;
                    }
                    break;

                case (WeaponType.HomingRocket):
                    {
                    t = HomingRocket.RocketTransforms;
                    }
                    break;

                case (WeaponType.Torpedo):
                    {
                    t = Torpedo.TorpedoTransforms;
                    }
                    break;

                case (WeaponType.AirStrike):
                    {
                    t = AirStrike.MarkerTransforms;
                    }
                    break;


                case (WeaponType.RapidFire):
                    {
                    t = RapidFire.RapidFireTransforms;
                    }
                    break;


                case (WeaponType.MonkeyBomb):
                    {
                    t = BouncingBomb.BounceTransforms;
                    }
                    break;

                case (WeaponType.FloatingMine):
                    {
                    t = Mine.MineTransforms;
                    }
                    break;
                }

            return t;
            }




            /// <summary>
            /// Draws balls, ships, chests and seagulls only; animations, pickups and every overlay
            /// are left out of the reflection pass.
            /// </summary>
            public void DrawReflection(Vector3 cameraPosition, Vector3 cameraDirection, float aspectRatio)
            {
            foreach (CannonBall ball in CannonBalls)
                ball.Draw(cameraPosition, cameraDirection, aspectRatio);

            foreach (Ship S in Ships)
                S.Draw(cameraPosition, cameraDirection, aspectRatio);

            foreach (TreasureChest tchest in Treasures)
                tchest.Draw(cameraPosition, cameraDirection, aspectRatio);

            foreach (GameObject go in Seaguls)
                go.Draw(cameraPosition, cameraDirection, aspectRatio);
            }

        /// <summary>
        /// Draws the world in order: balls, ships, chests, animations, pickups and seagulls. It
        /// then draws the per-ship overlays. It also rings the final countdown bells and sets
        /// ShowCurrentScores.
        /// </summary>
        public void Draw(Vector3 cameraPosition, Vector3 cameraDirection, float aspectRatio, bool play)
            {
            float real_size = ZennoNor.Zoom / 8.5f;
            // Square root of the zoom factor, used to scale the small mark icons.
            float realsizer = (float)Math.Sqrt(real_size);

            Vector3 Dir = new Vector3(-1, 0, 0);

            foreach (CannonBall ball in CannonBalls)
		        {
                ball.Draw(cameraPosition, cameraDirection, aspectRatio);

                // In TheMark, balls fired by a marked ship carry a small mark icon 0.3 above them
                // while KrackenTime is above zero.
                if (ball.Owner != null)
                    if (PiratePlayMode == GamePlayMode.TheMark)
                        if (ball.Owner.KrackenMarked())
                            if( KrackenTime > 0)
                            SmallMarkModel.Draw(new Vector3(ball.position.X, ball.position.Y + 0.3f, ball.position.Z), realsizer, cameraPosition, cameraDirection, Dir, aspectRatio);
                }

            foreach (Ship S in Ships)
                S.Draw(cameraPosition, cameraDirection, aspectRatio);

            foreach (TreasureChest tchest in Treasures)
                tchest.Draw(cameraPosition, cameraDirection, aspectRatio);


            foreach (GameObject go in Animations)
                go.Draw(cameraPosition, cameraDirection, aspectRatio);

            foreach (GameObject go in SimpleObjects)
                go.Draw(cameraPosition, cameraDirection, aspectRatio);

            foreach (GameObject go in Seaguls)
                go.Draw(cameraPosition, cameraDirection, aspectRatio);

            if (LevelTime > 0)
            {
                // Floor, then integer division: LevelTime 75.4 gives 75, so Minutes is 1 and
                // Seconds is 15.
                float Minutes = (int)Math.Floor(LevelTime) / 60; // The integer part of the LevelTime is minuttes
                float Seconds = (int)Math.Floor(LevelTime) % 60; // the rounded part is remaining seconds

                // Draw runs every frame, so each cue is guarded by secondsleft. The 10-second ship
                // bell and the bells at 5 down to 0 each ring once, as secondsleft drops to the
                // second just rung.
                if( Minutes == 0 && Seconds == 10 )
                    if (secondsleft > 10)
                       {
                        soundBank.PlayCue("shipbell");
                        secondsleft = 10;
                       }

                if (Minutes == 0 && Seconds == 5)
                    if (secondsleft > 5)
                        {
                        soundBank.PlayCue("bell");
                        secondsleft = 5;
                        }


                if (Minutes == 0 && Seconds == 4)
                    if (secondsleft > 4)
                        {
                        soundBank.PlayCue("bell");
                        secondsleft = 4;
                        }

                if (Minutes == 0 && Seconds == 3)
                    if (secondsleft > 3)
                        {
                        soundBank.PlayCue("bell");
                        secondsleft = 3;
                        }

                if (Minutes == 0 && Seconds == 2)
                    if (secondsleft > 2)
                        {
                        soundBank.PlayCue("bell");
                        secondsleft = 2;
                        }

                if (Minutes == 0 && Seconds == 1)
                    if (secondsleft > 1)
                        {
                        soundBank.PlayCue("bell");
                        secondsleft = 1;
                        }

                if (Minutes == 0 && Seconds == 0)
                    if (secondsleft > 0)
                        {
                        soundBank.PlayCue("bell");
                        secondsleft = 0;
                        }

                }

            // Reset on each call; set again below if any ship has OtherInfo while play is true.
            ShowCurrentScores = false;

          
            foreach(Ship s in Ships)
                {
                if (s.Alive())
                    {

                    // The Kraken is drawn 0.25 below a living marked ship once the mark has
                    // Arrived or is attacking.
                    if (s.KrackenMarked() && PiratePlayMode == GamePlayMode.TheMark)
                        if( s.KrackenMark == KrackenState.Attack || s.KrackenMark == KrackenState.Arrived)
                            Kracken.Draw(new Vector3(s.position.X, s.position.Y - 0.25f, s.position.Z), s.yawPitchRoll, 1, cameraPosition, cameraDirection, aspectRatio);

                    if (play)
                        {
                        // In PirateLord the crown chest gets its marker while play is true.
                        foreach (TreasureChest tchest in Treasures)
                            if (tchest.crown && PiratePlayMode == GamePlayMode.PirateLord)
                                TreasureInfo.Draw(tchest.position,cameraPosition, cameraDirection, aspectRatio);
                        }


                    if (play)
                        {
                        float? NavDir = null;
                        // For a ship that asked for info and is not king, the target is the crown
                        // chest if one exists, otherwise the king ship. Chests are checked after
                        // ships, so a crown chest overwrites the ship position.
                        if (s.OtherInfo && !s.PirateKing && PiratePlayMode == GamePlayMode.PirateLord)
                            {
                            // Find Other King logic
                            bool kingfound = false;
                            Vector3 king = Vector3.Zero;
                        
                            foreach (Ship s2 in Ships)
                                if (s2.PirateKing)
                                    {
                                    king = s2.position;
                                    kingfound = true;
                                    }

                            foreach (TreasureChest tchest in Treasures)
                                if (tchest.crown)
                                    {
                                    king = tchest.position;
                                    kingfound = true;
                                    }

                            Vector3 diff = king - s.position;
                            // Distances of 0.01 or less give no pointer, so no direction is taken
                            // from a near-zero vector.
                            if (kingfound && diff.Length() > 0.01f)
                                {
                                Vector3 DIR = GameObject.GetYawPitchRoll(diff);
                                // Adding π turns the yaw from GetYawPitchRoll to face the target.
                                NavDir = DIR.X + (float)Math.PI;
                                }
                            }

                        // The info plate sits 1 above the ship and receives KrackenTime truncated
                        // to an int.
                        PlayerInfo.Draw(new Vector3(s.position.X, s.position.Y + 1, s.position.Z), s, PiratePlayMode, (int)KrackenTime, NavDir, cameraPosition, cameraDirection, aspectRatio);
                        NavDir = null;
                        }
                    }

                // ShowCurrentScores stays true for this frame if any ship asked for info during
                // play.
                if (s.OtherInfo)
                    {
                    if (play)
                        ShowCurrentScores = true;
                    }

                }
            }
        #endregion
}
}
