/*
 * Runs a pirate ship battle game as an XNA Game. LoadContent builds the text printers, menu
 * models, level, water, audio, Engine and bot roster; Update and Draw then run once per frame
 * around the single PirateGameState value in KrudtState. Update reads input, moves the camera
 * through the level object, ticks water, engine, high-score storage and audio, then advances the
 * state machine: Main, PreGameSetup, GameAndPlayers, GameBots and, in trial mode, TrialSetup, then
 * Setup, which builds the players and calls engine.StartGame before Playing. A round ends when
 * engine.LevelTime drops below zero, and the game returns through HighScoreStatistics and
 * HighScore to TitleSong and Main. Draw renders water, level and ships, then the models, text and
 * sprites for the current state, reading the selection indices, active-pad flags, camera centre
 * and timers that Update left in fields.
 */
#region Using Statements
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace ZennoNor
{
    /// <summary>
    /// The single Game subclass. Every screen shares its fields, and the current mode, zoom, zoom
    /// mode, field of view, random source and a text printer are exposed as public statics.
    /// </summary>
    public class ZennoNor : Microsoft.Xna.Framework.Game
    {
        #region variables

        /// <summary>
        /// Stages of the start-up fade. The game stays in black until the first frame in Main, is
        /// in loading while the title texture fades out, and reaches go once the fade is over. Draw
        /// stops drawing the title overlay only in go, and Main accepts Back only in go.
        /// </summary>
        private enum MasteGameState { black, loading, go }//used to fade in game after the load.
        MasteGameState DisplayGame = MasteGameState.black;
        /// <summary>
        /// Milliseconds since the loading stage began. It is reset to 0 when the high scores are
        /// first loaded and is counted up only while the stage is loading.
        /// </summary>
        float LoadMilliseconds = 0;
        /// <summary>
        /// Alpha of the title-screen overlay that Draw uses in its GUI sprite pass. It is set to
        /// 255 when loading starts and is lowered toward 0 in the last 300 ms of the fade.
        /// </summary>
        byte fade;

        bool PlayAudio = true;

        /// <summary>
        /// The three match rules. Update passes the chosen one to engine.StartGame and the level
        /// camera, the first GameBots row cycles through them, and Draw prints a title for each.
        /// </summary>
        public enum GamePlayMode { OpenSea, PirateLord, TheMark }

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        PrintText Ptxt;

        /// <summary>
        /// Public static copy of the device manager, assigned in the constructor right after the
        /// manager is created.
        /// </summary>
        public static GraphicsDeviceManager GS;
        

        /// <summary>
        /// Shared text printer created in LoadContent. Unlike Ptxt, which is handed to the Engine
        /// and every Ship, this one is public and static.
        /// </summary>
        public static PrintText txt;
        SoundSystem KrudtSound;
        AudioEngine audio;
        SoundBank soundBank;
        WaveBank waveBank;

        /// <summary>
        /// One random source is shared by the level generator, the Engine, every Ship and the bot
        /// shuffle. A single instance avoids several System.Random objects created in the same
        /// clock tick, which would get equal time-based seeds.
        /// </summary>
        public static Random R = new Random();

        /// <summary>
        /// Formats engine.LevelTime for the clock that Draw shows while the level time is positive.
        /// </summary>
        TimeClock Ur = new TimeClock();

        //main flow control states.
        public enum PirateGameState 
        { Main, Exit, Trial, TitleSong, Instructions, Instructions2, Instructions3, Instructions4, Instructions5, 
            PreGameSetup, GameAndPlayers, GameBots, OptionsAndCredits, Setup, TrialSetup, Playing, HighScore, HighScoreStatistics }

        /// <summary>
        /// Current screen or phase of the game. The switch in Update changes it, and Draw picks
        /// what to render from it. TitleSong is a one-frame hop to Main that several screens use as
        /// their way back.
        /// </summary>
        PirateGameState KrudtState;

        /// <summary>
        /// Created as a LevelGenerator in LoadContent. Update casts it to LevelMoving for the
        /// camera, and Setup casts it to LevelGenerator to build a map, so the object must support
        /// both casts or an InvalidCastException is thrown.
        /// </summary>
        Level TheLevel;
        Engine engine;
        /// <summary>
        /// Roster of six bots. Setup uses only the first NBots entries, and PreGameSetup reshuffles
        /// the list each time a game is configured, so which bots join can change between games
        /// with the same bot count.
        /// </summary>
        List<BotInfo> Bots = new List<BotInfo>();
        /// <summary>
        /// Becomes true once the stored high scores have been requested, so the load and the title
        /// fade start only on the first frame spent in Main.
        /// </summary>
        bool LoadHighScore = false;

        /// <summary>
        /// Pairs a bot id with the difficulty picked for it on the GameBots screen. Setup turns the
        /// id into a fixed ship colour, flag, weapon weights and behaviour thresholds.
        /// </summary>
        private class BotInfo
        {
            public int id;
            public AIType ai;
            public BotInfo(int ID ,AIType AI)
            {
                id = ID;
                ai = AI;
            }
        }

        SortedList<string, GameCollisionObject> GOs = new SortedList<string, GameCollisionObject>();

        /// <summary>
        /// Mode chosen on the bot screen. Update passes it to the level camera every frame, and
        /// Setup passes it to engine.StartGame outside trial mode.
        /// </summary>
        public static GamePlayMode KrudtMode;
        /// <summary>
        /// Must equal LevelDuration.Length, because the duration row wraps levelDurationIndex
        /// within 0 to levelDurationMax - 1 and that index reads the array directly.
        /// </summary>
        int levelDurationMax = 4;//calculate with time.
        /// <summary>
        /// Round lengths in seconds. Draw divides them by 60, so the menu shows 2, 3, 5 and 10 min.
        /// </summary>
        int[] LevelDuration = new int[] {120, 180, 300, 600};
        /// <summary>
        /// Index into LevelDuration. It starts at 0 (120 s) and is changed only on row 1 of the bot
        /// screen.
        /// </summary>
        int levelDurationIndex;
        /// <summary>
        /// Number of bots asked for on the bot screen. The row 3 handler keeps it within 0 to 5,
        /// and Setup clamps it again before using it.
        /// </summary>
        int botcount;
        /// <summary>
        /// Difficulty last applied to the whole roster with X on the bot screen. It starts at the
        /// enum's default value, then steps easy, medium, hard and back to easy.
        /// </summary>
        AIType OverallAI;
        /// <summary>
        /// Highlighted row on the bot screen. Row 0 is the mode, 1 the duration, 2 the zoom and 3
        /// the bot count, and each row from 4 up edits one roster entry, so row 4 + k edits
        /// Bots[k].
        /// </summary>
        int Bot_Selector;
        /// <summary>
        /// Counts games that have been set up. It starts at 1 and Setup increments it before
        /// building players, so the first game runs with Round 2. The trial rules and the
        /// statistics choice on Main test it.
        /// </summary>
        int Round;
        /// <summary>
        /// Set by Setup and cleared on the Trial screen. In trial mode it sends the high-score
        /// screen to the unlock screen only right after a game has been played.
        /// </summary>
        bool justPlayed;

        /// <summary>
        /// Each menu or instruction model is paired with its absolute bone transforms. The
        /// transforms are copied once in LoadContent and passed to GameObject.DrawLambert every
        /// time that screen is drawn.
        /// </summary>
        Model InstructionsRetroModern;
        Matrix[] InstructionsRetroModernTransforms;

        Model InstructionsArcade;
        Matrix[] InstructionsArcadeTransforms;

        Model InstructionsWeapons;
        Matrix[] InstructionsWeaponsTransforms;

        Model InstructionsGamePlay3a;
        Matrix[] InstructionsGamePlay3aTransforms;

        Model InstructionsGamePlay3b;
        Matrix[] InstructionsGamePlay3bTransforms;

        Model InstructionsGamePlay3c;
        Matrix[] InstructionsGamePlay3cTransforms;

        Model GamePlayersAndBotsA;
        Matrix[] GamePlayersAndBotsATransforms;
        Model GamePlayersAndBotsB;
        Matrix[] GamePlayersAndBotsBTransforms;

        Model StartTrial;
        Matrix[] StartTrialTransforms;

        Model ShowcaseTrial;
        Matrix[] ShowcaseTrialTransforms;

        Model CreditsAndOptions;
        Matrix[] CreditsAndOptionsTransforms;

        Model TitleMap;
        Matrix[] TitleMapTransforms;
        Model TitleMapTrial;
        Matrix[] TitleMapTrialTransforms;
        Model ExitGame;
        Matrix[] ExitGameTransforms;
        Model ExitBuy;
        Matrix[] ExitBuyTransforms;
        Model UnlockTrial;
        Matrix[] UnlockTrialTransforms;
        Model GenerateMap;
        Matrix[] GenerateMapTransforms;

        Model CompanyLogo;
        Matrix[] CompanyLogoTransforms;
        /// <summary>
        /// Full-screen textures drawn at the screen origin by the GUI sprite pass. The interface
        /// texture is drawn every frame, and the title image only until the start-up fade reaches
        /// go.
        /// </summary>
        Texture2D TitleScreen;
        Texture2D GuiInterface;
        private Print2D DrawText;
        /// <summary>
        /// 3D text printer handed to the Engine when it is constructed.
        /// </summary>
        private Print3D Name;

        /// <summary>
        /// Water surface. Update animates it with the level's wind values, and Draw renders its
        /// reflection map and then the surface before the level and ships.
        /// </summary>
        Water ocean;
        Cue TitleCue;
        /// <summary>
        /// Cue fetched from the sound bank and played at the end of LoadContent.
        /// </summary>
        Cue AmbientCue;

        Billboard Tool;

        const float PI = MathHelper.Pi;
        
        /// <summary>
        /// Text printers that share spriteBatch but use different fonts. Their Draw calls take
        /// small relative positions such as (-.66, -.7) rather than pixels, a centring flag and a
        /// colour.
        /// </summary>
        PrintRelative PX, PX2, PX3 ,PX4;

        /// <summary>
        /// Viewport width over height, 1280 / 720 ≈ 1.78 with the preferred back buffer. Every 3D
        /// draw call in Draw receives it.
        /// </summary>
        float aspectRatio;

        /// <summary>
        /// Sprite that marks the selected row on the bot screen. It is positioned in pixels, unlike
        /// the relative text.
        /// </summary>
        Texture2D CutlasMarker;
       
        /// <summary>
        /// Participants of the current game, humans first and bots after them. Setup rebuilds the
        /// list, and Update reads it only while Playing, for sign-in names, the score board and
        /// end-of-round statistics, so it is null until the first Setup.
        /// </summary>
        List<Player> Players;

        /// <summary>
        /// Constant aliases for the four pad indices. Most per-pad code below repeats the same
        /// logic once for each of them.
        /// </summary>
        const PlayerIndex PlayerOne = PlayerIndex.One;
        const PlayerIndex PlayerTwo = PlayerIndex.Two;
        const PlayerIndex PlayerThree = PlayerIndex.Three;
        const PlayerIndex PlayerFour = PlayerIndex.Four;

        /// <summary>
        /// Steering style for each pad. X on the player screen cycles it, and it is copied into
        /// that pad's PlayerCustomization for the preview and the game.
        /// </summary>
        ControllerStyle PlayerOneController = ControllerStyle.Modern;
        ControllerStyle PlayerTwoController = ControllerStyle.Modern;
        ControllerStyle PlayerThreeController = ControllerStyle.Modern;
        ControllerStyle PlayerFourController = ControllerStyle.Modern;

        /// <summary>
        /// Ship colour for each pad, as an index into ShipColors kept within 0 to NShipColors - 1.
        /// The pads start on different colours so their ships differ by default.
        /// </summary>
        int DefaultColorIndex = 0;
        int PlayerOneColorIndex = 0;
        int PlayerTwoColorIndex = 5;
        int PlayerThreeColorIndex = 6;
        int PlayerFourColorIndex = 10;

        /// <summary>
        /// Must equal the length of ShipColors, which is 13. The colour handlers wrap indices with
        /// it, and Setup and Draw index ShipColors without any other bounds check.
        /// </summary>
        int NShipColors = 13;
        Color[] ShipColors = new Color[] {Color.Aquamarine, Color.Blue, Color.DarkBlue, Color.Black, Color.IndianRed,
            Color.Red, Color.Silver, Color.Chartreuse, Color.DarkKhaki, Color.Yellow, Color.Orange, Color.Fuchsia, Color.Purple };

        /// <summary>
        /// Flag for each pad, wrapped within 0 to FlagCount - 1 on the player screen and passed to
        /// PlayerCustomization.
        /// </summary>
        int DefaultFlagIndex = 1;
        int PlayerOneFlagIndex = 1;
        int PlayerTwoFlagIndex = 3;
        int PlayerThreeFlagIndex = 5;
        int PlayerFourFlagIndex = 7;
        int FlagCount = 10;

        //Camera values
        public static float Zoom;
        Vector3 CenterPosition = new Vector3(0, 1, 0);//camera follows this position, with limited angles

        float lowFPS = 65;
        /// <summary>
        /// Camera mode chosen on row 2 of the bot screen. NoZoom makes Update call the level's
        /// fixed-zoom camera routine, and it makes Draw shift the camera target 0.5 units along -X.
        /// Trial showcase games force ZoomAll.
        /// </summary>
        public static ZoomValues AllowZoom;
        /// <summary>
        /// Field of view of 45 degrees, stored in radians in LoadContent and exposed statically.
        /// </summary>
        public static float FieldOfView;
        
        /// <summary>
        /// Cleared at the top of every Update and set again only while Playing when
        /// engine.ShowCurrentScores is true. Draw therefore shows the score board only in frames
        /// where the engine asked for it.
        /// </summary>
        private bool DisplayScores = true;

        /// <summary>
        /// Toggled by Start during Playing and forced off in every other state, so a new round
        /// never starts paused.
        /// </summary>
        bool PauseGame = false;

        /// <summary>
        /// Which pads have joined. Main clears all four and sets only the pad that pressed A, and
        /// Start toggles each connected pad on the player screen. Outside trial mode Setup creates
        /// human players only for active pads.
        /// </summary>
        bool ActivePlayerOne = false;
        bool ActivePlayerTwo = false;
        bool ActivePlayerThree = false;
        bool ActivePlayerFour = false;

        /// <summary>
        /// Score board rows keyed by negated score. Update rebuilds it while the engine asks for
        /// scores, and Draw lists it in key order.
        /// </summary>
        SortedList<float, HighScoreElement> InGameScore;

        /// <summary>
        /// Number, 1 to 4, of the pad that last confirmed with A, or 0. In trial mode Setup adds
        /// only this pad's player, and TrialSetup lets only this pad continue.
        /// </summary>
        int StartPlayer = 0;

        HighScore highscore;
        /// <summary>
        /// Set when a round ends and cleared by Setup. Together with Round &gt; 1 it makes Y on
        /// Main open the last game's statistics instead of the high-score table.
        /// </summary>
        bool CurrentGameStatistics = false;

        /// <summary>
        /// Purchase permission mask. It is -1 outside trial mode. Otherwise bit 1 &lt;&lt;
        /// (int)PlayerIndex is set for each signed-in gamer who may purchase, so 0 means nobody may
        /// buy; pads One and Three allowed gives 1 | 4 = 5.
        /// </summary>
        int OkToShowMarketPlace;//1,2,3,4
        /// <summary>
        /// Milliseconds left to show the purchase-refused message. A refused X press sets it to
        /// 600, and Update subtracts the elapsed time each frame.
        /// </summary>
        float NotOkToBuy = 0;

        /// <summary>
        /// Mode of the last trial showcase game. Setup advances it one step before each showcase,
        /// so the first showcase played is PirateLord.
        /// </summary>
        GamePlayMode Showcase;
        #endregion

        /// <summary>
        /// Requests a 1280 by 720 back buffer and a fixed time step, and adds the
        /// GamerServicesComponent that XNA requires before Guide and SignedInGamer can be used.
        /// </summary>
        public ZennoNor()
        {
            graphics = new GraphicsDeviceManager(this);
            GS = graphics;

            Content.RootDirectory = "Content";
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            
            Components.Add(new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(this));

            IsFixedTimeStep = true;
        }

        /// <summary>
        /// base.Initialize initialises the added components and, in XNA, calls LoadContent.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Loads every asset once and builds the long-lived objects: printers, the level and water,
        /// XACT audio, menu models, the Engine and the bot roster. It then starts in TitleSong in
        /// OpenSea with two bots, the 120 s duration and player zoom. Order matters, because the
        /// Engine takes soundBank, Ptxt and Name, which must exist first.
        /// </summary>
        protected override void LoadContent()
        {
            // Computed from the viewport the device actually created rather than from the
            // requested width and height.
            aspectRatio = (float)graphics.GraphicsDevice.Viewport.Width / (float)graphics.GraphicsDevice.Viewport.Height;
            DisplayGame = MasteGameState.black;
            spriteBatch = new SpriteBatch(GraphicsDevice);

            #region 3D Models
            // Loading a Model and copying its absolute bone transforms into an array sized by
            // Bones.Count gives the per-bone world matrices that DrawLambert takes. The same three
            // steps repeat for each menu model below.
            CompanyLogo = Content.Load<Model>("Models\\Logo");
            CompanyLogoTransforms = new Matrix[CompanyLogo.Bones.Count];
            CompanyLogo.CopyAbsoluteBoneTransformsTo(CompanyLogoTransforms);
            #endregion

            Ptxt = new PrintText(Content, graphics, "Courier New28", 5, 5);
            Ptxt.Clear();

            DrawText= new Print2D(Content, graphics, spriteBatch, "Courier New28");

            #region GUI
            txt = new PrintText(Content, graphics, "Courier New28", 5, 5);
            txt.Clear();
            
            GuiInterface = Content.Load<Texture2D>("Textures\\PirateGUIfinal");

            TitleScreen = Content.Load<Texture2D>("Textures\\Companey");
            #endregion

            #region level and sea
            // The level generator gets the shared random source R, and CreateLevel is called again
            // in Setup to build a fresh map for each game.
            TheLevel = new LevelGenerator(Content, graphics, .9f, .0001f, R);
            ((LevelGenerator)TheLevel).CreateLevel(6, 9);//create empty map.
            ocean = new Water(GraphicsDevice, Content);
            #endregion

            #region Sound
            
            // XACT engine, sound bank and wave bank are loaded by file path from the Content
            // folder rather than through the content manager. The wave bank has to exist for the
            // sound bank's cues to play.
            audio = new AudioEngine("Content\\Captain.xgs");
            soundBank = new SoundBank(audio, "Content\\Sound Bank.xsb");
            waveBank = new WaveBank(audio, "Content\\Wave Bank.xwb");
            #endregion

            // Four relative-position printers over the same spriteBatch, one per font. Menus, the
            // score board and the pause message use them.
            PX = new PrintRelative(Content, graphics, spriteBatch, "PF36");
            PX2 = new PrintRelative(Content, graphics, spriteBatch, "PF28");
            PX3 = new PrintRelative(Content, graphics, spriteBatch, "PF24");
            PX4 = new PrintRelative(Content, graphics, spriteBatch, "PF22");

            #region 3D models
            InstructionsArcade = Content.Load<Model>("Models\\InstructionsStearingArcade");
            InstructionsArcadeTransforms = new Matrix[InstructionsArcade.Bones.Count];
            InstructionsArcade.CopyAbsoluteBoneTransformsTo(InstructionsArcadeTransforms);

            InstructionsRetroModern = Content.Load<Model>("Models\\InstructionsStearingRetro");
            InstructionsRetroModernTransforms = new Matrix[InstructionsRetroModern.Bones.Count];
            InstructionsRetroModern.CopyAbsoluteBoneTransformsTo(InstructionsRetroModernTransforms);

            InstructionsWeapons = Content.Load<Model>("Models\\InstructionsWeapons");
            InstructionsWeaponsTransforms = new Matrix[InstructionsWeapons.Bones.Count];
            InstructionsWeapons.CopyAbsoluteBoneTransformsTo(InstructionsWeaponsTransforms);

            InstructionsGamePlay3a = Content.Load<Model>("Models\\InstructionsGamePlay3a");
            InstructionsGamePlay3aTransforms = new Matrix[InstructionsGamePlay3a.Bones.Count];
            InstructionsGamePlay3a.CopyAbsoluteBoneTransformsTo(InstructionsGamePlay3aTransforms);

            InstructionsGamePlay3b = Content.Load<Model>("Models\\InstructionsGamePlay3b");
            InstructionsGamePlay3bTransforms = new Matrix[InstructionsGamePlay3b.Bones.Count];
            InstructionsGamePlay3b.CopyAbsoluteBoneTransformsTo(InstructionsGamePlay3bTransforms);

            InstructionsGamePlay3c = Content.Load<Model>("Models\\InstructionsGamePlay3c");
            InstructionsGamePlay3cTransforms = new Matrix[InstructionsGamePlay3c.Bones.Count];
            InstructionsGamePlay3c.CopyAbsoluteBoneTransformsTo(InstructionsGamePlay3cTransforms);

            TitleMap = Content.Load<Model>("Models\\TitleMap");
            TitleMapTransforms = new Matrix[TitleMap.Bones.Count];
            TitleMap.CopyAbsoluteBoneTransformsTo(TitleMapTransforms);

            TitleMapTrial = Content.Load<Model>("Models\\TitleMapTrial");
            TitleMapTrialTransforms = new Matrix[TitleMapTrial.Bones.Count];
            TitleMapTrial.CopyAbsoluteBoneTransformsTo(TitleMapTrialTransforms);

            GenerateMap = Content.Load<Model>("Models\\GenMap");
            GenerateMapTransforms = new Matrix[GenerateMap.Bones.Count];
            GenerateMap.CopyAbsoluteBoneTransformsTo(GenerateMapTransforms);

            ExitGame = Content.Load<Model>("Models\\ExitGame");
            ExitGameTransforms = new Matrix[ExitGame.Bones.Count];
            ExitGame.CopyAbsoluteBoneTransformsTo(ExitGameTransforms);

            ExitBuy = Content.Load<Model>("Models\\BuyTrial");
            ExitBuyTransforms = new Matrix[ExitBuy.Bones.Count];
            ExitBuy.CopyAbsoluteBoneTransformsTo(ExitBuyTransforms);

            UnlockTrial = Content.Load<Model>("Models\\Unlock");
            UnlockTrialTransforms = new Matrix[UnlockTrial.Bones.Count];
            UnlockTrial.CopyAbsoluteBoneTransformsTo(UnlockTrialTransforms);

            GamePlayersAndBotsA = Content.Load<Model>("Models\\GamePlayersAndBotsA");
            GamePlayersAndBotsATransforms = new Matrix[GamePlayersAndBotsA.Bones.Count];
            GamePlayersAndBotsA.CopyAbsoluteBoneTransformsTo(GamePlayersAndBotsATransforms);

            GamePlayersAndBotsB = Content.Load<Model>("Models\\GamePlayersAndBotsB");
            GamePlayersAndBotsBTransforms = new Matrix[GamePlayersAndBotsB.Bones.Count];
            GamePlayersAndBotsB.CopyAbsoluteBoneTransformsTo(GamePlayersAndBotsBTransforms);

            StartTrial = Content.Load<Model>("Models\\StartTrial");
            StartTrialTransforms = new Matrix[StartTrial.Bones.Count];
            StartTrial.CopyAbsoluteBoneTransformsTo(StartTrialTransforms);

            ShowcaseTrial = Content.Load<Model>("Models\\Showcase");
            ShowcaseTrialTransforms = new Matrix[ShowcaseTrial.Bones.Count];
            ShowcaseTrial.CopyAbsoluteBoneTransformsTo(ShowcaseTrialTransforms);

            CutlasMarker = Content.Load<Texture2D>("Textures\\Cutlas_Marker");
            #endregion

            // Created here, before the Engine, because the Engine constructor takes it.
            Name = new Print3D(Content, graphics, spriteBatch, "PF24");

            // The Engine receives the shared spriteBatch, sound bank, text printer, random source
            // and 3D name printer. Update calls it every frame, and Setup starts rounds through
            // it.
            engine = new Engine(graphics.GraphicsDevice, Content, spriteBatch, 
                soundBank, Ptxt, R, Name);

            AmbientCue = this.soundBank.GetCue("Ambient");

            // The instance is kept in KrudtSound, while the per-frame update goes through the
            // static SoundSystem.Update with the camera centre and zoom.
            KrudtSound = new SoundSystem(soundBank,  9f, true);

            // Initial roster of six bots with the distinct ids 1 to 6, all easy. The order is
            // reshuffled in PreGameSetup.
            Bots = new List<BotInfo>();
            Bots.Add(new BotInfo(3, AIType.easy));
            Bots.Add(new BotInfo(2, AIType.easy));
            Bots.Add(new BotInfo(4, AIType.easy));
            Bots.Add(new BotInfo(5, AIType.easy));
            Bots.Add(new BotInfo(6, AIType.easy));
            Bots.Add(new BotInfo(1, AIType.easy));

            // TitleSong moves to Main on the first Update. The first frame in Main then requests
            // the high scores and starts the fade.
            KrudtState = PirateGameState.TitleSong;
            KrudtMode = GamePlayMode.OpenSea;

            AmbientCue = this.soundBank.GetCue("Ambient");
            AmbientCue.Play();
            
            // Menu defaults: the first duration (120 s), two bots, Round 1 and no game played yet.
            levelDurationIndex = 0;
            botcount = 2;
            Round = 1;
            justPlayed = false;

            aspectRatio = (float)graphics.GraphicsDevice.Viewport.Width / (float)graphics.GraphicsDevice.Viewport.Height;
            CenterPosition = Vector3.Zero;

            // HighScore receives two of the printers for its own table and statistics screens.
            highscore = new HighScore(Content, PX2, PX3);

            // -1 marks the purchase mask as unused until a trial screen rebuilds it.
            OkToShowMarketPlace = -1;
            NotOkToBuy = 0;

            AllowZoom = ZoomValues.ZoomPlayers;

            FieldOfView = MathHelper.ToRadians(45);

            // Showcase starts at OpenSea so that the first trial showcase advances to PirateLord.
            Showcase = GamePlayMode.OpenSea;
            CurrentGameStatistics = false;
        }

        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Runs one frame in this order: input, camera, sound, load fade, pause and sign-in
        /// handling, the purchase timer, water, engine, storage and audio, then the state switch.
        /// The engine is updated before the switch, so a round that ends this frame is detected
        /// from the engine's new LevelTime. InputInterface.update runs at the top, and some screens
        /// call it again just before changing state.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            
            
            //GAME LOGIC
            InputInterface.update();
            DisplayScores = false;//used as a switch for displaying players status

            #region zoom and camera level determination
            // The level works out the camera centre from every ship in Engine.Ships and the
            // current mode, and, unless zoom is off, how far to zoom. The results come back as
            // TargetCamera and TargetZoom.
            if (AllowZoom != ZoomValues.NoZoom)
            {
                ((LevelMoving)TheLevel).LevelCameraPositionZoom(Engine.Ships, CenterPosition, Zoom, KrudtMode, aspectRatio);
            }
            else ((LevelMoving)TheLevel).LevelCameraPositionNoZoom(Engine.Ships, CenterPosition, KrudtMode, aspectRatio);

            // The new centre and zoom are written back and passed in again next frame. Draw resets
            // CenterPosition to the origin outside Playing, so menus hand the origin to the level
            // camera.
            CenterPosition = ((LevelMoving)TheLevel).TargetCamera;
            Zoom = ((LevelMoving)TheLevel).TargetZoom;
            #endregion           

            // Sound follows the same camera centre and zoom as the view.
            SoundSystem.Update(CenterPosition, Zoom);

            //do this at the beginning
            if (LoadHighScore == false && KrudtState == PirateGameState.Main)
            {
                // Runs only on the first frame in Main. It requests the stored high scores and
                // starts the loading fade with the overlay fully opaque.
                LoadMilliseconds = 0;
                HighScore.HighScoreStorage.LoadData();
                LoadHighScore = true;
                DisplayGame = MasteGameState.loading;
                fade = 255;
            }

            if (DisplayGame == MasteGameState.loading)
            {
                // Accumulates milliseconds. The overlay is fully opaque up to 700 ms, fades to
                // clear by 1000 ms, and then the state switches to go.
                LoadMilliseconds += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (LoadMilliseconds > 1000)
                {
                    DisplayGame = MasteGameState.go;
                }
                if (LoadMilliseconds > 700)
                {
                    // At 850 ms the factor is (850 - 700) / 300 = 0.5, so Lerp gives 127.5 and the
                    // byte cast keeps 127.
                    fade = (byte)MathHelper.Lerp(255, 0, (LoadMilliseconds-700) / 300);
                }
                
            }

            #region PiratesRollbackAndPlayerNames
            // While Playing, Start pauses the round, and during a pause Start resumes it and Back
            // ends it.
            if (KrudtState == PirateGameState.Playing)
            {
                if (PauseGame)
                {
                    if (InputInterface.INX360(Buttons.Back)) 
                    {
                        // Switching to TitleSong leaves Playing before the end-of-round check,
                        // which runs only when LevelTime is below zero, so a round ended this way
                        // records no statistics.
                        PauseGame = false;
                        engine.LevelTime = 0;//end rounds
                        KrudtState = PirateGameState.TitleSong;//break
                    }
                    if (InputInterface.INX360(Buttons.Start)) 
                    {
                        PauseGame = false;
                    }

                    
                }
                else if (InputInterface.INX360(Buttons.Start)) 
                {
                    // Reached only when the round is not already paused, so one Start press cannot
                    // both unpause and pause again in the same frame.
                    PauseGame = true; 
                }

                #region Get wana play info
                //here we will be updating the names of the player in the scene
                foreach (Player p in Players)
                {
                    // A human player who is not yet signed in takes the gamertag of the signed-in
                    // gamer on the same pad. This check runs every Playing frame, so a gamer who
                    // signs in during a round gets the name from then on. Bots and players already
                    // signed in are skipped.
                    if (p.signedin == false)
                    {
                        if (p.bot == false)
                        {
                            foreach (SignedInGamer sg in SignedInGamer.SignedInGamers)
                            {
                                if (p.myShip.PlayerData.player == sg.PlayerIndex)
                                {
                                    // The gamertag goes to both the Player and its ship, and
                                    // GamePlayer keeps the SignedInGamer.
                                    p.name = sg.Gamertag;
                                    p.signedin = true;
                                    p.GamePlayer = sg;
                                    p.myShip.name = p.name;
                                }
                            }
                        }
                    }
                }
                #endregion
            }
            // Leaving Playing by any path clears the pause, so the next round starts unpaused.
            if (KrudtState != PirateGameState.Playing)
            {
                PauseGame = false;
            }
            #endregion
            

            #region NotOkToMarketplace timer
            // Counts down by elapsed milliseconds. At the default 60 Hz fixed step, 600 ms lasts
            // about 36 updates.
            if (NotOkToBuy > 0)
            {
                float t = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                NotOkToBuy -= t;
            }
            #endregion

            // Engine run mode: Pause when the window is inactive, Background on menus, Play in an
            // unpaused round, and Pause in a paused round.
            PlayStyle RunType = PlayStyle.Pause;
            if (IsActive)
            {
                RunType = PlayStyle.Background;
                if (KrudtState == PirateGameState.Playing)
                {
                  if (!PauseGame) RunType = PlayStyle.Play;   
                  else RunType = PlayStyle.Pause;   
                }
            }

            ocean.Update(gameTime, TheLevel.WindDirection, TheLevel.WindStrength, TheLevel.WindStrengthMaximum);

            // The engine is updated every frame, on menus too, with the run mode and the new
            // camera centre.
            engine.Update(gameTime, RunType, CenterPosition);

            HighScore.HighScoreStorage.Update();

            // XACT requires AudioEngine.Update once per frame for cues to keep playing.
            audio.Update();

            #region the game
            switch (KrudtState)
            {
                 // TitleSong only hops to Main, so any screen that returns to TitleSong shows Main
                 // from the next frame.
                 case PirateGameState.TitleSong:
                    KrudtState = PirateGameState.Main;
                        break;
                // The statistics screen moves on to the high-score table with A or Space.
                case PirateGameState.HighScoreStatistics:
                    if (InputInterface.INX360(Buttons.A)) KrudtState = PirateGameState.HighScore;
                    if (InputInterface.InPC(Keys.Space)) KrudtState = PirateGameState.HighScore;
                    break;
                case PirateGameState.HighScore:
                    // In trial mode, right after a game, confirming leads to the unlock screen
                    // instead of the title.
                    if(Guide.IsTrialMode && justPlayed)
                    {
                        if (InputInterface.INX360(Buttons.A)) KrudtState = PirateGameState.Trial;
                        if (InputInterface.InPC(Keys.Space)) KrudtState = PirateGameState.Trial;
                    }
                    else
                    {
                        if (InputInterface.INX360(Buttons.A)) KrudtState = PirateGameState.TitleSong;
                        if (InputInterface.InPC(Keys.Space)) KrudtState = PirateGameState.TitleSong;
                    }
                        break;
                case PirateGameState.Playing:
                    if (InputInterface.InPC(Keys.Space))
                    {
                        Water.once = false;
                    }
                    // Rebuilds the score board each frame the engine asks for it. SortedList
                    // orders keys ascending, so negated scores put the highest first, and adding
                    // 0.01 * i keeps tied scores from producing equal keys, which would make Add
                    // throw. Two players on 30 give the keys -30 and -30.01, so the later player
                    // is listed first.
                    if (engine.ShowCurrentScores)
                    {
                        InGameScore = new SortedList<float, HighScoreElement>();
                        int i = 0;
                        foreach (Player p in Players)
                        {
                            InGameScore.Add(-(p.myShip.score + (float)0.01*i), new HighScoreElement(p.name, (int)p.myShip.score, p.myShip, "", ""));
                            i++;
                        }
                        DisplayScores = true;
                    }
                    // A negative LevelTime ends the round. For each player, the loop finds the
                    // largest entry in that player's ScoreMatrix row (favourite target) and column
                    // (nemesis). Both searches start at index 0 and replace only on a strictly
                    // greater value, so ties keep the lowest index.
                    if (engine.LevelTime < 0)//end game
                    {
                        CurrentGameStatistics = true;
                        #region find statistics info
                        List<HighScoreElement> Statistics = new List<HighScoreElement>();
                        foreach (Player p in Players)
                        {
                            int FavoriteTargetIndex = 0;
                            int FavoriteTargetPoints = engine.ScoreMatrix[p.myShip.scoreindex, 0];
                            int NemesisIndex = 0;
                            int NemesisPoints = engine.ScoreMatrix[0, p.myShip.scoreindex];
                            // Reading Players[i] for matrix index i requires that index i in
                            // ScoreMatrix belongs to Players[i] and that every scoreindex is a
                            // valid row and column.
                            for (int i = 0; i < Players.Count; i++)
                            {
                                if (FavoriteTargetPoints < engine.ScoreMatrix[p.myShip.scoreindex, i])
                                {
                                    FavoriteTargetIndex = i;
                                    FavoriteTargetPoints = engine.ScoreMatrix[p.myShip.scoreindex, i];
                                }
                                if (NemesisPoints < engine.ScoreMatrix[i, p.myShip.scoreindex])
                                {
                                    NemesisIndex = i;
                                    NemesisPoints = engine.ScoreMatrix[i, p.myShip.scoreindex];
                                }
                            }
                            Statistics.Add(new HighScoreElement(p.name, (int)p.myShip.score, p.myShip, Players[FavoriteTargetIndex].name, Players[NemesisIndex].name));
                        }
                        #endregion

                        // HighScore receives the statistics and the round number, and the
                        // statistics screen is shown before the table.
                        highscore.Update(Statistics, Round); 
                        KrudtState = PirateGameState.HighScoreStatistics;
                    }
                    break;
                // Instruction pages 1 to 5 advance with A or Space, and the last page returns to
                // Main.
                case PirateGameState.Instructions:
                    if (InputInterface.INX360(Buttons.A)) KrudtState = PirateGameState.Instructions2;
                    if (InputInterface.InPC(Keys.Space)) KrudtState = PirateGameState.Instructions2;

                    break;
                case PirateGameState.Instructions2:
                    if (InputInterface.INX360(Buttons.A)) KrudtState = PirateGameState.Instructions3;
                    if (InputInterface.InPC(Keys.Space)) KrudtState = PirateGameState.Instructions3;
                    break;
                case PirateGameState.Instructions3:
                    if (InputInterface.INX360(Buttons.A)) KrudtState = PirateGameState.Instructions4;
                    if (InputInterface.InPC(Keys.Space)) KrudtState = PirateGameState.Instructions4;
                    break;
                case PirateGameState.Instructions4:
                    if (InputInterface.INX360(Buttons.A)) KrudtState = PirateGameState.Instructions5;
                    if (InputInterface.InPC(Keys.Space)) KrudtState = PirateGameState.Instructions5;
                    break;
                case PirateGameState.Instructions5:
                    if (InputInterface.INX360(Buttons.A)) KrudtState = PirateGameState.Main;
                    if (InputInterface.InPC(Keys.Space)) KrudtState = PirateGameState.Main;
                    break;
                // Shuffles the bot roster by moving a randomly chosen remaining entry into a new
                // list until none are left, so every order is equally likely. It then opens the
                // player screen with the first bot row selected.
                case PirateGameState.PreGameSetup:
                    List<BotInfo> RandomBots = new List<BotInfo>();
                    while (Bots.Count > 0)
                    {
                        int r = R.Next(Bots.Count);
                        RandomBots.Add(Bots[r]);
                        Bots.RemoveAt(r);
                    }
                    Bots = RandomBots;
                    KrudtState = PirateGameState.GameAndPlayers;
                    Bot_Selector = 0;
                    break;
                // Player screen. Each connected pad joins or leaves with Start. While joined, left
                // and right change its ship colour, up and down its flag, and X its steering
                // style.
                case PirateGameState.GameAndPlayers:
                    //Cheker for gamres being connected
                    #region player connect
                    GamePadState padstate1 = GamePad.GetState(PlayerOne);
                    if (padstate1.IsConnected)
                    {
                        if (InputInterface.INX360(PlayerOne, Buttons.Start)) ActivePlayerOne = !ActivePlayerOne;
                        if (ActivePlayerOne)
                        {
                            if (InputInterface.INX360(PlayerOne, Buttons.DPadLeft) || InputInterface.INX360LeftThumbXNeg(PlayerOne))
                            {
                                // The colour index wraps both ways: left from 12 goes to 0, and
                                // right from 0 goes to 12.
                                PlayerOneColorIndex++;
                                if (PlayerOneColorIndex >= NShipColors) PlayerOneColorIndex = 0;
                            }
                            if (InputInterface.INX360(PlayerOne, Buttons.DPadRight) || InputInterface.INX360LeftThumbXPos(PlayerOne))
                            {
                                PlayerOneColorIndex--;
                                if (PlayerOneColorIndex < 0) PlayerOneColorIndex = NShipColors - 1;
                            }
                            if (InputInterface.INX360(PlayerOne, Buttons.DPadUp) || InputInterface.INX360LeftThumbYPos(PlayerOne))
                            {
                                // The flag index wraps within 0 to 9.
                                PlayerOneFlagIndex++;
                                if (PlayerOneFlagIndex >= FlagCount) PlayerOneFlagIndex = 0;
                            }
                            if (InputInterface.INX360(PlayerOne, Buttons.DPadDown) || InputInterface.INX360LeftThumbYNeg(PlayerOne))
                            {
                                PlayerOneFlagIndex--;
                                if (PlayerOneFlagIndex < 0) PlayerOneFlagIndex = FlagCount - 1;
                            }
                            if (InputInterface.INX360(PlayerOne, Buttons.X))
                            {
                                // The steering style steps to the next enum value and wraps to
                                // Retro once it passes Modern.
                                PlayerOneController += 1;
                                if (PlayerOneController > ControllerStyle.Modern)
                                    PlayerOneController = ControllerStyle.Retro;
                            }
                        }
                    }
                    GamePadState padstate2 = GamePad.GetState(PlayerTwo);
                    if (padstate2.IsConnected)
                    {
                        if (InputInterface.INX360(PlayerTwo, Buttons.Start)) ActivePlayerTwo = !ActivePlayerTwo;
                        if (ActivePlayerTwo)
                        {
                            if (InputInterface.INX360(PlayerTwo, Buttons.DPadLeft) || InputInterface.INX360LeftThumbXNeg(PlayerTwo))
                            {
                                PlayerTwoColorIndex++;
                                if (PlayerTwoColorIndex >= NShipColors) PlayerTwoColorIndex = 0;
                            }
                            if (InputInterface.INX360(PlayerTwo, Buttons.DPadRight) || InputInterface.INX360LeftThumbXPos(PlayerTwo))
                            {
                                PlayerTwoColorIndex--;
                                if (PlayerTwoColorIndex < 0) PlayerTwoColorIndex = NShipColors - 1;
                            }
                            if (InputInterface.INX360(PlayerTwo, Buttons.DPadUp) || InputInterface.INX360LeftThumbYPos(PlayerTwo))
                            {
                                PlayerTwoFlagIndex++;
                                if (PlayerTwoFlagIndex >= FlagCount) PlayerTwoFlagIndex = 0;
                            }
                            if (InputInterface.INX360(PlayerTwo, Buttons.DPadDown) || InputInterface.INX360LeftThumbYNeg(PlayerTwo))
                            {
                                PlayerTwoFlagIndex--;
                                if (PlayerTwoFlagIndex < 0) PlayerTwoFlagIndex = FlagCount - 1;
                            }
                            if (InputInterface.INX360(PlayerTwo, Buttons.X))
                            {
                                PlayerTwoController += 1;
                                if (PlayerTwoController > ControllerStyle.Modern)
                                    PlayerTwoController = ControllerStyle.Retro;
                            }
                        }
                    }
                    GamePadState padstate3 = GamePad.GetState(PlayerThree);
                    if (padstate3.IsConnected)
                    {
                        if (InputInterface.INX360(PlayerThree, Buttons.Start)) ActivePlayerThree = !ActivePlayerThree;
                        if (ActivePlayerThree)
                        {
                            if (InputInterface.INX360(PlayerThree, Buttons.DPadLeft) || InputInterface.INX360LeftThumbXNeg(PlayerThree))
                            {
                                PlayerThreeColorIndex++;
                                if (PlayerThreeColorIndex >= NShipColors) PlayerThreeColorIndex = 0;
                            }
                            if (InputInterface.INX360(PlayerThree, Buttons.DPadRight) || InputInterface.INX360LeftThumbXPos(PlayerThree))
                            {
                                PlayerThreeColorIndex--;
                                if (PlayerThreeColorIndex < 0) PlayerThreeColorIndex = NShipColors - 1;
                            }
                            if (InputInterface.INX360(PlayerThree, Buttons.DPadUp) || InputInterface.INX360LeftThumbYNeg(PlayerThree))
                            {
                                PlayerThreeFlagIndex++;
                                if (PlayerThreeFlagIndex >= FlagCount) PlayerThreeFlagIndex = 0;
                            }
                            if (InputInterface.INX360(PlayerThree, Buttons.DPadDown) || InputInterface.INX360LeftThumbYPos(PlayerThree))
                            {
                                PlayerThreeFlagIndex--;
                                if (PlayerThreeFlagIndex < 0) PlayerThreeFlagIndex = FlagCount - 1;
                            }
                            if (InputInterface.INX360(PlayerThree, Buttons.X))
                            {
                                PlayerThreeController += 1;
                                if (PlayerThreeController > ControllerStyle.Modern)
                                    PlayerThreeController = ControllerStyle.Retro;
                            }
                        }
                    }
                    GamePadState padstate4 = GamePad.GetState(PlayerFour);
                    if (padstate4.IsConnected)
                    {
                        if (InputInterface.INX360(PlayerFour, Buttons.Start)) ActivePlayerFour = !ActivePlayerFour;
                        if (ActivePlayerFour)
                        {
                            if (InputInterface.INX360(PlayerFour, Buttons.DPadLeft) || InputInterface.INX360LeftThumbXNeg(PlayerFour))
                            {
                                PlayerFourColorIndex++;
                                if (PlayerFourColorIndex >= NShipColors) PlayerFourColorIndex = 0;
                            }
                            if (InputInterface.INX360(PlayerFour, Buttons.DPadRight) || InputInterface.INX360LeftThumbXPos(PlayerFour))
                            {
                                PlayerFourColorIndex--;
                                if (PlayerFourColorIndex < 0) PlayerFourColorIndex = NShipColors - 1;
                            }
                            if (InputInterface.INX360(PlayerFour, Buttons.DPadUp) || InputInterface.INX360LeftThumbYNeg(PlayerFour))
                            {
                                PlayerFourFlagIndex++;
                                if (PlayerFourFlagIndex >= FlagCount) PlayerFourFlagIndex = 0;
                            }
                            if (InputInterface.INX360(PlayerFour, Buttons.DPadDown) || InputInterface.INX360LeftThumbYPos(PlayerFour))
                            {
                                PlayerFourFlagIndex--;
                                if (PlayerFourFlagIndex < 0) PlayerFourFlagIndex = FlagCount - 1;
                            }
                            if (InputInterface.INX360(PlayerFour, Buttons.X))
                            {
                                PlayerFourController += 1;
                                if (PlayerFourController > ControllerStyle.Modern)
                                    PlayerFourController = ControllerStyle.Retro;
                            }
                        }
                    }


                    // If every pad has left, the screen falls back to Main, where all active flags
                    // are cleared and only the pad that presses A joins again.
                    if (ActivePlayerOne == false && ActivePlayerTwo == false && ActivePlayerThree == false && ActivePlayerFour == false)
                        KrudtState = PirateGameState.Main;

                    #endregion
                    
                    #region Start away
                    // A from an active, gamepad-type pad moves on to the bot screen and records
                    // that pad in StartPlayer. If several pads press A in the same frame, the last
                    // pad checked wins. Bot_Selector is reset every frame here, so the bot screen
                    // always opens on the mode row.
                    Bot_Selector = 0;
                    StartPlayer = 0;//safty veriable
                    if (InputInterface.INX360(PlayerOne, Buttons.A))
                    {
                        if (GamePad.GetCapabilities(PlayerOne).GamePadType == GamePadType.GamePad && ActivePlayerOne)
                        {
                            StartPlayer = 1;
                            KrudtState = PirateGameState.GameBots;
                        }

                    }
                    if (InputInterface.INX360(PlayerTwo, Buttons.A))
                    {
                        if (GamePad.GetCapabilities(PlayerTwo).GamePadType == GamePadType.GamePad && ActivePlayerTwo)
                        {
                            StartPlayer = 2;
                            KrudtState = PirateGameState.GameBots;
                        }

                    }
                    if (InputInterface.INX360(PlayerThree, Buttons.A))
                    {
                        if (GamePad.GetCapabilities(PlayerThree).GamePadType == GamePadType.GamePad && ActivePlayerThree)
                        {
                            StartPlayer = 3;
                            KrudtState = PirateGameState.GameBots;
                        } 

                    }
                    if (InputInterface.INX360(PlayerFour, Buttons.A))
                    {
                        if (GamePad.GetCapabilities(PlayerFour).GamePadType == GamePadType.GamePad && ActivePlayerFour)
                        {
                            StartPlayer = 4;
                            KrudtState = PirateGameState.GameBots;
                        }

                    }

                    // Space on a keyboard skips the bot screen and goes straight to Setup.
                    if (InputInterface.InPC(Keys.Space)) KrudtState = PirateGameState.Setup;
                    #endregion
                    
                    // B from any pad returns to Main. It is checked last, so it overrides an A
                    // pressed in the same frame.
                    if (InputInterface.INX360(Buttons.B)) KrudtState = PirateGameState.Main;//break away

                    break;

                // Bot screen. Inputs from the four pads are merged into one set of direction flags
                // for this frame. Up and down then move Bot_Selector, and left and right change
                // the value on the selected row.
                case PirateGameState.GameBots:
                    bool up = false;
                    if (InputInterface.INX360(PlayerOne, Buttons.DPadUp) || InputInterface.INX360LeftThumbYPos(PlayerOne) && ActivePlayerOne) up = true;
                    if (InputInterface.INX360(PlayerTwo, Buttons.DPadUp) || InputInterface.INX360LeftThumbYPos(PlayerTwo) && ActivePlayerTwo) up = true;
                    if (InputInterface.INX360(PlayerThree, Buttons.DPadUp) || InputInterface.INX360LeftThumbYPos(PlayerThree) && ActivePlayerThree) up = true;
                    if (InputInterface.INX360(PlayerFour, Buttons.DPadUp) || InputInterface.INX360LeftThumbYPos(PlayerFour) && ActivePlayerFour) up = true;
                    bool down = false;
                    if (InputInterface.INX360(PlayerOne, Buttons.DPadDown) || InputInterface.INX360LeftThumbYNeg(PlayerOne) && ActivePlayerOne) down = true;
                    if (InputInterface.INX360(PlayerTwo, Buttons.DPadDown) || InputInterface.INX360LeftThumbYNeg(PlayerTwo) && ActivePlayerTwo) down = true;
                    if (InputInterface.INX360(PlayerThree, Buttons.DPadDown) || InputInterface.INX360LeftThumbYNeg(PlayerThree) && ActivePlayerThree) down = true;
                    if (InputInterface.INX360(PlayerFour, Buttons.DPadDown) || InputInterface.INX360LeftThumbYNeg(PlayerFour) && ActivePlayerFour) down = true;

                    bool left = false;
                    if (InputInterface.INX360(PlayerOne, Buttons.DPadLeft) || InputInterface.INX360LeftThumbXNeg(PlayerOne) && ActivePlayerOne) left = true;
                    if (InputInterface.INX360(PlayerTwo, Buttons.DPadLeft) || InputInterface.INX360LeftThumbXNeg(PlayerTwo) && ActivePlayerTwo) left = true;
                    if (InputInterface.INX360(PlayerThree, Buttons.DPadLeft) || InputInterface.INX360LeftThumbXNeg(PlayerThree) && ActivePlayerThree) left = true;
                    if (InputInterface.INX360(PlayerFour, Buttons.DPadLeft) || InputInterface.INX360LeftThumbXNeg(PlayerFour) && ActivePlayerFour) left = true;
                    bool right = false;
                    if (InputInterface.INX360(PlayerOne, Buttons.DPadRight) || InputInterface.INX360LeftThumbXPos(PlayerOne) && ActivePlayerOne) right = true;
                    if (InputInterface.INX360(PlayerTwo, Buttons.DPadRight) || InputInterface.INX360LeftThumbXPos(PlayerTwo) && ActivePlayerTwo) right = true;
                    if (InputInterface.INX360(PlayerThree, Buttons.DPadRight) || InputInterface.INX360LeftThumbXPos(PlayerThree) && ActivePlayerThree) right = true;
                    if (InputInterface.INX360(PlayerFour, Buttons.DPadRight) || InputInterface.INX360LeftThumbXPos(PlayerFour) && ActivePlayerFour) right = true;

                    if (up)
                    {
                        Bot_Selector--;
                        if (Bot_Selector < 0) Bot_Selector = 0;
                    }

                    // Rows run from 0 to botcount + 3. With 2 bots the rows are 0 to 5, and rows 4
                    // and 5 edit Bots[0] and Bots[1].
                    if (down)
                    {
                        Bot_Selector++;
                        if (Bot_Selector >= botcount + 4) Bot_Selector = botcount + 4 - 1;
                    }

                    // Row 0 cycles the mode: right goes OpenSea, PirateLord, TheMark and around,
                    // and left goes the other way.
                    if (Bot_Selector == 0)
                    {
                        if (right)
                        {
                            switch (KrudtMode)
                            {
                                case GamePlayMode.OpenSea:
                                    KrudtMode = GamePlayMode.PirateLord;
                                    break;
                                case GamePlayMode.PirateLord:
                                    KrudtMode = GamePlayMode.TheMark;
                                    break;
                                case GamePlayMode.TheMark:
                                    KrudtMode = GamePlayMode.OpenSea;
                                    break;
                            }
                        }
                        if (left)
                        {
                            switch (KrudtMode)
                            {
                                case GamePlayMode.OpenSea:
                                    KrudtMode = GamePlayMode.TheMark;
                                    break;
                                case GamePlayMode.PirateLord:
                                    KrudtMode = GamePlayMode.OpenSea;
                                    break;
                                case GamePlayMode.TheMark:
                                    KrudtMode = GamePlayMode.PirateLord;
                                    break;
                            }
                        }
                    }
                    // Row 1 cycles the duration index through 0 to 3 with wraparound.
                    if (Bot_Selector == 1)
                    {
                        if (right)
                        {
                            levelDurationIndex++;
                            if (levelDurationIndex >= levelDurationMax) levelDurationIndex = 0;                            
                        }
                        if (left)
                        {
                            levelDurationIndex--;
                            if (levelDurationIndex < 0) levelDurationIndex = levelDurationMax - 1;
                        }
                    }

                    // Row 2 cycles the zoom mode through NoZoom, ZoomAll and ZoomPlayers, with
                    // left and right stepping in opposite directions.
                    if (Bot_Selector == 2)
                    {
                        if (left)
                        {
                            switch (AllowZoom)
                            {
                                case ZoomValues.NoZoom:
                                    AllowZoom = ZoomValues.ZoomAll;
                                    break;
                                case ZoomValues.ZoomAll:
                                    AllowZoom = ZoomValues.ZoomPlayers;
                                    break;
                                case ZoomValues.ZoomPlayers:
                                    AllowZoom = ZoomValues.NoZoom;
                                    break;
                            }
                        }
                        if (right)
                        {
                            switch (AllowZoom)
                            {
                                case ZoomValues.NoZoom:
                                    AllowZoom = ZoomValues.ZoomPlayers;
                                    break;
                                case ZoomValues.ZoomAll:
                                    AllowZoom = ZoomValues.NoZoom;
                                    break;
                                case ZoomValues.ZoomPlayers:
                                    AllowZoom = ZoomValues.ZoomAll;
                                    break;
                            }
                        }
                    }

                    // Row 3 changes the bot count within 0 to 5. The count can change only while
                    // row 3 is selected, so Bot_Selector never exceeds botcount + 3.
                    if (Bot_Selector == 3)
                    {
                        if (left && botcount > 0) botcount--;
                        if (right && botcount < 5) botcount++;
                    }

                    // Rows 4 and up cycle one bot's difficulty. The clamp on down keeps i =
                    // Bot_Selector - 4 below botcount, which is at most 5, so Bots[i] is always in
                    // the six-entry roster.
                    if (Bot_Selector > 3 && botcount >0)
                    {
                        if (left)
                        {
                            int i = Bot_Selector - 4;
                            switch (Bots[i].ai)
                            {
                                case AIType.easy:
                                    Bots[i].ai = AIType.hard;
                                    break;
                                case AIType.medium:
                                    Bots[i].ai = AIType.easy;
                                    break;
                                case AIType.hard:
                                    Bots[i].ai = AIType.medium;
                                    break;
                            }
                        }
                        if (right)
                        {
                            int i = Bot_Selector - 4;
                            switch (Bots[i].ai)
                            {
                                case AIType.easy:
                                    Bots[i].ai = AIType.medium;
                                    break;
                                case AIType.medium:
                                    Bots[i].ai = AIType.hard;
                                    break;
                                case AIType.hard:
                                    Bots[i].ai = AIType.easy;
                                    break;
                            }
                        }
                    }
                    // X from any pad advances the overall difficulty and writes it to all six
                    // roster entries, replacing the per-bot choices.
                    if (InputInterface.INX360(Buttons.X))
                    {
                        switch (OverallAI)
                        {
                            case AIType.easy:
                                OverallAI = AIType.medium;
                                break;
                            case AIType.medium:
                                OverallAI = AIType.hard;
                                break;
                            case AIType.hard:
                                OverallAI = AIType.easy;
                                break;
                        }
                        for (int i = 0; i < 6; i++) Bots[i].ai = OverallAI;
                    }
                    
                       
                    // In trial mode, A from an active gamepad goes to the trial start screen, and
                    // otherwise it goes straight to Setup. StartPlayer is cleared each frame
                    // first, so only a pad that presses A in this frame is recorded.
                    if (Guide.IsTrialMode)
                    {
                       StartPlayer = 0;
                        if (InputInterface.INX360(PlayerOne, Buttons.A))
                        {
                            if (GamePad.GetCapabilities(PlayerOne).GamePadType == GamePadType.GamePad && ActivePlayerOne)
                            {
                                StartPlayer = 1;
                                KrudtState = PirateGameState.TrialSetup;
                            }
                        }
                        if (InputInterface.INX360(PlayerTwo, Buttons.A))
                        {
                            if (GamePad.GetCapabilities(PlayerTwo).GamePadType == GamePadType.GamePad && ActivePlayerTwo)
                            {
                                StartPlayer = 2;
                                KrudtState = PirateGameState.TrialSetup;
                            }
                        }
                        if (InputInterface.INX360(PlayerThree, Buttons.A))
                        {
                            if (GamePad.GetCapabilities(PlayerThree).GamePadType == GamePadType.GamePad && ActivePlayerThree)
                            {
                                StartPlayer = 3;
                                KrudtState = PirateGameState.TrialSetup;
                            }
                        }
                        if (InputInterface.INX360(PlayerFour, Buttons.A))
                        {
                            if (GamePad.GetCapabilities(PlayerFour).GamePadType == GamePadType.GamePad && ActivePlayerFour)
                            {
                                StartPlayer = 4;
                                KrudtState = PirateGameState.TrialSetup;
                            }
                        }
                    }
                    else
                    {
                        StartPlayer = 0;
                        if (InputInterface.INX360(PlayerOne, Buttons.A))
                        {
                            if (GamePad.GetCapabilities(PlayerOne).GamePadType == GamePadType.GamePad && ActivePlayerOne)
                            {
                                StartPlayer = 1;
                                KrudtState = PirateGameState.Setup;
                            }
                        }
                        if (InputInterface.INX360(PlayerTwo, Buttons.A))
                        {
                            if (GamePad.GetCapabilities(PlayerTwo).GamePadType == GamePadType.GamePad && ActivePlayerTwo)
                            {
                                StartPlayer = 2;
                                KrudtState = PirateGameState.Setup;
                            }
                        }
                        if (InputInterface.INX360(PlayerThree, Buttons.A))
                        {
                            if (GamePad.GetCapabilities(PlayerThree).GamePadType == GamePadType.GamePad && ActivePlayerThree)
                            {
                                StartPlayer = 3;
                                KrudtState = PirateGameState.Setup;
                            }
                        }
                        if (InputInterface.INX360(PlayerFour, Buttons.A))
                        {
                            if (GamePad.GetCapabilities(PlayerFour).GamePadType == GamePadType.GamePad && ActivePlayerFour)
                            {
                                StartPlayer = 4;
                                KrudtState = PirateGameState.Setup;
                            }
                        }
                    }
                    // B returns to the player screen and keeps the joined pads and their choices.
                    if (InputInterface.InPC(Keys.Space)) KrudtState = PirateGameState.Setup;
                    if (InputInterface.INX360(Buttons.B)) KrudtState = PirateGameState.GameAndPlayers;//break away
                    break;
                // Trial start screen. It rebuilds the purchase mask from the signed-in gamers, and
                // X opens the marketplace for an allowed pad or starts the 600 ms refusal message.
                // Only the StartPlayer pad can continue with A. Outside trial mode the screen goes
                // straight to Setup.
                case PirateGameState.TrialSetup:
                    OkToShowMarketPlace = 0;//make itt not valid like -1

                    if (Guide.IsTrialMode)
                    {
                        // Each gamer who may purchase sets bit 1 << (int)PlayerIndex.
                        // PlayerIndex.One is 0, so pad One is bit 1 and pad Four is bit 8.
                        if (SignedInGamer.SignedInGamers.Count > 0)
                        {
                            foreach (SignedInGamer g in SignedInGamer.SignedInGamers)
                            {
                                PlayerIndex p = g.PlayerIndex;
                                if (g.Privileges.AllowPurchaseContent)
                                {
                                    OkToShowMarketPlace = OkToShowMarketPlace| (1 << (int)p);
                                }
                            }
                        }

                        if (InputInterface.INX360(PlayerOne, Buttons.X))
                        {
                            if ((OkToShowMarketPlace & (1 << (int)PlayerOne)) > 0)
                            {
                                // The Guide is opened only when it is not already visible, and the
                                // screen stays on TrialSetup either way.
                                if (!Guide.IsVisible) Guide.ShowMarketplace(PlayerOne);
                                KrudtState = PirateGameState.TrialSetup;
                            }
                            else NotOkToBuy = 600;
                        }
                        if (InputInterface.INX360(PlayerTwo, Buttons.X))
                        {
                            if ((OkToShowMarketPlace & (1 << (int)PlayerTwo)) > 0)
                            {
                                if (!Guide.IsVisible) Guide.ShowMarketplace(PlayerTwo);
                                KrudtState = PirateGameState.TrialSetup;
                            }
                            else NotOkToBuy = 600;
                        }
                        if (InputInterface.INX360(PlayerThree, Buttons.X))
                        {
                            if ((OkToShowMarketPlace & (1 << (int)PlayerThree)) > 0)
                            {
                                if (!Guide.IsVisible) Guide.ShowMarketplace(PlayerThree);
                                KrudtState = PirateGameState.TrialSetup;
                            }
                            else NotOkToBuy = 600;
                        }
                        if (InputInterface.INX360(PlayerFour, Buttons.X))
                        {
                            if ((OkToShowMarketPlace & (1 << (int)PlayerFour)) > 0)
                            {
                                if (!Guide.IsVisible) Guide.ShowMarketplace(PlayerFour);
                                KrudtState = PirateGameState.TrialSetup;
                            }
                            else NotOkToBuy = 600;
                        }
                        
                        // Only the pad that pressed A on the bot screen can start the trial game,
                        // and it must still be an active gamepad.
                        switch (StartPlayer)
                        {
                            case 1:
                                if (InputInterface.INX360(PlayerOne, Buttons.A) && GamePad.GetCapabilities(PlayerOne).GamePadType == GamePadType.GamePad && ActivePlayerOne)
                                    KrudtState = PirateGameState.Setup;
                                break;
                            case 2:
                                if (InputInterface.INX360(PlayerTwo, Buttons.A) && GamePad.GetCapabilities(PlayerTwo).GamePadType == GamePadType.GamePad && ActivePlayerTwo)
                                    KrudtState = PirateGameState.Setup;
                                break;
                            case 3:
                                if (InputInterface.INX360(PlayerThree, Buttons.A) && GamePad.GetCapabilities(PlayerThree).GamePadType == GamePadType.GamePad && ActivePlayerThree)
                                    KrudtState = PirateGameState.Setup;
                                break;
                            case 4:
                                if (InputInterface.INX360(PlayerFour, Buttons.A) && GamePad.GetCapabilities(PlayerFour).GamePadType == GamePadType.GamePad && ActivePlayerFour)
                                    KrudtState = PirateGameState.Setup;
                                break;
                        }
                    }
                    else
                    {
                        OkToShowMarketPlace = -1;
                        KrudtState = PirateGameState.Setup; 
                    }

                    if (InputInterface.InPC(Keys.Space)) KrudtState = PirateGameState.Setup;
                    break;

                // The options and credits screen returns to Main with A or Space.
                case PirateGameState.OptionsAndCredits:
                    if (InputInterface.INX360(Buttons.A)) KrudtState = PirateGameState.Main;
                    if (InputInterface.InPC(Keys.Space)) KrudtState = PirateGameState.Main;

                    break;
                // Exit screen. In trial mode X offers the purchase like the trial screens and
                // returns to Main once the marketplace opens. A from any pad quits the game and B
                // returns to Main. Outside trial mode the mask is -1, so Draw shows the plain exit
                // model.
                case PirateGameState.Exit:
                    OkToShowMarketPlace = 0;

                    if (Guide.IsTrialMode)
                    {
                        
                        if (SignedInGamer.SignedInGamers.Count > 0)
                        {
                            foreach (SignedInGamer g in SignedInGamer.SignedInGamers)
                            {
                                PlayerIndex p = g.PlayerIndex;
                                if (g.Privileges.AllowPurchaseContent)
                                {
                                    OkToShowMarketPlace = OkToShowMarketPlace | (1 << (int)p);
                                }
                            }
                        }
                        if (InputInterface.INX360(PlayerOne, Buttons.X))
                        {
                            if ((OkToShowMarketPlace & (1 << (int)PlayerOne)) > 0)
                            {
                                if (!Guide.IsVisible) Guide.ShowMarketplace(PlayerOne);
                                KrudtState = PirateGameState.Main;
                            }
                            else NotOkToBuy = 600;
                        }
                        if (InputInterface.INX360(PlayerTwo, Buttons.X))
                        {
                            if ((OkToShowMarketPlace & (1 << (int)PlayerTwo)) > 0)
                            {
                                if (!Guide.IsVisible) Guide.ShowMarketplace(PlayerTwo);
                                KrudtState = PirateGameState.Main;
                            }
                            else NotOkToBuy = 600;
                        }
                        if (InputInterface.INX360(PlayerThree, Buttons.X))
                        {
                            if ((OkToShowMarketPlace & (1 << (int)PlayerThree)) > 0)
                            {
                                if (!Guide.IsVisible) Guide.ShowMarketplace(PlayerThree);
                                KrudtState = PirateGameState.Main;
                            }
                            else NotOkToBuy = 600;
                        }
                        if (InputInterface.INX360(PlayerFour, Buttons.X))
                        {
                            if ((OkToShowMarketPlace & (1 << (int)PlayerFour)) > 0)
                            {
                                if (!Guide.IsVisible) Guide.ShowMarketplace(PlayerFour);
                                KrudtState = PirateGameState.Main;
                            }
                            else NotOkToBuy = 600;
                        }
                    }
                    else
                    {
                        OkToShowMarketPlace = -1;
                    }
                    if (InputInterface.INX360(Buttons.A)) this.Exit();
                    if (InputInterface.INX360(Buttons.B)) 
                    {
                        InputInterface.update();
                        KrudtState = PirateGameState.Main;//break
                    }
                    break;
                // Unlock screen shown after trial games. X offers the purchase, and A returns to
                // the title. Once Guide.IsTrialMode turns false, as it does after a purchase, the
                // screen returns to the title straight away.
                case PirateGameState.Trial:
                    // Clearing justPlayed makes later visits to the high-score screen go back to
                    // the title instead of here.
                    justPlayed = false;
                    OkToShowMarketPlace = 0;

                    if (Guide.IsTrialMode)
                    {

                        if (SignedInGamer.SignedInGamers.Count > 0)
                        {
                            foreach (SignedInGamer g in SignedInGamer.SignedInGamers)
                            {
                                PlayerIndex p = g.PlayerIndex;
                                if (g.Privileges.AllowPurchaseContent)
                                    {
                                        OkToShowMarketPlace = OkToShowMarketPlace | (1 << (int)p);
                                    }
                            }
                        }
                        if (InputInterface.INX360(PlayerOne, Buttons.X))
                        {
                            if ((OkToShowMarketPlace & (1 << (int)PlayerOne)) > 0)
                            {
                                if (!Guide.IsVisible) Guide.ShowMarketplace(PlayerOne);
                                KrudtState = PirateGameState.TitleSong;
                            }
                            else NotOkToBuy = 600;
                        }
                        if (InputInterface.INX360(PlayerTwo, Buttons.X))
                        {
                            if ((OkToShowMarketPlace & (1 << (int)PlayerTwo)) > 0)
                            {
                                if (!Guide.IsVisible) Guide.ShowMarketplace(PlayerTwo);
                                KrudtState = PirateGameState.TitleSong;
                            }
                            else NotOkToBuy = 600;
                        }
                        if (InputInterface.INX360(PlayerThree, Buttons.X))
                        {
                            if ((OkToShowMarketPlace & (1 << (int)PlayerThree)) > 0)
                            {
                                if (!Guide.IsVisible) Guide.ShowMarketplace(PlayerThree);
                                KrudtState = PirateGameState.TitleSong;
                            }
                            else NotOkToBuy = 600;
                        }
                        if (InputInterface.INX360(PlayerFour, Buttons.X))
                        {
                            if ((OkToShowMarketPlace & (1 << (int)PlayerFour)) > 0)
                            {
                                if (!Guide.IsVisible) Guide.ShowMarketplace(PlayerFour);
                                KrudtState = PirateGameState.TitleSong;
                            }
                            else NotOkToBuy = 600;
                        }
                    }
                    else
                    {
                        OkToShowMarketPlace = -1;
                    }
                    if (!Guide.IsTrialMode) { InputInterface.update(); KrudtState = PirateGameState.TitleSong; }
                    if (InputInterface.INX360(Buttons.A)) 
                    {
                        InputInterface.update();

                        KrudtState = PirateGameState.TitleSong;//brake
                    }
                    break;
                case PirateGameState.Main:
                    // Title screen. All joined pads are cleared, then A from a gamepad-type pad
                    // joins that pad and starts configuring a game. Enter jumps to Setup, X or
                    // Space opens the instructions, Y or N shows the scores, and Back opens Exit
                    // once the fade has finished.
                    StartPlayer = 0;//safty veriable

                    ActivePlayerOne = false;
                    ActivePlayerTwo = false;
                    ActivePlayerThree = false;
                    ActivePlayerFour = false;

                    if (InputInterface.INX360(PlayerOne, Buttons.A))
                    {
                        if (GamePad.GetCapabilities(PlayerOne).GamePadType == GamePadType.GamePad)
                        {
                            StartPlayer = 1;
                            KrudtState = PirateGameState.PreGameSetup;
                            ActivePlayerOne = true;
                            
                        }
                        
                    }
                    if (InputInterface.INX360(PlayerTwo, Buttons.A))
                    {
                        if (GamePad.GetCapabilities(PlayerTwo).GamePadType == GamePadType.GamePad)
                        {
                            StartPlayer = 2;
                            KrudtState = PirateGameState.PreGameSetup;
                            ActivePlayerTwo = true;
                        }

                    }
                    if (InputInterface.INX360(PlayerThree , Buttons.A))
                    {
                        if (GamePad.GetCapabilities(PlayerThree).GamePadType == GamePadType.GamePad)
                        {
                            StartPlayer = 3;
                            KrudtState = PirateGameState.PreGameSetup;
                            ActivePlayerThree = true;
                        }

                    }
                    if (InputInterface.INX360(PlayerFour, Buttons.A))
                    {
                        if (GamePad.GetCapabilities(PlayerFour).GamePadType == GamePadType.GamePad)
                        {
                            StartPlayer = 4;
                            KrudtState = PirateGameState.PreGameSetup;
                            ActivePlayerFour = true;
                        }

                    }


                    if (Keyboard.GetState(PlayerOne).IsKeyDown(Keys.Enter)) KrudtState = PirateGameState.Setup;

                    if (InputInterface.INX360(Buttons.X))
                        KrudtState = PirateGameState.Instructions;
                    if (InputInterface.InPC(Keys.Space)) KrudtState = PirateGameState.Instructions;

                    if (DisplayGame == MasteGameState.go)
                        if (InputInterface.INX360(Buttons.Back))
                            KrudtState = PirateGameState.Exit;


                    // The last game's statistics are offered only when a round has ended since the
                    // last Setup. Otherwise Y or N opens the high-score table.
                    if (Round > 1 && CurrentGameStatistics)
                    {
                        if (InputInterface.INX360(Buttons.Y))
                        {
                            KrudtState = PirateGameState.HighScoreStatistics;
                        }
                        if (InputInterface.InPC(Keys.N)) KrudtState = PirateGameState.HighScoreStatistics;
                    }
                    else
                    {
                        if (InputInterface.INX360(Buttons.Y))
                        {
                            KrudtState = PirateGameState.HighScore;
                        }
                        if (InputInterface.InPC(Keys.N)) KrudtState = PirateGameState.HighScore;
                    }
                    break;
                // Builds a game in one update: a new map, the human players, the bots and the
                // engine start, then the switch to Playing. Round is incremented first, so every
                // Round test below sees the new value.
                case PirateGameState.Setup:
                    Round++;
                    justPlayed = true;
                    ((LevelGenerator)TheLevel).CreateLevel(6, 9);
                    CurrentGameStatistics = false;

                    Players = new List<Player>();
                    #region if player is active
                    // Outside trial mode every active pad gets a player. In trial mode only the
                    // StartPlayer pad plays, and only while Round is below 3, so from the second
                    // trial game on the game has bots only.
                    if (Guide.IsTrialMode == false || Round<3)
                    {
                        if (Guide.IsTrialMode == false)
                        {
                            PlayerCustomization playerOneCustomization = new PlayerCustomization(PlayerOne, ShipColors[PlayerOneColorIndex], Color.SlateGray, PlayerOneFlagIndex, 0, PlayerOneController);
                            Player P = new Player(PlayerOne, "Player One", new Ship(Vector3.Zero, 0, 100, playerOneCustomization, Ptxt, R), false);
                            // A human is added only when its name is not null and, outside trial
                            // mode, its pad is active.
                            if (P.name != null && ActivePlayerOne) Players.Add(P);
                            PlayerCustomization playerTwoCustomization = new PlayerCustomization(PlayerTwo, ShipColors[PlayerTwoColorIndex], Color.Gold, PlayerTwoFlagIndex, 0, PlayerTwoController);
                            P = new Player(PlayerTwo, "Player Two", new Ship(Vector3.Zero, 0, 100, playerTwoCustomization, Ptxt, R), false);
                            if (P.name != null && ActivePlayerTwo) Players.Add(P);
                            PlayerCustomization playerThreeCustomization = new PlayerCustomization(PlayerThree, ShipColors[PlayerThreeColorIndex], Color.NavajoWhite, PlayerThreeFlagIndex, 0, PlayerThreeController);
                            P = new Player(PlayerThree, "Player Three", new Ship(Vector3.Zero, 0, 100, playerThreeCustomization, Ptxt, R), false);
                            if (P.name != null && ActivePlayerThree) Players.Add(P);
                            PlayerCustomization playerFourCustomization = new PlayerCustomization(PlayerFour, ShipColors[PlayerFourColorIndex], Color.MintCream, PlayerFourFlagIndex, 0, PlayerFourController);
                            P = new Player(PlayerFour, "Player Four", new Ship(Vector3.Zero, 0, 100, playerFourCustomization, Ptxt, R), false);
                            if (P.name != null && ActivePlayerFour) Players.Add(P);
                        }
                        else
                        {
                            switch (StartPlayer)
                            {
                                case 1:
                                {
                                    PlayerCustomization playerOneCustomization = new PlayerCustomization(PlayerOne, ShipColors[PlayerOneColorIndex], Color.SlateGray, PlayerOneFlagIndex, 0, PlayerOneController);
                                    Player P = new Player(PlayerOne, "Player One", new Ship(Vector3.Zero, 0, 100, playerOneCustomization, Ptxt, R), false);
                                    if (P.name != null) Players.Add(P);
                                }
                                    break;
                                case 2:
                                {
                                    PlayerCustomization playerTwoCustomization = new PlayerCustomization(PlayerTwo, ShipColors[PlayerTwoColorIndex], Color.Gold, PlayerTwoFlagIndex, 0, PlayerTwoController);
                                    Player P = new Player(PlayerTwo, "Player Two", new Ship(Vector3.Zero, 0, 100, playerTwoCustomization, Ptxt, R), false);
                                    if (P.name != null) Players.Add(P);
                                }
                                    break;
                                case 3:
                                {
                                    PlayerCustomization playerThreeCustomization = new PlayerCustomization(PlayerThree, ShipColors[PlayerThreeColorIndex], Color.NavajoWhite, PlayerThreeFlagIndex, 0, PlayerThreeController);
                                    Player P = new Player(PlayerThree, "Player Three", new Ship(Vector3.Zero, 0, 100, playerThreeCustomization, Ptxt, R), false);
                                        if (P.name != null) Players.Add(P);
                                }
                                    break;
                                case 4:
                                {
                                    PlayerCustomization playerFourCustomization = new PlayerCustomization(PlayerFour, ShipColors[PlayerFourColorIndex], Color.MintCream, PlayerFourFlagIndex, 0, PlayerFourController);
                                    Player P = new Player(PlayerFour, "Player Four", new Ship(Vector3.Zero, 0, 100, playerFourCustomization, Ptxt, R), false);
                                        if (P.name != null) Players.Add(P);
                                }
                                    break;
                            }
                        }
                    }
                    #endregion
                    #region bot insertion
                    // NBots can differ from the menu value. In PirateLord and TheMark, a game with
                    // at most one human and no bots is topped up, and trial mode replaces the
                    // count entirely.
                    if (botcount > 5) botcount = 5;
                    int NBots = botcount;
                  

                    if (KrudtMode != GamePlayMode.OpenSea)
                    {
                        if (Players.Count <= 1 && NBots == 0)
                        {
                            // One human and zero bots gives 2 - 1 = 1 bot, and no humans gives 2.
                            NBots = 2 - Players.Count;//should give at least 2 players
                        }
                    }
              
                    // Trial games with Round below 3 have no bots, and later trial games get 2 to
                    // 4, because Random.Next excludes its upper bound.
                    if (Guide.IsTrialMode)
                    {
                        NBots = 0;
                        if (Round > 2) NBots = R.Next(2, 5);
                    }


                    // Uses the first NBots entries of the shuffled roster. NBots is at most 5, so
                    // the six-entry roster always has enough.
                    for (int i = 0; i < NBots; i++)
                    {


                        // Each id selects a fixed colour, flag index, weapon preference weights
                        // and behaviour thresholds stored on the bot's Ship. Trial showcase games
                        // force every bot to hard.
                        int id = Bots[i].id;
                        AIType Type = Bots[i].ai;
                        if (Guide.IsTrialMode && Round >2) Type = AIType.hard;
                        switch (id)
                        {
                            case 1:
                            {
                                PlayerCustomization botCustomization = new PlayerCustomization(null, Color.Blue, Color.SlateGray, 2, 0, ControllerStyle.Modern);
                                Ship botShip = new Ship(Vector3.Zero, 0, 100, botCustomization, Type, R);
                                // Ten equal weights here. Other ids raise or lower individual
                                // entries.
                                botShip.WeaponPreference = new float[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 };

                                botShip.HealthScared = 40;
                                botShip.EscapeRange = 4;
                                botShip.KingEscape = 2;
                                botShip.AmmoLevel = 10;
                                botShip.HealthPreparedForCombat = 70;
                                botShip.AgreesiveRange = 2.5f;

                                
                                Player bot = new Player(null, "Captain Sally", botShip, true);
                                if (bot.name != null) Players.Add(bot);
                                break;
                            }
                            case 2:
                            {
                                PlayerCustomization botCustomization = new PlayerCustomization(null, Color.Black, Color.SlateGray, 7, 0, ControllerStyle.Modern);
                                Ship botShip = new Ship(Vector3.Zero, 0, 100, botCustomization, Type, R);
                                botShip.WeaponPreference = new float[] { 1, 1, 2, 0.5f, 0.2f, 1, 5, 3, 3, 1 };

                                botShip.HealthScared = 5;
                                botShip.EscapeRange = 3;
                                botShip.KingEscape = 1;
                                botShip.AmmoLevel = 7;
                                botShip.HealthPreparedForCombat = 90;
                                botShip.AgreesiveRange = 10;

                                


                                Player bot = new Player(null, "Black Beard", botShip, true);
                                if (bot.name != null) Players.Add(bot);
                                break;
                                
                            }
                            case 3:
                            {
                                PlayerCustomization botCustomization = new PlayerCustomization(null, Color.Red, Color.SlateGray, 0, 0, ControllerStyle.Modern);
                                Ship botShip = new Ship(Vector3.Zero, 0, 100, botCustomization, Type, R);
                                botShip.WeaponPreference = new float[] { 1, 1, 1, 1, 1, 1, 1, 3, 3, 1 };

                                botShip.HealthScared = 20;
                                botShip.EscapeRange = 4;
                                botShip.KingEscape = 2.5f;
                                botShip.AmmoLevel = 15;
                                botShip.HealthPreparedForCombat = 70;
                                botShip.AgreesiveRange = 3.5f;

                                
                                Player bot = new Player(null, "Captain Claw", botShip, true);
                                if (bot.name != null) Players.Add(bot);
                                break;
                                
                            }
                            case 4:
                            {
                                PlayerCustomization botCustomization = new PlayerCustomization(null, Color.WhiteSmoke, Color.SlateGray, 11, 0, ControllerStyle.Modern);
                                Ship botShip = new Ship(Vector3.Zero, 0, 100, botCustomization, Type, R);
                                botShip.WeaponPreference = new float[] { 1, 1, 5, 1, 0.1f, 1, 1, 1, 2, 1 };

                                botShip.HealthScared = 40;
                                botShip.EscapeRange = 4;
                                botShip.KingEscape = 3;
                                botShip.AmmoLevel = 15;
                                botShip.HealthPreparedForCombat = 70;
                                botShip.AgreesiveRange = 1.5f;

                                Player bot = new Player(null, "Flying Duchmann", botShip, true);
                                if (bot.name != null) Players.Add(bot);
                                break;
                            }
                            case 5:
                            {
                                PlayerCustomization botCustomization = new PlayerCustomization(null, Color.Yellow, Color.SlateGray, 8, 0, ControllerStyle.Modern);
                                Ship botShip = new Ship(Vector3.Zero, 0, 100, botCustomization, Type, R);
                                botShip.WeaponPreference = new float[] { 5, .1f, 1, 1, 0.3f, 1, 5, 1, 1, 1 };

                                botShip.HealthScared = 80;
                                botShip.EscapeRange = 5;
                                botShip.KingEscape = 3;
                                botShip.AmmoLevel = 5;
                                botShip.HealthPreparedForCombat = 90;
                                botShip.AgreesiveRange = 4.5f;

                                Player bot = new Player(null, "Yellow Matey", botShip, true);
                                if (bot.name != null) Players.Add(bot);
                                break;
                                
                            }
                            case 6:
                            {
                                // This bot keeps whatever WeaponPreference the Ship starts with.
                                PlayerCustomization botCustomization = new PlayerCustomization(null, Color.Green, Color.SlateGray, 4, 0, ControllerStyle.Modern);
                                Ship botShip = new Ship(Vector3.Zero, 0, 100, botCustomization, Type, R);
                                botShip.HealthScared = 50;
                                botShip.EscapeRange = 5;
                                botShip.KingEscape = 4.5f;
                                botShip.AmmoLevel = 2;
                                botShip.HealthPreparedForCombat = 70;
                                botShip.AgreesiveRange = 3.5f;

                                Player bot = new Player(null, "Old Half Eye", botShip, true);
                                if (bot.name != null) Players.Add(bot);
                                break;
                                
                            }
                        }
                    }
                    #endregion

                    // Trial games with Round below 3 are 120 s OpenSea games. Later trial games
                    // advance Showcase one mode and force ZoomAll. Full games use the chosen mode
                    // and duration, and the second duration argument is always 60 s less, so 300 s
                    // passes 300 and 240.
                    if (Guide.IsTrialMode)
                    {
                        if (Round < 3)
                        {
                            engine.StartGame(GamePlayMode.OpenSea,
                                Players, TheLevel, 
                                LevelDuration[0],//120 
                                LevelDuration[0] - 60,//60
                                Vector3.Zero);
                        }
                        else
                        {
                            switch (Showcase)
                            {
                                case GamePlayMode.OpenSea:
                                    Showcase = GamePlayMode.PirateLord;
                                    break;
                                case GamePlayMode.PirateLord:
                                    Showcase = GamePlayMode.TheMark;
                                    break;
                                case GamePlayMode.TheMark:
                                    Showcase = GamePlayMode.OpenSea;
                                    break;
                            }
                            AllowZoom = ZoomValues.ZoomAll;
                            engine.StartGame(Showcase,
                                Players, TheLevel,
                                LevelDuration[0],//120
                                 LevelDuration[0] - 60,//60
                                Vector3.Zero);
                        }
                    }
                    else
                    {
                        engine.StartGame(KrudtMode,
                            Players, TheLevel,
                            LevelDuration[levelDurationIndex],
                            LevelDuration[levelDurationIndex] - 60,//60
                            Vector3.Zero);
                    }
                    // Forces a full garbage collection after the new level and players are built,
                    // before the first Playing frame.
                    GC.Collect();
                    KrudtState = PirateGameState.Playing;//brake
                    break;
            }

            
            #endregion

            // base.Update also updates the added components, including the GamerServicesComponent.
            base.Update(gameTime);
        }//end Game Logic


        /// <summary>
        /// Draws one frame. It places the camera, renders the water reflection and surface, the
        /// level and engine objects, the overlays for the current state, the GUI texture and title
        /// fade, and finally the clock and pause text. It reads the fields Update set, and outside
        /// Playing it overwrites CenterPosition with the origin.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {  
            Vector3 CameraPositionF = this.CenterPosition;
            Vector3 CameraTarget;
            // With zoom off the target is moved 0.5 units along -X, and in every mode Y is
            // flattened to 0.
            if (AllowZoom != ZoomValues.NoZoom) CameraTarget = this.CenterPosition;
            else CameraTarget = this.CenterPosition - new Vector3(.5f, 0, 0);
            CameraTarget.Y = 0;
            // The camera sits 50 degrees above the horizontal. cameraDirection is about
            // (0.643, 0.766, 0), so a Zoom of 10 places the camera roughly 6.4 units along X and
            // 7.7 units up from the target.
            float cameraAngle = LevelMoving.ViewAngle * (PI / 180);
            Vector3 cameraDirection = new Vector3((float)Math.Cos(cameraAngle), (float)Math.Sin(cameraAngle), 0);
            Vector3 CameraPosition = CameraTarget + cameraDirection * Zoom;

            
            // Menus use a fixed camera 6 units along X and 7 up from the origin, which frames the
            // menu models drawn near (3.3, 3.9, 0).
            if (KrudtState != PirateGameState.Playing)
            {
                // Writing CenterPosition here also changes the centre that Update passes to the
                // level camera on the next frame.
                CenterPosition = new Vector3(0f, 0f, 0f);
                CameraTarget = CenterPosition;
                CameraPosition = Vector3.Add(CameraTarget, new Vector3(6, 7, 0));
            }
           
            GraphicsDevice.Clear(Color.CornflowerBlue);

            
            // Comes first because the next two calls read ocean.reflectionCameraPosition and
            // reflectionCameraTarget, and the water surface is drawn after the reflection passes.
            ocean.DrawReflectionMap(-.25f, CameraPosition, CameraTarget, aspectRatio);
            TheLevel.DrawReflection(ocean.reflectionCameraPosition, ocean.reflectionCameraTarget, aspectRatio);
            

            engine.DrawReflection(ocean.reflectionCameraPosition, ocean.reflectionCameraTarget, aspectRatio);
            
            ocean.DrawWater(CameraPosition, CameraTarget, aspectRatio);

            #region Draw 3D stuff (Level, ships)
            Vector3 MyCameraTarget = new Vector3(0, 0, -1);
            
            Vector3 CameraUp = new Vector3(0, 1, 0);

            TheLevel.Draw(CameraPosition, CameraTarget, aspectRatio);
            // The last argument tells the engine whether a round is being played.
            engine.Draw(CameraPosition, CameraTarget, aspectRatio, KrudtState == PirateGameState.Playing);

            #endregion

            #region Score board
            // Score board while Playing: a mode title at y = -0.7, then one line per InGameScore
            // entry at y = -0.7 + i * 0.08, where i starts at 1. The third entry (i = 3) lands at
            // y = -0.46.
            if (KrudtState == PirateGameState.Playing)
            {
                if (DisplayScores)
                {
                    int i = 0;
                    if (!Guide.IsTrialMode)
                    {
                        switch (KrudtMode)
                        {
                            case GamePlayMode.OpenSea:
                                PX.Draw(new Vector2(-.66f, -.7f + i * .06f), "Open Seas", true, Color.Gold);
                                break;
                            case GamePlayMode.PirateLord:
                                PX.Draw(new Vector2(-.64f, -.7f + i * .06f), "Pirate King", true, Color.Gold);
                                break;
                            case GamePlayMode.TheMark:
                                PX.Draw(new Vector2(-.45f, -.7f + i * .06f), "Mark of the Kracken", true, Color.Gold);
                                break;
                        }
                    }
                    else
                    {
                        PX.Draw(new Vector2(-.66f, -.7f + i * .06f), "Open Seas", true, Color.White);
                    }
                    i = 1;
                    if (InGameScore != null)
                    {
                        foreach (HighScoreElement h in InGameScore.Values)
                        {
                            string respawn = "";
                            // A countdown is shown while RespawnTimer is at least 0 and below 5.
                            // One is added before truncating, so 2.4 shows (3s). In TheMark an
                            // eliminated player shows eliminated instead.
                            if (h.RespawnTimer < 5 && h.RespawnTimer >=0)
                            {
                                 int timer = (int)(Math.Abs(h.RespawnTimer + 1));
                                 respawn = " (" + timer + "s) ";
                            }
                            if (KrudtMode == GamePlayMode.TheMark && h.Eliminated)
                            {
                                respawn = " eliminated";
                            }
                            string s = h.Score + " " + h.PlayerName + respawn;
                            PX3.Draw(new Vector2(-.84f, -.7f + i * .08f), s, false, Color.Gold);
                            i++;
                        }
                    }
                }
                // Trial games show a trial banner. Showcase games, from Round 3 on, also show
                // their mode title and tell the viewer they are not playing.
                if (Guide.IsTrialMode)
                {
                    if (Round < 3)
                    {
                        PX3.Draw(new Vector2(0, .4f), "Trial Game", true, Color.Gold);
                    }
                    else
                    {
                        int i = 0;
                        switch (Showcase)
                        {
                            case GamePlayMode.OpenSea:
                                PX.Draw(new Vector2(-.66f, -.7f + i * .06f), "Open Seas", true, Color.Gold);
                                break;
                            case GamePlayMode.PirateLord:
                                PX.Draw(new Vector2(-.64f, -.7f + i * .06f), "Pirate King", true, Color.Gold);
                                break;
                            case GamePlayMode.TheMark:
                                PX.Draw(new Vector2(-.45f, -.7f + i * .06f), "Mark of the Kracken", true, Color.Gold);
                                break;
                        }
                        PX3.Draw(new Vector2(0, .4f), "Trial Game", true, Color.Gold);
                        PX3.Draw(new Vector2(0, .5f), "You are not allowed to play", true, Color.Gold);
                    }
                }
                // Waiting messages for PirateLord and TheMark, shown only outside trial mode.
                if (engine.NoTreasure && KrudtMode == GamePlayMode.PirateLord && Guide.IsTrialMode == false)
                {
                    PX3.Draw(new Vector2(0, .4f), "Wait for the Crown", true, Color.Gold);
                }
                if (engine.WaitForTurn && KrudtMode == GamePlayMode.TheMark && Guide.IsTrialMode == false)
                {
                    PX3.Draw(new Vector2(0, .4f), "Please wait..", true, Color.Gold);
                }
            }
            #endregion

            // Setup lasts a single update, so this message is seen only if a frame is drawn while
            // that state is current.
            if (KrudtState == PirateGameState.Setup)
            {
                if (Guide.IsTrialMode)
                {
                    PX3.Draw(new Vector2(0, 0.42f), " Starting Trial Game ", true, Color.Gold);
                    PX3.Draw(new Vector2(0, 0.52f), " Only Single Player, with no bots for 2 min. ", true, Color.Gold);
                    PX3.Draw(new Vector2(0, 0.62f), " in Open Seas game mode allowed", true, Color.Gold);
                }
                else
                {
                    PX3.Draw(new Vector2(0, 0.42f), " Generating Map ", true, Color.Gold);
                }

            }
            // Both score screens are drawn by HighScore with the fixed menu camera.
            if (KrudtState == PirateGameState.HighScore)
            {
                highscore.DrawHighscore(CameraPosition, CameraTarget, aspectRatio);
            }

            if (KrudtState == PirateGameState.HighScoreStatistics)
            {               
                highscore.DrawStatistics(CameraPosition, CameraTarget, aspectRatio);
            }


            //Instructions for the user are drawn staticly in 3d space
            #region instructions
            if (KrudtState == PirateGameState.Instructions) GameObject.DrawLambert(InstructionsRetroModern, InstructionsRetroModernTransforms,
                new Vector3(3.3f, 3.9f, -.05f), new Vector3(MathHelper.ToRadians(90), (float)(.7), 0), 3.2f, 1f,
                CameraPosition, CameraTarget, aspectRatio);
            // Each instruction page is a model drawn at the same position, rotation and scale in
            // front of the fixed menu camera, so the pages replace one another in place.
            if (KrudtState == PirateGameState.Instructions2) GameObject.DrawLambert(InstructionsWeapons, InstructionsWeaponsTransforms,
                new Vector3(3.3f, 3.9f, -.05f), new Vector3(MathHelper.ToRadians(90), (float)(.7), 0), 3.2f, 1f,
                CameraPosition, CameraTarget, aspectRatio);
            if (KrudtState == PirateGameState.Instructions3) GameObject.DrawLambert(InstructionsGamePlay3a, InstructionsGamePlay3aTransforms,
                new Vector3(3.3f, 3.9f, -.05f), new Vector3(MathHelper.ToRadians(90), (float)(.7), 0), 3.2f, 1f,
                CameraPosition, CameraTarget, aspectRatio);
            if (KrudtState == PirateGameState.Instructions4) GameObject.DrawLambert(InstructionsGamePlay3b, InstructionsGamePlay3bTransforms,
                new Vector3(3.3f, 3.9f, -.05f), new Vector3(MathHelper.ToRadians(90), (float)(.7), 0), 3.2f, 1f,
                CameraPosition, CameraTarget, aspectRatio);
            if (KrudtState == PirateGameState.Instructions5) GameObject.DrawLambert(InstructionsGamePlay3c, InstructionsGamePlay3cTransforms,
                new Vector3(3.3f, 3.9f, -.05f), new Vector3(MathHelper.ToRadians(90), (float)(.7), 0), 3.2f, 1f,
                CameraPosition, CameraTarget, aspectRatio);
            #endregion


            #region draw the title screen
            // Title screen: the trial or full title model, then the current mode, bot count and
            // duration, and a list starting at y = 0.53 in steps of 0.1 of each pad whose Player
            // has a name.
            if (KrudtState == PirateGameState.Main)
            {
            if (!Guide.IsTrialMode)
            {
                GameObject.DrawLambert(TitleMap, TitleMapTransforms,
                    new Vector3(3.27f, 3.85f, -.05f), new Vector3(MathHelper.ToRadians(90), (float)(.7), 0), 3.2f, 1f,
                    CameraPosition, CameraTarget, aspectRatio);
            }
            else
            {
                GameObject.DrawLambert(TitleMapTrial, TitleMapTrialTransforms,
                    new Vector3(3.27f, 3.85f, -.05f), new Vector3(MathHelper.ToRadians(90), (float)(.7), 0), 3.2f, 1f,
                    CameraPosition, CameraTarget, aspectRatio);
            }

                switch (KrudtMode)
                {
                    case GamePlayMode.OpenSea:
                        PX2.Draw(new Vector2(.25f, .55f), "Open Seas ", true, new Color(new Vector3(.25f, .25f, .25f)));
                        break;
                    case GamePlayMode.PirateLord:
                        PX2.Draw(new Vector2(.25f, .55f), "Pirate King ", true, new Color(new Vector3(.25f, .25f, .25f)));
                        break;
                    case GamePlayMode.TheMark:
                        PX4.Draw(new Vector2(.25f, .55f), "Mark of the Kracken ", true, new Color(new Vector3(.25f, .25f, .25f)));
                        break;
                }
                if (botcount == 1) PX3.Draw(new Vector2(.25f, .65f), botcount+" Pirate Bot ", true, new Color(new Vector3(.25f, .25f, .25f)));
                else PX3.Draw(new Vector2(.25f, .65f), botcount + " Pirate Bots ", true, new Color(new Vector3(.25f, .25f, .25f)));
                // The duration is shown in whole minutes, so 300 / 60 = 5 min.
                PX3.Draw(new Vector2(.22f, .75f), (LevelDuration[levelDurationIndex]/60)+" min", true, new Color(new Vector3(.25f, .25f, .25f)));

                int i = 0;
                PlayerCustomization playerOneCustomization = new PlayerCustomization(PlayerOne, 
                    ShipColors[PlayerOneColorIndex], Color.SlateGray, PlayerOneFlagIndex, 0, PlayerOneController);
                Player P = new Player(PlayerOne, "Player One", new Ship(Vector3.Zero, 0, 100, playerOneCustomization, Ptxt, R), true);
                if (P.name != null)
                {
                    PX4.Draw(new Vector2(-.25f, .53f + (.1f * i)), P.name, true, new Color(new Vector3(.25f, .25f, .25f)));
                    i++;
                } 
                PlayerCustomization playerTwoCustomization = new PlayerCustomization(PlayerTwo, 
                    ShipColors[PlayerTwoColorIndex], Color.Gold, PlayerTwoFlagIndex, 0, PlayerTwoController);
                P = new Player(PlayerTwo, "Player Two", new Ship(Vector3.Zero, 0, 100, playerTwoCustomization, Ptxt, R), true);
                if (P.name != null)
                {
                    PX4.Draw(new Vector2(-.25f, .53f + (.1f * i)), P.name, true, new Color(new Vector3(.25f, .25f, .25f)));
                    i++;
                }
                PlayerCustomization playerThreeCustomization = new PlayerCustomization(PlayerThree, 
                    ShipColors[PlayerThreeColorIndex], Color.NavajoWhite, PlayerThreeFlagIndex, 0, PlayerTwoController);
                P = new Player(PlayerThree, "Player Three", new Ship(Vector3.Zero, 0, 100, playerThreeCustomization, Ptxt, R), true);
                if (P.name != null)
                {
                    PX4.Draw(new Vector2(-.25f, .53f + (.1f * i)), P.name, true, new Color(new Vector3(.25f, .25f, .25f)));
                    i++;
                }
                PlayerCustomization playerFourCustomization = new PlayerCustomization(PlayerFour, 
                    ShipColors[PlayerFourColorIndex], Color.MintCream, PlayerFourFlagIndex, 0, PlayerThreeController);
                P = new Player(PlayerFour, "Player Four", new Ship(Vector3.Zero, 0, 100, playerFourCustomization, Ptxt, R), true);
                if (P.name != null)
                {
                    PX4.Draw(new Vector2(-.25f, .53f + (.1f * i)), P.name, true, new Color(new Vector3(.25f, .25f, .25f)));
                    i++;
                }
                // If no pad produced a name, the screen asks for a gamepad instead.
                if (i == 0)
                {
                    PX3.Draw(new Vector2(-.24f, .6f), "Please connect", true, new Color(new Vector3(.25f, .25f, .25f)));
                    PX3.Draw(new Vector2(-.24f, .73f), "XBOX360 gamepad", true, new Color(new Vector3(.25f, .25f, .25f)));
                }
                
            }
            #endregion

            // The exit screen shows the buy version when at least one pad may purchase. The
            // refusal text stays up for the NotOkToBuy countdown.
            if (KrudtState == PirateGameState.Exit)
            {
                if (OkToShowMarketPlace > 0)
                {
                    GameObject.DrawLambert(ExitBuy, ExitBuyTransforms,
                        new Vector3(3.27f, 3.85f, -.05f), new Vector3(MathHelper.ToRadians(90), (float)(.7), .01f), 3.2f, 1f,
                        CameraPosition, CameraTarget, aspectRatio);
                    if (NotOkToBuy > 0)
                    {
                        PX3.Draw(new Vector2(0, .4f), "Player not allowed to purchase game", true, Color.White);
                    }
                }
                else
                {
                    GameObject.DrawLambert(ExitGame, ExitGameTransforms,
                        new Vector3(3.27f, 3.85f, -.05f), new Vector3(MathHelper.ToRadians(90), (float)(.7), 0), 3.2f, 1f,
                        CameraPosition, CameraTarget, aspectRatio);
                }
            }
            // The unlock screen model, plus the refusal text while its countdown runs.
            if (KrudtState == PirateGameState.Trial)
            {
                GameObject.DrawLambert(UnlockTrial, UnlockTrialTransforms,
                    new Vector3(3.27f, 3.85f, -.05f), new Vector3(MathHelper.ToRadians(90), (float)(.7),.01f), 3.2f, 1f,
                    CameraPosition, CameraTarget, aspectRatio);
                if (NotOkToBuy > 0)
                {
                    PX2.Draw(new Vector2(0, .4f), "Player not allowed to purchase game", true, Color.White);
                }
            }

            // Player screen: one preview for each active, connected gamepad in a 2 by 2 grid. Each
            // preview is built every frame from the pad's current colour, flag and steering style,
            // so changes show immediately. If none is shown, the screen asks for a gamepad.
            if (KrudtState == PirateGameState.GameAndPlayers)
            {
                GameObject.DrawLambert(GamePlayersAndBotsA, GamePlayersAndBotsATransforms,
                    new Vector3(3.3f, 3.9f, -.05f), new Vector3(MathHelper.ToRadians(90), (float)(.7), 0), 3.2f, 1f,
                    CameraPosition, CameraTarget, aspectRatio);
                int count = 0;
                if (GamePad.GetState(PlayerOne).IsConnected)
                {
                    if (GamePad.GetCapabilities(PlayerOne).GamePadType == GamePadType.GamePad && ActivePlayerOne)
                    {
                        count++;
                        int PlayerColorIndex = PlayerOneColorIndex;
                        int PlayerFlagIndex = PlayerOneFlagIndex;
                        // slot is the grid slot. slot/2 picks the column offset and
                        // slot%2 picks the row offset of 0.415. Slots 0 to 3 map to pads One,
                        // Three, Two and Four.
                        int slot = 0;
                        Vector3 ShipPosition = new Vector3(3.65f, 4.0f, .6f);
                        ShipPosition = new Vector3(3.65f, 4.3f, .6f);
                        float ShipSize = .45f;

                        // A Player with no ship, used here only for its display name.
                        Player P = new Player(PlayerOne, "Player One", null, true);
                        PX3.Draw(new Vector2(-.2f + (.4f * (slot / 2)), -.26f + (.415f * (slot % 2))), P.name, true, new Color(new Vector3(.25f, .25f, .25f)));
                        switch (PlayerOneController)
                        {
                            case ControllerStyle.Modern:
                                PX4.Draw(new Vector2(-.35f + (.4f * (slot / 2)), -.1f + (.415f * (slot % 2))), "Modern", true, new Color(new Vector3(.25f, .25f, .25f)));
                                break;
                            case ControllerStyle.Retro:
                                PX4.Draw(new Vector2(-.35f + (.4f * (slot / 2)), -.1f + (.415f * (slot % 2))), "Retro", true, new Color(new Vector3(.25f, .25f, .25f)));
                                break;
                            case ControllerStyle.Arcade:
                                PX4.Draw(new Vector2(-.35f + (.4f * (slot / 2)), -.1f + (.415f * (slot % 2))), "Arcade", true, new Color(new Vector3(.25f, .25f, .25f)));
                                break;
                        }
                        PlayerCustomization playerCustomization = new PlayerCustomization(PlayerOne, ShipColors[PlayerColorIndex], Color.SlateGray, PlayerFlagIndex, 0, PlayerOneController);
                        // The preview ship is posed with fixed pitch and yaw, scaled down and lit
                        // from a fixed direction. selectSail is true only for the duration of its
                        // Draw call.
                        Ship previewShip = new Ship(ShipPosition, 1, 100, playerCustomization, Ptxt, R);
                        previewShip.yawPitchRoll.X = 1.05f;//tilt along x axis
                        previewShip.yawPitchRoll.Z = 0;
                        previewShip.yawPitchRoll.Y = -.25f;
                        previewShip.scale = ShipSize;
                        previewShip.DirectionToLight = new Vector3(.8f, .2f, .4f);
                        previewShip.selectSail = true;
                        previewShip.Draw(CameraPosition, CameraTarget, aspectRatio);
                        previewShip.selectSail = false;
                    }
                }
                if (GamePad.GetState(PlayerTwo).IsConnected)
                {
                    if (GamePad.GetCapabilities(PlayerTwo).GamePadType == GamePadType.GamePad && ActivePlayerTwo)
                    {
                        count++;
                        Vector3 ShipPosition = new Vector3(3.65f, 4.0f, -.6f);
                        ShipPosition = new Vector3(3.65f, 4.3f, -.6f);
                        float ShipSize = .45f;
                        // Pad Two uses slot 2: slot / 2 = 1 moves the text 0.4 to the right, and
                        // slot % 2 = 0 keeps it on the top row.
                        int slot = 2;
                        int PlayerColorIndex = PlayerTwoColorIndex;
                        int PlayerFlagIndex = PlayerTwoFlagIndex;

                        Player P = new Player(PlayerTwo, "Player Two", null, true);
                        PX3.Draw(new Vector2(-.2f + (.4f * (slot / 2)), -.26f + (.415f * (slot % 2))), P.name, true, new Color(new Vector3(.25f, .25f, .25f)));
                        switch (PlayerTwoController)
                        {
                            case ControllerStyle.Modern:
                                PX4.Draw(new Vector2(-.3f + (.4f * (slot / 2)), -.1f + (.415f * (slot % 2))), "Modern", true, new Color(new Vector3(.25f, .25f, .25f)));
                                break;
                            case ControllerStyle.Retro:
                                PX4.Draw(new Vector2(-.3f + (.4f * (slot / 2)), -.1f + (.415f * (slot % 2))), "Retro", true, new Color(new Vector3(.25f, .25f, .25f)));
                                break;
                            case ControllerStyle.Arcade:
                                PX4.Draw(new Vector2(-.3f + (.4f * (slot / 2)), -.1f + (.415f * (slot % 2))), "Arcade", true, new Color(new Vector3(.25f, .25f, .25f)));
                                break;
                        }

                        PlayerCustomization playerCustomization = new PlayerCustomization(PlayerTwo, ShipColors[PlayerColorIndex], Color.SlateGray, PlayerFlagIndex, 0, PlayerTwoController);
                        Ship previewShip = new Ship(ShipPosition, 1, 100, playerCustomization, Ptxt, R);
                        previewShip.yawPitchRoll.X = 1.05f;//adjust the pitch
                        previewShip.yawPitchRoll.Z = 0;
                        previewShip.yawPitchRoll.Y = -.25f;
                        previewShip.scale = ShipSize;
                        previewShip.DirectionToLight = new Vector3(.8f, .2f, .4f);
                        previewShip.selectSail = true;
                        previewShip.Draw(CameraPosition, CameraTarget, aspectRatio);
                        previewShip.selectSail = false;
                    }
                }
                if (GamePad.GetState(PlayerThree).IsConnected)
                {
                    if (GamePad.GetCapabilities(PlayerThree).GamePadType == GamePadType.GamePad && ActivePlayerThree)
                    {
                        count++;
                        Vector3 ShipPosition = new Vector3(4.1f, 3.55f, .6f);
                        ShipPosition = new Vector3(4.1f, 3.65f, .6f);
                        float ShipSize = .485f;

                        // Pad Three uses slot 1: column 0, and slot % 2 = 1 moves it down 0.415,
                        // on top of a base offset 0.1 lower than the top-row pads.
                        int slot = 1;
                        int PlayerColorIndex = PlayerThreeColorIndex;
                        int PlayerFlagIndex = PlayerThreeFlagIndex;

                        Player P = new Player(PlayerThree, "Player Three", null, true);
                        PX3.Draw(new Vector2(-.2f + (.4f * (slot / 2)), -.16f + (.415f * (slot % 2))), P.name, true, new Color(new Vector3(.25f, .25f, .25f)));
                        switch (PlayerThreeController)
                        {
                            case ControllerStyle.Modern:
                                PX4.Draw(new Vector2(-.35f + (.4f * (slot / 2)), 0 + (.415f * (slot % 2))), "Modern", true, new Color(new Vector3(.25f, .25f, .25f)));
                                break;
                            case ControllerStyle.Retro:
                                PX4.Draw(new Vector2(-.35f + (.4f * (slot / 2)), 0 + (.415f * (slot % 2))), "Retro", true, new Color(new Vector3(.25f, .25f, .25f)));
                                break;
                            case ControllerStyle.Arcade:
                                PX4.Draw(new Vector2(-.35f + (.4f * (slot / 2)), 0 + (.415f * (slot % 2))), "Arcade", true, new Color(new Vector3(.25f, .25f, .25f)));
                                break;
                        }

                        PlayerCustomization playerCustomization = new PlayerCustomization(PlayerThree, ShipColors[PlayerColorIndex], Color.SlateGray, PlayerFlagIndex, 0, PlayerThreeController);
                        Ship previewShip = new Ship(ShipPosition, 1, 100, playerCustomization, Ptxt, R);
                        previewShip.yawPitchRoll.X = 1.05f;//tilt along x axis
                        previewShip.yawPitchRoll.Z = 0;
                        previewShip.yawPitchRoll.Y = -.25f;
                        previewShip.scale = ShipSize;
                        previewShip.DirectionToLight = new Vector3(.8f, .2f, .4f);
                        previewShip.selectSail = true;
                        previewShip.Draw(CameraPosition, CameraTarget, aspectRatio);
                        previewShip.selectSail = false;
                    }
                }
                if (GamePad.GetState(PlayerFour).IsConnected)
                {
                    if (GamePad.GetCapabilities(PlayerFour).GamePadType == GamePadType.GamePad && ActivePlayerFour)
                    {
                        count++;
                        Vector3 ShipPosition = new Vector3(4.1f, 3.55f, -.6f);
                        ShipPosition = new Vector3(4.1f, 3.65f, -.6f);
                        float ShipSize = .485f;

                        // Pad Four uses slot 3, which is column 1 on the lower row.
                        int slot = 3;
                        int PlayerColorIndex = PlayerFourColorIndex;
                        int PlayerFlagIndex = PlayerFourFlagIndex;

                        Player P = new Player(PlayerFour, "Player Four", null, true);
                        PX3.Draw(new Vector2(-.2f + (.4f * (slot / 2)), -.16f + (.415f * (slot % 2))), P.name, true, new Color(new Vector3(.25f, .25f, .25f)));
                        switch (PlayerFourController)
                        {
                            case ControllerStyle.Modern:
                                PX4.Draw(new Vector2(-.3f + (.4f * (slot / 2)), 0 + (.415f * (slot % 2))), "Modern", true, new Color(new Vector3(.25f, .25f, .25f)));
                                break;
                            case ControllerStyle.Retro:
                                PX4.Draw(new Vector2(-.3f + (.4f * (slot / 2)), 0 + (.415f * (slot % 2))), "Retro", true, new Color(new Vector3(.25f, .25f, .25f)));
                                break;
                            case ControllerStyle.Arcade:
                                PX4.Draw(new Vector2(-.3f + (.4f * (slot / 2)), 0 + (.415f * (slot % 2))), "Arcade", true, new Color(new Vector3(.25f, .25f, .25f)));
                                break;
                        }

                        PlayerCustomization playerCustomization = new PlayerCustomization(PlayerFour, ShipColors[PlayerColorIndex], Color.SlateGray, PlayerFlagIndex, 0, PlayerFourController);
                        Ship previewShip = new Ship(ShipPosition, 1, 100, playerCustomization, Ptxt, R);
                        previewShip.yawPitchRoll.X = 1.05f;//adjust the pitch
                        previewShip.yawPitchRoll.Z = 0;
                        previewShip.yawPitchRoll.Y = -.25f;
                        previewShip.scale = ShipSize;
                        previewShip.DirectionToLight = new Vector3(.8f, .2f, .4f);
                        previewShip.selectSail = true;
                        previewShip.Draw(CameraPosition, CameraTarget, aspectRatio);
                        previewShip.selectSail = false;
                    }
                }
                if (count == 0)
                {
                    PX3.Draw(new Vector2(0, .05f), "Please connect Xbox360 gamepad", true, new Color(new Vector3(.25f, .25f, .25f)));
                }
            }

            // Bot screen. The selected row is drawn in a reddish colour, with the larger PX2 font
            // on the duration, zoom and bot rows, and the other rows are grey.
            if (KrudtState == PirateGameState.GameBots)
            {
                GameObject.DrawLambert(GamePlayersAndBotsB, GamePlayersAndBotsBTransforms,
                    new Vector3(3.3f, 3.9f, -.05f), new Vector3(MathHelper.ToRadians(90), (float)(.7), 0), 3.2f, 1f,
                    CameraPosition, CameraTarget, aspectRatio);
                if (Bot_Selector == 0)
                {
                    switch (KrudtMode)
                    {
                        case GamePlayMode.OpenSea:
                            PX.Draw(new Vector2(0, -.605f), " Open Seas ", true, new Color(new Vector3(.65f, .25f, .15f)));
                            break;
                        case GamePlayMode.PirateLord:
                            PX.Draw(new Vector2(0, -.605f), " Pirate King ", true, new Color(new Vector3(.65f, .25f, .15f)));
                            break;
                        case GamePlayMode.TheMark:
                            PX.Draw(new Vector2(0, -.605f), " Mark of the Kracken ", true, new Color(new Vector3(.65f, .25f, .15f)));
                            break;
                    }
                }
                else
                {
                    switch (KrudtMode)
                    {
                        case GamePlayMode.OpenSea:
                            PX.Draw(new Vector2(0, -.605f), " Open Seas ", true, new Color(new Vector3(.25f, .25f, .25f)));
                            break;
                        case GamePlayMode.PirateLord:
                            PX.Draw(new Vector2(0, -.605f), " Pirate King ", true, new Color(new Vector3(.25f, .25f, .25f)));
                            break;
                        case GamePlayMode.TheMark:
                            PX.Draw(new Vector2(0, -.605f), " Mark of the Kracken ", true, new Color(new Vector3(.25f, .25f, .25f)));
                            break;
                    }
                }
                if (Bot_Selector == 1)PX2.Draw(new Vector2(.22f, -.395f), (LevelDuration[levelDurationIndex] / 60) + " min", true, new Color(new Vector3(.65f, .32f, .15f)));
                else PX3.Draw(new Vector2(.22f, -.395f), (LevelDuration[levelDurationIndex] / 60) + " min", true, new Color(new Vector3(.25f, .25f, .25f)));

                if (Bot_Selector == 2)
                {
                    switch (AllowZoom)
                    {
                        case ZoomValues.NoZoom:
                            PX2.Draw(new Vector2(.22f, -.28f), " No Zoom ", true, new Color(new Vector3(.55f, .25f, .15f)));
                            break;
                        case ZoomValues.ZoomAll:
                            PX2.Draw(new Vector2(.22f, -.28f), " Zoom All ", true, new Color(new Vector3(.55f, .25f, .15f)));
                            break;
                        case ZoomValues.ZoomPlayers:
                            PX2.Draw(new Vector2(.22f, -.28f), " Player Zoom", true, new Color(new Vector3(.55f, .25f, .15f)));
                            break;
                    }
                }
                else
                {
                    switch (AllowZoom)
                    {
                        case ZoomValues.NoZoom:
                            PX3.Draw(new Vector2(.22f, -.28f), " No Zoom ", true, new Color(new Vector3(.25f, .25f, .25f)));
                            break;
                        case ZoomValues.ZoomAll:
                            PX3.Draw(new Vector2(.22f, -.28f), " Zoom All ", true, new Color(new Vector3(.25f, .25f, .25f)));
                            break;
                        case ZoomValues.ZoomPlayers:
                            PX3.Draw(new Vector2(.22f, -.28f), " Player Zoom", true, new Color(new Vector3(.25f, .25f, .25f)));
                            break;
                    }
                }

                if (Bot_Selector == 3)
                {
                    if (botcount == 1) PX2.Draw(new Vector2(-.2f, -.12f), "- " + botcount + " Pirate Bot +", true, new Color(new Vector3(.55f, .25f, .15f)));
                    else PX2.Draw(new Vector2(-.2f, -.12f), "- " + botcount + " Pirate Bots +", true, new Color(new Vector3(.55f, .25f, .15f)));
                }
                else
                {
                    if (botcount == 1) PX2.Draw(new Vector2(-.2f, -.12f), "- " + botcount + " Pirate Bot +", true, new Color(new Vector3(.25f, .25f, .25f)));
                    else PX2.Draw(new Vector2(-.2f, -.12f), "- " + botcount + " Pirate Bots +", true, new Color(new Vector3(.25f, .25f, .25f)));
                }
                PX2.Draw(new Vector2(.3f, -.12f), "Difficulty", true, new Color(new Vector3(.25f, .25f, .25f)));
                // Draws one name and one difficulty line per requested bot at y = i * 0.105 +
                // 0.07, so the third bot (i = 2) sits at y = 0.28. The i < Bots.Count guard keeps
                // the loop inside the roster.
                for (int i = 0; i < botcount; i++)
                {
                    if (i < Bots.Count)
                    {
                        string label = "";
                        int id = Bots[i].id;
                        // These labels must match the ids Setup uses to build each bot.
                        switch (id)
                        {
                            case 1:
                                label = "Captain Sally";
                                break;
                            case 2:
                                label = "Black Beard";
                                break;
                            case 3:
                                label = "Captain Claw";
                                break;
                            case 4:
                                label = "Flying Duchmann";
                                break;
                            case 5:
                                label = "Yellow Matey";
                                break;
                            case 6:
                                label = "Old Half Eye";
                                break;
                        }
                        

                        // i == Bot_Selector - 4 marks the bot whose row is selected.
                        if (i == Bot_Selector-4)
                        {
                            PX2.Draw(new Vector2(-.2f, (i) * .105f - .12f + .19f), label, true, new Color(new Vector3(.55f, .25f, .15f)));
                        }
                        else
                        {
                            PX3.Draw(new Vector2(-.2f, (i) * .105f - .12f + .19f), label, true, new Color(new Vector3(.25f, .25f, .25f)));
                        }

                        switch (Bots[i].ai)
                        {
                            case AIType.easy:
                                label = "Easy";
                                break;
                            case AIType.medium:
                                label = "Medium";
                                break;
                            case AIType.hard:
                                label = "Hard";
                                break;
                            default:
                                label = "";
                                break;
                        }

                        if (i == Bot_Selector - 4)
                        {
                            PX2.Draw(new Vector2(.3f, (i) * .105f - .12f + .19f), label, true, new Color(new Vector3(.55f, .25f, .15f)));
                        }
                        else
                        {
                            PX3.Draw(new Vector2(.3f, (i) * .105f - .12f + .19f), label, true, new Color(new Vector3(.25f, .25f, .25f)));
                        }
                    }
                }

            }
            if (KrudtState == PirateGameState.GameBots)
            {
                // Places the cutlass marker in pixels next to the selected row. On row 0 the
                // position depends on the width of the mode title, and bot rows step 37 pixels, so
                // row 5 sits at y = 390 + 37 = 427.
                int markerX = 0;
                int markerY = 0;
                switch (Bot_Selector)
                {
                    case 0:
                        switch (KrudtMode)
                        {
                            case GamePlayMode.OpenSea:
                                markerX = 450;
                                markerY = 145;
                                break;
                            case GamePlayMode.PirateLord:
                                markerX = 447;
                                markerY = 145;
                                break;
                            case GamePlayMode.TheMark:
                                markerX = 332;
                                markerY = 145;
                                break;
                        }
                        break;
                    case 1:
                        markerX = 600;
                        markerY = 220;
                        break;
                    case 2:
                        markerX = 600;
                        markerY = 265;
                        break;
                    case 3:
                        markerX = 322;
                        markerY = 325;
                        break;
                    default:
                        markerX = 685;
                        markerY = 390 + (Bot_Selector - 4) * 37;
                        break;
                }
                                                                                                                                                            

                spriteBatch.Begin();
                // The sprite is centred vertically on markerY.
                spriteBatch.Draw(CutlasMarker, new Vector2(markerX, markerY - CutlasMarker.Height / 2f), new Color((byte)255, (byte)255, (byte)255, (byte)250));
                GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                GraphicsDevice.BlendState = BlendState.Opaque;
                GraphicsDevice.RasterizerState = RasterizerState.CullNone;

                spriteBatch.End();
            }

            


            #region if in trial mode, give the options to buy
            // Before any game (Round below 2) the trial start screen shows the start model. After
            // a game it shows the showcase model, matching the bots-only game that Setup will
            // build.
            if (KrudtState == PirateGameState.TrialSetup)
            {
                    if (Round < 2)
                    {
                        GameObject.DrawLambert(StartTrial, StartTrialTransforms,
                            new Vector3(3.3f, 3.9f, -.05f), new Vector3(MathHelper.ToRadians(90), (float)(.7), 0.0f), 3.2f, 1f,
                            CameraPosition, CameraTarget, aspectRatio);
                    }
                    else
                    {
                        
                        GameObject.DrawLambert(ShowcaseTrial, ShowcaseTrialTransforms,
                            new Vector3(3.3f, 3.9f, -.05f), new Vector3(MathHelper.ToRadians(90), (float)(.7), 0.0f), 3.2f, 1f,
                            CameraPosition, CameraTarget, aspectRatio);
                    }

                if (NotOkToBuy > 0)
                {
                    PX3.Draw(new Vector2(0, .4f), "Player not allowed to purchase game", true, Color.White);
                }
            }
            #endregion

            #region Draw GUI
            // GUI pass with non-premultiplied alpha, so the byte in fade blends the title image
            // directly: 255 covers the screen and 0 hides it.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            spriteBatch.Draw(GuiInterface, new Vector2(0, 0), Color.White);
            if (DisplayGame != MasteGameState.go)
            {
                spriteBatch.Draw(TitleScreen, new Vector2(0, 0), new Color((byte)255, (byte)255, (byte)255, fade));
            }
            spriteBatch.End();
            #endregion

            // The clock is shown whenever the engine's level time is positive, on menus as well.
            if (engine.LevelTime > 0)
            {
                PX.Draw(new Vector2(.77f, -.7f), Ur.GetTimeClock(engine.LevelTime), true, Color.Gold);
            }

            // The pause message matches the Start and Back handling in Update.
            if (KrudtState == PirateGameState.Playing && PauseGame)
            {
                PX2.Draw(new Vector2(0, -.1f), "Game paused - press start to resume play", true, Color.Gold);
                PX2.Draw(new Vector2(0, .1f), "  press back to end this round  ", true, Color.Gold);
            }
           
            // SpriteBatch changes the depth, blend and rasterizer states, so they are restored
            // here for the next frame's 3D drawing.
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            GraphicsDevice.BlendState = BlendState.Opaque;
            GraphicsDevice.RasterizerState = RasterizerState.CullNone;

            // base.Draw draws the added components after the game's own drawing.
            base.Draw(gameTime);
        }
    }
}
