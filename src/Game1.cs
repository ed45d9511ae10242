/*
 * Sets up the window, graphics device, bloom post-processing and every asset the game uses before
 * play begins. The constructor fixes a full-screen back buffer from screenWidth and screenHeight
 * and requests multisampling. Initialize records the viewport, the starting world matrices and the
 * bloom component, then calls base.Initialize, which in XNA initializes the registered components
 * and calls LoadContent. LoadContent fills the texture, model, video, song and sound fields
 * declared here and builds a render target that matches the back buffer. Those fields, together
 * with the per-type entity lists, are state shared across the whole partial class.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace DragonForce
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Created in the constructor, before the device exists, so that the back-buffer and
        /// multisampling preferences set there are applied when the device is made.
        /// </summary>
        GraphicsDeviceManager graphics;

        bool operationPending = false;

        StorageDevice device;

        string containerName = "DragonForce";
        string filename = "savegame.sav";

        SpriteBatch spriteBatch;

        int trialLevel = 1;
        /// <summary>
        /// Set once in Initialize from trialLevel, so the starting value of 1 is still available
        /// after trialLevel changes.
        /// </summary>
        int trialReset;
        PlayerIndex controllingPlayer;
        Level level = new Level();
        VideoPlayer videoPlayer = new VideoPlayer();

        int introTimer = 0;
        int introThreshold = 730;

        int dragonTimer = 0;
        int dragonThreshold = 240;

        int postPauseTimer = 0;
        int postPauseThreshold = 100;

        Gameplay gameplay = new Gameplay();

        BoundingFrustum viewFrustrum;
        BloomComponent bloom;
        Player player = new Player();
        Camera camera = new Camera();
        Random randomizer = new Random();

        /// <summary>
        /// Flips only the Y axis when multiplied in, so a point (2, 3, 4) becomes (2, -3, 4) while
        /// X and Z are unchanged.
        /// </summary>
        Matrix invertY = Matrix.CreateScale(1, -1, 1);

        /// <summary>
        /// Viewport is a struct, so this holds a copy taken in Initialize and does not follow later
        /// changes to the device's viewport.
        /// </summary>
        Viewport viewport;

        BasicEffect basicEffect;

        Effect radialBlur;
        /// <summary>
        /// Starts at zero; how much blur the radialBlur effect applies depends on what is later
        /// written here.
        /// </summary>
        float radialBlurAmount = 0;

        /// <summary>
        /// Built in LoadContent with the back buffer's size and formats, so a scene drawn into it
        /// can stand in for the back buffer.
        /// </summary>
        RenderTarget2D renderTarget;

        Texture2D SceneTexture;

        Model SkyBox;
        Model SkyBoxN;
        /// <summary>
        /// Sized in LoadContent to SkyBox's bone count, giving one transform slot per bone of that
        /// model.
        /// </summary>
        Matrix[] SkyBoxMatrix;
        GamePadState lastPadState;

        string cameraModeString;

        Matrix playerWorld;
        Matrix coneWorld;

        Texture2D TEXcurtain;
        Video VIDintroVideo;
        Video VIDtitleLogo;
        Video VIDdragonVideo;
        Texture2D TEXtitleScreen;
        Texture2D TEXtitleLogo;

        Song SONGintroSong;

        SpriteFont TEXTdragonForce;

        SoundEffect FXmenuMove;
        SoundEffect FXmenuSelect;

        Song SONGomen;

        SoundEffect FXregen;
        SoundEffect FXswitch;

        SoundEffect TALKspell1;
        SoundEffect TALKspell2;
        SoundEffect TALKspell3;
        SoundEffect FXscream;
        SoundEffect FXscream2;
        SoundEffect TALKbehindYou;
        SoundEffect TALKcoverMe;
        SoundEffect TALKdie;
        SoundEffect TALKlookout;
        SoundEffect TALKreloading;
        SoundEffect TALKtargetDestroyed;
        SoundEffect TALKtargetEngaged;
        SoundEffect TALKwatchFlanks;
        SoundEffect TALKwatchout;
        SoundEffect FXroar1;
        SoundEffect FXroar2;
        /// <summary>
        /// A single reusable playback instance created from FXroar1, separate from the
        /// fire-and-forget SoundEffect fields.
        /// </summary>
        SoundEffectInstance FXroar;
        SoundEffect FXtimerBeep;

        SoundEffect FXtitleEffect;


        SoundEffect SPEECHreinforcements;
        SoundEffect SPEECHvictory;
        SoundEffect SPEECHdefeat;
        /// <summary>
        /// LoadContent fills indices 1 to 12 so that a level number can index this array directly;
        /// index 0 is never loaded.
        /// </summary>
        SoundEffect[] SPEECHlevel = new SoundEffect[13];
        SoundEffectInstance SPEECHlevelInstance;

        /// <summary>
        /// Only index 1 is loaded in LoadContent, so it is the only entry that is not null.
        /// </summary>
        SoundEffect[] FXwingFlap = new SoundEffect[7];

        SoundEffectInstance FXfireInstance;
        SoundEffect FXheal;
        SoundEffect FXarrowWhiz;
        SoundEffect FXarrowHit;
        SoundEffect FXfire;
        SoundEffect FXfireBall;
        SoundEffect FXexplosion;
        SoundEffect FXcollapse;

        /// <summary>
        /// Like FXwingFlap, only index 1 receives a sound in LoadContent; the other slots stay
        /// null.
        /// </summary>
        SoundEffect[] FXarcherDie = new SoundEffect[6];

        Model terrain;
        /// <summary>
        /// LoadContent loads frames 0 to 29 into the first 30 slots; slots 30 and 31 stay null.
        /// </summary>
        Model[] MODplayerFly = new Model[32];
        Model MODplayerDie;
        Model MODtower;
        Model MODwallH;
        Model MODwallV;
        Model MODmageTower;
        Model MODmountain;
        Model MODscenery;
        Model MODarcherAim;
        Model MODarcherDie;
        Model MODmageDie;
        /// <summary>
        /// LoadContent fills indices 0 to 8; index 9 stays null.
        /// </summary>
        Model[] MODmageSpell = new Model[10];
        Model MODarrow;

        Texture2D TEXcontrols;
        Texture2D TEXtrial;
        Texture2D TEXmap;
        Texture2D TEXradar;
        Texture2D TEXpin;
        Texture2D TEXvictory;
        Texture2D TEXdefeat;
        Texture2D TEXaButton;
        Texture2D TEXbButton;
        Texture2D TEXarrowTrail;
        Texture2D TEXfire;
        Texture2D TEXfireBall;
        Texture2D TEXdust;
        Texture2D TEXspark;
        Texture2D TEXsmoke;
        Texture2D TEXspawn;
        Texture2D TEXfade;
        Texture2D TEXhealthBar;
        Texture2D TEXbloodHUD;
        Texture2D TEXtarget;
        Texture2D TEXglow;

        /// <summary>
        /// Each entity type has a live list and a companion delete list; all of them start empty
        /// and are created together with the object.
        /// </summary>
        List<Tower> myTowerList = new List<Tower>();
        List<Tower> myTowerDeleteList = new List<Tower>();

        List<Archer> myArcherList = new List<Archer>();
        List<Archer> myArcherDeleteList = new List<Archer>();

        List<Mage> myMageList = new List<Mage>();
        List<Mage> myMageDeleteList = new List<Mage>();

        List<EnemyBullet> myEnemyBulletList = new List<EnemyBullet>();
        List<EnemyBullet> myEnemyBulletDeleteList = new List<EnemyBullet>();

        List<AfterEffect> myAfterEffectList = new List<AfterEffect>();
        List<AfterEffect> myAfterEffectDeleteList = new List<AfterEffect>();

        List<PlayerBullet> myPlayerBulletList = new List<PlayerBullet>();
        List<PlayerBullet> myPlayerBulletDeleteList = new List<PlayerBullet>();

        List<PointSprite> myPointSpriteList = new List<PointSprite>();
        List<PointSprite> myPointSpriteDeleteList = new List<PointSprite>();

        List<ScreenFX> myScreenFXList = new List<ScreenFX>();
        List<ScreenFX> myScreenFXDeleteList = new List<ScreenFX>();

        /// <summary>
        /// Read both by the constructor for the back-buffer size and by LoadContent for the font
        /// choice, so changing it affects both.
        /// </summary>
        int screenWidth = 1280;
        int screenHeight = 720;

        Tower tower;
        Archer archer;
        Mage mage;
        EnemyBullet enemyBullet;
        AfterEffect afterEffect;
        PlayerBullet playerBullet;
        PointSprite pointSprite;
        ScreenFX screenFX;

        /// <summary>
        /// Runs before any device exists, so it can only record preferences and register
        /// components; the device and content come later in Initialize and LoadContent.
        /// </summary>
        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);

            graphics.PreferMultiSampling = true;
            // MonoGame turns the preference into a request for 32 samples, which a device
            // without them refuses; ask for the 4 that Initialize sets below.
            graphics.PreparingDeviceSettings += (sender, e) => e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount = 4;
            graphics.PreferredBackBufferWidth = screenWidth;
            graphics.PreferredBackBufferHeight = screenHeight;
            // Combined with the 1280x720 preference, the game asks for that mode at full screen
            // rather than in a window.
            graphics.IsFullScreen = true;
            Content.RootDirectory = "Content";
            // Registering the gamer services component here, before Initialize, lets it be
            // initialized together with the other components.
            Components.Add(new GamerServicesComponent(this));
        }

        protected override void Initialize()
        {
            // Repeats the sample count chosen in the constructor's PreparingDeviceSettings handler
            // on the device's current parameters.
            graphics.GraphicsDevice.PresentationParameters.MultiSampleCount = 4;

            // Captured after the device exists, so it reflects the back buffer that was actually
            // created.
            viewport = GraphicsDevice.Viewport;

            // The player starts 30 units along X and 30 along Y from the origin, with Z at 0; the
            // cone starts with no transform at all.
            playerWorld = Matrix.CreateTranslation(new Vector3(30, 30, 0));
            coneWorld = Matrix.Identity;

            // The bloom component must be added to Components before base.Initialize runs;
            // otherwise its own initialization and content loading would not happen.
            bloom = new BloomComponent(this);
            Components.Add(bloom);
            // Selects the fourth entry of the preset table; ShowBuffer set to FinalResult shows
            // the composited image rather than an intermediate pass.
            bloom.Settings = BloomSettings.PresetSettings[3];
            bloom.Visible = true;
            bloom.ShowBuffer = BloomComponent.IntermediateBuffer.FinalResult;

            trialReset = trialLevel;

            // Called last because it initializes every registered component, bloom included, and
            // then invokes LoadContent, which needs the device settings made above.
            base.Initialize();
        }

        /// <summary>
        /// Loads every asset through the content manager, whose paths are relative to the Content
        /// root set in the constructor. A failed Load throws, which leaves the game without its
        /// content.
        /// </summary>
        protected override void LoadContent()
        {
            terrain = Content.Load<Model>(@"terrain");

            // The font is chosen only for the two widths tested here. With any other screenWidth
            // the font stays null and text drawing fails, so a new resolution needs its own
            // branch. The 1280 branch loads the SD font, the 1920 branch the HD one.
            if (screenWidth== 1280)
                TEXTdragonForce = Content.Load<SpriteFont>(@"Text\DragonForceSD");

            if (screenWidth == 1920)
                TEXTdragonForce = Content.Load<SpriteFont>(@"Text\DragonForceHD");

            TEXcontrols = Content.Load<Texture2D>(@"Textures\Controls");
            TEXtrial = Content.Load<Texture2D>(@"Textures\Trial");
            TEXmap = Content.Load<Texture2D>(@"Textures\Map");
            TEXcurtain = Content.Load<Texture2D>(@"Textures\Curtain");

            SONGintroSong = Content.Load<Song>(@"FrontEnd\ThemeSong");
            TEXtitleLogo = Content.Load<Texture2D>(@"FrontEnd\TitleLogo");
            TEXtitleScreen = Content.Load<Texture2D>(@"FrontEnd\TitleScreen");

            VIDintroVideo = Content.Load<Video>(@"FrontEnd\IntroVideo");
            VIDtitleLogo = Content.Load<Video>(@"FrontEnd\TitleVideo");
            VIDdragonVideo = Content.Load<Video>(@"FrontEnd\DragonVideo");

            FXmenuMove = Content.Load<SoundEffect>(@"FrontEnd\MenuMove");
            FXmenuSelect = Content.Load<SoundEffect>(@"FrontEnd\MenuSelect");

            // Until its Matrix is replaced with a view-projection matrix, this describes the
            // frustum of the identity matrix rather than the camera's view.
            viewFrustrum = new BoundingFrustum(Matrix.Identity);

            radialBlur = Content.Load<Effect>(@"AdvancedRadialBlur");

            PresentationParameters pp = graphics.GraphicsDevice.PresentationParameters;

            // No mipmaps; width, height, color format and depth format are copied from the back
            // buffer so the render target and the screen stay the same size and layout.
            renderTarget = new RenderTarget2D(graphics.GraphicsDevice,
                                              pp.BackBufferWidth,
                                              pp.BackBufferHeight,
                                              false,
                                              pp.BackBufferFormat,
                                              pp.DepthStencilFormat);

            SkyBox = Content.Load<Model>(@"Scenario\Skybox");
            SkyBoxN = Content.Load<Model>(@"Scenario\SkyboxX");
            // Sized from SkyBox alone; SkyBoxN is loaded beside it but does not set the array's
            // length.
            SkyBoxMatrix = new Matrix[SkyBox.Bones.Count];

            // Create our sprite batch.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Enabling both texture and vertex color means geometry drawn with this effect has to
            // supply texture coordinates and a color for each vertex.
            basicEffect = new BasicEffect(GraphicsDevice);
            basicEffect.TextureEnabled = true;
            basicEffect.VertexColorEnabled = true;

            TALKspell1 = Content.Load<SoundEffect>(@"Speech\Spell1");
            TALKspell2 = Content.Load<SoundEffect>(@"Speech\Spell2");
            TALKspell3 = Content.Load<SoundEffect>(@"Speech\Spell3");
            FXscream = Content.Load<SoundEffect>(@"Speech\Scream1");
            FXscream2 = Content.Load<SoundEffect>(@"Speech\Scream2");
            TALKbehindYou = Content.Load<SoundEffect>(@"Speech\BehindYou");
            TALKcoverMe = Content.Load<SoundEffect>(@"Speech\CoverMe");
            TALKdie = Content.Load<SoundEffect>(@"Speech\Die");
            TALKlookout = Content.Load<SoundEffect>(@"Speech\Lookout");
            TALKreloading = Content.Load<SoundEffect>(@"Speech\Reloading");
            TALKtargetDestroyed = Content.Load<SoundEffect>(@"Speech\TargetDestroyed");
            TALKtargetEngaged = Content.Load<SoundEffect>(@"Speech\TargetEngaged");
            TALKwatchFlanks = Content.Load<SoundEffect>(@"Speech\WatchFlanks");
            TALKwatchout = Content.Load<SoundEffect>(@"Speech\Watchout");

            FXswitch = Content.Load<SoundEffect>(@"Sound\Switch");

            SONGomen = Content.Load<Song>(@"Music\Omen");

            SPEECHreinforcements = Content.Load<SoundEffect>(@"Speech\Reinforcements");
            SPEECHvictory = Content.Load<SoundEffect>(@"Speech\Victory");
            SPEECHdefeat = Content.Load<SoundEffect>(@"Speech\Defeat");

            SPEECHlevel[1] = Content.Load<SoundEffect>(@"Speech\Level 1");
            SPEECHlevel[2] = Content.Load<SoundEffect>(@"Speech\Level 2");
            SPEECHlevel[3] = Content.Load<SoundEffect>(@"Speech\Level 3");
            SPEECHlevel[4] = Content.Load<SoundEffect>(@"Speech\Level 4");
            SPEECHlevel[5] = Content.Load<SoundEffect>(@"Speech\Level 5");
            SPEECHlevel[6] = Content.Load<SoundEffect>(@"Speech\Level 6");
            SPEECHlevel[7] = Content.Load<SoundEffect>(@"Speech\Level 7");
            SPEECHlevel[8] = Content.Load<SoundEffect>(@"Speech\Level 8");
            SPEECHlevel[9] = Content.Load<SoundEffect>(@"Speech\Level 9");
            SPEECHlevel[10] = Content.Load<SoundEffect>(@"Speech\Level 10");
            SPEECHlevel[11] = Content.Load<SoundEffect>(@"Speech\Level 11");
            SPEECHlevel[12] = Content.Load<SoundEffect>(@"Speech\Level 12");

            FXwingFlap[1] = Content.Load<SoundEffect>(@"Sound\WingFlap1");

            FXroar1 = Content.Load<SoundEffect>(@"Sound\Roar1");
            FXroar2 = Content.Load<SoundEffect>(@"Sound\Roar2");
            // IsLooped is false, so each Play of this instance sounds the roar once; the instance
            // is built from FXroar1, while FXroar2 stays a plain SoundEffect.
            FXroar = FXroar1.CreateInstance();
            FXroar.IsLooped = false;

            FXregen = Content.Load<SoundEffect>(@"Sound\Regen");
            FXtimerBeep = Content.Load<SoundEffect>(@"Sound\Countdown");
            FXheal = Content.Load<SoundEffect>(@"Sound\Heal");
            FXarrowWhiz = Content.Load<SoundEffect>(@"Sound\ArrowWhiz");
            FXarrowHit = Content.Load<SoundEffect>(@"Sound\ArrowHit");

            FXfire = Content.Load<SoundEffect>(@"Sound\Fire");
            // Looped, so once played this instance keeps sounding until it is stopped or paused.
            FXfireInstance = FXfire.CreateInstance();
            FXfireInstance.IsLooped = true;

            FXfireBall = Content.Load<SoundEffect>(@"Sound\Fireball");
            FXexplosion = Content.Load<SoundEffect>(@"Sound\Explosion");
            FXcollapse = Content.Load<SoundEffect>(@"Sound\Collapse");

            FXarcherDie[1] = Content.Load<SoundEffect>(@"Sound\ArcherDie1");

            FXtitleEffect = Content.Load<SoundEffect>(@"Sound\TitleEffect");

            // Builds the asset names DragonFly_0_0 through DragonFly_0_29 by appending the loop
            // index, so the frame files have to follow that numbering.
            for (int i = 0; i < 30; i++)
            {
                MODplayerFly[i] =  Content.Load<Model>(@"Models\Player\DragonFly_0_" + i);
            }

            MODplayerDie = Content.Load<Model>(@"Models\Player\DragonDrop");
            MODtower = Content.Load<Model>(@"Models\Scenario\Tower");
            MODwallH = Content.Load<Model>(@"Models\Scenario\TowerWallH");
            MODwallV = Content.Load<Model>(@"Models\Scenario\TowerWallV");
            MODmageTower = Content.Load<Model>(@"Models\Scenario\MageTower");
            MODarcherAim = Content.Load<Model>(@"Models\Enemies\Archer\ArcherAim");
            MODarcherDie = Content.Load<Model>(@"Models\Enemies\Archer\ArcherDie");
            MODmageDie = Content.Load<Model>(@"Models\Enemies\Mage\MageDie");

            // Loads MageSpell_0 through MageSpell_8 in the same way, with the index appended to
            // the name.
            for (int i = 0; i < 9; i++)
            {
                MODmageSpell[i] = Content.Load<Model>(@"Models\Enemies\Mage\MageSpell_" + i);
            }

            MODarrow = Content.Load<Model>(@"Models\Enemies\Archer\Arrow");

            TEXpin = Content.Load<Texture2D>(@"Textures\Pin");
            TEXradar = Content.Load<Texture2D>(@"Textures\HUD\Radar");
            TEXvictory = Content.Load<Texture2D>(@"Textures\HUD\Complete");
            TEXdefeat = Content.Load<Texture2D>(@"Textures\HUD\Failed");
            TEXaButton = Content.Load<Texture2D>(@"Textures\Abutton");
            TEXbButton = Content.Load<Texture2D>(@"Textures\Bbutton");
            TEXbloodHUD = Content.Load<Texture2D>(@"Textures\HUD\BloodSplat");

            TEXarrowTrail = Content.Load<Texture2D>(@"Models\Enemies\Archer\ArrowTrail");
            TEXfire = Content.Load<Texture2D>(@"Textures\Sprites\Explosion");
            TEXfireBall = Content.Load<Texture2D>(@"Textures\Sprites\Fireball");
            TEXdust = Content.Load<Texture2D>(@"Textures\Sprites\Dust");
            TEXspark = Content.Load<Texture2D>(@"Textures\Sprites\Spark");
            TEXsmoke = Content.Load<Texture2D>(@"Textures\Sprites\Smoke");
            TEXglow = Content.Load<Texture2D>(@"Textures\Sprites\Glow");
            TEXspawn = Content.Load<Texture2D>(@"Textures\Sprites\Spawn");
            TEXfade = Content.Load<Texture2D>(@"Textures\Fade");
            TEXhealthBar = Content.Load<Texture2D>(@"Textures\HUD\HealthBar");
            TEXtarget = Content.Load<Texture2D>(@"Textures\HUD\Target");

            // Full volume, and IsRepeating makes any song started through MediaPlayer restart from
            // the beginning when it ends.
            MediaPlayer.Volume = 1.0f;
            MediaPlayer.IsRepeating = true;
        }
    }
}
