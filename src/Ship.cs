/*
 * Simulates one sailing ship, steered either by a player's gamepad or by a built-in AI, and draws
 * it with models that every ship shares. LoadContent fills the static models, bone transforms,
 * textures and effects once, and a constructor or Respawn then sets the per-ship state. Each frame
 * Update advances the display timers and reads input through one of four steering-and-cannon
 * method pairs, chosen by the player's controller layout; for AI ships it calls SHIPBOT instead,
 * which runs a high-level state machine for the current game mode and then SimpleAI_LOWLEVEL.
 * Update then turns the resulting heading, roll and speed into velocity, wave motion, sinking and
 * respawn timing. Each broadside moves through the fire_status states idle, loading and fire, and
 * the fired state resets it for reloading; Draw renders hull, rope ladder, sail and rudder from
 * the pose that Update leaves in yawPitchRoll and position.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SkinnedModel;

using System;
using System.Xml.Serialization;

namespace ZennoNor
{
    /// <summary>
    /// Besides its own fields, the class reads and writes members inherited from
    /// GameCollisionObject, such as position, velocity, yawPitchRoll, radius, scale, alpha, valid,
    /// model and Collisionmodel. The static fields are shared by every ship, so LoadContent must
    /// run before either constructor copies ShipModel and ShipCollisionModel into the inherited
    /// fields.
    /// </summary>
    public class Ship : GameCollisionObject
    {
        //in Ship class, defines of the boat
        public float health;

        /// <summary>
        /// Only the player constructor sets this to 0; the enemy constructor and Respawn leave it
        /// unchanged.
        /// </summary>
        public float score;
        public int scoreindex;

        public string name;
        /// <summary>
        /// Chooses the per-frame branch in Update: false reads gamepad input, true runs SHIPBOT.
        /// The player constructor sets it false and the enemy constructor true, and
        /// UpdateController returns at once for AI ships.
        /// </summary>
        public bool AI;

        /// <summary>
        /// Difficulty of an AI ship. Easy always ends up firing Basic and takes the largest aim
        /// jitter. Medium takes a smaller jitter and half the escape course correction. Hard steers
        /// around floating mines and takes the full correction. The value is also passed to
        /// weapon.ReloadTime when the AI decides whether a cannon may load.
        /// </summary>
        public AIType AIlevel;
        /// <summary>
        /// When false, Update skips input or AI and multiplies speed by 0.6 each frame instead, so
        /// the ship coasts to a halt; both constructors and Respawn set it true.
        /// </summary>
        public bool moving;
        /// <summary>
        /// Random source for the AI's memory timing, drunk drift, course correction and aim jitter,
        /// and for the reversed-steering drift in the gamepad styles; the constructor supplies it.
        /// Inside Update a parameter with the same name hides this field, so the wake timing there
        /// draws from the caller's generator.
        /// </summary>
        public Random R;
        /// <summary>
        /// Temporary sail state. stering_reversed makes steering drift at random and, in the Retro
        /// and Modern layouts, swaps the triggers. stopped zeroes speed and velocity. Any value
        /// other than normal goes back to normal in Update once game time passes SailEffectEndTime,
        /// and Respawn also resets it to normal.
        /// </summary>
        public SailStatus sailing;

        /// <summary>
        /// Update copies these four display flags each frame from the matching TimedTrigger, and
        /// forces all of them true while a player holds the Y button or the C key.
        /// </summary>
        public bool WeaponInfo;
        public bool OtherInfo;
        public bool HealthInfo;
        public bool ScoresInfo;

        /// <summary>
        /// Every Attacking branch reads this. Any positive value forces the Basic weapon, and a
        /// value above AIchange (5 by default) is reset to 0 and sends the ship to Escaping. In the
        /// low-level attack step, 0 makes the ship stop while it fires; any other value keeps full
        /// thrust.
        /// </summary>
        public int LastShootHitLand;
        /// <summary>
        /// The ship last recorded as hitting this one. The AI uses it as a fallback target when its
        /// current target is lost, and while Foraging its presence forces a switch to Attacking or
        /// Escaping. Several transitions set it back to null.
        /// </summary>
        public Ship ShipHitUs;

        /// <summary>
        /// Marks the ship that holds the crown in the PirateLord mode. Update caps such a ship at
        /// 0.77 of MaxSpeed, and the PirateLord AI gives kings and non-kings different rules for
        /// targeting, foraging and ranges.
        /// </summary>
        public bool PirateKing;

        /// <summary>
        /// Kracken mark state; KrackenMarked counts Marked, Arrived and Attack as marked. A marked
        /// ship gets 1.29 times MaxSpeed and draws its sail with SquidTexture, and in the TheMark
        /// AI it prefers to fight.
        /// </summary>
        public KrackenState KrackenMark;

        //Ship Transforms
        public float SailEffectEndTime;

        #region Ship data

        //Ship Weapon
        public WeaponsSystem weapon;

        //Model data
        public static Model ShipModel;

        /// <summary>
        /// Absolute bone transforms of ShipModel, copied once in LoadContent. Draw indexes them by
        /// each mesh's ParentBone.Index, and the sail, rudder and rope ladder transform arrays work
        /// the same way.
        /// </summary>
        public static Matrix[] ShipTransforms;
        /// <summary>
        /// Collision mesh given to every ship's Collisionmodel. The AI reads its Tag as a
        /// Dictionary&lt;string, Object&gt; with a "BoundingSphere" entry, and the low-level steps
        /// throw InvalidOperationException when that Tag is null.
        /// </summary>
        public static Model ShipCollisionModel;
        
        /// <summary>
        /// Sail mesh, drawn with SailEffect and a texture chosen by PlayerData.flagModelNumber, or
        /// SquidTexture for a marked ship.
        /// </summary>
        public static Model SailPlayerOne;
        public static Matrix[] SailPlayerOneTransforms;
        /// <summary>
        /// Rudder mesh, drawn through GameObject.Draw at a fixed offset behind the hull and swung
        /// by turn_angle.
        /// </summary>
        public static Model rudder;
        public static Matrix[] rudderTransforms;

        /// <summary>
        /// Rope ladder mesh, drawn with RopeEffect at the same pose as the hull.
        /// </summary>
        public static Model RopeLadder;
        public static Matrix[] RopeLadderTransforms;


        //Ship Effects
        public static Effect sceneEffect;
        /// <summary>
        /// LoadContent gives this effect to the rope ladder meshes; Draw selects its "RopeLadder"
        /// technique.
        /// </summary>
        public static Effect RopeEffect;
        /// <summary>
        /// Effect given to the sail meshes; Draw selects "PerPixelDiffuseAndPhong" and sets the
        /// sail texture on it.
        /// </summary>
        public static Effect SailEffect;

        /// <summary>
        /// Graphics device stored by LoadContent; Draw sets its blend, depth and rasterizer states
        /// before it draws the sail.
        /// </summary>
        static public GraphicsDevice device;
        //Ship Player data //Sail Data
        public PlayerCustomization PlayerData;

        //Scores
        public int ShotsFired = 0;

        /// <summary>
        /// Both constructors reset ShotsHit, FavoriteWeapon, Deaths, Kills and the two name fields.
        /// Of these counters, this class changes only ShipWrecked, in Respawn.
        /// </summary>
        public int ShotsHit = 0;
        public int FavoriteWeapon = 0;
        public int ShipWrecked = 0;
        public int Deaths = 0;
        public int Kills = 0;
        public string FavoriteTarget = "";
        public string Nemesis = "";
        #endregion

        /// <summary>
        /// Ten sail emblem textures, in the order LoadContent adds them; Draw indexes this list
        /// with PlayerData.flagModelNumber.
        /// </summary>
        public static List<Texture2D> SailTexture;

        /// <summary>
        /// Sail texture used in place of the emblem while the ship is Kracken-marked.
        /// </summary>
        static Texture2D SquidTexture;
        /// <summary>
        /// Static, so each call of the player constructor replaces the PrintText shared by all
        /// ships; the enemy constructor does not assign it.
        /// </summary>
        public static PrintText txt;
        /// <summary>
        /// Spawn protection in seconds. Respawn sets it to 1 and Update subtracts dt * 0.001 while
        /// it is positive, so it lasts about one second of game time; Draw blinks the lighting
        /// while it stays above 0.
        /// </summary>
        public float safetime;

        public float max_health = 150f;

        #region vars used by the methods


        /// <summary>
        /// High-level AI state: Foraging heads for treasure, Attacking closes on a target ship and
        /// fires, and Escaping runs from the nearest ship. The *_AI_HIGHLEVEL methods make the
        /// transitions, most of them gated by the StateChange cooldown.
        /// </summary>
        public enum AIStatus { Foraging, Attacking, Escaping }

        /// <summary>
        /// Action that the low-level step carries out. Each high-level branch ends by setting it:
        /// sail for Foraging, attack for Attacking and escape for Escaping.
        /// </summary>
        public enum IAAction { sail, attack, escape }

        /// <summary>
        /// Neither constructor assigns it, so until the first high-level pass it holds the enum
        /// default, which is its first member, sail.
        /// </summary>
        private IAAction IAaction;
        /// <summary>
        /// The enemy constructor starts it at Foraging; after that only the high-level AI switches
        /// it.
        /// </summary>
        public AIStatus AIstatus;

        /// <summary>
        /// Per-axis cap applied to the collision push in Update. For example, a collision.X of
        /// 0.002 is clamped to 0.0005 and keeps its sign.
        /// </summary>
        private float max_acceleration = 0.0005f;
        /// <summary>
        /// Light direction given only to the hull effect; the sail gets a fixed vector in Draw.
        /// </summary>
        public Vector3 DirectionToLight = new Vector3(-0.1f, 0.5f, 0.5f);
        /// <summary>
        /// Refreshed from weaponsrange on every Attacking pass. Together with
        /// current_weapon_discrepancy it sets the distance band inside which the low-level attack
        /// turns broadside and fires.
        /// </summary>
        private float current_weapon_range;

        /// <summary>
        /// Tolerance from weaponsdiscrepancy. The band is roughly the range plus or minus this
        /// value: Basic gives 3.05 ± 0.35, so with no modifiers firing starts between 2.7 and 3.4
        /// units.
        /// </summary>
        private float current_weapon_discrepancy;
        /// <summary>
        /// Roll applied while a broadside fires in the Arcade and FPS layouts. Their cannon methods
        /// replace the initial 1 with a value between -0.35 and 0.35 taken from a trigger.
        /// </summary>
        private float broadside_tilt = 1f;
        /// <summary>
        /// Extra slack on the near edge of the firing band, between 0 and 10. It is 10 times the
        /// dot product of the target's reversed heading with this ship's heading, clamped at 0, so
        /// ships sailing head-on toward each other get 10 and ships sailing the same way get 0. The
        /// low-level attack adds 1 more under the mode penalties.
        /// </summary>
        private float weapon_discrepancy_modifier;
        /// <summary>
        /// Last stick readings used by the steering methods; StearPC stores its key-driven turn and
        /// thrust values in LeftStick.
        /// </summary>
        private Vector2 LeftStick = Vector2.Zero;
        private Vector2 RightStick = Vector2.Zero;

        /// <summary>
        /// Left broadside state: idle until reloaded and triggered, loading while power builds, and
        /// fire when released. The fired state zeroes power and reload time; in the Retro, Modern
        /// and PC styles it also waits for the trigger to return to 0 before going idle.
        /// right_cannon mirrors this for the other side.
        /// </summary>
        public fire_status left_cannon;
        /// <summary>
        /// Highest trigger value seen while loading; the shot is released when the trigger falls
        /// below it.
        /// </summary>
        private float left_cannon_power;
        /// <summary>
        /// Milliseconds since the left cannon last reset from fired. The cannon may enter loading
        /// only once this exceeds the weapon's reload time.
        /// </summary>
        private float left_reload_time;
        public fire_status right_cannon;
        private float right_cannon_power;

        private float right_reload_time;
        /// <summary>
        /// Used only by the FPS layout: the right trigger value from the last CannonsX360FPS call.
        /// Update calls StearX360FPSStyle before CannonsX360FPS, so the steering compares this
        /// frame's trigger against last frame's value. Either side resetting after a shot sets it
        /// to 0.
        /// </summary>
        private float cannon_power;

        //AI Variables
        public int AIchange = 5;

        /// <summary>
        /// Per-weapon multipliers in the AI's weapon rating, one for each of ten slots indexed by
        /// the integer value of WeaponType. A value of 1 leaves a rating unchanged and 0 keeps that
        /// weapon from winning on rating.
        /// </summary>
        public float[] WeaponPreference = new float[] { 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f };
        //Helper variables
        public float Ships_heading, Ships_angle, Ships_thrust, Ships_target_angle;

        /// <summary>
        /// Scalar speed. Update raises it toward Ships_thrust, damps it by 0.96 per frame and
        /// clamps it to the range 0..max_speed; it feeds the velocity blend.
        /// </summary>
        private float speed;
        /// <summary>
        /// Largest heading change, in radians, that the gamepad styles and the AI apply per update.
        /// The rudder deflects only when a step exceeds a tenth of this, 0.005 by default.
        /// </summary>
        public float ShipTurnSpeed = 0.05f;
        /// <summary>
        /// The enemy constructor sets HealthScared to 40 and EscapeRange to 5. Neither constructor
        /// assigns AmmoLevel or KingEscape, so a new ship holds the field default 0 for both.
        /// </summary>
        public float HealthScared, EscapeRange, AmmoLevel, KingEscape;
        /// <summary>
        /// The enemy constructor sets these to 70 and 3.5. Foraging switches to Attacking only when
        /// another ship is closer than AgreesiveRange and health is above HealthPreparedForCombat.
        /// </summary>
        public float HealthPreparedForCombat, AgreesiveRange;
        /// <summary>
        /// Ship the AI aims at or runs from. The nearest-ship scans overwrite it on many passes,
        /// and it is cleared when that ship becomes invalid or reaches 0 health.
        /// </summary>
        private Ship target_ship;
        /// <summary>
        /// Chest the AI sails toward while Foraging; it is dropped once it becomes invalid.
        /// </summary>
        private TreasureChest target_treasure;
        /// <summary>
        /// Point the low-level AI steers toward, or away from while escaping. When it is null the
        /// low-level step sets thrust to 0.
        /// </summary>
        private Vector3? target_position = null;

        /// <summary>
        /// Cooldown of 2500 ms between AI state changes, created only by the enemy constructor.
        /// SHIPBOT updates it on every call, so SHIPBOT must only run on ships built by the enemy
        /// constructor.
        /// </summary>
        private TimedTrigger StateChange;
        /// <summary>
        /// Aggression level in the PirateLord mode. It resets to 0 when the target is not the king,
        /// is capped at 30, and rises by 0.01 per pass for each living king seen. The long-range
        /// threshold is 10 / (agressortime + 0.5), so 0 gives 20 units and 9.5 gives 1 unit.
        /// </summary>
        public float agressortime;

        /// <summary>
        /// PositionMemory never holds more than this many entries, because the low-level step
        /// removes the oldest entry right after an add pushes the count above it.
        /// </summary>
        private int memorysize = 5;
        /// <summary>
        /// Base radius for AIMemoryInterference; its warning distance is this value plus 0.01.
        /// </summary>
        private float memoryrange = 0.1f;

        /// <summary>
        /// Random steering offset added while escaping and while backing away in an attack. The
        /// integer division in R.Next(-15, 15) / 10 makes each component -1, 0 or 1.
        /// </summary>
        private Vector3 CourseCorrection = Vector3.Zero;
        /// <summary>
        /// Random aim offset in radians, drawn each time the AI loads a cannon. Easy ships add 0.4
        /// of it to the aim heading and medium ships 0.15 of it; hard ships ignore it.
        /// </summary>
        private float AimCorrection;

        /// <summary>
        /// Recent positions that the AI steers away from while escaping or repositioning during an
        /// attack; Respawn replaces it with an empty list.
        /// </summary>
        public List<Vector3> PositionMemory;
        /// <summary>
        /// Game times in milliseconds at which the position memory and the course correction are
        /// next refreshed.
        /// </summary>
        private float TimePositionMemory, TimeCourseCorrection;
        /// <summary>
        /// State for stering_reversed. DrunkDirection is the current drift, DrunkDirectionTime is
        /// when the drift next changes, DrunkFireTime is when the AI may next fire, and
        /// DrunkFireLeft flips at each drift change to pick the side that fires.
        /// </summary>
        private float DrunkDirectionTime, DrunkFireTime, DrunkDirection;
        private bool DrunkFireLeft;
        /// <summary>
        /// Base top speed. Update scales it by 1.29 for a marked ship and by 0.77 for the king
        /// before it clamps speed.
        /// </summary>
        public float MaxSpeed = 0.0012f;

        /// <summary>
        /// Latch for the low-level attack. Once the target enters the firing band it stays set, so
        /// the ship keeps turning broadside even if the distance drifts out. It clears when the
        /// turn settles enough to load a cannon, or when the target is lost.
        /// </summary>
        public bool FireFireFire = false;

        /// <summary>
        /// Collision push for the next Update, with X mapping to world X and Y to world Z. Update
        /// clamps each axis to max_acceleration, uses the push in place of the normal velocity
        /// blend, then clears it.
        /// </summary>
        public Vector2 collision = Vector2.Zero;
        public bool stop = false;

        /// <summary>
        /// Gamepad states of the previous and current frame. The cannon methods compare them so
        /// that a weapon switch happens only on the press edge of a shoulder button.
        /// </summary>
        GamePadState PrevState;
        GamePadState CurrentState;
        /// <summary>
        /// Keyboard states of the previous and current frame, used by CannonsPC to detect the press
        /// edge of W and E.
        /// </summary>
        KeyboardState PrevKeyState;
        KeyboardState CurrentKeyState;
        #endregion

        /// <summary>
        /// Update sets this when the random wake interval has elapsed; nothing in this class clears
        /// it.
        /// </summary>
        public bool GenerateWake = false;
        public float GenerateWakeTime = 0.0f;//when was the last time the ship generated a wake?

        /// <summary>
        /// Respawn countdown in seconds. It is held at 5 while the ship is above Sinking_deepth and
        /// falls by dt * 0.001 below it.
        /// </summary>
        public float RespawnTimer;
        #region Timed Triggers and Stuff
        /// <summary>
        /// Each trigger shows its overlay for 1000 ms after Event; Update copies its Active state
        /// into the matching Info flag.
        /// </summary>
        public TimedTrigger ShowHealth, ShowWeapon, ShowOther, ShowScores;

        /// <summary>
        /// Weapon to display. It is cleared on every weapon switch and whenever ShowWeapon is no
        /// longer active.
        /// </summary>
        public WeaponType? WeaponToShow;

        /// <summary>
        /// True only when the player's pad is connected and reports GamePadType.GamePad.
        /// </summary>
        public bool ControllerConnected;
        #endregion

        /// <summary>
        /// Request for debris. Update moves it from Zero to Event once the ship sinks below
        /// Sinking_deepth + 0.13, and both constructors and Respawn reset it to Zero.
        /// </summary>
        public Trigger Add_debris = Trigger.Zero;

        //Sinking mode helpers
        public bool shipwrek = false;

        /// <summary>
        /// Spin rates while sinking: Z drives roll, and X drives both yaw and pitch. Only the enemy
        /// constructor zeroes it.
        /// </summary>
        public Vector3 Sinking_rotation;
        /// <summary>
        /// TimeToRespawn reports true once the hull sinks below this depth.
        /// </summary>
        private float respawn_deepth = -1.0f;
        /// <summary>
        /// Waterline of a wreck. Above it the ship moves, is drawn and counts as Alive; below it
        /// the ship only sinks and the respawn countdown runs.
        /// </summary>
        private float Sinking_deepth = -0.5f;
        /// <summary>
        /// Rudder deflection for Draw, which multiplies it by 1.3. The gamepad styles set it to
        /// ±0.5, or to 0 when no turn is needed.
        /// </summary>
        private float turn_angle;

        /// <summary>
        /// When true, Draw lights the sail more brightly.
        /// </summary>
        public bool selectSail;

        /// <summary>
        /// True for the states Marked, Arrived and Attack, and false for any other KrackenState,
        /// including NONE.
        /// </summary>
        public bool KrackenMarked()
        {
            return KrackenMark == KrackenState.Marked || KrackenMark == KrackenState.Arrived || KrackenMark == KrackenState.Attack;
        }

        /// <summary>
        /// Loads the assets every ship shares; it must run before either constructor. Each model's
        /// absolute bone transforms are copied once here, since Draw reuses them every frame.
        /// Material.ChangeEffectUsedByModel moves the hull, sail and rope ladder onto the loaded
        /// effects, so Draw can set their parameters by name.
        /// </summary>
        public static void LoadContent(GraphicsDevice Device, ContentManager Content)
        {
            ShipModel = Content.Load<Model>(@"Models\PirateShip2");
            // The array needs one slot per bone, because Draw indexes it with ParentBone.Index.
            ShipTransforms = new Matrix[ShipModel.Bones.Count];
            ShipModel.CopyAbsoluteBoneTransformsTo(ShipTransforms);

            ShipCollisionModel = Content.Load<Model>(@"Models\PirateShip_Collision");

            RopeLadder = Content.Load<Model>(@"Models\RopeLadder");
            RopeLadderTransforms = new Matrix[RopeLadder.Bones.Count];
            RopeLadder.CopyAbsoluteBoneTransformsTo(RopeLadderTransforms);

            SailPlayerOne = Content.Load<Model>(@"Models\Sail");
            SailPlayerOneTransforms = new Matrix[SailPlayerOne.Bones.Count];
            SailPlayerOne.CopyAbsoluteBoneTransformsTo(SailPlayerOneTransforms);

            // Order matters: flagModelNumber selects a texture by its position in this list.
            SailTexture = new List<Texture2D>();
            SailTexture.Add(Content.Load<Texture2D>(@"Textures\sail_claw"));
            SailTexture.Add(Content.Load<Texture2D>(@"Textures\sail_cross"));
            SailTexture.Add(Content.Load<Texture2D>(@"Textures\sail_fish"));
            SailTexture.Add(Content.Load<Texture2D>(@"Textures\sail_rose"));
            SailTexture.Add(Content.Load<Texture2D>(@"Textures\sail_eyes"));
            SailTexture.Add(Content.Load<Texture2D>(@"Textures\sail_club"));
            SailTexture.Add(Content.Load<Texture2D>(@"Textures\sail_hearth"));
            SailTexture.Add(Content.Load<Texture2D>(@"Textures\sail_swords"));
            SailTexture.Add(Content.Load<Texture2D>(@"Textures\sail_lightning"));
            SailTexture.Add(Content.Load<Texture2D>(@"Textures\sail_dollars"));

            SquidTexture = Content.Load<Texture2D>(@"Textures\sail_squid");

            rudder = Content.Load<Model>(@"Models\rudder");
            rudderTransforms = new Matrix[rudder.Bones.Count];
            rudder.CopyAbsoluteBoneTransformsTo(rudderTransforms);

            // The hull effect must offer the "PerPixelDiffuseAndPhongWithColorReplacement"
            // technique and a PrimaryColor parameter, because Draw sets both.
            sceneEffect = Content.Load<Effect>("PhongColor2replacer");
            Material.ChangeEffectUsedByModel(ShipModel, sceneEffect);

            SailEffect = Content.Load<Effect>(@"PhongColorTexture");
            Material.ChangeEffectUsedByModel(SailPlayerOne, SailEffect);

            RopeEffect = Content.Load<Effect>(@"RopeLadder");
            Material.ChangeEffectUsedByModel(RopeLadder, RopeEffect);

            // Stored so that Draw can set render states before it draws the sail.
            device = Device;
        }

        #region ship conctructors
        /// <summary>
        /// Creates Player1's ship
        /// </summary>
        /// <param name="Position">Position of new ship</param>
        /// <param name="Ships_heading">Heading</param>
        /// <param name="InitialHealth">Starting health</param>
        /// <param name="Player">Player1 data</param>
        public Ship(Vector3 Position, float Ships_heading, int InitialHealth, PlayerCustomization Player, PrintText Ptxt, Random r)
        {
            // Player constructor. AI stays false, so Update reads the gamepad of
            // PlayerData.player. This constructor does not create StateChange, and it starts the
            // left reload clock at the full reload time.
            health = InitialHealth;
            PlayerData = Player;
            // txt is static, so this assignment affects every ship.
            txt = Ptxt;

            AI = false;
            model = ShipModel;
            Collisionmodel = ShipCollisionModel;

            position = Position;
            this.Ships_heading = Ships_heading;

            //initial ship
            Ships_thrust = 0;
            Ships_angle = 0;
            // Collision radius 0.6, also set by the enemy constructor and by Respawn.
            radius = 0.6f;
            valid = true;

            // yawPitchRoll holds heading in X and roll in Z. Update rewrites it from Ships_heading
            // and Ships_angle on every frame above the sinking depth.
            yawPitchRoll.X = Ships_heading;
            yawPitchRoll.Z = Ships_angle;
            yawPitchRoll.Y = 0;

            //score
            score = 0;
            Add_debris = Trigger.Zero;
            collision = Vector2.Zero;
            PirateKing = false;
            KrackenMark = KrackenState.NONE;

            velocity = Vector3.Zero;
            rotation = Vector3.Zero;
            scale = 1f;
            alpha = 1f;

            //weapons
            weapon = new WeaponsSystem();

            left_cannon_power = 0;
            left_cannon = fire_status.idle;
            // Loading needs a reload time strictly greater than ReloadTime(), so starting here at
            // exactly that value lets the first left shot load after the first frame's dt has been
            // added.
            left_reload_time = weapon.ReloadTime();

            right_cannon_power = 0;

            R = r;

            moving = true;

            GenerateWakeTime = 0f;

            // All four overlay triggers last 1000 ms.
            ShowHealth = new TimedTrigger(1000f);
            ShowWeapon = new TimedTrigger(1000f);
            ShowOther = new TimedTrigger(1000f);
            ShowScores = new TimedTrigger(1000f);
            WeaponToShow = null;

            WeaponInfo = false;
            OtherInfo = false;
            HealthInfo = false;

            PositionMemory = new List<Vector3>();

            //Scores
            shipwrek = false;
            ShotsFired = 0;
            ShotsHit = 0;
            FavoriteWeapon = 0;
            ShipWrecked = 0;
            Deaths = 0;
            Kills = 0;
            FavoriteTarget = "";
            Nemesis = "";
            FireFireFire = false;
        }

        /// <summary>
        /// Creates enemy ship
        /// </summary>
        /// <param name="Position">Position of new ship</param>
        /// <param name="Ships_heading">Heading</param>
        /// <param name="InitialHealth">Starting health</param>
        /// <param name="Player">Player1 data</param>
        public Ship(Vector3 Position, float Ships_heading, int InitialHealth, PlayerCustomization Player, AIType ai_level, Random r)
        {
            // Enemy constructor. It sets AI to true, fills in the AI thresholds, creates the 2500
            // ms StateChange cooldown that SHIPBOT needs, and starts the ship in Foraging.
            health = InitialHealth;
            PlayerData = Player;
            AI = true;
            AIlevel = ai_level;
            StateChange = new TimedTrigger(2500);

            ShipHitUs = null;
            AIstatus = AIStatus.Foraging;
            // Default thresholds: flee below 40 health from a ship within 5 units, and engage
            // above 70 health when a ship is within 3.5 units.
            HealthScared = 40f;
            EscapeRange = 5f;
            HealthPreparedForCombat = 70f;
            AgreesiveRange = 3.5f;

            R = r;
            model = ShipModel;
            Collisionmodel = ShipCollisionModel;

            position = Position;
            this.Ships_heading = Ships_heading;

            //initial ship
            Ships_thrust = 0;
            Ships_angle = 0;
            radius = 0.6f;

            yawPitchRoll.X = Ships_heading;
            yawPitchRoll.Z = Ships_angle;
            yawPitchRoll.Y = 0;
            weapon = new WeaponsSystem();
            collision = Vector2.Zero;
            velocity = Vector3.Zero;
            rotation = Vector3.Zero;
            scale = 1f;
            alpha = 1f;
            Add_debris = Trigger.Zero;
            left_cannon_power = 0;
            left_cannon = fire_status.idle;
            // Here the reload clock starts at 0, so the AI's first left shot waits a full reload.
            left_reload_time = 0;
            PirateKing = false;
            KrackenMark = KrackenState.NONE;
            right_cannon_power = 0;

            // Without this the tumble used while sinking would start from the field's default of
            // zero anyway; the player constructor does not assign it.
            Sinking_rotation = Vector3.Zero;
            Add_debris = Trigger.Zero;
            moving = true;
            valid = true;
            GenerateWakeTime = 0f;

            ShowHealth = new TimedTrigger(1000f);
            ShowWeapon = new TimedTrigger(1000f);
            ShowOther = new TimedTrigger(1000f);
            ShowScores = new TimedTrigger(1000f);

            WeaponInfo = false;
            OtherInfo = false;
            HealthInfo = false;
            ScoresInfo = false;

            WeaponToShow = null;
            PositionMemory = new List<Vector3>();

            shipwrek = false;
            ShotsFired = 0;
            ShotsHit = 0;
            FavoriteWeapon = 0;
            ShipWrecked = 0;
            Deaths = 0;
            Kills = 0;
            FavoriteTarget = "";
            Nemesis = "";
            FireFireFire = false;
        }
        #endregion

        #region respawn ship
        /// <summary>
        /// Returns a sunk ship to play at the given spot. It resets pose, motion, both cannons and
        /// the collision push, clears the AI's position memory and gives about one second of
        /// safetime. Weapons, scores and AI state are kept, and a wreck is counted only when
        /// shipwrek was set.
        /// </summary>
        public void Respawn(Vector3 Position, float Ships_heading, int InitialHealth)
        {
            health = InitialHealth;

            position = Position;
            this.Ships_heading = Ships_heading;

            //initial ship
            Ships_thrust = 0;
            Ships_angle = 0;
            radius = 0.6f;

            valid = true;

            yawPitchRoll.X = Ships_heading;
            yawPitchRoll.Z = Ships_angle;
            yawPitchRoll.Y = 0;

            Add_debris = Trigger.Zero;
            collision = Vector2.Zero;
            // Any sail effect ends on respawn.
            sailing = SailStatus.normal;

            velocity = Vector3.Zero;
            rotation = Vector3.Zero;

            left_cannon_power = 0;
            left_cannon = fire_status.idle;
            // Both reload clocks restart at 0, so neither side can load until a full reload has
            // passed.
            left_reload_time = 0;

            right_cannon_power = 0;
            right_cannon = fire_status.idle;
            right_reload_time = 0;

            moving = true;
            GenerateWakeTime = 0f;
            PositionMemory = new List<Vector3>();

            // Clearing shipwrek here means each wreck is counted once.
            if (shipwrek)
            {
                shipwrek = false;
                ShipWrecked++;
            }
            FireFireFire = false;
            // Update counts this down by dt * 0.001, so protection lasts about 1000 ms of game
            // time.
            safetime = 1;
        }
        #endregion

        #region cannons X360 Retro
        /// <summary>
        /// Updates cannons with X360 controller states
        /// </summary>
        /// <param name="currentState">Controller state</param>
        /// <param name="dt">Elapsed time</param>
        public void CannonsX360Retro(GamePadState currentState, float dt)
        {
            #region switch weapons
            // Retro cannon control. A weapon switch reacts only on the frame a shoulder button
            // goes from released to pressed, so holding the button steps one weapon. PrevState
            // must hold the previous frame's pad state for this check to work.
            if (currentState.Buttons.LeftShoulder == ButtonState.Pressed)
            {
                if (PrevState.Buttons.LeftShoulder != ButtonState.Pressed)
                {
                    ShowWeapon.Event();//event, used to draw text
                    weapon.Previous();//switch weapon to previous in inventory
                    WeaponToShow = null;
                }
            }

            if (currentState.Buttons.RightShoulder == ButtonState.Pressed)
            {
                if (PrevState.Buttons.RightShoulder != ButtonState.Pressed)
                {
                    ShowWeapon.Event();
                    weapon.Next();
                    WeaponToShow = null;
                }
            }
            #endregion

            #region cannons
            // The left trigger drives the left broadside and the right trigger the right one; they
            // are swapped while stering_reversed.
            float fire = currentState.Triggers.Left;
            if (sailing == SailStatus.stering_reversed)
            {
                fire = currentState.Triggers.Right;
            }
            //weapon reload
            right_reload_time += dt;
            // Both reload clocks advance every frame, in milliseconds, including while a cannon is
            // loading.
            left_reload_time += dt;

            // A fired cannon holds its power and reload clock at 0 until the trigger is fully
            // released, so holding the trigger cannot fire twice.
            if (left_cannon == fire_status.fired)
            {
                left_cannon_power = 0;
                left_reload_time = 0;
                if (fire == 0)
                {
                    left_cannon = fire_status.idle;
                }
            }
            // While loading, power follows the trigger upward, and the first frame the trigger
            // reads lower than the stored power, the cannon fires. For readings 0.3, then 0.8,
            // then 0.6, power becomes 0.3 and then 0.8, and 0.6 < 0.8 sets fire with power 0.8.
            if (left_cannon == fire_status.loading)
            {
                if (fire < left_cannon_power)
                {
                    left_cannon = fire_status.fire;//fire!
                }
                else
                {
                    left_cannon_power = fire;
                }
            }
            // Loading starts only when the trigger is above 0.1 and the reload time exceeds
            // weapon.ReloadTime(). This check runs after the fired check, which leaves reload time
            // at 0, so a cannon never goes from fired to loading in the same frame.
            if (left_cannon == fire_status.idle)
            {
                if (fire > 0.1f)
                {
                    if (left_reload_time > weapon.ReloadTime())
                    {
                        left_cannon_power = fire;
                        left_cannon = fire_status.loading;
                    }
                }
            }

            // The right side repeats the same three stages with the other trigger.
            float fire2 = currentState.Triggers.Right;
            if (sailing == SailStatus.stering_reversed)
            {
                fire2 = currentState.Triggers.Left;
            }
            //right cannons
            if (right_cannon == fire_status.fired)
            {
                right_cannon_power = 0;
                right_reload_time = 0;
                if (fire2 == 0)
                {
                    right_cannon = fire_status.idle;
                }
            }
            if (right_cannon == fire_status.loading)
            {
                if (fire2 < right_cannon_power)
                {
                    right_cannon = fire_status.fire;//fire!
                }
                else
                {
                    right_cannon_power = fire2;
                }
            }

            if (right_cannon == fire_status.idle)
            {
                if (fire2 > 0.1f)
                {
                    if (right_reload_time > weapon.ReloadTime())
                    {
                        right_cannon_power = fire2;
                        right_cannon = fire_status.loading;
                    }
                }
            }
            #endregion
        }
        #endregion

        #region cannons X360 Modern
        /// <summary>
        /// Updates cannons with X360 controller states
        /// </summary>
        /// <param name="currentState">Controller state</param>
        /// <param name="dt">Elapsed time</param>
        public void CannonsX360Modern(GamePadState currentState, float dt)
        {
            #region switch weapons
            // Modern cannon control. Weapon switching works exactly as in the Retro method, on the
            // press edge of a shoulder button.
            if (currentState.Buttons.LeftShoulder == ButtonState.Pressed)
            {
                if (PrevState.Buttons.LeftShoulder != ButtonState.Pressed)
                {
                    ShowWeapon.Event();//event, used to draw text
                    weapon.Previous();//switch weapon to previous in inventory
                    WeaponToShow = null;
                }
            }

            if (currentState.Buttons.RightShoulder == ButtonState.Pressed)
            {
                if (PrevState.Buttons.RightShoulder != ButtonState.Pressed)
                {
                    ShowWeapon.Event();
                    weapon.Next();
                    WeaponToShow = null;
                }
            }
            #endregion

            #region cannons
            // As in the Retro method, the right trigger drives the right broadside and the left
            // trigger the left one, swapped while stering_reversed. Only the order of the
            // reload-clock updates differs.
            float fire = currentState.Triggers.Right;
            if (sailing == SailStatus.stering_reversed)
            {
                fire = currentState.Triggers.Left;
            }
            float fire2 = currentState.Triggers.Left;
            if (sailing == SailStatus.stering_reversed)
            {
                fire2 = currentState.Triggers.Right;
            }
            //weapon reload
            left_reload_time += dt;

            // Same release-to-fire cycle as the Retro method: power tracks the rising trigger, and
            // a reading below it fires.
            if (left_cannon == fire_status.fired)
            {
                left_cannon_power = 0;
                left_reload_time = 0;
                if (fire2 == 0)
                {
                    left_cannon = fire_status.idle;
                }
            }
            if (left_cannon == fire_status.loading)
            {
                if (fire2 < left_cannon_power)
                {
                    left_cannon = fire_status.fire;//fire!
                }
                else
                {
                    left_cannon_power = fire2;
                }
            }
            if (left_cannon == fire_status.idle)
            {
                if (fire2 > 0.1f)
                {
                    if (left_reload_time > weapon.ReloadTime())
                    {
                        left_cannon_power = fire2;
                        left_cannon = fire_status.loading;
                    }
                }
            }

            right_reload_time += dt;
            //right cannons
            if (right_cannon == fire_status.fired)
            {
                right_cannon_power = 0;
                right_reload_time = 0;
                if (fire == 0)
                {
                    right_cannon = fire_status.idle;
                }
            }
            if (right_cannon == fire_status.loading)
            {
                if (fire < right_cannon_power)
                {
                    right_cannon = fire_status.fire;//fire!
                }
                else
                {
                    right_cannon_power = fire;
                }
            }

            if (right_cannon == fire_status.idle)
            {
                if (fire > 0.1f)
                {
                    if (right_reload_time > weapon.ReloadTime())
                    {
                        right_cannon_power = fire;
                        right_cannon = fire_status.loading;
                    }
                }
            }

            #endregion
        }
        #endregion

        #region cannons X360 New
        /// <summary>
        /// Updates cannons with X360 controller states
        /// </summary>
        /// <param name="currentState">Controller state</param>
        /// <param name="dt">Elapsed time</param>
        public void CannonsX360New(GamePadState currentState, float dt)
        {
            #region switch weapons
            // Arcade cannon control. Weapon switching is the same, but the triggers no longer
            // fire.
            if (currentState.Buttons.LeftShoulder == ButtonState.Pressed)
            {
                if (PrevState.Buttons.LeftShoulder != ButtonState.Pressed)
                {
                    ShowWeapon.Event();//event, used to draw text
                    weapon.Previous();//switch weapon to previous in inventory
                    WeaponToShow = null;
                }
            }

            if (currentState.Buttons.RightShoulder == ButtonState.Pressed)
            {
                if (PrevState.Buttons.RightShoulder != ButtonState.Pressed)
                {
                    ShowWeapon.Event();
                    weapon.Next();
                    WeaponToShow = null;
                }
            }
            #endregion

            #region cannons
            // The triggers only set broadside_tilt: a full left trigger gives +0.35, and when the
            // left trigger is untouched, a full right trigger gives -0.35. Firing happens in
            // StearX360NewStyle once the ship lines up.
            float fire = currentState.Triggers.Left;
            broadside_tilt = fire * 0.35f;
            float fire2 = currentState.Triggers.Right;
            if (broadside_tilt == 0f)
            {
                broadside_tilt = -fire2 * 0.35f;
            }
            //weapon reload
            left_reload_time += dt;

            // Here a fired cannon goes straight back to idle without waiting for a trigger
            // release.
            if (left_cannon == fire_status.fired)
            {
                left_cannon_power = 0;
                left_reload_time = 0;
                left_cannon = fire_status.idle;
            }
            // Once reloaded, the cannon waits in loading for the steering method to fire it;
            // left_cannon_power stays 0 in this layout.
            if (left_cannon == fire_status.idle)
            {
                if (left_reload_time > weapon.ReloadTime())
                {
                    left_cannon = fire_status.loading;
                }
            }

            right_reload_time += dt;
            //right cannons
            if (right_cannon == fire_status.fired)
            {
                right_cannon_power = 0;
                right_reload_time = 0;
                right_cannon = fire_status.idle;
            }

            if (right_cannon == fire_status.idle)
            {
                if (right_reload_time > weapon.ReloadTime())
                {
                    right_cannon = fire_status.loading;
                }
            }

            #endregion
        }
        #endregion

        #region cannons X360 FPS
        /// <summary>
        /// Updates cannons with X360 controller states
        /// </summary>
        /// <param name="currentState">Controller state</param>
        /// <param name="dt">Elapsed time</param>
        public void CannonsX360FPS(GamePadState currentState, float dt)
        {
            #region switch weapons
            // FPS cannon control. Weapon switching is unchanged.
            if (currentState.Buttons.LeftShoulder == ButtonState.Pressed)
            {
                if (PrevState.Buttons.LeftShoulder != ButtonState.Pressed)
                {
                    ShowWeapon.Event();//event, used to draw text
                    weapon.Previous();//switch weapon to previous in inventory
                    WeaponToShow = null;
                }
            }

            if (currentState.Buttons.RightShoulder == ButtonState.Pressed)
            {
                if (PrevState.Buttons.RightShoulder != ButtonState.Pressed)
                {
                    ShowWeapon.Event();
                    weapon.Next();
                    WeaponToShow = null;
                }
            }
            #endregion

            #region cannons
            // The left trigger sets a one-sided tilt between 0 and 0.35. The right trigger's value
            // is stored in cannon_power, and StearX360FPSStyle compares against it on the next
            // frame.
            float tiltTrigger = currentState.Triggers.Left;
            broadside_tilt = tiltTrigger * 0.35f;

            cannon_power = currentState.Triggers.Right;

            //weapon reload
            left_reload_time += dt;

            // Both sides share cannon_power, so a reset on either side zeroes it for both.
            if (left_cannon == fire_status.fired)//reset cannon
            {
                cannon_power = 0;
                left_reload_time = 0;
                left_cannon = fire_status.idle;
            }

            // Reloaded cannons wait in loading until the steering method fires them.
            if (left_cannon == fire_status.idle)
            {
                if (left_reload_time > weapon.ReloadTime())
                {
                    left_cannon = fire_status.loading;//ready for use
                }
            }

            right_reload_time += dt;

            //right cannons
            if (right_cannon == fire_status.fired)
            {
                cannon_power = 0;
                right_reload_time = 0;
                right_cannon = fire_status.idle;
            }

            if (right_cannon == fire_status.idle)
            {
                if (right_reload_time > weapon.ReloadTime())
                {
                    right_cannon = fire_status.loading;//ready for use
                }
            }


            #endregion
        }
        #endregion

        #region cannons PC
        /// <summary>
        /// Updates cannons with mouse and keyboard states
        /// </summary>
        /// <param name="dt">Elapsed time</param>
        public void CannonsPC(float dt)
        {
            #region switch weapons
            // W selects the previous weapon and E the next one. Each acts once per key press,
            // because the previous keyboard state must show the key up.
            if (CurrentKeyState.IsKeyDown(Keys.W) && !PrevKeyState.IsKeyDown(Keys.W))
            {
                ShowWeapon.Event();//event, used to draw text
                weapon.Previous();//switch weapon to previous in inventory
                WeaponToShow = null;
            }

            if (CurrentKeyState.IsKeyDown(Keys.E) && !PrevKeyState.IsKeyDown(Keys.E))
            {
                ShowWeapon.Event();
                weapon.Next();
                WeaponToShow = null;
            }
            #endregion
            #region cannons

            // Left Shift works as a full-strength trigger: power loads at 1, and the shot goes on
            // release, when 0 falls below 1.
            float fire = 0;
            left_reload_time += dt;
            if (CurrentKeyState.IsKeyDown(Keys.LeftShift))//PC left side
            {
                fire = 1;
            }

            if (left_cannon == fire_status.fired)//fired
            {
                left_cannon_power = 0;
                left_reload_time = 0;
                if (fire == 0)
                {
                    left_cannon = fire_status.idle;
                }
            }

            if (left_cannon == fire_status.loading)//load firepower
            {
                if (fire < left_cannon_power)
                {
                    left_cannon = fire_status.fire;//fire!
                }
                else
                {
                    left_cannon_power = fire;
                }
            }

            if (left_cannon == fire_status.idle)//make cannon ready to load cannonballs
            {
                if (fire > 0.1f)
                {
                    if (left_reload_time > weapon.ReloadTime())
                    {
                        left_cannon_power = fire;
                        left_cannon = fire_status.loading;
                    }
                }
            }

            // Right Shift drives the right broadside in the same way.
            float fire2 = 0;
            right_reload_time += dt;
            if (CurrentKeyState.IsKeyDown(Keys.RightShift))//PC right side
            {
                fire2 = 1;
            }

            if (right_cannon == fire_status.fired)//fired
            {
                right_cannon_power = 0;
                right_reload_time = 0;
                if (fire2 == 0)
                {
                    right_cannon = fire_status.idle;
                }
            }

            if (right_cannon == fire_status.loading)//load firepower
            {
                if (fire2 < right_cannon_power)
                {
                    right_cannon = fire_status.fire;//fire!
                }
                else
                {
                    right_cannon_power = fire2;
                }
            }

            if (right_cannon == fire_status.idle)//make cannon ready to load cannonballs
            {
                if (fire2 > 0.1f)
                {
                    if (right_reload_time > weapon.ReloadTime())
                    {
                        right_cannon_power = fire2;
                        right_cannon = fire_status.loading;
                    }
                }
            }
            #endregion
        }
        #endregion

        #region Steering X360 retro style
        /// <summary>
        /// Steers ship according to X360s controller state according teh Retro control style
        /// </summary>
        /// <param name="currentState">The controller state</param>
        /// <param name="t">Current timestamp</param>
        /// <param name="dt">Elapsed time</param>
        public void StearX360RetroStyle(GamePadState currentState, float t, float dt)
        {
            // Retro steering turns the heading in proportion to the left stick's X and the elapsed
            // time. At dt 16 ms and full deflection the heading changes by 16 * 1 * 0.003 = 0.048
            // radians per frame.
            LeftStick = Vector2.Zero;
            RightStick = Vector2.Zero;

            switch (sailing)
            {
                case SailStatus.stering_reversed:
                    // While reversed, a new random drift between -1 and 0.99 is chosen after a
                    // random 5..299 ms, and DrunkFireLeft flips at each change.
                    if (t > DrunkDirectionTime)
                    {
                        DrunkDirection = R.Next(-100, 100) / 100f;
                        DrunkDirectionTime = t + R.Next(5, 300);
                        DrunkFireLeft = !DrunkFireLeft;
                    }
                    LeftStick = currentState.ThumbSticks.Left;
                    // The drift is added to the stick, and thrust gets a 0.5 offset, so a centred
                    // stick still gives 0.5 * 0.015 = 0.0075 thrust and the ship keeps sailing.
                    Ships_heading -= dt * (LeftStick.X + DrunkDirection) * 0.003f;
                    Ships_thrust = (LeftStick.Y + 0.5f) * 0.015f;
                    RightStick = currentState.ThumbSticks.Right;
                    // Reversed roll is linear in the right stick, unlike the squared response in
                    // the normal case.
                    Ships_angle = RightStick.X * 0.35f;
                    break;
                default:
                    LeftStick = currentState.ThumbSticks.Left;
                    Ships_heading -= dt * LeftStick.X * 0.003f;
                    // Thrust is the left stick's Y times 0.015. Pulling back gives negative
                    // thrust, which Update never ramps speed toward, so the ship only slows.
                    Ships_thrust = LeftStick.Y * 0.015f;
                    RightStick = currentState.ThumbSticks.Right;
                    // Roll keeps the stick's sign but squares its size: X = 0.5 gives 0.5 * 0.5 *
                    // 0.35 = 0.0875, and full deflection gives 0.35.
                    Ships_angle = RightStick.X * Math.Abs(RightStick.X) * 0.35f;
                    break;
            }
            // The rudder follows the raw left stick X.
            turn_angle = LeftStick.X;
        }
        #endregion

        #region Steering X360 Modern style
        /// <summary>
        /// Steers ship according to X360s controller state according to the Modern control style
        /// </summary>
        /// <param name="currentState">The controller state</param>
        /// <param name="t">Current timestamp</param>
        /// <param name="dt">Elapsed time</param>
        public void StearX360ModernStyle(GamePadState currentState, float t, float dt)
        {
            // Modern steering points the ship where the left stick points instead of turning it.
            // The stick angle becomes a target heading, the ship turns toward it by at most
            // ShipTurnSpeed per update, and it drives forward only once nearly aligned.
            LeftStick = Vector2.Zero;
            RightStick = Vector2.Zero;
            LeftStick = currentState.ThumbSticks.Left;
            RightStick = currentState.ThumbSticks.Right;
            turn_angle = 0f;

            // The drift, ±45 degrees expressed in radians, is redrawn every 150..599 ms. It is
            // zeroed just below unless stering_reversed, so it bends steering only while reversed.
            if (t > DrunkDirectionTime)
            {
                DrunkDirection = R.Next(-45, 45) / 180f * MathHelper.Pi;//make it drunk
                DrunkDirectionTime = t + R.Next(150, 600);
                DrunkFireLeft = !DrunkFireLeft;
            }

            if (sailing != SailStatus.stering_reversed)
            {
                DrunkDirection = 0;
            }

            // A stick shorter than 0.2 counts as centred.
            float stickLength = LeftStick.Length();
            float TurnGate = 0.2f;

            // While reversed this block runs even with a centred stick, steering toward heading 0
            // plus the drift.
            if (stickLength > TurnGate || sailing == SailStatus.stering_reversed)
            {
                var joyHeading = 0f;
                //calculate heading
                if (stickLength > TurnGate)
                {
                    // Stick to heading: atan(Y / X) lies between -pi/2 and pi/2, and pi is added
                    // when X >= 0. So (-1, 0) maps to 0, (1, 0) to pi, (0, -1) to pi/2 and (0, 1)
                    // to 3pi/2. With X = 0 the division gives an infinity, which Math.Atan turns
                    // into ±pi/2.
                    joyHeading = (float)Math.Atan(LeftStick.Y / LeftStick.X);
                    if (LeftStick.X >= 0)
                    {
                        joyHeading += MathHelper.Pi;
                    }
                }
                // Adding the drift can leave the 0..2pi range, so a single wrap by 2pi brings the
                // target back; Ships_heading is then wrapped the same way.
                var turnHeading = joyHeading + DrunkDirection;
                if (turnHeading > MathHelper.TwoPi)
                {
                    turnHeading -= MathHelper.TwoPi;
                }
                if (turnHeading < 0)
                {
                    turnHeading += MathHelper.TwoPi;
                }

                //Actual sail Heading
                if (Ships_heading > MathHelper.TwoPi)
                {
                    Ships_heading -= MathHelper.TwoPi;
                }
                if (Ships_heading < 0)
                {
                    Ships_heading += MathHelper.TwoPi;
                }

                // Shortest angular distance between the two headings. For example, 0.1 and 6.2
                // radians give min(6.1, 2pi - 6.1) ≈ 0.18.
                var headingError = MathHelper.Min(Math.Abs(turnHeading - Ships_heading),
                                       (float)((Math.PI * 2) - Math.Abs(turnHeading - Ships_heading)));
                // The step is the error clamped to ShipTurnSpeed, so large errors turn 0.05 rad
                // per update and small ones close exactly.
                var heading_change = MathHelper.Clamp(headingError, 0, ShipTurnSpeed);

                var change = turnHeading - Ships_heading;
                // The rudder shows -0.5 or 0.5 only when the signed step is larger than a tenth of
                // ShipTurnSpeed; smaller corrections leave it at 0.
                if (heading_change * Math.Sign(change) > ShipTurnSpeed / 10f)
                {
                    turn_angle = -0.5f;
                }
                if (heading_change * Math.Sign(change) < -ShipTurnSpeed / 10f)
                {
                    turn_angle = 0.5f;
                }
                // No thrust until the heading is within 0.1 rad of the stick direction. After
                // that, thrust grows with the stick length beyond the gate: a full stick gives (1
                // - 0.2) * 0.015 = 0.012.
                if (headingError > 0.1f)
                {
                    Ships_thrust = 0;
                }
                else
                {
                    Ships_thrust = (stickLength - TurnGate) * 0.015f;
                }
                // The raw difference decides which way is shorter. Below pi the ship follows the
                // sign of change; otherwise it turns the other way, across the 0/2pi seam. With
                // target 0.1 and heading 6.2, change is -6.1, so the ship turns positive and wraps
                // past 2pi.
                if (Math.Abs(change) < Math.PI)
                {
                    Ships_heading += heading_change * Math.Sign(change);
                }
                else
                {
                    Ships_heading += -heading_change * Math.Sign(change);
                }
            }
            else
            {
                Ships_thrust = 0f;
            }
            // Reversed sailing overrides thrust with a constant 0.0075.
            if (sailing == SailStatus.stering_reversed)
            {
                Ships_thrust = 0.0075f;
            }
            // Roll resets every frame and is set again only by a strong right-stick push below.
            Ships_angle = 0f;

            #region leftfire
            // The right stick aims the broadside. With more than 0.4 deflection its direction
            // becomes an aim heading, and the ship turns so the aimed direction lies abeam.
            stickLength = RightStick.Length();
            float fireGate = 0.4f;
            if (stickLength > fireGate)
            {
                var joyHeading = (float)Math.Atan(RightStick.Y / RightStick.X);
                if (RightStick.X >= 0)
                {
                    joyHeading += MathHelper.Pi;
                }
                var turnHeading = joyHeading + DrunkDirection;
                // turnLeft and turnRight are the two headings that put the aim direction off one
                // broadside or the other. The nearer one is chosen below, with side -1 for
                // turnLeft and 1 for turnRight.
                var turnLeft = turnHeading + MathHelper.PiOver2;
                var turnRight = turnHeading - MathHelper.PiOver2;
                if (turnLeft > MathHelper.TwoPi)
                {
                    turnLeft -= MathHelper.TwoPi;
                }
                if (turnLeft < 0)
                {
                    turnLeft += MathHelper.TwoPi;
                }
                if (turnRight > MathHelper.TwoPi)
                {
                    turnRight -= MathHelper.TwoPi;
                }
                if (turnRight < 0)
                {
                    turnRight += MathHelper.TwoPi;
                }

                //Actual sail Heading
                if (Ships_heading > MathHelper.TwoPi)
                {
                    Ships_heading -= MathHelper.TwoPi;
                }
                if (Ships_heading < 0)
                {
                    Ships_heading += MathHelper.TwoPi;
                }

                // Shortest angular errors to each candidate heading, computed the same way as
                // headingError.
                var leftError = MathHelper.Min(Math.Abs(turnLeft - Ships_heading),
                                               (float)((Math.PI * 2) - Math.Abs(turnLeft - Ships_heading)));
                var rightError = MathHelper.Min(Math.Abs(turnRight - Ships_heading),
                                               (float)((Math.PI * 2) - Math.Abs(turnRight - Ships_heading)));
                float change = leftError;
                turnHeading = turnLeft;
                var side = -1f;
                if (leftError > rightError)
                {
                    change = rightError;
                    turnHeading = turnRight;
                    side = 1f;
                }
                // The chosen heading is steered toward at up to ShipTurnSpeed per update whatever
                // the left stick does, so in this style both sticks can turn the ship in the same
                // frame.
                var heading_change = MathHelper.Clamp(change, 0, ShipTurnSpeed);
                change = turnHeading - Ships_heading;

                if (heading_change * Math.Sign(change) > ShipTurnSpeed / 10f)
                {
                    turn_angle = -0.5f;
                }
                if (heading_change * Math.Sign(change) < -ShipTurnSpeed / 10f)
                {
                    turn_angle = 0.5f;
                }
                if (Math.Abs(change) < Math.PI)
                {
                    Ships_heading += heading_change * Math.Sign(change);
                }
                else
                {
                    Ships_heading += -heading_change * Math.Sign(change);
                }

                //Firing of cannons
                if (stickLength > 0.7f)//quick fire the gun!
                {
                    // Past 0.7 the ship rolls toward the chosen side. The remaining error is
                    // folded into 0..pi/2, and alignment falls from 1 at zero error to 0 at pi/2.
                    // Roll grows with how far the stick is past 0.7: length 1.0 at zero error
                    // gives (0.3 / 0.41) * 0.35 ≈ 0.256 rad times side. This style only rolls
                    // here; its cannons fire from the triggers.
                    change = Math.Abs(MathHelper.Min(leftError, rightError));
                    if (change > MathHelper.PiOver2) change = MathHelper.Pi - change;
                    float alignment = (float)(Math.PI / 2 - change) / (float)(Math.PI / 2);
                    Ships_angle = ((stickLength - 0.7f) / (1.11f - 0.7f)) * 0.35f * side * alignment;
                }
            }
            #endregion
        }
        #endregion

        #region Steering X360 new style
        /// <summary>
        /// Steers ship according to X360s controller state according to the new control style
        /// </summary>
        /// <param name="currentState">The controller state</param>
        /// <param name="t">Current timestamp</param>
        /// <param name="dt">Elapsed time</param>
        public void StearX360NewStyle(GamePadState currentState, float t, float dt)
        {
            // Arcade steering. The left stick steers and drives as in the Modern style, while the
            // right stick both aims and fires, and it turns the ship only while the left stick is
            // idle.
            LeftStick = Vector2.Zero;
            RightStick = Vector2.Zero;
            LeftStick = currentState.ThumbSticks.Left;
            RightStick = currentState.ThumbSticks.Right;
            turn_angle = 0f;

            if (t > DrunkDirectionTime)
            {
                DrunkDirection = R.Next(-45, 45) / 180f * MathHelper.Pi;//make it drunk
                DrunkDirectionTime = t + R.Next(150, 600);
                DrunkFireLeft = !DrunkFireLeft;
            }

            if (sailing != SailStatus.stering_reversed)
            {
                DrunkDirection = 0;
            }

            float stickLength = LeftStick.Length();
            float TurnGate = 0.2f;
            // going records that the left stick, or reversed sailing, is steering this frame. It
            // blocks right-stick turning and widens the firing gate.
            bool going = false; 

            if (stickLength > TurnGate || sailing == SailStatus.stering_reversed)
            {
                var joyHeading = 0f;
                //calculate heading
                if (stickLength > TurnGate)
                {
                    joyHeading = (float)Math.Atan(LeftStick.Y / LeftStick.X);
                    if (LeftStick.X >= 0)
                    {
                        joyHeading += MathHelper.Pi;
                    }
                }
                going = true;
                var turnHeading = joyHeading + DrunkDirection;
                if (turnHeading > MathHelper.TwoPi)
                {
                    turnHeading -= MathHelper.TwoPi;
                }
                if (turnHeading < 0)
                {
                    turnHeading += MathHelper.TwoPi;
                }

                //Actual sail Heading
                if (Ships_heading > MathHelper.TwoPi)
                {
                    Ships_heading -= MathHelper.TwoPi;
                }
                if (Ships_heading < 0)
                {
                    Ships_heading += MathHelper.TwoPi;
                }

                var headingError = MathHelper.Min(Math.Abs(turnHeading - Ships_heading),
                                       (float)((Math.PI * 2) - Math.Abs(turnHeading - Ships_heading)));
                var heading_change = MathHelper.Clamp(headingError, 0, ShipTurnSpeed);

                var change = turnHeading - Ships_heading;
                if (heading_change * Math.Sign(change) > ShipTurnSpeed / 10f)
                {
                    turn_angle = -0.5f;
                }
                if (heading_change * Math.Sign(change) < -ShipTurnSpeed / 10f)
                {
                    turn_angle = 0.5f;
                }
                if (headingError > 0.1f)
                {
                    Ships_thrust = 0;
                }
                else
                {
                    Ships_thrust = (stickLength - TurnGate) * 0.015f;
                }
                if (Math.Abs(change) < Math.PI)
                {
                    Ships_heading += heading_change * Math.Sign(change);
                }
                else
                {
                    Ships_heading += -heading_change * Math.Sign(change);
                }
            }
            else
            {
                Ships_thrust = 0f;
            }
            if (sailing == SailStatus.stering_reversed)
            {
                Ships_thrust = 0.0075f;
            }
            Ships_angle = 0f;

            #region leftfire
            //if the joystick is over the deadzone

            stickLength = RightStick.Length();
            float fireGate = 0.4f;
            // A right stick past 0.4 picks a broadside heading, as in the Modern style.
            if (stickLength > fireGate)
            {
                var joyHeading = (float)Math.Atan(RightStick.Y / RightStick.X);
                if (RightStick.X >= 0)
                {
                    joyHeading += MathHelper.Pi;
                }
                var turnHeading = joyHeading + DrunkDirection;
                var turnLeft = turnHeading + MathHelper.PiOver2;
                var turnRight = turnHeading - MathHelper.PiOver2;
                if (turnLeft > MathHelper.TwoPi)
                {
                    turnLeft -= MathHelper.TwoPi;
                }
                if (turnLeft < 0)
                {
                    turnLeft += MathHelper.TwoPi;
                }
                if (turnRight > MathHelper.TwoPi)
                {
                    turnRight -= MathHelper.TwoPi;
                }
                if (turnRight < 0)
                {
                    turnRight += MathHelper.TwoPi;
                }

                //Actual sail Heading
                if (Ships_heading > MathHelper.TwoPi)
                {
                    Ships_heading -= MathHelper.TwoPi;
                }
                if (Ships_heading < 0)
                {
                    Ships_heading += MathHelper.TwoPi;
                }

                var leftError = MathHelper.Min(Math.Abs(turnLeft - Ships_heading),
                                               (float)((Math.PI * 2) - Math.Abs(turnLeft - Ships_heading)));
                var rightError = MathHelper.Min(Math.Abs(turnRight - Ships_heading),
                                               (float)((Math.PI * 2) - Math.Abs(turnRight - Ships_heading)));
                float change = leftError;
                turnHeading = turnLeft;
                var side = -1f;
                if (leftError > rightError)
                {
                    change = rightError;
                    turnHeading = turnRight;
                    side = 1f;
                }
                var heading_change = MathHelper.Clamp(change, 0, ShipTurnSpeed);
                change = turnHeading - Ships_heading;
                //Turn slowly towards the original condition
                if (heading_change * Math.Sign(change) > ShipTurnSpeed / 10f)
                {
                    turn_angle = -0.5f;
                }
                if (heading_change * Math.Sign(change) < -ShipTurnSpeed / 10f)
                {
                    turn_angle = 0.5f;
                }
                // Right-stick turning applies only when the left stick is not already steering.
                if (!going)
                {
                    if (Math.Abs(change) < Math.PI)
                    {
                        Ships_heading += heading_change * Math.Sign(change);
                    }
                    else
                    {
                        Ships_heading += -heading_change * Math.Sign(change);
                    }
                }

                //Firing of cannons
                var firingGate = 10f / 360f;
                // The gate is compared against the clamped step heading_change: 10/360 ≈ 0.028 rad
                // when stationary and 45/360 = 0.125 when going. With the default ShipTurnSpeed of
                // 0.05 the step never exceeds 0.05, so while going, any right-stick push past 0.4
                // releases a loaded cannon.
                if (going)
                {
                    firingGate = 45f / 360f;
                }

                if (heading_change < firingGate)//quick fire the gun!
                {//center of cannon is in frnt of ship..
                    // side > 0 means the right-hand broadside heading was chosen, yet this
                    // releases left_cannon; the side pairing must stay consistent with the
                    // turn_angle sign and the broadside direction used elsewhere.
                    if (side > 0)
                    {
                        if (left_cannon == fire_status.loading)
                        {
                            left_cannon = fire_status.fire;//fire lefty 
                        }
                    }
                    else if (right_cannon == fire_status.loading)
                    {
                        right_cannon = fire_status.fire;//fire righty
                    }
                    // The ship rolls by the trigger-set tilt toward the firing side; a full left
                    // trigger gives 0.35 * side.
                    Ships_angle = side * broadside_tilt;
                }
            }
            #endregion
        }
        #endregion

        #region Steering X360 FPS
        /// <summary>
        /// Steers ship according to X360s controller state according to the FPS control style
        /// </summary>
        /// <param name="currentState">The controller state</param>
        /// <param name="t">Current timestamp</param>
        /// <param name="dt">Elapsed time</param>
        public void StearX360FPSStyle(GamePadState currentState, float t, float dt)
        {
            // FPS steering matches the Arcade style, except that a loaded cannon fires only when
            // the right trigger is easing off compared with the value CannonsX360FPS stored last
            // frame.
            LeftStick = Vector2.Zero;
            RightStick = Vector2.Zero;
            LeftStick = currentState.ThumbSticks.Left;
            RightStick = currentState.ThumbSticks.Right;
            turn_angle = 0f;

            if (t > DrunkDirectionTime)
            {
                DrunkDirection = R.Next(-45, 45) / 180f * MathHelper.Pi;//make it drunk
                DrunkDirectionTime = t + R.Next(150, 600);
                DrunkFireLeft = !DrunkFireLeft;
            }

            if (sailing != SailStatus.stering_reversed)
            {
                DrunkDirection = 0;
            }

            float stickLength = LeftStick.Length();
            float TurnGate = 0.2f;
            bool going = false;

            if (stickLength > TurnGate || sailing == SailStatus.stering_reversed)
            {
                var joyHeading = 0f;
                //calculate heading
                if (stickLength > TurnGate)
                {
                    joyHeading = (float)Math.Atan(LeftStick.Y / LeftStick.X);
                    if (LeftStick.X >= 0)
                    {
                        joyHeading += MathHelper.Pi;
                    }
                }
                going = true;
                var turnHeading = joyHeading + DrunkDirection;
                if (turnHeading > MathHelper.TwoPi)
                {
                    turnHeading -= MathHelper.TwoPi;
                }
                if (turnHeading < 0)
                {
                    turnHeading += MathHelper.TwoPi;
                }

                //Actual sail Heading
                if (Ships_heading > MathHelper.TwoPi)
                {
                    Ships_heading -= MathHelper.TwoPi;
                }
                if (Ships_heading < 0)
                {
                    Ships_heading += MathHelper.TwoPi;
                }

                var headingError = MathHelper.Min(Math.Abs(turnHeading - Ships_heading),
                                       (float)((Math.PI * 2) - Math.Abs(turnHeading - Ships_heading)));
                var heading_change = MathHelper.Clamp(headingError, 0, ShipTurnSpeed);

                var change = turnHeading - Ships_heading;
                if (heading_change * Math.Sign(change) > ShipTurnSpeed / 10f)
                {
                    turn_angle = -0.5f;
                }
                if (heading_change * Math.Sign(change) < -ShipTurnSpeed / 10f)
                {
                    turn_angle = 0.5f;
                }
                if (headingError > 0.1f)
                {
                    Ships_thrust = 0;
                }
                else
                {
                    Ships_thrust = (stickLength - TurnGate) * 0.015f;
                }
                if (Math.Abs(change) < Math.PI)
                {
                    Ships_heading += heading_change * Math.Sign(change);
                }
                else
                {
                    Ships_heading += -heading_change * Math.Sign(change);
                }
            }
            else
            {
                Ships_thrust = 0f;
            }
            if (sailing == SailStatus.stering_reversed)
            {
                Ships_thrust = 0.0075f;
            }
            Ships_angle = 0f;

            #region leftfire
            //if the joystick is over the deadzone

            stickLength = RightStick.Length();
            float fireGate = 0.4f;
            if (stickLength > fireGate)
            {
                var joyHeading = (float)Math.Atan(RightStick.Y / RightStick.X);
                if (RightStick.X >= 0)
                {
                    joyHeading += MathHelper.Pi;
                }
                var turnHeading = joyHeading + DrunkDirection;
                var turnLeft = turnHeading + MathHelper.PiOver2;
                var turnRight = turnHeading - MathHelper.PiOver2;
                if (turnLeft > MathHelper.TwoPi)
                {
                    turnLeft -= MathHelper.TwoPi;
                }
                if (turnLeft < 0)
                {
                    turnLeft += MathHelper.TwoPi;
                }
                if (turnRight > MathHelper.TwoPi)
                {
                    turnRight -= MathHelper.TwoPi;
                }
                if (turnRight < 0)
                {
                    turnRight += MathHelper.TwoPi;
                }

                //Actual sail Heading
                if (Ships_heading > MathHelper.TwoPi)
                {
                    Ships_heading -= MathHelper.TwoPi;
                }
                if (Ships_heading < 0)
                {
                    Ships_heading += MathHelper.TwoPi;
                }

                var leftError = MathHelper.Min(Math.Abs(turnLeft - Ships_heading),
                                               (float)((Math.PI * 2) - Math.Abs(turnLeft - Ships_heading)));
                var rightError = MathHelper.Min(Math.Abs(turnRight - Ships_heading),
                                               (float)((Math.PI * 2) - Math.Abs(turnRight - Ships_heading)));
                float change = leftError;
                turnHeading = turnLeft;
                var side = -1f;
                if (leftError > rightError)
                {
                    change = rightError;
                    turnHeading = turnRight;
                    side = 1f;
                }
                var heading_change = MathHelper.Clamp(change, 0, ShipTurnSpeed);
                change = turnHeading - Ships_heading;
                //Turn slowly towards the original condition
                if (heading_change * Math.Sign(change) > ShipTurnSpeed / 10f)
                {
                    turn_angle = -0.5f;
                }
                if (heading_change * Math.Sign(change) < -ShipTurnSpeed / 10f)
                {
                    turn_angle = 0.5f;
                }
                if (!going)
                {
                    if (Math.Abs(change) < Math.PI)
                    {
                        Ships_heading += heading_change * Math.Sign(change);
                    }
                    else
                    {
                        Ships_heading += -heading_change * Math.Sign(change);
                    }
                }

                //Firing of cannons
                var firingGate = 10f / 360f;
                if (going)
                {
                    firingGate = 45f / 360f;
                }

                if (heading_change < firingGate)//quick fire the gun!
                {//center of cannon is in frnt of ship..
                    // A steady or rising trigger keeps the cannon loaded, and only a falling one
                    // fires: 0.8 last frame and 0.5 now fires. After a reset cannon_power is 0,
                    // and nothing is below 0, so the next shot needs a fresh pull first.
                    var forpowerup = currentState.Triggers.Right;
                    if (side > 0)
                    {
                        if (left_cannon == fire_status.loading && forpowerup < cannon_power)
                        {
                            left_cannon = fire_status.fire;//fire lefty 
                        }
                    }
                    else if (right_cannon == fire_status.loading && forpowerup < cannon_power)
                    {
                        right_cannon = fire_status.fire;//fire righty
                    }
                    // The roll uses the tilt from the left trigger, which in this layout is never
                    // negative.
                    Ships_angle = side * broadside_tilt;
                }
            }
            #endregion
        }
        #endregion

        #region Steering PC
        /// <summary>
        /// Steers ship according to mouse and keyboard states
        /// </summary>
        /// <param name="dt">Elapsed time.</param>
        public void StearPC(float dt)
        {
            // Keyboard steering. The arrow keys set fixed turn and thrust values in LeftStick,
            // read fresh from Keyboard.GetState rather than from the stored key states. Holding
            // both Left and Right leaves Right's value, because Right is checked second.
            LeftStick = Vector2.Zero;
            if (Keyboard.GetState(PlayerIndex.One).IsKeyDown(Keys.Left))
            {
                LeftStick.X = 0.003f;
            }
            if (Keyboard.GetState(PlayerIndex.One).IsKeyDown(Keys.Right))
            {
                LeftStick.X = -0.003f;
            }
            if (Keyboard.GetState(PlayerIndex.One).IsKeyDown(Keys.Up))
            {
                LeftStick.Y = 0.01f;
            }
            if (Keyboard.GetState(PlayerIndex.One).IsKeyDown(Keys.Down))
            {
                LeftStick.Y = -0.01f;
            }
            switch (sailing)
            {
                case SailStatus.stering_reversed:
                    // Reversed sailing inverts the turn. Normally Left raises the heading by dt *
                    // 0.003, which is 0.048 rad for a 16 ms frame.
                    Ships_heading += -dt * LeftStick.X;
                    // Down sets thrust to -0.01, which Update never ramps speed toward, so the
                    // ship only slows under drag.
                    Ships_thrust = LeftStick.Y;
                    break;
                default:
                    Ships_heading += dt * LeftStick.X;
                    Ships_thrust = LeftStick.Y;
                    break;
            }

            Vector2 leanInput = Vector2.Zero;

            if (Keyboard.GetState(PlayerIndex.One).IsKeyDown(Keys.Z))
            {
                leanInput.X = -0.006f;
            }
            if (Keyboard.GetState(PlayerIndex.One).IsKeyDown(Keys.X))
            {
                leanInput.X = 0.006f;
            }

            // Writes the inherited alpha field and uses it as the decay rate of the lean. The
            // angle relaxes toward leanInput / alpha: holding Z settles at -0.006 / 0.04 = -0.15
            // rad. With no key held, a 16 ms frame multiplies the angle by 1 - 0.04 * 16 = 0.36.
            alpha = 0.04f;
            Ships_angle += -alpha * Ships_angle * dt + dt * leanInput.X;

            // The rudder moves only while a turn key is held; otherwise turn_angle keeps its last
            // value.
            if (LeftStick.X > 0.0025f)
            {
                turn_angle = -0.5f;
            }
            if (LeftStick.X < -0.0025f)
            {
                turn_angle = 0.5f;
            }
        }
        #endregion

        /// <summary>
        /// The AI's preferred firing distance for each weapon; types not listed get 3.
        /// </summary>
        public float weaponsrange(WeaponType localWeapon)
        {
            switch (localWeapon)
            {
                case WeaponType.AirStrike:
                    return 3.05f;
                case WeaponType.Basic:
                case WeaponType.BigBomb:
                case WeaponType.BottleOfRum:
                case WeaponType.RapidFire:
                    return 3.05f;
                case WeaponType.FloatingMine:
                    return 2f;
                case WeaponType.HomingRocket:
                    return 5f;
                case WeaponType.MonkeyBomb:
                    return 5f;
                case WeaponType.Torpedo:
                    return 5f;
                default:
                    return 3f;
            }
        }

        /// <summary>
        /// Half-width of the AI's firing band around weaponsrange, per weapon. Torpedo gives 5 ±
        /// 15, so the near edge is below 0 and any distance up to 20 falls inside.
        /// </summary>
        public float weaponsdiscrepancy(WeaponType localWeapon)
        {
            switch (localWeapon)
            {
                case WeaponType.AirStrike:
                    return 0.3f;
                case WeaponType.Basic:
                case WeaponType.BigBomb:
                case WeaponType.BottleOfRum:
                case WeaponType.RapidFire:
                    return 0.35f;
                case WeaponType.FloatingMine:
                    return 2f;
                case WeaponType.HomingRocket:
                    return 5f;
                case WeaponType.MonkeyBomb:
                    return 7f;
                case WeaponType.Torpedo:
                    return 15f;
                default:
                    return 0.1f;
            }
        }

        /// <summary>
        /// Rates how well a weapon suits a target at the given range and speed; the callers
        /// multiply this by ammunition, capped at 7, and by WeaponPreference, and keep the highest.
        /// Three tables apply: long range, a moving target (speed above 0.0001), and a stationary
        /// target.
        /// </summary>
        public float weaponsofchoice(WeaponType localWeapon, float range, float targetSpeed, bool longrange)
        {
            // Long range favours the homing rocket, the torpedo and the monkey bomb, rates
            // everything else 10 and excludes the floating mine.
            if (longrange)
            {
                if (localWeapon == WeaponType.FloatingMine)
                    return 0f;
                switch (localWeapon)
                {
                    case WeaponType.HomingRocket:
                        return 80f;
                    case WeaponType.MonkeyBomb:
                        return 50f;
                    case WeaponType.Torpedo:
                        return 70f;
                    default:
                        return 10f;
                }
            }
            // Against a moving target only Basic, RapidFire, HomingRocket and MonkeyBomb score.
            // Basic gets 100 at range 9, 30 at range 3 and 20 at range 6.
            if (targetSpeed > 0.0001f)
            {
                switch (localWeapon)
                {
                    case WeaponType.Basic:
                        if (range > 8f)
                            return 100f;
                        if (range < 5f && range > 2.5f)
                            return 30f;
                        return 20f;
                    case WeaponType.RapidFire:
                        if (range < 5f && range > 2.5f)
                            return 70f;
                        return 30f;
                    case WeaponType.HomingRocket:
                        if (range < 8f)
                            return 80f;
                        return 0f;
                    case WeaponType.MonkeyBomb:
                        if (range < 6f)
                            return 90f;
                        return 0f;
                    default:
                        return 0f;
                }
            }
            // Table for a stationary target; BigBomb scores only between 2.5 and 4 units.
            switch (localWeapon)
            {
                case WeaponType.AirStrike:
                    if (range > 7f && range < 8d)
                        return 50f;
                    return 10f;
                case WeaponType.Basic:
                    if (range > 8f)
                        return 100f;
                    if (range < 5f && range > 2.5f)
                        return 30f;
                    return 20f;
                case WeaponType.BigBomb:
                    if (range < 4f && range > 2.5f)
                        return 100f;
                    return 0f;
                case WeaponType.BottleOfRum:
                    if (range < 5f && range > 2.5f)
                        return 60f;
                    return 0f;
                case WeaponType.RapidFire:
                    if (range < 5f && range > 2.5f)
                        return 40f;
                    return 20f;
                case WeaponType.FloatingMine:
                    return 0f;
                case WeaponType.HomingRocket:
                    if (range < 7f)
                        return 80f;
                    return 0f;
                case WeaponType.MonkeyBomb:
                    if (range < 8f)
                        return 60f;
                    if (range < 5f)
                        return 60f;
                    return 0f;
                case WeaponType.Torpedo:
                    if (range < 8f)
                        return 70f;
                    return 0f;
                default:
                    return 0f;
            }
        }
        /// <summary>
        /// AI : Open seas decision making
        /// </summary>
        /// <param name="level">Level data</param>
        public void OpenSeas_AI_HIGHLEVEL(LevelMoving level)
        {
            // Decision step for open seas, run once per SHIPBOT call. The branch for the current
            // AIstatus updates targets and may switch AIstatus, but it still sets this pass's
            // IAaction, so a switch takes effect on the next call.
            switch (AIstatus)
            {
                case AIStatus.Attacking:
                    {
                        // Flee when health is below HealthScared, the cooldown has elapsed and the
                        // ship is not at the level boundary, and either there is no target or the
                        // target has more than 1.3 times our health. For example, 30 health
                        // against a 40-health target flees, since 40 > 39.
                        if (health < HealthScared && !StateChange.Active() && !level.AIDetectBoundary(position))//escape
                        {
                            if (target_ship == null)
                            {
                                AIstatus = AIStatus.Escaping;
                                StateChange.Event();
                            }
                            else if (target_ship.health > (1.3f * health))
                            {
                                ShipHitUs = null;
                                AIstatus = AIStatus.Escaping;
                                StateChange.Event();
                            }
                        }

                        // Whenever another living ship exists, the nearest one becomes the target,
                        // replacing any earlier choice, ShipHitUs included.
                        float shortestpath = float.PositiveInfinity;
                        foreach (Ship ship in Engine.Ships)
                        {
                            if (ship.health <= 0) continue;
                            if (ship == this) continue;
                            Vector3 offset = Vector3.Zero;
                            offset.X = ship.position.X - position.X;
                            offset.Y = ship.position.Y - position.Y;
                            offset.Z = ship.position.Z - position.Z;
                            float distance = offset.Length(); //true distance
                            if (distance < shortestpath)
                            {
                                target_ship = ship;
                                shortestpath = distance;
                            }
                        }

                        // Low special ammo with no ship within AgreesiveRange sends the ship
                        // foraging, but only if some valid chest still holds treasure.
                        if (weapon.SpecialAmmo() < AmmoLevel && shortestpath > AgreesiveRange && !StateChange.Active() && !level.AIDetectBoundary(position))
                        {
                            var treasureAvailable = false;
                            foreach (TreasureChest treasure in Engine.Treasures)
                            {
                                if (!treasure.valid) continue;
                                if (!treasure.treasure) continue;
                                treasureAvailable = true;
                            }
                            if (treasureAvailable)
                            {
                                AIstatus = AIStatus.Foraging;
                                StateChange.Event();
                            }
                        }

                        // A target that is no longer valid or has no health is dropped. The AI
                        // then falls back to ShipHitUs, then to the nearest living ship, and with
                        // none left it returns to Foraging.
                        if (target_ship != null && !target_ship.valid)
                        {
                            target_ship = null;
                        }
                        if (target_ship != null && target_ship.health <= 0)
                        {
                            target_ship = null;
                        }
                        if (target_ship == null)
                        {
                            if (ShipHitUs != null && ShipHitUs.valid && ShipHitUs.health > 0)
                            {
                                target_ship = ShipHitUs;
                            }
                            if (target_ship == null)
                            {
                                float shortestpath1 = float.PositiveInfinity;
                                foreach (Ship ship in Engine.Ships)
                                {
                                    if (ship.health <= 0) continue;
                                    if (ship == this) continue;
                                    Vector3 offset = Vector3.Zero;
                                    offset.X = ship.position.X - position.X;
                                    offset.Y = ship.position.Y - position.Y;
                                    offset.Z = ship.position.Z - position.Z;
                                    float distance = offset.Length(); //true distance
                                    if (distance < shortestpath1)
                                    {
                                        target_ship = ship;
                                        shortestpath1 = distance;
                                    }
                                }
                            }
                            if (target_ship == null)
                            {
                                ShipHitUs = null;
                                AIstatus = AIStatus.Foraging;
                                StateChange.Event();
                            }
                        }

                        if (target_ship != null)
                        {
                            // Weapon choice. Basic's own rating, without the ammunition or
                            // preference factors, is the bar to beat. Basic at 3 units against a
                            // moving target scores 30, while a HomingRocket with 2 rounds scores
                            // 80 * 2 * 1 = 160 and wins.
                            var weapond = WeaponType.Basic;
                            var delta = Vector3.Subtract(target_ship.position, position);
                            float targetDistance = delta.Length();
                            var bestRating = weaponsofchoice(WeaponType.Basic, targetDistance, target_ship.velocity.Length(), false);
                            for (int index = 0; index < WeaponPreference.Length; index++)
                            {
                                // Ammunition counts up to 7, so stock beyond 7 does not raise a
                                // weapon's rating further.
                                var ammunition = Math.Min(weapon.WeapondAmmo((WeaponType)index), 7);
                                var rating = weaponsofchoice((WeaponType)index, targetDistance, target_ship.velocity.Length(), false) * ammunition * WeaponPreference[index];
                                if (rating > bestRating)
                                {
                                    bestRating = rating;
                                    weapond = (WeaponType)index;
                                }
                            }
                            weapon.CurrentWeapond = weapond;
                            // Any recent shot that hit land forces the Basic weapon; once more
                            // than AIchange such shots have hit land, the ship flees and the count
                            // restarts.
                            if (LastShootHitLand > 0)
                            {
                                weapon.CurrentWeapond = WeaponType.Basic;
                            }
                            if (LastShootHitLand > AIchange)
                            {
                                LastShootHitLand = 0;
                                AIstatus = AIStatus.Escaping;
                                StateChange.Event();
                            }
                            weapon_discrepancy_modifier = 0;
                            // Both velocities must be non-zero before they are normalised.
                            // Opposite headings give 10 * 1 = 10, perpendicular ones 0, and
                            // headings in the same direction a negative value that is clamped to
                            // 0.
                            if (target_ship.velocity.Length() > 0 && velocity.Length() > 0)
                            {
                                weapon_discrepancy_modifier = 10 * Vector3.Dot(-Vector3.Normalize(target_ship.velocity), Vector3.Normalize(velocity));
                                if (weapon_discrepancy_modifier < 0) weapon_discrepancy_modifier = 0;
                            }

                            // Easy AI always fires Basic, overriding the rating above.
                            if (AIlevel == AIType.easy)
                            {
                                weapon.CurrentWeapond = WeaponType.Basic;
                            }
                            target_position = target_ship.position;
                        }
                        else
                        {
                            target_position = null;
                        }
                        // Range and tolerance follow whatever weapon ended up selected, including
                        // when there is no target.
                        current_weapon_range = weaponsrange(weapon.CurrentWeapond);
                        current_weapon_discrepancy = weaponsdiscrepancy(weapon.CurrentWeapond);
                        IAaction = IAAction.attack;
                    }
                    break;

                case AIStatus.Escaping:
                    {
                        // Escaping flees the nearest living ship by making it the target position;
                        // the low-level step reverses the direction. If no other living ship
                        // exists, target_ship and target_position keep their previous values.
                        float escapepath = float.PositiveInfinity;
                        foreach (Ship ship in Engine.Ships)
                        {
                            if (ship.health <= 0) continue;
                            if (ship == this) continue;
                            Vector3 offset = Vector3.Zero;
                            offset.X = ship.position.X - position.X;
                            offset.Y = ship.position.Y - position.Y;
                            offset.Z = ship.position.Z - position.Z;
                            float distance = offset.Length(); //true distance
                            if (distance < escapepath)
                            {
                                target_ship = ship;
                                escapepath = distance;
                            }
                        }
                        if (target_ship != null)
                        {
                            target_position = target_ship.position;
                        }
                        // At the level boundary the ship turns to fight without waiting for the
                        // cooldown.
                        if (level.AIDetectBoundary(position))
                        {
                            AIstatus = AIStatus.Attacking;
                            StateChange.Event();
                        }
                        // Once the nearest ship is beyond EscapeRange and the cooldown allows, the
                        // ship goes back to foraging and forgets who hit it.
                        if (escapepath > EscapeRange && !StateChange.Active())
                        {
                            ShipHitUs = null;
                            AIstatus = AIStatus.Foraging;
                            StateChange.Event();
                        }
                        IAaction = IAAction.escape;
                    }
                    break;

                case AIStatus.Foraging:
                    {
                        // A chest is kept until it becomes invalid; only then is the nearest valid
                        // chest that holds treasure chosen.
                        if (target_treasure != null && !target_treasure.valid)
                        {
                            target_treasure = null;
                        }
                        if (target_treasure == null)
                        {
                            float treasurepath = float.PositiveInfinity;
                            foreach (TreasureChest treasure in Engine.Treasures)
                            {
                                if (!treasure.valid) continue;
                                if (!treasure.treasure) continue;
                                Vector3 offset = Vector3.Zero;
                                offset.X = treasure.position.X - position.X;
                                offset.Y = treasure.position.Y - position.Y;
                                offset.Z = treasure.position.Z - position.Z;
                                float distance = offset.Length(); //true distance
                                if (distance < treasurepath)
                                {
                                    target_treasure = treasure;
                                    treasurepath = distance;
                                }
                            }
                        }
                        if (target_treasure != null)
                        {
                            target_position = target_treasure.position;
                        }
                        else
                        {
                            target_position = null;
                        }

                        float shippath = float.PositiveInfinity;
                        foreach (Ship ship in Engine.Ships)
                        {
                            if (ship.health <= 0) continue;
                            if (ship == this) continue;
                            Vector3 offset = Vector3.Zero;
                            offset.X = ship.position.X - position.X;
                            offset.Y = ship.position.Y - position.Y;
                            offset.Z = ship.position.Z - position.Z;
                            float distance = offset.Length(); //true distance
                            if (distance < shippath)
                            {
                                target_ship = ship;
                                shippath = distance;
                            }
                        }
                        // With the default thresholds these two health tests cannot both pass. A
                        // ShipHitUs set below overrides either one and ignores the cooldown.
                        if (shippath < AgreesiveRange && !StateChange.Active() && health > HealthPreparedForCombat)
                        {
                            AIstatus = AIStatus.Attacking;
                            StateChange.Event();
                        }
                        if (shippath < EscapeRange && !StateChange.Active() && health < HealthScared)
                        {
                            AIstatus = AIStatus.Escaping;
                            StateChange.Event();
                        }
                        if (ShipHitUs != null)
                        {
                            // Fight back when healthy and holding more special ammo than
                            // AmmoLevel; otherwise flee.
                            if (health > HealthScared && weapon.SpecialAmmo() > AmmoLevel)
                            {
                                AIstatus = AIStatus.Attacking;
                            }
                            else
                            {
                                AIstatus = AIStatus.Escaping;
                            }
                            StateChange.Event();
                        }
                        // With nothing to forage, the ship switches to attacking.
                        if (!target_position.HasValue)
                        {
                            AIstatus = AIStatus.Attacking;
                            StateChange.Event();
                        }
                        IAaction = IAAction.sail;
                    }
                    break;
            }
        }
        /// <summary>
        /// Decision step for the PirateLord mode. It uses the same three states, but non-king ships
        /// hunt the king and the crown chest, while the king keeps its distance from its target.
        /// </summary>
        public void PirateLord_AI_HIGHLEVEL(LevelMoving level)
        {
            switch (AIstatus)
            {
                case AIStatus.Attacking:
                    {
                        // Non-king ships: aggression resets unless the current target is the king,
                        // is capped at 30, then rises by 0.01 for each living king found this
                        // pass.
                        if (!PirateKing)
                        {
                            if (target_ship == null)
                            {
                                agressortime = 0;
                            }
                            else if (!target_ship.PirateKing)
                            {
                                agressortime = 0;
                            }
                            if (agressortime > 30)
                            {
                                agressortime = 30;
                            }

                            //Pirate King detect
                            foreach (Ship ship in Engine.Ships)
                            {
                                if (ship.health <= 0) continue;
                                if (ship == this) continue;
                                // Any living king overrides the target, so a king is always hunted
                                // while one exists.
                                if (ship.PirateKing)
                                {
                                    target_ship = ship;
                                    agressortime += 0.01f;
                                }
                            }

                            // A valid crown chest within 4 units pulls the ship into foraging for
                            // it; if there are several, the last one in Engine.Treasures wins.
                            if (!PirateKing)
                            {
                                TreasureChest ChestCrown = null;
                                foreach (TreasureChest treasure in Engine.Treasures)
                                {
                                    if (!treasure.valid) continue;
                                    if (!treasure.treasure) continue;
                                    if (!treasure.crown) continue;
                                    ChestCrown = treasure;
                                }
                                if (ChestCrown != null)
                                {
                                    var delta = Vector3.Subtract(ChestCrown.position, position);
                                    if (delta.Length() < 4)
                                    {
                                        ShipHitUs = null;
                                        AIstatus = AIStatus.Foraging;
                                        StateChange.Event();
                                        target_treasure = ChestCrown;
                                    }
                                }
                            }

                            // ShipHitUs is used up here: it becomes the target only if it is still
                            // valid and alive, and it is cleared either way.
                            if (target_ship == null && ShipHitUs != null)
                            {
                                if (ShipHitUs.valid && ShipHitUs.health > 0)
                                {
                                    target_ship = ShipHitUs;
                                }
                                ShipHitUs = null;
                            }
                            if (target_ship != null && !target_ship.valid)
                            {
                                target_ship = null;
                            }
                            if (target_ship != null && target_ship.health <= 0)
                            {
                                target_ship = null;
                            }
                            if (target_ship == null)
                            {
                                ShipHitUs = null;
                                AIstatus = AIStatus.Foraging;
                                StateChange.Event();
                            }
                        }
                        else
                        {
                            // King ships keep a live target and otherwise fall back to ShipHitUs,
                            // which is cleared once a valid one is inspected. They return to
                            // foraging only when neither exists, and a target farther than
                            // KingEscape makes the king flee unless it is at the boundary.
                            if (target_ship != null && !target_ship.valid)
                            {
                                target_ship = null;
                            }
                            if (target_ship != null && target_ship.health <= 0)
                            {
                                target_ship = null;
                            }
                            if (target_ship == null)
                            {
                                if (ShipHitUs != null)
                                {
                                    if (ShipHitUs.valid)
                                    {
                                        if (ShipHitUs.health > 0)
                                        {
                                            target_ship = ShipHitUs;
                                        }
                                        ShipHitUs = null;
                                    }
                                }
                                else
                                {
                                    AIstatus = AIStatus.Foraging;
                                    StateChange.Event();
                                }
                            }
                            else
                            {
                                var delta = Vector3.Subtract(target_ship.position, position);
                                if (delta.Length() > KingEscape && !level.AIDetectBoundary(position))
                                {
                                    AIstatus = AIStatus.Escaping;
                                    StateChange.Event();
                                }
                            }
                        }

                        if (target_ship != null)
                        {
                            // Against the king, long-range weapons are preferred beyond 10 /
                            // (agressortime + 0.5) units: 20 units at aggression 0, shrinking as
                            // aggression builds.
                            var LongRanged = false;
                            if (target_ship.PirateKing)
                            {
                                var king_delta = Vector3.Subtract(target_ship.position, position);
                                var aggression = agressortime + 0.5f;
                                if ((king_delta.Length() > (10f / aggression)))
                                {
                                    LongRanged = true;
                                }
                            }

                            var weapond = WeaponType.Basic;
                            var target_delta = Vector3.Subtract(target_ship.position, position);
                            var targetDistance = target_delta.Length();
                            var bestRating = weaponsofchoice(WeaponType.Basic, targetDistance, target_ship.velocity.Length(), LongRanged);
                            for (int index = 0; index < WeaponPreference.Length; index++)
                            {
                                var ammunition = Math.Min(weapon.WeapondAmmo((WeaponType)index), 7);
                                var rating = weaponsofchoice((WeaponType)index, targetDistance, target_ship.velocity.Length(), LongRanged) * ammunition * WeaponPreference[index];
                                if (rating > bestRating)
                                {
                                    bestRating = rating;
                                    weapond = (WeaponType)index;
                                }
                            }
                            weapon.CurrentWeapond = weapond;
                            if (LastShootHitLand > 0)
                            {
                                weapon.CurrentWeapond = WeaponType.Basic;
                            }
                            if (LastShootHitLand > AIchange)
                            {
                                LastShootHitLand = 0;
                                AIstatus = AIStatus.Escaping;
                                StateChange.Event();
                            }
                            weapon_discrepancy_modifier = 0;
                            if (target_ship.velocity.Length() > 0 && velocity.Length() > 0)
                            {
                                weapon_discrepancy_modifier = 10 * Vector3.Dot(-Vector3.Normalize(target_ship.velocity), Vector3.Normalize(velocity));
                                if (weapon_discrepancy_modifier < 0) weapon_discrepancy_modifier = 0;
                            }

                            if (AIlevel == AIType.easy)
                            {
                                weapon.CurrentWeapond = WeaponType.Basic;
                            }
                            target_position = target_ship.position;
                        }
                        else
                        {
                            target_position = null;
                        }
                        current_weapon_range = weaponsrange(weapon.CurrentWeapond);
                        current_weapon_discrepancy = weaponsdiscrepancy(weapon.CurrentWeapond);
                        IAaction = IAAction.attack;
                    }
                    break;

                case AIStatus.Escaping:
                    {
                        float escapepath = float.PositiveInfinity;
                        foreach (Ship ship in Engine.Ships)
                        {
                            if (ship.health <= 0) continue;
                            if (ship == this) continue;
                            Vector3 offset = Vector3.Zero;
                            offset.X = ship.position.X - position.X;
                            offset.Y = ship.position.Y - position.Y;
                            offset.Z = ship.position.Z - position.Z;
                            float distance = offset.Length(); //true distance
                            if (distance < escapepath)
                            {
                                target_ship = ship;
                                escapepath = distance;
                            }
                        }
                        if (target_ship != null)
                        {
                            target_position = target_ship.position;
                        }
                        if (level.AIDetectBoundary(position))
                        {
                            AIstatus = AIStatus.Attacking;
                            StateChange.Event();
                        }
                        if (escapepath > EscapeRange && !StateChange.Active())
                        {
                            ShipHitUs = null;
                            AIstatus = AIStatus.Foraging;
                            StateChange.Event();
                        }
                        IAaction = IAAction.escape;
                    }
                    break;

                case AIStatus.Foraging:
                    {
                        // A held chest is dropped when it becomes invalid, and a non-king switches
                        // to a crown chest within 5 units.
                        if (target_treasure != null)
                        {
                            if (!target_treasure.valid)
                            {
                                target_treasure = null;
                            }
                            if (!PirateKing)
                            {
                                TreasureChest ChestCrown = null;
                                foreach (TreasureChest treasure in Engine.Treasures)
                                {
                                    if (!treasure.valid) continue;
                                    if (!treasure.treasure) continue;
                                    if (!treasure.crown) continue;
                                    ChestCrown = treasure;
                                }
                                if (ChestCrown != null)
                                {
                                    var delta = Vector3.Subtract(ChestCrown.position, position);
                                    if (delta.Length() < 5)
                                    {
                                        target_treasure = ChestCrown;
                                    }
                                }
                            }
                        }
                        // With no chest, the king picks the nearest treasure; the others pick a
                        // crown chest, the last valid one listed, or go attacking when there is
                        // none.
                        if (target_treasure == null)
                        {
                            if (PirateKing)
                            {
                                float treasurepath = float.PositiveInfinity;
                                foreach (TreasureChest treasure in Engine.Treasures)
                                {
                                    if (!treasure.valid) continue;
                                    if (!treasure.treasure) continue;
                                    Vector3 offset = Vector3.Zero;
                                    offset.X = treasure.position.X - position.X;
                                    offset.Y = treasure.position.Y - position.Y;
                                    offset.Z = treasure.position.Z - position.Z;
                                    float distance = offset.Length(); //true distance
                                    if (distance < treasurepath)
                                    {
                                        target_treasure = treasure;
                                        treasurepath = distance;
                                    }
                                }
                            }
                            else
                            {
                                foreach (TreasureChest treasure in Engine.Treasures)
                                {
                                    if (!treasure.valid) continue;
                                    if (!treasure.treasure) continue;
                                    if (!treasure.crown) continue;
                                    target_treasure = treasure;
                                }
                                if (target_treasure == null)
                                {
                                    AIstatus = AIStatus.Attacking;
                                    StateChange.Event();
                                }
                            }
                        }
                        if (target_treasure != null)
                        {
                            target_position = target_treasure.position;
                        }
                        else
                        {
                            target_position = null;
                        }

                        // Non-kings use ranges a sixth as long: with default values, 3.5 / 6 ≈
                        // 0.58 to engage and 5 / 6 ≈ 0.83 to flee.
                        float range_divider = 1f;
                        if (!PirateKing)
                        {
                            range_divider = 6f;
                        }
                        float shippath = float.PositiveInfinity;
                        foreach (Ship ship in Engine.Ships)
                        {
                            if (ship.health <= 0) continue;
                            if (ship == this) continue;
                            Vector3 offset = Vector3.Zero;
                            offset.X = ship.position.X - position.X;
                            offset.Y = ship.position.Y - position.Y;
                            offset.Z = ship.position.Z - position.Z;
                            float distance = offset.Length(); //true distance
                            if (distance < shippath)
                            {
                                target_ship = ship;
                                shippath = distance;
                            }
                        }
                        if (shippath < AgreesiveRange / range_divider && !StateChange.Active() && health > HealthPreparedForCombat)
                        {
                            AIstatus = AIStatus.Attacking;
                            StateChange.Event();
                        }
                        if (shippath < EscapeRange / range_divider && !StateChange.Active() && health < HealthScared)
                        {
                            AIstatus = AIStatus.Escaping;
                            StateChange.Event();
                        }
                        // Being hit overrides the range checks; unlike the open-seas step, there
                        // is no ammunition test here.
                        if (ShipHitUs != null)
                        {
                            if (health > HealthScared)
                            {
                                AIstatus = AIStatus.Attacking;
                            }
                            else
                            {
                                AIstatus = AIStatus.Escaping;
                            }
                            StateChange.Event();
                        }
                        IAaction = IAAction.sail;
                    }
                    break;
            }
        }

        /// <summary>
        /// Decision step for the TheMark mode. Unmarked ships act like the open-seas AI but with a
        /// bolder escape rule. A marked ship keeps fighting, and while Engine.KrackenTime is low it
        /// retargets nearby ships.
        /// </summary>
        public void Kracken_AI_HIGHLEVEL(LevelMoving level)
        {
            switch (AIstatus)
            {
                case AIStatus.Attacking:
                    {
                        if (!KrackenMarked())
                        {
                            // Unmarked ships flee when weak, either with no target or against a
                            // target that has more than 0.8 times their health or is itself
                            // marked. For example, 30 health flees a 25-health target, since 25 >
                            // 24.
                            if (health < HealthScared && !StateChange.Active() && !level.AIDetectBoundary(position))//escape
                            {
                                if (target_ship == null)
                                {
                                    AIstatus = AIStatus.Escaping;
                                    StateChange.Event();
                                }
                                else if (target_ship.health > (0.8f * health) || target_ship.KrackenMarked())
                                {
                                    ShipHitUs = null;
                                    AIstatus = AIStatus.Escaping;
                                    StateChange.Event();
                                }
                            }
                        }
                        else if (target_ship != null && Engine.KrackenTime < 25)
                        {
                            // A marked ship with a target, while Engine.KrackenTime is under 25,
                            // takes the nearest living ship as its target if it is within 4 units.
                            Ship nearestShip = null;
                            float nearestDistance = float.PositiveInfinity;
                            foreach (Ship ship in Engine.Ships)
                            {
                                if (ship.health <= 0) continue;
                                if (ship == this) continue;
                                Vector3 offset = Vector3.Zero;
                                offset.X = ship.position.X - position.X;
                                offset.Y = ship.position.Y - position.Y;
                                offset.Z = ship.position.Z - position.Z;

                                float distance = offset.Length(); //true distance
                                if (distance < nearestDistance)
                                {
                                    nearestShip = ship;
                                    nearestDistance = distance;
                                }
                            }
                            if (nearestDistance < 4f && nearestShip != null)
                            {
                                target_ship = nearestShip;
                            }
                        }

                        if (target_ship != null && !target_ship.valid)
                        {
                            target_ship = null;
                        }
                        if (target_ship != null && target_ship.health <= 0)
                        {
                            target_ship = null;
                        }
                        if (target_ship == null)
                        {
                            if (ShipHitUs != null && ShipHitUs.valid && ShipHitUs.health > 0)
                            {
                                target_ship = ShipHitUs;
                            }
                            if (target_ship == null)
                            {
                                float shortestpath = float.PositiveInfinity;
                                foreach (Ship ship in Engine.Ships)
                                {
                                    if (ship.health <= 0) continue;
                                    if (ship == this) continue;
                                    Vector3 offset = Vector3.Zero;
                                    offset.X = ship.position.X - position.X;
                                    offset.Y = ship.position.Y - position.Y;
                                    offset.Z = ship.position.Z - position.Z;

                                    float distance = offset.Length(); //true distance
                                    if (distance < shortestpath)
                                    {
                                        target_ship = ship;
                                        shortestpath = distance;
                                    }
                                }
                            }

                            if (target_ship == null)
                            {
                                ShipHitUs = null;
                                AIstatus = AIStatus.Foraging;
                                StateChange.Event();
                            }
                        }

                        if (target_ship != null)
                        {
                            var LongRanged = false;
                            // A marked ship prefers long-range weapons against targets farther
                            // than 6 units.
                            if (KrackenMarked())
                            {
                                var mark_delta = Vector3.Subtract(target_ship.position, position);
                                if (mark_delta.Length() > 6f)
                                {
                                    LongRanged = true;
                                }
                            }

                            WeaponType weapond = WeaponType.Basic;
                            var target_delta = Vector3.Subtract(target_ship.position, position);
                            float distance = target_delta.Length();
                            var bestRating = weaponsofchoice(WeaponType.Basic, distance, target_ship.velocity.Length(), LongRanged);
                            for (int index = 0; index < WeaponPreference.Length; index++)
                            {
                                var ammunition = Math.Min(weapon.WeapondAmmo((WeaponType)index), 7);
                                var rating = weaponsofchoice((WeaponType)index, distance, target_ship.velocity.Length(), LongRanged) * ammunition * WeaponPreference[index];
                                if (rating > bestRating)
                                {
                                    bestRating = rating;
                                    weapond = (WeaponType)index;
                                }
                            }
                            weapon.CurrentWeapond = weapond;
                            if (LastShootHitLand > 0)
                            {
                                weapon.CurrentWeapond = WeaponType.Basic;
                            }
                            if (LastShootHitLand > AIchange)
                            {
                                LastShootHitLand = 0;
                                AIstatus = AIStatus.Escaping;
                                StateChange.Event();
                            }
                            weapon_discrepancy_modifier = 0;
                            if (target_ship.velocity.Length() > 0 && velocity.Length() > 0)
                            {
                                weapon_discrepancy_modifier = 10 * Vector3.Dot(-Vector3.Normalize(target_ship.velocity), Vector3.Normalize(velocity));
                                if (weapon_discrepancy_modifier < 0) weapon_discrepancy_modifier = 0;
                            }
                            if (AIlevel == AIType.easy)
                            {
                                weapon.CurrentWeapond = WeaponType.Basic;
                            }

                            target_position = target_ship.position;
                        }
                        else
                        {
                            target_position = null;
                        }
                        current_weapon_range = weaponsrange(weapon.CurrentWeapond);
                        current_weapon_discrepancy = weaponsdiscrepancy(weapon.CurrentWeapond);
                        IAaction = IAAction.attack;
                    }
                    break;

                case AIStatus.Escaping:
                    {
                        float escapepath = float.PositiveInfinity;
                        foreach (Ship ship in Engine.Ships)
                        {
                            if (ship.health <= 0) continue;
                            if (ship == this) continue;
                            Vector3 offset = Vector3.Zero;
                            offset.X = ship.position.X - position.X;
                            offset.Y = ship.position.Y - position.Y;
                            offset.Z = ship.position.Z - position.Z;
                            float distance = offset.Length(); //true distance
                            if (distance < escapepath)
                            {
                                target_ship = ship;
                                escapepath = distance;
                            }
                        }
                        if (target_ship != null)
                        {
                            target_position = target_ship.position;
                        }
                        if (level.AIDetectBoundary(position))
                        {
                            AIstatus = AIStatus.Attacking;
                            StateChange.Event();
                        }
                        // A marked ship stops fleeing while Engine.KrackenTime is under 45,
                        // ignoring the cooldown.
                        if (KrackenMarked() && Engine.KrackenTime < 45)
                        {
                            AIstatus = AIStatus.Attacking;
                            StateChange.Event();
                        }
                        if (escapepath > EscapeRange && !StateChange.Active())
                        {
                            ShipHitUs = null;
                            AIstatus = AIStatus.Foraging;
                            StateChange.Event();
                        }
                        IAaction = IAAction.escape;
                    }
                    break;

                case AIStatus.Foraging:
                    {
                        if (target_treasure != null && !target_treasure.valid)
                        {
                            target_treasure = null;
                        }
                        if (target_treasure == null)
                        {
                            float treasurepath = float.PositiveInfinity;
                            foreach (TreasureChest treasure in Engine.Treasures)
                            {
                                if (!treasure.valid) continue;
                                if (!treasure.treasure) continue;
                                Vector3 offset = Vector3.Zero;
                                offset.X = treasure.position.X - position.X;
                                offset.Y = treasure.position.Y - position.Y;
                                offset.Z = treasure.position.Z - position.Z;
                                float distance = offset.Length(); //true distance
                                if (distance < treasurepath)
                                {
                                    target_treasure = treasure;
                                    treasurepath = distance;
                                }
                            }
                        }
                        if (target_treasure != null)
                        {
                            target_position = target_treasure.position;
                        }
                        else
                        {
                            target_position = null;
                        }

                        float shippath = float.PositiveInfinity;
                        foreach (Ship ship in Engine.Ships)
                        {
                            if (ship.health <= 0) continue;
                            if (ship == this) continue;
                            Vector3 offset = Vector3.Zero;
                            offset.X = ship.position.X - position.X;
                            offset.Y = ship.position.Y - position.Y;
                            offset.Z = ship.position.Z - position.Z;
                            float distance = offset.Length(); //true distance
                            if (distance < shippath)
                            {
                                target_ship = ship;
                                shippath = distance;
                            }
                        }
                        if (shippath < AgreesiveRange && !StateChange.Active() && health > HealthPreparedForCombat)
                        {
                            AIstatus = AIStatus.Attacking;
                            StateChange.Event();
                        }
                        if (shippath < EscapeRange && !StateChange.Active() && health < HealthScared)
                        {
                            AIstatus = AIStatus.Escaping;
                            StateChange.Event();
                        }
                        // Under the same timer condition, marked ships also leave foraging to
                        // attack.
                        if (KrackenMarked() && Engine.KrackenTime < 45)
                        {
                            AIstatus = AIStatus.Attacking;
                            StateChange.Event();
                        }
                        if (ShipHitUs != null)
                        {
                            if (health > HealthScared)
                            {
                                AIstatus = AIStatus.Attacking;
                            }
                            else
                            {
                                AIstatus = AIStatus.Escaping;
                            }
                            StateChange.Event();
                        }
                        IAaction = IAAction.sail;
                    }
                    break;
            }
        }

        /// <summary>
        /// Steering push away from remembered positions, summed over PositionMemory from index 4
        /// on; since the list holds at most 5 entries, only the newest entry counts once the list
        /// is full. The position parameter hides the field of the same name.
        /// </summary>
        public Vector3 AIMemoryInterference(BoundingSphere A, Vector3 position, Vector3 direction)
        {
            Vector3 result = new Vector3(0, 0, 0);
            for (var i = 4; i < PositionMemory.Count; i++)
            {
                var memory = PositionMemory[i];
                var vector = Vector3.Subtract(position, memory);
                // The 0.1 added here means an entry closer than 0.3 real units falls under 0.4 and
                // contributes nothing; otherwise it adds a unit vector from the memory toward the
                // ship.
                float distance = vector.Length() + 0.1f;
                vector = Vector3.Normalize(vector);

                if (distance < 0.4f)
                {
                    vector = Vector3.Zero;
                }

                var warningRange = memoryrange + 0.01f;//within 100meter distance is memory warning
                if (warningRange + 0.1f > distance)
                {
                    // Scale = 0.1 * w² / d² * dot(-direction, away). It applies only when
                    // positive, that is, when the direction points back toward the remembered
                    // spot.
                    var CSinusTetha = 0.1f * (warningRange * warningRange) / (distance * distance) * Vector3.Dot(-direction, vector);
                    if (CSinusTetha > 0)
                    {
                        vector.X = vector.X * CSinusTetha;
                        vector.Y = vector.Y * CSinusTetha;
                        vector.Z = vector.Z * CSinusTetha;
                    }
                }
                result = Vector3.Add(result, vector);
            }
            return result;
        }

        /// <summary>
        /// Repulsion from one island's collision sphere, along the line from the sphere's centre to
        /// the ship. It is returned only when the ship is within the combined radius plus 0.5 and
        /// heading toward the island, and is zero otherwise. Its strength is r² / d² times the
        /// cosine between the reversed direction and the away vector.
        /// </summary>
        public Vector3 AILevelInterference(BoundingSphere A, Vector3 position, Vector3 direction, GameCollisionObject GCO)
        {
            var aposition = Vector3.Add(GCO.position, GCO.CollisionSphere.Center);
            var derivative = Vector3.Subtract(position, aposition);
            // The 0.1 added to the distance keeps the division finite when the ship sits on the
            // centre.
            float derivative_length = derivative.Length() + 0.1f;
            if (derivative != Vector3.Zero)
            {
                derivative = Vector3.Normalize(derivative);
            }
            else
            {
                derivative = Vector3.Zero;
            }
            var island_radi = A.Radius + GCO.CollisionSphere.Radius + 0.01f;
            // For example, a combined radius of 1.01 at distance 1.2 (after the +0.1), heading
            // straight in, gives 1.0201 / 1.44 * 1 ≈ 0.71.
            if (island_radi + 0.5f > derivative_length)
            {
                var CSinusTetha = island_radi * island_radi / (derivative_length * derivative_length) * Vector3.Dot(-direction, derivative);
                if (CSinusTetha > 0)
                {
                    derivative.X = derivative.X * CSinusTetha;
                    derivative.Y = derivative.Y * CSinusTetha;
                    derivative.Z = derivative.Z * CSinusTetha;
                    return derivative;
                }
            }
            return Vector3.Zero;
        }


        /// <summary>
        /// Same repulsion for a floating mine, with a wider 0.1 margin on the combined radius.
        /// </summary>
        public Vector3 AIMineInterference(BoundingSphere A, Vector3 position, Vector3 direction, GameCollisionObject GCO)
        {
            var aposition = Vector3.Add(GCO.position, GCO.CollisionSphere.Center);
            var derivative = Vector3.Subtract(position, aposition);
            float derivative_length = derivative.Length() + 0.1f;
            if (derivative != Vector3.Zero)
            {
                derivative = Vector3.Normalize(derivative);
            }
            else
            {
                derivative = Vector3.Zero;
            }
            float minespheredistance = A.Radius + GCO.CollisionSphere.Radius + 0.1f;
            if (minespheredistance + 0.5f > derivative_length)
            {
                var CSinusTetha = minespheredistance * minespheredistance / (derivative_length * derivative_length) * Vector3.Dot(-direction, derivative);
                if (CSinusTetha > 0)
                {
                    derivative.X = derivative.X * CSinusTetha;
                    derivative.Y = derivative.Y * CSinusTetha;
                    derivative.Z = derivative.Z * CSinusTetha;
                    return derivative;
                }
            }
            return Vector3.Zero;
        }


        /// <summary>
        /// Repulsion from another ship, using the radius stored in that ship's collision model Tag
        /// and measured from its origin, within the combined radius plus 0.11. Subtracting the dot
        /// of our direction with the other ship's heading strengthens the push when we sail against
        /// its course. A ship moving at 0.0001 or less adds no heading term.
        /// </summary>
        public Vector3 AIShipInterference(BoundingSphere A, Vector3 position, Vector3 direction, GameCollisionObject GCO)
        {
            Dictionary<string, Object> ModelBTag = (Dictionary<string, Object>)GCO.Collisionmodel.Tag;

            BoundingSphere ModelBSphere = (BoundingSphere)ModelBTag["BoundingSphere"];

            if (ModelBTag == null)
            {
                throw new InvalidOperationException
                        ("ModelB.Tag is not set correctly. Make sure the model " +
                        "was built using the custom CollisionProcessor.");
            }

            var awayFromShip = Vector3.Subtract(position, GCO.position);
            float awayFromShip_length = awayFromShip.Length() + 0.1f;
            if (awayFromShip != Vector3.Zero)
            {
                awayFromShip = Vector3.Normalize(awayFromShip);
            }
            float shipspheredistance = A.Radius + ModelBSphere.Radius + 0.01f;
            if (shipspheredistance + 0.1f > awayFromShip_length)
            {
                Vector3 otherHeading = Vector3.Zero;
                if (GCO.velocity.Length() > 0.0001f)
                {
                    otherHeading = Vector3.Normalize(GCO.velocity);
                }
                var CSinusTetha = 0.5f * ((shipspheredistance * shipspheredistance) / (awayFromShip_length * awayFromShip_length))
                    * (Vector3.Dot(-direction, awayFromShip) - Vector3.Dot(direction, otherHeading));
                if (CSinusTetha > 0)
                {
                    awayFromShip.X = awayFromShip.X * CSinusTetha;
                    awayFromShip.Y = awayFromShip.Y * CSinusTetha;
                    awayFromShip.Z = awayFromShip.Z * CSinusTetha;
                    return awayFromShip;
                }
            }
            return Vector3.Zero;
        }

        /// <summary>
        /// Variant without the other ship's heading term, used while escaping and while manoeuvring
        /// to attack.
        /// </summary>
        public Vector3 AIShipCombatInterference(BoundingSphere A, Vector3 position, Vector3 direction, GameCollisionObject GCO)
        {
            Dictionary<string, Object> ModelBTag = (Dictionary<string, Object>)GCO.Collisionmodel.Tag;

            BoundingSphere ModelBSphere = (BoundingSphere)ModelBTag["BoundingSphere"];

            if (ModelBTag == null)
            {
                throw new InvalidOperationException
                        ("ModelB.Tag is not set correctly. Make sure the model " +
                        "was built using the custom CollisionProcessor.");
            }

            var awayFromShip = Vector3.Subtract(position, GCO.position);
            float awayFromShip_length = awayFromShip.Length() + 0.1f;
            // A length of exactly 0.1 means the two origins coincide, so no push direction exists.
            if (awayFromShip_length == 0.1f)
            {
                return Vector3.Zero;
            }
            if (awayFromShip != Vector3.Zero)
            {
                awayFromShip = Vector3.Normalize(awayFromShip);
            }
            float shipspheredistance = A.Radius + ModelBSphere.Radius + 0.01f;
            if (shipspheredistance + 0.1f > awayFromShip_length)
            {
                var CSinusTetha = 0.5f * ((shipspheredistance * shipspheredistance) / (awayFromShip_length * awayFromShip_length))
                    * (Vector3.Dot(-direction, awayFromShip));
                if (CSinusTetha > 0)
                {
                    awayFromShip.X = awayFromShip.X * CSinusTetha;
                    awayFromShip.Y = awayFromShip.Y * CSinusTetha;
                    awayFromShip.Z = awayFromShip.Z * CSinusTetha;
                    return awayFromShip;
                }
            }
            return Vector3.Zero;
        }

        /// <summary>
        /// AI: Routes ship towards enemies
        /// </summary>
        /// <param name="dt">Elapsed time</param>
        /// <param name="t">Current timestap</param>
        /// <param name="level">Level data</param>
        private void SimpleAI_LOWLEVEL(float dt, float t, LevelMoving level)
        {
            // Turns the high-level decision into heading, thrust, rudder and cannon states. It
            // refreshes the position memory and advances the cannon cycle, then either drifts and
            // fires at random while reversed or follows IAaction. The starting values turnpower 1
            // and change 0 leave the final rudder checks with nothing to do when no turn was
            // computed.
            float turnpower = 1f;
            float change = 0;
            float drunk_change = 0;

            // Remembers the position and trims the memory list on a random 10 000..30 000 ms
            // schedule.
            if (TimePositionMemory < t)
            {
                TimePositionMemory = t + R.Next(100, 300) * 100;

                int jitterX = R.Next(-10, 10) / 30;
                int jitterZ = R.Next(-10, 10) / 30;
                PositionMemory.Add(new Vector3(position.X + jitterX, position.Y, position.Z + jitterZ));
                // Trimming right after each add keeps the list at memorysize entries, oldest
                // first.
                if (PositionMemory.Count > memorysize)
                {
                    PositionMemory.RemoveAt(0);
                }
            }

            //weapon reload
            left_reload_time += dt;
            // AI cannons: fired returns to idle and restarts the reload clock, and loading becomes
            // fire on the next call, so a cannon loaded later in this call fires one update later.
            if (left_cannon == fire_status.fired)
            {
                left_cannon_power = 0;
                left_reload_time = 0;
                left_cannon = fire_status.idle;
            }
            if (left_cannon == fire_status.loading)
            {
                left_cannon = fire_status.fire;
            }

            right_reload_time += dt;
            //right cannons
            if (right_cannon == fire_status.fired)
            {
                right_cannon_power = 0;
                right_reload_time = 0;
                right_cannon = fire_status.idle;
            }

            if (right_cannon == fire_status.loading)
            {
                right_cannon = fire_status.fire;
            }

            switch (sailing)
            {
                // While reversed the AI ignores its target, drifting in a random direction at full
                // thrust.
                case SailStatus.stering_reversed:
                    if (t > DrunkDirectionTime)
                    {
                        // The drift, between -1 and 0.99, changes after 5..999 ms. Its size stays
                        // below pi, so each update turns the heading by a full ShipTurnSpeed in
                        // the drift's direction.
                        DrunkDirection = R.Next(-100, 100) / 100f;
                        DrunkDirectionTime = t + R.Next(5, 1000);
                        DrunkFireLeft = !DrunkFireLeft;
                    }
                    drunk_change = DrunkDirection;
                    if (Ships_heading > MathHelper.TwoPi)
                    {
                        Ships_heading -= MathHelper.TwoPi;
                    }
                    if (Ships_heading < 0)
                    {
                        Ships_heading += MathHelper.TwoPi;
                    }
                    turnpower = ShipTurnSpeed;
                    if (Math.Abs(drunk_change) < Math.PI)
                    {
                        Ships_heading += turnpower * Math.Sign(drunk_change);
                    }
                    else
                    {
                        Ships_heading += -turnpower * Math.Sign(drunk_change);
                    }
                    // Thrust 0.1 is above MaxSpeed, so speed runs at its cap.
                    Ships_thrust = 0.1f;
                    turn_angle = 0f;
                    // The rudder takes the drift value itself instead of ±0.5.
                    if (turnpower * Math.Sign(drunk_change) > ShipTurnSpeed / 10f)
                    {
                        turn_angle = -drunk_change;
                    }
                    if (turnpower * Math.Sign(drunk_change) < -ShipTurnSpeed / 10f)
                    {
                        turn_angle = drunk_change;
                    }

                    // When attacking, one side, alternating with each drift change, is loaded at
                    // random intervals of 150..999 ms once it has reloaded.
                    if (IAaction == IAAction.attack)
                    {
                        FireFireFire = false;
                        if (t > DrunkFireTime)
                        {
                            DrunkFireTime = t + R.Next(150, 1000);
                            if (DrunkFireLeft)
                            {
                                if (left_cannon == fire_status.idle && left_reload_time > weapon.ReloadTime(AIlevel))
                                {
                                    left_cannon = fire_status.loading;
                                }
                            }
                            else
                            {
                                if (right_cannon == fire_status.idle && right_reload_time > weapon.ReloadTime(AIlevel))//load firepower, else ship may get partial buff!!!
                                {
                                    right_cannon = fire_status.loading;
                                }
                            }
                        }
                    }
                    break;
                default:
                    // Outside reversed sailing the drift timers reset to 0, so the next reversal
                    // picks a new drift at once.
                    DrunkDirectionTime = 0;
                    DrunkFireTime = 0;
                    switch (IAaction)
                    {
                        case IAAction.sail:
                            #region AI Sail
                            // Sail toward target_position, bending the course away from islands,
                            // from floating mines for hard AI, and from every other ship.
                            if (target_position != null)
                            {

                                Vector3 derivative = Vector3.Subtract((Vector3)target_position, position);
                                if (derivative != Vector3.Zero)
                                {
                                    derivative = Vector3.Normalize(derivative);
                                }
                                Vector3 position_result = Vector3.Zero;

                                Dictionary<string, Object> ModelATag = (Dictionary<string, Object>)Collisionmodel.Tag;

                                if (ModelATag == null)
                                {
                                    throw new InvalidOperationException
                                            ("ModelA.Tag is not set correctly. Make sure the model " +
                                            "was built using the custom CollisionProcessor.");
                                }
                                BoundingSphere ModelASphere = (BoundingSphere)ModelATag["BoundingSphere"];

                                for (int index = 0; index < Level.Islands.Values.Count; index++)
                                {
                                    GameCollisionObject potential_island = Level.Islands.Values[index];
                                    // Each island adds its own push; the sum of pushes is then
                                    // added to the unit direction toward the target.
                                    position_result = Vector3.Add(position_result, AILevelInterference(ModelASphere, position, derivative, potential_island));
                                }

                                if (AIlevel == AIType.hard)
                                {
                                    foreach (CannonBall ball in Engine.CannonBalls)
                                    {
                                        if (ball.weapond == WeaponType.FloatingMine && ball.status == BallStatus.flying && ((Mine)ball).hitwater)
                                        {
                                            position_result = Vector3.Add(position_result, AIMineInterference(ModelASphere, position, derivative, ball));
                                        }
                                    }
                                }

                                foreach (Ship ship in Engine.Ships)
                                {
                                    if (ship == this) continue;

                                    position_result = Vector3.Add(position_result, AIShipInterference(ModelASphere, position, derivative, ship));
                                }
                                derivative = Vector3.Add(derivative, position_result);

                                // The yaw of the desired direction plus pi/2 gives the
                                // Ships_heading that sails toward the target.
                                float heading = GameObject.GetYawPitchRoll(derivative).X + MathHelper.PiOver2;

                                if (heading > MathHelper.TwoPi)
                                {
                                    heading -= MathHelper.TwoPi;
                                }
                                if (heading < 0)
                                {
                                    heading += MathHelper.TwoPi;
                                }
                                if (Ships_heading > MathHelper.TwoPi)
                                {
                                    Ships_heading -= MathHelper.TwoPi;
                                }
                                if (Ships_heading < 0)
                                {
                                    Ships_heading += MathHelper.TwoPi;
                                }

                                // Full thrust only within 0.1 rad of the desired heading; Update
                                // caps the resulting speed.
                                var headingError = MathHelper.Min(Math.Abs(heading - Ships_heading),
                                                       (float)((Math.PI * 2) - Math.Abs(heading - Ships_heading)));
                                if (headingError > 0.1f)
                                {
                                    Ships_thrust = 0;
                                }
                                else
                                {
                                    Ships_thrust = 1;
                                }
                                // Turning follows the same shortest-way rule as the gamepad
                                // styles.
                                turnpower = MathHelper.Clamp(headingError, 0, ShipTurnSpeed);

                                var change2 = heading - Ships_heading;
                                if (Math.Abs(change2) < Math.PI)
                                {
                                    Ships_heading += turnpower * Math.Sign(change2);
                                }
                                else
                                {
                                    Ships_heading += -turnpower * Math.Sign(change2);
                                }

                                turn_angle = 0f;
                                if (turnpower * Math.Sign(change2) > ShipTurnSpeed / 10f)
                                {
                                    turn_angle = -0.5f;
                                }
                                if (turnpower * Math.Sign(change2) < -ShipTurnSpeed / 10f)
                                {
                                    turn_angle = 0.5f;
                                }
                            }
                            else
                            {
                                Ships_thrust = 0;
                            }
                            FireFireFire = false;
                            break;
                        #endregion
                        case IAAction.escape:
                            #region AI Escape
                            if (target_position != null)
                            {
                                Vector3 derivative = Vector3.Subtract((Vector3)target_position, position);
                                Vector3 result_vector = Vector3.UnitX;
                                if (derivative != Vector3.Zero)
                                {
                                    result_vector = Vector3.Normalize(derivative);
                                }
                                // Run directly away from the nearest ship, then bend the course by
                                // CourseCorrection: half for medium, full for hard, none for easy.
                                result_vector = -result_vector;
                                switch (AIlevel)
                                {
                                    #region location correction
                                    case AIType.medium:
                                        result_vector.X = result_vector.X + CourseCorrection.X / 2f;
                                        result_vector.Z = result_vector.Z + CourseCorrection.Z / 2f;
                                        break;
                                    case AIType.hard:
                                        result_vector.X = result_vector.X + CourseCorrection.X;
                                        result_vector.Z = result_vector.Z + CourseCorrection.Z;
                                        break;
                                    default:
                                        break;
                                    #endregion
                                }
                                // Normalising after the correction keeps the flee direction at
                                // unit length; a correction that cancels it to zero is skipped by
                                // this check.
                                if (result_vector != Vector3.Zero)
                                {
                                    result_vector = Vector3.Normalize(result_vector);
                                }
                                // The correction itself is refreshed every 1000..2990 ms and takes
                                // effect from the next update.
                                if (TimeCourseCorrection < t)
                                {
                                    TimeCourseCorrection = t + R.Next(100, 300) * 10;
                                    CourseCorrection.X = R.Next(-15, 15) / 10;
                                    CourseCorrection.Z = R.Next(-15, 15) / 10;
                                }
                                Vector3 position_result = Vector3.Zero;

                                Dictionary<string, Object> ModelATag = (Dictionary<string, Object>)Collisionmodel.Tag;

                                if (ModelATag == null)
                                {
                                    throw new InvalidOperationException
                                            ("ModelA.Tag is not set correctly. Make sure the model " +
                                            "was built using the custom CollisionProcessor.");
                                }
                                BoundingSphere ModelASphere = (BoundingSphere)ModelATag["BoundingSphere"];

                                for (int index = 0; index < Level.Islands.Values.Count; index++)
                                {
                                    GameCollisionObject potential_island = Level.Islands.Values[index];
                                    position_result = Vector3.Add(position_result, AILevelInterference(ModelASphere, position, result_vector, potential_island));
                                }

                                if (AIlevel == AIType.hard)
                                {
                                    foreach (CannonBall ball in Engine.CannonBalls)
                                    {
                                        if (ball.weapond == WeaponType.FloatingMine && ball.status == BallStatus.flying && ((Mine)ball).hitwater)
                                        {
                                            position_result = Vector3.Add(position_result, AIMineInterference(ModelASphere, position, result_vector, ball));
                                        }
                                    }
                                }

                                foreach (Ship ship in Engine.Ships)
                                {
                                    if (ship == this) continue;

                                    // Escaping uses the combat ship push and also the position
                                    // memory, which pushes the ship away from where it has just
                                    // been.
                                    position_result = Vector3.Add(position_result, AIShipCombatInterference(ModelASphere, position, result_vector, ship));
                                }
                                position_result = Vector3.Add(position_result, AIMemoryInterference(ModelASphere, position, result_vector));
                                result_vector = Vector3.Add(result_vector, position_result);

                                // If the pushes cancel to zero, the current heading is kept.
                                float heading = Ships_heading;
                                if (result_vector.Length() > 0)
                                {
                                    heading = GameObject.GetYawPitchRoll(result_vector).X + MathHelper.PiOver2;
                                }

                                if (heading > MathHelper.TwoPi)
                                {
                                    heading -= MathHelper.TwoPi;
                                }
                                if (heading < 0)
                                {
                                    heading += MathHelper.TwoPi;
                                }
                                if (Ships_heading > MathHelper.TwoPi)
                                {
                                    Ships_heading -= MathHelper.TwoPi;
                                }
                                if (Ships_heading < 0)
                                {
                                    Ships_heading += MathHelper.TwoPi;
                                }

                                var headingError = MathHelper.Min(Math.Abs(heading - Ships_heading),
                                                       (float)((Math.PI * 2) - Math.Abs(heading - Ships_heading)));
                                if (headingError > 0.1f)
                                {
                                    Ships_thrust = 0;
                                }
                                else
                                {
                                    Ships_thrust = 1;
                                }
                                turnpower = MathHelper.Clamp(headingError, 0, ShipTurnSpeed);

                                change = heading - Ships_heading;
                                if (Math.Abs(change) < Math.PI)
                                {
                                    Ships_heading += turnpower * Math.Sign(change);
                                }
                                else
                                {
                                    Ships_heading += -turnpower * Math.Sign(change);
                                }

                                turn_angle = 0f;
                                if (turnpower * Math.Sign(change) > ShipTurnSpeed / 10f)
                                {
                                    turn_angle = -0.5f;
                                }
                                if (turnpower * Math.Sign(change) < -ShipTurnSpeed / 10f)
                                {
                                    turn_angle = 0.5f;
                                }
                            }
                            else
                            {
                                Ships_thrust = 0;
                            }
                            // After the branch, turn_angle is recomputed from change, replacing
                            // the ±0.5 set inside it.
                            FireFireFire = false;
                            turn_angle = 0f;
                            if (turnpower * Math.Sign(change) > ShipTurnSpeed / 10f)
                            {
                                turn_angle = -change;
                            }
                            if (turnpower * Math.Sign(change) < -ShipTurnSpeed / 10f)
                            {
                                turn_angle = change;
                            }
                            break;
                        #endregion
                        case IAAction.attack:
                            #region AI Attack
                            if (target_position != null)
                            {
                                Vector3 derivative = Vector3.Subtract((Vector3)target_position, position);
                                var distance_ship = derivative.Length();
                                Vector3 result_vector = Vector3.UnitX;
                                if (derivative != Vector3.Zero)
                                {
                                    result_vector = Vector3.Normalize(derivative);
                                }
                                // Mode penalties: a marked ship in TheMark, or a non-king in
                                // PirateLord, lowers the near edge of the band by 2 (penalty plus
                                // modifier) and the far edge by 1.
                                float modeRangePenalty = 0;
                                if (KrackenMarked() && ZennoNor.KrudtMode == ZennoNor.GamePlayMode.TheMark)
                                {
                                    modeRangePenalty = 1f;
                                    weapon_discrepancy_modifier = weapon_discrepancy_modifier + 1;
                                }
                                if (!PirateKing && ZennoNor.KrudtMode == ZennoNor.GamePlayMode.PirateLord)
                                {
                                    modeRangePenalty = 1f;
                                    weapon_discrepancy_modifier = weapon_discrepancy_modifier + 1;
                                }

                                // Firing condition, grouped as ((beyond the near edge or at the
                                // boundary) and within the far edge) or latched. For Basic with no
                                // modifiers, that is 3.05 - 0.35 = 2.7 < distance < 3.4.
                                if ((distance_ship > current_weapon_range - current_weapon_discrepancy - weapon_discrepancy_modifier - modeRangePenalty || level.AIDetectBoundary(position))
                                    && distance_ship < current_weapon_range + current_weapon_discrepancy - modeRangePenalty || FireFireFire)
                                {
                                    FireFireFire = true;
                                    // Aim headings leave out the pi/2 used when sailing toward a
                                    // point, so turning onto either of them puts the target on a
                                    // broadside. Easy and medium AI offset the aim by
                                    // AimCorrection.
                                    var angle_calc = GameObject.GetYawPitchRoll(result_vector).X;
                                    switch (AIlevel)
                                    {
                                        case AIType.easy:
                                            angle_calc += AimCorrection * 0.4f;
                                            break;
                                        case AIType.medium:
                                            angle_calc += AimCorrection * 0.15f;
                                            break;
                                    }

                                    float aimHeading = angle_calc;
                                    float oppositeHeading = angle_calc + MathHelper.Pi;
                                    if (oppositeHeading > MathHelper.TwoPi)
                                    {
                                        oppositeHeading -= MathHelper.TwoPi;
                                    }
                                    if (oppositeHeading < 0)
                                    {
                                        oppositeHeading += MathHelper.TwoPi;
                                    }

                                    if (aimHeading > MathHelper.TwoPi)
                                    {
                                        aimHeading -= MathHelper.TwoPi;
                                    }
                                    if (aimHeading < 0)
                                    {
                                        aimHeading += MathHelper.TwoPi;
                                    }
                                    if (Ships_heading > MathHelper.TwoPi)
                                    {
                                        Ships_heading -= MathHelper.TwoPi;
                                    }
                                    if (Ships_heading < 0)
                                    {
                                        Ships_heading += MathHelper.TwoPi;
                                    }

                                    var oppositeError = MathHelper.Min(Math.Abs(oppositeHeading - Ships_heading),
                                                           (float)((Math.PI * 2) - Math.Abs(oppositeHeading - Ships_heading)));
                                    var aimError = MathHelper.Min(Math.Abs(aimHeading - Ships_heading),
                                                           (float)((Math.PI * 2) - Math.Abs(aimHeading - Ships_heading)));
                                    turnpower = 0;
                                    change = 0;
                                    // Turn toward whichever of the two broadside headings is
                                    // closer.
                                    if (oppositeError < aimError)
                                    {
                                        turnpower = MathHelper.Clamp(oppositeError, 0, ShipTurnSpeed);
                                        change = oppositeHeading - Ships_heading;
                                    }
                                    else
                                    {
                                        turnpower = MathHelper.Clamp(aimError, 0, ShipTurnSpeed);
                                        change = aimHeading - Ships_heading;
                                    }
                                    if (Math.Abs(change) < Math.PI)
                                    {
                                        Ships_heading += turnpower * Math.Sign(change);
                                    }
                                    else
                                    {
                                        Ships_heading += -turnpower * Math.Sign(change);
                                    }

                                    // AI ships do not roll while firing.
                                    Ships_angle = 0;

                                    // Once the remaining step is under a third of ShipTurnSpeed
                                    // (about 0.017 rad by default), the latch clears. The side
                                    // nearer aimHeading loads the left cannon and the side nearer
                                    // the opposite heading loads the right, if reloaded; a
                                    // successful load draws a new AimCorrection.
                                    if (turnpower < ShipTurnSpeed / 3f)
                                    {
                                        FireFireFire = false;
                                        bool wait_up = false;
                                        if (oppositeError > aimError)//Shooting tha portside cannons!
                                        {
                                            if (left_cannon == fire_status.idle && left_reload_time > weapon.ReloadTime(AIlevel))
                                            {
                                                left_cannon = fire_status.loading;
                                                wait_up = true;
                                            }
                                        }
                                        else
                                        {
                                            if (right_cannon == fire_status.idle && right_reload_time > weapon.ReloadTime(AIlevel))//load firepower, else ship may get partial buff!!!
                                            {
                                                right_cannon = fire_status.loading;
                                                wait_up = true;
                                            }
                                        }
                                        if (wait_up)
                                        {
                                            AimCorrection = (R.Next(-100, 100) / 100f) + R.Next(-1, 1) / 2f;
                                        }
                                    }
                                    // With no land hits pending the ship stops to fire; otherwise
                                    // it keeps full thrust.
                                    if (LastShootHitLand == 0)
                                    {
                                        Ships_thrust = 0;
                                    }
                                    else
                                    {
                                        Ships_thrust = 1;
                                    }
                                }
                                else
                                {
                                    // Too close for the weapon: flee with the current
                                    // CourseCorrection at any difficulty. Otherwise the direction
                                    // still points at the target, so the ship closes in.
                                    if (distance_ship < current_weapon_range - modeRangePenalty)
                                    {
                                        result_vector = -result_vector;
                                        result_vector.X = result_vector.X + CourseCorrection.X;
                                        result_vector.Z = result_vector.Z + CourseCorrection.Z;
                                        if (result_vector != Vector3.Zero)
                                        {
                                            result_vector = Vector3.Normalize(result_vector);
                                        }
                                        if (TimeCourseCorrection < t)
                                        {
                                            TimeCourseCorrection = t + R.Next(100, 300) * 10;
                                            CourseCorrection.X = R.Next(-15, 15) / 10;
                                            CourseCorrection.Z = R.Next(-15, 15) / 10;
                                        }
                                    }
                                    Vector3 position_result = Vector3.Zero;

                                    Dictionary<string, Object> ModelATag = (Dictionary<string, Object>)Collisionmodel.Tag;

                                    if (ModelATag == null)
                                    {
                                        throw new InvalidOperationException
                                                ("ModelA.Tag is not set correctly. Make sure the model " +
                                                "was built using the custom CollisionProcessor.");
                                    }
                                    BoundingSphere ModelASphere = (BoundingSphere)ModelATag["BoundingSphere"];

                                    for (int index = 0; index < Level.Islands.Values.Count; index++)
                                    {
                                        GameCollisionObject potential_island = Level.Islands.Values[index];
                                        position_result = Vector3.Add(position_result, AILevelInterference(ModelASphere, position, result_vector, potential_island));
                                    }

                                    if (AIlevel == AIType.hard)
                                    {
                                        foreach (CannonBall ball in Engine.CannonBalls)
                                        {
                                            if (ball.weapond == WeaponType.FloatingMine && ball.status == BallStatus.flying && ((Mine)ball).hitwater)
                                            {
                                                position_result = Vector3.Add(position_result, AIMineInterference(ModelASphere, position, result_vector, ball));
                                            }
                                        }
                                    }

                                    foreach (Ship ship in Engine.Ships)
                                    {
                                        if (ship == this) continue;

                                        // Same avoidance as when escaping: islands, mines for hard
                                        // AI, the combat ship push and the position memory.
                                        position_result = Vector3.Add(position_result, AIShipCombatInterference(ModelASphere, position, result_vector, ship));
                                    }

                                    position_result = Vector3.Add(position_result, AIMemoryInterference(ModelASphere, position, result_vector));
                                    result_vector = Vector3.Add(result_vector, position_result);

                                    float heading2 = GameObject.GetYawPitchRoll(result_vector).X + MathHelper.PiOver2;
                                    if (heading2 > MathHelper.TwoPi)
                                    {
                                        heading2 -= MathHelper.TwoPi;
                                    }
                                    if (heading2 < 0)
                                    {
                                        heading2 += MathHelper.TwoPi;
                                    }
                                    if (Ships_heading > MathHelper.TwoPi)
                                    {
                                        Ships_heading -= MathHelper.TwoPi;
                                    }
                                    if (Ships_heading < 0)
                                    {
                                        Ships_heading += MathHelper.TwoPi;
                                    }

                                    var headingError = MathHelper.Min(Math.Abs(heading2 - Ships_heading),
                                                           (float)((Math.PI * 2) - Math.Abs(heading2 - Ships_heading)));
                                    if (headingError > 0.1f)
                                    {
                                        Ships_thrust = 0;
                                    }
                                    else
                                    {
                                        Ships_thrust = 1;
                                    }
                                    turnpower = MathHelper.Clamp(headingError, 0, ShipTurnSpeed);

                                    change = heading2 - Ships_heading;
                                    if (Math.Abs(change) < Math.PI)
                                    {
                                        Ships_heading += turnpower * Math.Sign(change);
                                    }
                                    else
                                    {
                                        Ships_heading += -turnpower * Math.Sign(change);
                                    }

                                    turn_angle = 0f;
                                    if (turnpower * Math.Sign(change) > ShipTurnSpeed / 10f)
                                    {
                                        turn_angle = -0.5f;
                                    }
                                    if (turnpower * Math.Sign(change) < -ShipTurnSpeed / 10f)
                                    {
                                        turn_angle = 0.5f;
                                    }
                                }
                            }
                            else
                            {
                                // With no target the latch clears and the ship idles.
                                FireFireFire = false;
                                Ships_thrust = 0;
                            }
                            #endregion
                            // As in the escape branch, the rudder is set from change at the end.
                            turn_angle = 0f;
                            if (turnpower * Math.Sign(change) > ShipTurnSpeed / 10f)
                            {
                                turn_angle = -change;
                            }
                            if (turnpower * Math.Sign(change) < -ShipTurnSpeed / 10f)
                            {
                                turn_angle = change;
                            }
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// AI main method
        /// </summary>
        /// <param name="dt">elapsed timestep</param>
        /// <param name="t">total accumulated timestamp</param>
        /// <param name="level">Level data</param>
        public void SHIPBOT(float dt, float t, Level level)
        {
            // The state-change cooldown advances before deciding, so transitions see this update's
            // elapsed time. The level must be a LevelMoving, or the cast throws
            // InvalidCastException.
            StateChange.Update(dt);
            // Modes other than these three skip the high-level step, and the low-level step then
            // acts on the last IAaction.
            switch (Engine.PiratePlayMode)
            {
                case ZennoNor.GamePlayMode.OpenSea:
                    OpenSeas_AI_HIGHLEVEL((LevelMoving)level);
                    break;

                case ZennoNor.GamePlayMode.PirateLord:
                    PirateLord_AI_HIGHLEVEL((LevelMoving)level);
                    break;

                case ZennoNor.GamePlayMode.TheMark:
                    Kracken_AI_HIGHLEVEL((LevelMoving)level);
                    break;
            }
            //LowLevelIntellijenceAi
            SimpleAI_LOWLEVEL(dt, t, (LevelMoving)level);
        }
        /// <summary>
        /// Updates the controller state
        /// </summary>
        public void UpdateController()
        {
            // Moves the pad states on by one frame. Update does the same shift for a living player
            // ship, so calling both in one frame leaves PrevState holding a state read within that
            // same frame, which can hide a shoulder-button press edge from the cannon methods.
            if (AI) return;

            PrevState = CurrentState;

            CurrentState = GamePad.GetState(PlayerData.player.Value);

            if (CurrentState.IsConnected)
            {
                // A connected device of another type, such as a wheel or guitar, leaves
                // ControllerConnected false.
                if (GamePad.GetCapabilities(PlayerData.player.Value).GamePadType == GamePadType.GamePad)
                {
                    ControllerConnected = true;
                    return;
                }
            }
            ControllerConnected = false;
        }

        /// <summary>
        /// Updates the Ship
        /// </summary>
        /// <param name="t">Elapsedtime</param>
        /// <param name="level">Level data</param>
        /// <param name="R">Random data</param>
        public void Update(GameTime t, Level level, Random R)
        {
            #region timetrigggers
            // dt is in milliseconds; the TimedTriggers, reload clocks, speed ramp and position
            // step all use this scale.
            float dt = (float)t.ElapsedGameTime.TotalMilliseconds;
            ShowHealth.Update(dt);
            ShowWeapon.Update(dt);
            ShowOther.Update(dt);
            ShowScores.Update(dt);
            // Info flags follow their triggers, and when the weapon display expires WeaponToShow
            // is also dropped.
            WeaponInfo = ShowWeapon.Active();
            if (!WeaponInfo) WeaponToShow = null;

            OtherInfo = ShowOther.Active();
            HealthInfo = ShowHealth.Active();
            ScoresInfo = ShowScores.Active();
            #endregion

            // Above Sinking_deepth the ship steers, moves and bobs; below it, it only sinks slowly
            // until TimeToRespawn.
            if (position.Y > Sinking_deepth)//actualy keep moving towards respawn
            {
                // A wake appears every 150..2499 ms while moving and every 5000..9999 ms when
                // nearly still. The interval is redrawn every frame, so the actual spacing varies.
                float wakeInterval = R.Next(150, 2500);//Ship time to time generates "whake"_effect
                if (velocity.Length() < 0.0001f)
                {
                    wakeInterval = R.Next(5000, 10000);
                }
                if (AnimationObject.GetTime(t) - GenerateWakeTime > wakeInterval)
                {
                    GenerateWakeTime = AnimationObject.GetTime(t);
                    GenerateWake = true;
                }

                if (health > 0)
                {
                    // A living player ship reads its pad here every frame.
                    if (!AI)
                    {
                        PrevState = CurrentState;
                        CurrentState = GamePad.GetState(PlayerData.player.Value);

                        if (CurrentState.IsConnected)
                        {
                            if (GamePad.GetCapabilities(PlayerData.player.Value).GamePadType == GamePadType.GamePad)
                            {
                                ControllerConnected = true;
                            }
                            else
                            {
                                ControllerConnected = false;
                            }
                        }
                        else
                        {
                            ControllerConnected = false;
                        }
                        // Steering runs before the cannon method of the same layout; the FPS
                        // layout depends on this order.
                        if (moving)//moving = can controll
                        {
                            if (CurrentState.IsConnected)//Controlling of ship with paddle
                            {
                                switch (PlayerData.controllerLayout)
                                {
                                    case ControllerStyle.Modern:
                                        StearX360ModernStyle(CurrentState, AnimationObject.GetTime(t), dt);
                                        CannonsX360Modern(CurrentState, dt);
                                        break;

                                    case ControllerStyle.Retro:
                                        StearX360RetroStyle(CurrentState, AnimationObject.GetTime(t), dt);
                                        CannonsX360Retro(CurrentState, dt);
                                        break;

                                    case ControllerStyle.Arcade:
                                        StearX360NewStyle(CurrentState, AnimationObject.GetTime(t), dt);
                                        CannonsX360New(CurrentState, dt);
                                        break;

                                    case ControllerStyle.FPS:
                                        StearX360FPSStyle(CurrentState, AnimationObject.GetTime(t), dt);
                                        CannonsX360FPS(CurrentState, dt);
                                        break;

                                    default:
                                        break;
                                }
                            }

                            //Both PC and X360 controls use keyboard and mouse as well, for the menues
                            PrevKeyState = CurrentKeyState;
                            // Keyboard states are shifted after the layout methods, for
                            // CannonsPC's press-edge checks.
                            CurrentKeyState = Keyboard.GetState();

                            // speed jumps by dt whenever it is below thrust, then the drag and the
                            // max_speed clamp below apply. With speed 0, thrust 0.012 and dt 16,
                            // speed becomes 16 * 0.96 and is clamped to 0.0012, so any thrust
                            // above max_speed holds speed at the cap.
                            if (speed< Ships_thrust)
                            {
                                speed += dt;
                            }
                        }
                        else
                        {
                            // When the ship is not under control, speed drops to 60% each frame
                            // before the drag below.
                            speed *= 0.6f;
                        }
                    }
                    else//AI part
                    {
                        if (moving)
                        {
                            SHIPBOT(dt, AnimationObject.GetTime(t), level);//AI NPC
                            if (speed < Ships_thrust)
                            {
                                speed += dt;
                            }
                        }
                        else
                        {
                            speed *= 0.6f;
                        }
                    }

                    // Drag applies to every living ship, player or AI.
                    speed *= 0.96f; //speed drag
                    if (sailing == SailStatus.stopped)//stop option in pause menu
                    {
                        speed = 0;
                        velocity = Vector3.Zero;
                    }

                    // Timed sail effects end here, once game time passes SailEffectEndTime.
                    if (sailing != SailStatus.normal && AnimationObject.GetTime(t) > SailEffectEndTime)//effect has ended
                    {
                        sailing = SailStatus.normal;
                    }

                    // The king multiplier is applied last, so a ship that is both marked and king
                    // runs at 0.77 of MaxSpeed, about 0.000924.
                    var max_speed = MaxSpeed;
                    if (KrackenMarked())
                        max_speed = MaxSpeed * 1.29f;
                    if (PirateKing)
                        max_speed = MaxSpeed * 0.77f;

                    if (speed > max_speed)//implement max speed
                    {
                        speed = max_speed;
                    }

                    if (speed < 0)//negative speed not allowed
                    {
                        speed = 0;
                    }
                }

                // The pose is rebuilt from the steering results on every frame above the sinking
                // depth; the wave or sinking terms below are added for this frame only.
                yawPitchRoll.X = Ships_heading;
                yawPitchRoll.Z = Ships_angle;
                yawPitchRoll.Y = 0;

                Matrix yawPitchRollRotation = Matrix.CreateFromYawPitchRoll(yawPitchRoll.X, yawPitchRoll.Y, yawPitchRoll.Z);

                // Rolling about Z leaves UnitZ unchanged, so the travel direction depends only on
                // Ships_heading.
                Vector3 directionOfTravel = Vector3.UnitZ;
                directionOfTravel = Vector3.Transform(directionOfTravel, yawPitchRollRotation);// get the direction we want to travel in

                float current_speed = velocity.Length();

                float speedBlend = 0.5f;
                float Sailing_inertia = 0.75f;
                Vector3 wind_shift = Vector3.Zero;

                // A pending collision push replaces the normal blend: each axis is clamped to
                // ±max_acceleration, 30% of the forward speed is added, and wind is skipped this
                // frame.
                if (collision != Vector2.Zero)
                {
                    if (Math.Abs(collision.X) > max_acceleration) collision.X = Math.Sign(collision.X) * max_acceleration;
                    if (Math.Abs(collision.Y) > max_acceleration) collision.Y = Math.Sign(collision.Y) * max_acceleration;
                    velocity.X = collision.X + 0.3f * directionOfTravel.X * speed;
                    velocity.Z = collision.Y + 0.3f * directionOfTravel.Z * speed;
                    collision = Vector2.Zero;
                }
                else
                {
                    // Wind moves the position at 0.2 of level.Wind but is never stored in
                    // velocity, so it does not build up.
                    float tuulee = 0.2f;
                    wind_shift.X = tuulee * level.Wind.X;
                    wind_shift.Z = tuulee * level.Wind.Z;
                    // Without a collision, velocity eases toward the heading: 75% of the old
                    // velocity plus 25% of a forward vector whose size averages current and target
                    // speed. From rest with speed 0.0012, the first frame gives 0.25 * 0.5 *
                    // 0.0012 = 0.00015.
                    velocity.X = Sailing_inertia * velocity.X + (1f - Sailing_inertia) * directionOfTravel.X * (speedBlend * current_speed + (1f - speedBlend) * (speed));
                    velocity.Z = Sailing_inertia * velocity.Z + (1f - Sailing_inertia) * directionOfTravel.Z * (speedBlend * current_speed + (1f - speedBlend) * (speed));
                }
                // Height comes from the wave model, not from velocity.
                velocity.Y = 0;

                // Stopped is checked again after the blend, so a collision push cannot move a
                // stopped ship.
                if (sailing == SailStatus.stopped)//stop option in pause menu
                {
                    speed = 0;
                    velocity = Vector3.Zero;
                }
                //finally add current velocity
                position.X += (velocity.X + wind_shift.X) * dt;
                // Position advances by velocity plus wind times dt; for example 0.0012 * 16 ms ≈
                // 0.019 units per frame along the heading.
                position.Z += (velocity.Z + wind_shift.Z) * dt;

                if (health > 0)
                {
                    // Game time in milliseconds, built from the Minutes, Seconds and Milliseconds
                    // parts. TimeSpan.Minutes only goes up to 59, so the wave phase repeats every
                    // hour.
                    float TotalRunTimeMilliseconds = t.TotalGameTime.Minutes * 60000 + t.TotalGameTime.Seconds * 1000 +
                              t.TotalGameTime.Milliseconds;
                    // Roll and height share frequency and wavelength, but roll's time term runs at
                    // 0.8 of the rate, so roll and bob drift out of phase; both vary along
                    // position.X only.
                    yawPitchRoll.Z += level.Wave_height * (float)Math.Sin(level.Wave_frequency * (TotalRunTimeMilliseconds / (MathHelper.TwoPi / 0.8f) - level.Wave_length * position.X));
                    position.Y = level.Wave_height * (float)Math.Sin(level.Wave_frequency * (TotalRunTimeMilliseconds / (MathHelper.TwoPi) - level.Wave_length * position.X));
                }
                else
                {
                    // Dead ships sink 0.0004 units per ms, so they drop from 0 to the -0.5 sinking
                    // depth in 1250 ms, tumbling by Sinking_rotation.
                    position.Y -= dt * 0.0004f;
                    yawPitchRoll.Z += dt * 0.0001f * Sinking_rotation.Z;
                    yawPitchRoll.X += dt * 0.0001f * Sinking_rotation.X;
                    yawPitchRoll.Y += dt * 0.0001f * Sinking_rotation.X;
                }
                // Debris is requested once per sinking, at -0.37, just before the ship drops out
                // of this branch.
                if (position.Y < Sinking_deepth + 0.13f)
                {
                    if (Add_debris == Trigger.Zero)
                    {
                        Add_debris = Trigger.Event;
                    }
                }
            }
            else
            {
                // Below the sinking depth the ship sinks at a quarter of that rate, so the
                // remaining 0.5 units to respawn_deepth take 5000 ms, which matches the 5 s
                // RespawnTimer.
                position.Y -= dt * 0.0001f;
            }
            if (!AI)
            {
                // Holding Y on the pad or C on the keyboard shows every overlay for this frame,
                // overriding the trigger-based flags.
                if (GamePad.GetState(PlayerData.player.Value).Buttons.Y == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.C))
                {
                    WeaponInfo = true;
                    OtherInfo = true;
                    HealthInfo = true;
                    ScoresInfo = true;
                }
            }

            // The countdown restarts from 5 whenever the ship is back above the sinking depth.
            if (position.Y < Sinking_deepth)//now count rspawntime
            {
                RespawnTimer -= dt * 0.001f;
            }
            else
            {
                RespawnTimer = 5f;
            }

            if (safetime > 0)
            {
                safetime -= dt * 0.001f;
            }
        }

        /// <summary>
        /// True once the wreck sinks below respawn_deepth (-1). A ship above it reports false even
        /// when RespawnTimer has run out.
        /// </summary>
        public bool TimeToRespawn
        {
            get
            {
                if (position.Y < respawn_deepth)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// True while the ship is above -0.12, a shallower cutoff than Alive's -0.5.
        /// </summary>
        public bool Visible()
        {
            if (position.Y > -0.12f)
                return true;
            return false;
        }

        /// <summary>
        /// True above Sinking_deepth, so a ship at 0 health still counts as alive while it sinks
        /// down to -0.5.
        /// </summary>
        public bool Alive()
        {
            if (position.Y > Sinking_deepth)
                return true;
            return false;
        }

        /// <summary>
        /// Countdown flag driven by accumulated time: Event arms it for delay from the current
        /// time, and Active reports whether that moment is still ahead. Time moves only when Update
        /// is called, so a trigger that is never updated stays active once armed.
        /// </summary>
        public class TimedTrigger
        {
            private float t;
            private float NextTime;
            private float delay;

            public TimedTrigger(float Delay)
            {
                delay = Delay;
                // With NextTime and t both 0, a new trigger stays inactive until its first Event.
                NextTime = 0;
                t = 0;
            }

            public void Event()
            {
                // Calling Event while already active restarts the window from now rather than
                // adding a second delay.
                NextTime = t + delay;
            }

            public void Update(float dt)
            {
                t = t + dt;
            }

            public bool Active()
            {
                if (t < NextTime)
                    return true;
                return false;
            }
        }

        #region draw the ship

        /// <summary>
        /// Draws the ship while it is above the sinking depth: the hull with the player colour, the
        /// rope ladder, the sail with its emblem or the squid texture, and the rudder. Lighting
        /// changes for sail selection and for spawn protection.
        /// </summary>
        public void Draw(Vector3 cameraPosition, Vector3 cameraDirection, float aspectRatio)
        {
            Vector4 ambientLightOntheBoat = new Vector4(0.35f, 0.35f, 0.35f, 1);
            Vector4 diffuseLightOntheBoat = new Vector4(0.3f, 0.25f, 0.25f, 1);
            Vector4 ambientLightForObjectsOnScreen = new Vector4(0.35f, 0.35f, 0.35f, 1);

            // selectSail brightens the sail's ambient and diffuse light.
            if (selectSail)
            {
                ambientLightOntheBoat = new Vector4(0.53f, 0.47f, 0.47f, 1);
                diffuseLightOntheBoat = new Vector4(0.42f, 0.35f, 0.35f, 1);
            }
            // Spawn blink: when round(safetime * 50) mod 10 is below 5, hull and sail are lit
            // brightly, so brightness alternates every 0.1 s of safetime. Safetime 1 gives 50
            // (bright), 0.9 gives 45 (normal) and 0.8 gives 40 (bright).
            if (safetime > 0)
            {
                var blinkStep = (int)Math.Round(safetime * 50);
                if (blinkStep % 10 < 5)
                {
                    ambientLightForObjectsOnScreen = new Vector4(0.65f, 0.65f, 0.65f, 1);
                    ambientLightOntheBoat = new Vector4(0.65f, 0.65f, 0.65f, 1);
                }
            }

            // Nothing is drawn once the ship is below Sinking_deepth.
            if (position.Y > Sinking_deepth)
            {
                #region draw the ship
                //draw the models

                Model modell = ShipModel;
                // cameraDirection is passed to CreateLookAt as the point to look at; the near and
                // far planes are 1 and 10000.
                Matrix view = Matrix.CreateLookAt(cameraPosition, cameraDirection, Vector3.Up);
                Matrix projection = Matrix.CreatePerspectiveFieldOfView(ZennoNor.FieldOfView, aspectRatio, 1f, 10000);
                foreach (ModelMesh mesh in modell.Meshes)
                {
                    // World applies bone, scale, rotation and translation in that order;
                    // WorldStatic leaves out the translation.
                    Matrix world = ShipTransforms[mesh.ParentBone.Index] * Matrix.CreateScale(scale) * Matrix.CreateFromYawPitchRoll(yawPitchRoll.X, yawPitchRoll.Y, yawPitchRoll.Z)* Matrix.CreateTranslation(position);
                    Matrix worldStatic = ShipTransforms[mesh.ParentBone.Index] * Matrix.CreateScale(scale) * Matrix.CreateFromYawPitchRoll(yawPitchRoll.X, yawPitchRoll.Y, yawPitchRoll.Z);
                    foreach (Effect currentEffect in mesh.Effects)
                    {
                        currentEffect.CurrentTechnique = currentEffect.Techniques["PerPixelDiffuseAndPhongWithColorReplacement"];
                        currentEffect.Parameters["World"].SetValue(world);
                        currentEffect.Parameters["WorldStatic"].SetValue(worldStatic);
                        currentEffect.Parameters["WorldCameraViewProjection"].SetValue(world * view * projection);
                        currentEffect.Parameters["CameraPosition"].SetValue(cameraPosition);
                        currentEffect.Parameters["directionToLight"].SetValue(DirectionToLight);
                        currentEffect.Parameters["ambientLightColor"].SetValue(ambientLightForObjectsOnScreen);
                        currentEffect.Parameters["diffuseLightColor"].SetValue(new Vector4(0.65f, 0.65f, 0.6f, 1.0f));
                        currentEffect.Parameters["specularLightColor"].SetValue(new Vector4(0.25f, 0.25f, 0.25f, 1));
                        currentEffect.Parameters["specularPower"].SetValue(5f);
                        currentEffect.Parameters["specularIntensity"].SetValue(0.9f);
                        // The player's primary colour feeds the colour-replacement technique.
                        currentEffect.Parameters["PrimaryColor"].SetValue((PlayerData.primaryColor).ToVector4());
                    }
                    mesh.Draw();
                }

                modell = RopeLadder;
                foreach (ModelMesh mesh in modell.Meshes)
                {
                    Matrix world = RopeLadderTransforms[mesh.ParentBone.Index] * Matrix.CreateScale(scale) * Matrix.CreateFromYawPitchRoll(yawPitchRoll.X, yawPitchRoll.Y, yawPitchRoll.Z) * Matrix.CreateTranslation(position);
                    foreach (Effect currentEffect in mesh.Effects)
                    {
                        currentEffect.CurrentTechnique = currentEffect.Techniques["RopeLadder"];
                        currentEffect.Parameters["World"].SetValue(world);
                        // The rope ladder effect takes World and a combined ViewProjection instead
                        // of one full matrix.
                        currentEffect.Parameters["ViewProjection"].SetValue(view * projection);
                    }
                    mesh.Draw();
                }

                // Opaque blending, default depth and no culling are set before the sail so that
                // both of its faces render; these states stay set for the rudder draw.
                device.BlendState = BlendState.Opaque;
                device.DepthStencilState = DepthStencilState.Default;
                device.RasterizerState = RasterizerState.CullNone;

                modell = SailPlayerOne;
                // The sail is drawn for a flag number no greater than the texture count, or
                // whenever the ship is marked, in which case SquidTexture is used.
                if (PlayerData.flagModelNumber <= SailTexture.Count || KrackenMarked())
                {
                    foreach (ModelMesh mesh in modell.Meshes)
                    {
                        Matrix world = SailPlayerOneTransforms[mesh.ParentBone.Index] * Matrix.CreateScale(scale) * Matrix.CreateFromYawPitchRoll(yawPitchRoll.X, yawPitchRoll.Y, yawPitchRoll.Z) * Matrix.CreateTranslation(position);
                        Matrix worldStatic = SailPlayerOneTransforms[mesh.ParentBone.Index] * Matrix.CreateScale(scale) * Matrix.CreateFromYawPitchRoll(yawPitchRoll.X, yawPitchRoll.Y, yawPitchRoll.Z);
                        foreach (Effect currentEffect in mesh.Effects)
                        {
                            currentEffect.CurrentTechnique = currentEffect.Techniques["PerPixelDiffuseAndPhong"];
                            if (KrackenMarked())
                            {
                                currentEffect.Parameters["Texture"].SetValue(SquidTexture);
                            }
                            else
                            {
                                currentEffect.Parameters["Texture"].SetValue(SailTexture[PlayerData.flagModelNumber]);
                            }

                            currentEffect.Parameters["World"].SetValue(world);
                            currentEffect.Parameters["WorldStatic"].SetValue(worldStatic);
                            currentEffect.Parameters["WorldCameraViewProjection"].SetValue(world * view * projection);
                            currentEffect.Parameters["CameraPosition"].SetValue(cameraPosition);
                            currentEffect.Parameters["directionToLight"].SetValue(new Vector3(0.1f, 0.5f, 0.5f));
                            currentEffect.Parameters["ambientLightColor"].SetValue(ambientLightOntheBoat);
                            currentEffect.Parameters["diffuseLightColor"].SetValue(diffuseLightOntheBoat);
                            currentEffect.Parameters["specularLightColor"].SetValue(new Vector4(0.25f, 0.25f, 0.25f, 1));
                            currentEffect.Parameters["specularPower"].SetValue(5f);
                            currentEffect.Parameters["specularIntensity"].SetValue(0.9f);
                        }
                        mesh.Draw();
                    }
                }

                // The rudder sits 0.46 units behind the origin, along local -Z; scaling and
                // rotating the offset keeps it behind the hull as the ship turns and rolls.
                Vector3 offset = new Vector3(0f, 0f, -0.46f);


                Matrix offsetmatrix = Matrix.CreateScale(scale) * Matrix.CreateFromYawPitchRoll(yawPitchRoll.X, yawPitchRoll.Y, yawPitchRoll.Z);
                Vector3 rudderPosition = Vector3.Transform(offset, offsetmatrix);
                rudderPosition = Vector3.Add(rudderPosition, position);
                // The rudder yaws by 1.3 times turn_angle, for example 0.65 rad for a turn_angle
                // of 0.5.
                Vector3 animation = new Vector3(1.3f * turn_angle, 0, 0);

                GameObject.Draw(rudder, rudderTransforms, rudderPosition, animation, yawPitchRoll, scale, 1.0f, cameraPosition, cameraDirection, aspectRatio);
                #endregion
            }
        }
        #endregion
    }

}
