/*
 * Advances the game by one frame through a state machine keyed on the string gameplay.gameState.
 * It runs from the logo and dragon videos into the front-end menus, then through the Controls,
 * Upgrade and Mission screens into Gameplay, with WinGame and TrialScreen as end screens and a
 * pause overlay driven by player.gamePaused. The state blocks are plain sequential ifs, so a block
 * that switches gameState lets the matching block further down run in the same frame. Input blocks
 * read the controlling pad into currentState, count a button as pressed only when lastPadState
 * shows it up, and copy currentState into lastPadState at the block's end. Fields on player and
 * gameplay carry menu positions, timers, upgrades and the round result between blocks.
 */
using System;
using System.Linq;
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
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region UPDATE MODE
        /// <summary>
        /// Called by the framework once per frame; gameTime is used only to pass on to base.Update,
        /// so every timer in this method counts frames rather than elapsed time.
        /// </summary>
        protected override void Update(GameTime gameTime)
    {
        // The curtain alpha fades by 2 per frame, so from 255 it runs through the odd values 253,
        // 251 and on down to 3. The next step gives 1, which the following line forces to 0 so
        // that a further subtraction cannot wrap the byte back to 255; a full fade from 255 takes
        // 127 frames.
        if (player.curtainColor.A > 0) { player.curtainColor.A -= 2; }
        if (player.curtainColor.A <= 2) { player.curtainColor.A = 0; }

        #region INTRO UPDATE
        // The logo video is requested every frame while in Intro; introTimer counts frames, and
        // once it passes introThreshold it is zeroed and the state becomes Dragon, which the next
        // block handles in this same frame.
        if (gameplay.gameState == "Intro")
        {
            videoPlayer.Play(VIDtitleLogo);

            introTimer += 1;

            if (introTimer > introThreshold)
            {
                introTimer = 0;
                gameplay.gameState = "Dragon";
            }
        }
        #endregion

        #region DRAGON UPDATE
        if (gameplay.gameState == "Dragon")
        {
            // Played until the pause below, which then holds.
            if (postPauseTimer == 0)
                videoPlayer.Play(VIDdragonVideo);
            // dragonTimer counts frames of the dragon video; once it passes dragonThreshold, the
            // postPauseTimer phase starts and dragonTimer stays above the threshold until both are
            // zeroed below.
            dragonTimer += 1;

            if (dragonTimer > dragonThreshold)
            {
                // The increment comes after this test, so on the first frame past the threshold
                // postPauseTimer goes from 0 to 1 with no effect, and on the next frame the value
                // 1 pauses the video and plays the fireball and wing sounds. From then on the
                // nonzero timer also keeps the Play call above from running.
                if (postPauseTimer > 0 && postPauseTimer < 2)
                {
                    videoPlayer.Pause();
                    FXfireBall.Play();
                    FXwingFlap[1].Play();
                };

                postPauseTimer += 1;

                // When the hold ends, both timers are zeroed and the state moves to Frontend,
                // whose block runs later in this frame; the intro song starts here only when music
                // is enabled.
                if (postPauseTimer > postPauseThreshold) 
                {
                    postPauseTimer = 0;
                    dragonTimer = 0;
                    gameplay.gameState = "Frontend";

                    if (player.musicOn == true)
                        MediaPlayer.Play(SONGintroSong);
                };
            };
        }
        #endregion

        #region CONTROLS UPDATE
        // currentState is declared once for the whole method, and each state block below assigns
        // it from the controlling pad before reading it, so each block's closing copy into
        // lastPadState stores that block's own reading.
        GamePadState currentState;
        if (gameplay.gameState == "Controls")
        {
            currentState = GamePad.GetState(controllingPlayer);
            // Vibration is set to zero on every frame this screen is updated, which stops any
            // rumble left over from gameplay.
            GamePad.SetVibration(controllingPlayer, 0, 0);

            // gameStarted is false when the front end's New Game item has switched here, so A or
            // Start begins a run; otherwise this screen is the controls view opened from gameplay,
            // and A or B resumes.
            if (gameplay.gameStarted == false)
            {
                #region Start Options
                // An A press starts a new run. The curtain goes fully opaque so that it fades out
                // over the following frames, and the map marker and its first target are placed.
                // Progress is saved outside trial mode, while a trial run restarts at trialReset.
                // The upgrade panel is reset, and the state becomes Upgrade.
                if (currentState.IsButtonDown(Buttons.A) && lastPadState.IsButtonUp(Buttons.A))
                {
                    gameplay.gameStarted = true;
                    FXmenuSelect.Play();
                    player.curtainColor.A = 255;
                    nextMenu();
                    gameplay.mapLevelPosition = new Vector2(.5f, .5f);
                    gameplay.mapTargetPosition = new Vector2(.3869f, .3409f);

                        if (Guide.IsTrialMode == false)
                            InitiateSave();
                        // In trial mode the level comes from trialReset; the win handling in
                        // Gameplay later lets a trial run go one level past trialLevel before it
                        // sends the player to TrialScreen.
                        if (Guide.IsTrialMode == true)
                        {
                            trialLevel = trialReset;
                            gameplay.level = trialLevel;
                        }

                    // These resets make Upgrade start unconfirmed, with its panel at -0.2 from
                    // where it slides to 0.45. They also clear winCondition, so the Gameplay clock
                    // and the win checks start fresh.
                    player.upgradeConfirmed = false;
                    player.upgradePosition = -0.2f;
                    player.winCondition = 0;

                    // Mission Briefs and stuff :)
                    gameplay.gameState = "Upgrade";
                    FXtitleEffect.Play();

                };
                // Start begins a run exactly as A does above.
                if (currentState.IsButtonDown(Buttons.Start) && lastPadState.IsButtonUp(Buttons.Start))
                {
                    gameplay.gameStarted = true;
                    FXmenuSelect.Play();
                    player.curtainColor.A = 255;
                    nextMenu();
                    gameplay.mapLevelPosition = new Vector2(.5f, .5f);
                    gameplay.mapTargetPosition = new Vector2(.3869f, .3409f);

                        if (Guide.IsTrialMode == false)
                            InitiateSave();
                        if (Guide.IsTrialMode == true)
                        {
                            trialLevel = trialReset;
                            gameplay.level = trialLevel;
                        }
                    
                    player.upgradeConfirmed = false;
                    player.upgradePosition = -0.2f;
                    player.winCondition = 0;

                    // Mission Briefs and stuff :)
                    gameplay.gameState = "Upgrade";
                    FXtitleEffect.Play();

                };
                #endregion

                // This copy matters because Upgrade, which this block may just have selected, runs
                // later in the same frame and tests A against lastPadState; with the copy, the
                // same press reads as held and cannot also confirm the upgrade.
                lastPadState = currentState;
            }

            #region Start Gameplay Options

            else
            if (gameplay.gameStarted == true)
            {
                // With a run in progress, A or B returns to Gameplay, clears the pause flag and
                // restores bloom preset 5, the preset that Gameplay's Back button replaced with
                // preset 3 when it opened this screen.
                if (currentState.IsButtonDown(Buttons.A) && lastPadState.IsButtonUp(Buttons.A))
                {
                    FXmenuSelect.Play();
                    player.gamePaused = false;
                    gameplay.gameState = "Gameplay";
                    bloom.Settings = BloomSettings.PresetSettings[5];
                };

                if (currentState.IsButtonDown(Buttons.B) && lastPadState.IsButtonUp(Buttons.B))
                {
                    FXmenuSelect.Play();
                    player.gamePaused = false;
                    gameplay.gameState = "Gameplay";
                    bloom.Settings = BloomSettings.PresetSettings[5];
                };
            };
            #endregion
        }
        #endregion

        #region FRONTEND UPDATE
        if (gameplay.gameState == "Frontend")
        {
            currentState = GamePad.GetState(controllingPlayer);
            // Menu 0 waits for Start on any of the four pads, polled without edge detection, and
            // the pad that presses it becomes controllingPlayer. If two pads press in the same
            // frame, the later index in the loop is the one kept.
            if (player.menu == 0)
            {
                for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                {
                    if (GamePad.GetState(i).Buttons.Start == ButtonState.Pressed)
                    {
                        controllingPlayer = i;
                        player.menu = 1;
                        FXmenuSelect.Play();
                    }
                }
            }

            #region MENU CONFIRM

                // Back steps out of the current menu. Submenus 2 to 6 return to menu 1 with
                // menuItem one below their own number, so the entry that opened them is
                // highlighted again; for example, menu 3 returns with item 2. Menu 1 falls back to
                // the Start prompt of menu 0, and menu 7 resumes Gameplay. No branch sets menu to
                // a value tested after it, so one press moves back one level.
                if (currentState.IsButtonDown(Buttons.Back) && lastPadState.IsButtonUp(Buttons.Back))
                {
                    
                    //MenuCredits
                    #region MENU CREDITS CONFIRM
                    if (player.menu == 7)
                    {
                        FXmenuSelect.Play();
                        gameplay.gameState = "Gameplay";
                        nextMenu();
                    }

                    #endregion

                    //MenuIntro
                    #region MENU INTRO CONFIRMS

                    if (player.menu == 1)
                    {
                        FXmenuSelect.Play();

                        player.menuItem = 1;
                        player.menu = 0;
                        nextMenu();
                    }
                    #endregion

                    //MenuMAIN
                    #region MENU MAIN CONFIRMS
                    if (player.menu == 2)
                    {
                        FXmenuSelect.Play();
                        player.menuItem = 1;
                        player.menu = 1;
                        nextMenu();
                    }
                    if (player.menu == 3)
                    {
                        FXmenuSelect.Play();

                        player.menuItem = 2;
                        player.menu = 1;
                        nextMenu();
                    }
                    if (player.menu == 4)
                    {
                        FXmenuSelect.Play();
                        player.menuItem = 3;
                        player.menu = 1;
                        nextMenu();
                    }
                    if (player.menu == 5)
                    {
                        FXmenuSelect.Play();
                        player.menuItem = 4;
                        player.menu = 1;
                        nextMenu();
                    }
                    if (player.menu == 6)
                    {
                        FXmenuSelect.Play();
                        player.menuItem = 5;
                        player.menu = 1;
                        nextMenu();
                    }
                    #endregion
                };

                // B mirrors Back for menu 7 and submenus 2 to 6 but has no menu 1 case, so on the
                // main menu only Back returns to the Start prompt.
                if (currentState.IsButtonDown(Buttons.B) && lastPadState.IsButtonUp(Buttons.B))
                {
                    //MenuCredits
                    #region MENU CREDITS CONFIRM
                    if (player.menu == 7)
                    {
                        FXmenuSelect.Play();
                        gameplay.gameState = "Gameplay";
                        nextMenu();
                    }

                    #endregion

                    //MenuMAIN
                    #region MENU MAIN CONFIRMS
                    if (player.menu == 2)
                    {
                        FXmenuSelect.Play();
                        player.menuItem = 1;
                        player.menu = 1;
                        nextMenu();
                    }
                    if (player.menu == 3)
                    {
                        FXmenuSelect.Play();

                        player.menuItem = 2;
                        player.menu = 1;
                        nextMenu();
                    }
                    if (player.menu == 4)
                    {
                        FXmenuSelect.Play();
                        player.menuItem = 3;
                        player.menu = 1;
                        nextMenu();
                    }
                    if (player.menu == 5)
                    {
                        FXmenuSelect.Play();
                        player.menuItem = 4;
                        player.menu = 1;
                        nextMenu();
                    }
                    if (player.menu == 6)
                    {
                        FXmenuSelect.Play();
                        player.menuItem = 5;
                        player.menu = 1;
                        nextMenu();
                    }
                    #endregion
                };


                // D-pad up lowers menuItem by one and D-pad down raises it; the wrap rules below
                // bring out-of-range values back into each menu's range.
                if (currentState.IsButtonDown(Buttons.DPadUp) && lastPadState.IsButtonUp(Buttons.DPadUp))
                {
                    FXmenuMove.Play();
                    player.menuItem -= 1;
                };
                if (currentState.IsButtonDown(Buttons.DPadDown) && lastPadState.IsButtonUp(Buttons.DPadDown))
                {
                    FXmenuMove.Play();
                    player.menuItem += 1;
                };
                // The stick steps the menu only on the frame its Y value crosses +0.2 going up or
                // -0.2 going down: moving from 0.1 to 0.5 steps once, while holding at 0.5 does
                // nothing until the stick has dropped back under 0.2.
                if (currentState.ThumbSticks.Left.Y > 0.2 && lastPadState.ThumbSticks.Left.Y < 0.2)
                {
                    FXmenuMove.Play();
                    player.menuItem -= 1;
                };
                if (currentState.ThumbSticks.Left.Y < -0.2 && lastPadState.ThumbSticks.Left.Y > -0.2)
                {
                    FXmenuMove.Play();
                    player.menuItem += 1;
                };


                // The wrap rules give menu 1 five items, menus 2, 4, 5 and 6 two items, menu 3 two
                // items (one in trial mode) and menu 7 four items. Stepping down from item 5 of
                // menu 1 gives 6 and then 1, and stepping up from item 1 gives 0 and then 5. Menu
                // 0 has no rule.
                if (player.menu == 1){if (player.menuItem > 5) { player.menuItem = 1; } if (player.menuItem < 1) { player.menuItem = 5; }};
                
                if (player.menu == 2 || player.menu == 4 || player.menu == 5 || player.menu == 6)
                {
                    if (player.menuItem > 2 ) { player.menuItem = 1; }
                    if (player.menuItem < 1) { player.menuItem = 2; }
                };
                if (player.menu == 3)
                {
                    // In trial mode menu 3 is pinned to item 1, and in trial mode the A handler
                    // below treats that item as a return to menu 1.
                    if (Guide.IsTrialMode == true)
                    {
                        if (player.menuItem > 1) { player.menuItem = 1; }
                        if (player.menuItem < 1) { player.menuItem = 1; }
                    }
                    else
                    {
                        if (player.menuItem > 2) { player.menuItem = 1; }
                        if (player.menuItem < 1) { player.menuItem = 2; }
                    }
                };
                if (player.menu == 7) { if (player.menuItem > 4) { player.menuItem = 1; } if (player.menuItem < 1) { player.menuItem = 4; }};

#endregion

            #region frontend MENUS

            // A acts on the highlighted item. Menu 1 is tested with a plain if and the other menus
            // form an else-if chain after it, so entering a submenu from menu 1 cannot also
            // trigger that submenu's item on the same press.
            if (currentState.IsButtonDown(Buttons.A) && lastPadState.IsButtonUp(Buttons.A))
            {

            //MenuMAIN
                if (player.menu == 1)
                {
                    // Each item branch here leaves menuItem at a value lower than the item numbers
                    // tested after it, so one press runs one branch. Item 1 opens menu 2 without
                    // calling nextMenu and zeroes the menu, selection and title color alphas
                    // itself.
                    if (player.menuItem == 1)
                    {
                        FXmenuSelect.Play();
                        player.menu = 2;
                        player.menuItem = 1;

                        player.menuColor.A =0;
                        player.menuSelectColor.A = 0;
                        player.menuTitleColor.A = 0;
                    }
                    if (player.menuItem == 2)
                    {
                        FXmenuSelect.Play();
                        player.menu = 3;
                        player.menuItem = 1;
                        nextMenu();
                    }
                    // The resolution and music submenus open with the current setting highlighted:
                    // item 1 for a 1280-wide screen or music on, item 2 for a 1920-wide screen or
                    // music off.
                    if (player.menuItem == 3)
                    {
                        FXmenuSelect.Play();
                        player.menu = 4;
                        if (screenWidth == 1280) { player.menuItem = 1; }
                        if (screenWidth == 1920) { player.menuItem = 2; }
                        nextMenu();
                    }
                    if (player.menuItem == 4)
                    {
                        FXmenuSelect.Play();
                        player.menu = 5;
                        if (player.musicOn == true) { player.menuItem = 1; }
                        if (player.musicOn == false) { player.menuItem = 2; }
                        nextMenu();
                    }
                    if (player.menuItem == 5)
                    {
                        FXmenuSelect.Play();
                        player.menu = 6;
                        player.menuItem = 1;
                        nextMenu();
                    }
                }

             //MenuMAIN CONFIRMS
                else
                //MenuMUSIC
                if (player.menu == 5)
                {
                    // The music menu applies its choice without leaving the menu: item 1 turns
                    // music on and starts the intro song, and item 2 turns it off and stops
                    // playback if it is running.
                    if (player.menuItem == 1)
                    {
                        player.musicOn = true;
                        MediaPlayer.Play(SONGintroSong);
                    }
                    if (player.menuItem == 2)
                    {
                        player.musicOn = false;
                        if (MediaPlayer.State == MediaState.Playing)
                        {
                            MediaPlayer.Stop();
                        }
                    }
                }
                else
                //MenuOptions
                if (player.menu == 3)
                {
                    // Outside trial mode item 1 starts a load through InitiateLoad; in trial mode
                    // it behaves like item 2 and returns to menu 1.
                    if (player.menuItem == 1)
                    {
                        if (Guide.IsTrialMode == false)
                        {
                            InitiateLoad();
                        }
                        else
                        {
                            FXmenuSelect.Play();
                            player.menuItem = 1;
                            player.menu = 1;
                            nextMenu();
                        }
                    }
                    if (player.menuItem == 2)
                    {
                        FXmenuSelect.Play();
                        player.menuItem = 1;
                        player.menu = 1;
                        nextMenu();
                    }
                }
                else
                //"New Game" shit here--------------------
                if (player.menu == 2)
                {
                    // New Game starts at level 1 outside trial mode, while in trial mode the level
                    // is left for Controls to set from trialReset. gameStarted is cleared so that
                    // Controls takes its new-run branch. Controls ran earlier in this frame, so
                    // its handling begins next frame, by which time lastPadState holds this A
                    // press as already down.
                    if (player.menuItem == 1)
                    {
                        if(Guide.IsTrialMode == false)
                            gameplay.level = 1;

                        gameplay.gameStarted = false;
                        if (videoPlayer.State == MediaState.Playing)
                        {
                            videoPlayer.Stop();
                        }
                        gameplay.gameState = "Controls";
                        player.curtainColor.A = 255;
                        FXmenuSelect.Play();
                    }
                    // Item 2 backs out to menu 1 with item 1, the entry that opened this menu,
                    // highlighted.
                    if (player.menuItem == 2)
                    {
                        nextMenu();
                        FXmenuSelect.Play();
                        player.menuItem = 1;
                        player.menu = 1;
                    }
                }               
                else
                //MenuResolution
                if (player.menu == 4)
                {
                    // A resolution change rebuilds its objects around graphics.ApplyChanges. The
                    // bloom component and the video player are disposed first, and then the back
                    // buffer is resized. After that, a new bloom component is created, added to
                    // Components and given preset 3, the SD font is loaded, and a new video player
                    // starts the intro video. resolutionChangeInProgress stays true from before
                    // the disposals until the font has loaded.
                    if (player.menuItem == 1)
                    {
                        player.resolutionChangeInProgress = true;
                        bloom.Dispose();
                        videoPlayer.Dispose();

                        screenWidth = 1280;
                        screenHeight = 720;

                        graphics.PreferredBackBufferWidth = screenWidth;
                        graphics.PreferredBackBufferHeight = screenHeight;
                        graphics.ApplyChanges();

                        bloom = new BloomComponent(this);
                        Components.Add(bloom);
                        bloom.Settings = BloomSettings.PresetSettings[3];
                        bloom.Visible = true;
                        bloom.ShowBuffer = BloomComponent.IntermediateBuffer.FinalResult;

                        TEXTdragonForce = Content.Load<SpriteFont>(@"Text\DragonForceSD");
                        player.resolutionChangeInProgress = false;

                        videoPlayer = new VideoPlayer();
                        videoPlayer.Play(VIDintroVideo);

                        nextMenu();
                    }
                    // The 1920 by 1080 branch repeats the 1280 by 720 steps but loads the HD font.
                    if (player.menuItem == 2)
                    {

                        player.resolutionChangeInProgress = true;
                        bloom.Dispose();
                        videoPlayer.Dispose();

                        screenWidth = 1920;
                        screenHeight = 1080;

                        graphics.PreferredBackBufferWidth = screenWidth;
                        graphics.PreferredBackBufferHeight = screenHeight;
                        graphics.ApplyChanges();

                        bloom = new BloomComponent(this);
                        Components.Add(bloom);
                        bloom.Settings = BloomSettings.PresetSettings[3];
                        bloom.Visible = true;
                        bloom.ShowBuffer = BloomComponent.IntermediateBuffer.FinalResult;

                        TEXTdragonForce = Content.Load<SpriteFont>(@"Text\DragonForceHD");
                        player.resolutionChangeInProgress = false;

                        videoPlayer = new VideoPlayer();
                        videoPlayer.Play(VIDintroVideo);

                        nextMenu();
                    }
                }
                else
                //MenuExit
                if (player.menu == 6)
                {
                    // Item 1 ends the game through Game.Exit; item 2 returns to menu 1 with item
                    // 5, the entry that opened this menu, highlighted.
                    if (player.menuItem == 1)
                    {
                        FXmenuSelect.Play();
                        this.Exit();
                    }
                    if (player.menuItem == 2)
                    {
                        nextMenu();
                        FXmenuSelect.Play();
                        player.menuItem = 5;
                        player.menu = 1;
                    }
                }
                else
                //MenuGameLoad
                if (player.menu == 7)
                {
                    // Menu 7 maps items 1 to 4 to save, load, quit to the front end with the main
                    // menu reset, and resume gameplay.
                    if (player.menuItem == 1)
                    {
                        InitiateSave();
                    }
                    if (player.menuItem == 2)
                    {
                        InitiateLoad();
                    }
                    if (player.menuItem == 3)
                    {
                        FXmenuSelect.Play();
                        gameplay.gameState = "Frontend";
                        player.menu = 1;
                        player.menuItem = 1;
                        if (player.musicOn == true)
                            MediaPlayer.Play(SONGintroSong);
                    }
                    if (player.menuItem == 4)
                    {
                        FXmenuSelect.Play();
                        gameplay.gameState = "Gameplay";
                    }
                }
            };

            // Play is called on every front-end frame, including the frame on which a resolution
            // change has just created a new videoPlayer.
            videoPlayer.Play(VIDintroVideo);

            #endregion
            
            #region lastPadState
            // ALWAYS THE LAST THING, ALWAYS LAST, BITCH!
            lastPadState = currentState;
            #endregion
        }
        #endregion

        #region UPGRADE UPDATE
        if (gameplay.gameState == "Upgrade")
        {
            currentState = GamePad.GetState(controllingPlayer);

            // Until the upgrade is confirmed, upgradePosition climbs by 0.01 per frame from -0.2
            // and stops at the first value not below 0.45, after about 65 frames; A is accepted at
            // any point during that slide.
            if (player.upgradeConfirmed == false)
            {
                if (player.upgradePosition < .45f)
                    player.upgradePosition += 0.01f;
                        if (currentState.IsButtonDown(Buttons.A) && lastPadState.IsButtonUp(Buttons.A))
                        {
                            FXtitleEffect.Play();

                            player.upgradeConfirmed = true;

                            #region LEVEL UPGRADES
                        #region level 1
                            // The level selects the upgrade applied on confirmation. Level 1 sets
                            // the full baseline, and levels 2 to 12 adjust one or two fields
                            // relative to their current values, so the totals hold only if the
                            // earlier levels' changes are already in these fields. Fireball
                            // damage, for example, is 50 at level 1, 65 from level 5 and 80 from
                            // level 10, and the regen pause goes 350, then 300 at level 2, 250 at
                            // level 6 and 225 at level 9.
                            if (gameplay.level == 1)
                            {
                                gameplay.playerMaxHealth = 100;
                                gameplay.playerMaxEnergy = 100;
                                gameplay.playerEnergyRegenRate = 1;
                                gameplay.playerEnergyRegenTimer = 0;
                                gameplay.playerEnergyRegenThreshold = 3;
                                gameplay.playerEnergyRegenPauseTimer = 500;
                                gameplay.playerEnergyRegenPause = 350;
                                gameplay.playerFireballFireRate = 50;
                                gameplay.playerBulletSpeed = 1.2f;
                                gameplay.playerFireBallRange = 75;
                                gameplay.playerFireRange = 65;
                                gameplay.playerFireBallDamage = 50;
                                gameplay.playerFireDamage = 1;
                                gameplay.playerFireBallAvailable = true;
                                gameplay.playerFireAvailable = false;
                            };
                        #endregion

                        #region level 2
                            if (gameplay.level == 2)
                            {
                                gameplay.playerEnergyRegenPause -= 50;
                            };
                        #endregion

                        #region level 3
                            if (gameplay.level == 3)
                            {
                                gameplay.playerFireBallRange += 10;
                            };
                        #endregion

                        #region level 4
                            if (gameplay.level == 4)
                            {
                                gameplay.playerFireAvailable = true;
                            };
                        #endregion

                        #region level 5
                            if (gameplay.level == 5)
                            {
                                gameplay.playerFireBallDamage += 15;
                            };
                        #endregion

                        #region level 6
                            if (gameplay.level == 6)
                            {
                                gameplay.playerEnergyRegenPause -= 50;
                            };
                        #endregion

                        #region level 7
                            if (gameplay.level == 7)
                            {
                                gameplay.playerFireDamage += 1;
                            };
                        #endregion

                        #region level 8
                            if (gameplay.level == 8)
                            {
                                gameplay.playerFireballFireRate -= 10;
                            };
                        #endregion

                        #region level 9
                            if (gameplay.level == 9)
                            {
                                gameplay.playerEnergyRegenPause -= 25;
                                gameplay.playerEnergyRegenThreshold -= 1;
                            };
                        #endregion

                        #region level 10
                            if (gameplay.level == 10)
                            {
                                gameplay.playerFireBallDamage += 15;
                            };
                        #endregion

                        #region level 11
                            if (gameplay.level == 11)
                            {
                                gameplay.playerMaxEnergy += 25;
                                gameplay.playerMaxHealth += 25;
                            };
                        #endregion

                        #region level 12
                            if (gameplay.level == 12)
                            {
                                gameplay.playerFireDamage += 1;
                            };
                        #endregion
                        #endregion
                        };
                        
            };


            // After confirmation the panel keeps sliding by 0.01 per frame up to 1.2; on the
            // confirming frame both branches run, so the panel moves 0.02. On arrival the music
            // drops to 0.6, the state becomes Mission, and a new briefing speech instance replaces
            // and disposes the previous one. SPEECHlevel is indexed directly by gameplay.level, so
            // it needs an entry at each level number used, up to 12.
            if (player.upgradeConfirmed == true)
            {
                if (player.upgradePosition < 1.2f)
                    player.upgradePosition +=0.01f;

                //mission briefing music
                if (player.upgradePosition >=1.2f)
                {
                    MediaPlayer.Volume = 0.6f;
                    gameplay.gameState = "Mission";
                    if (SPEECHlevelInstance != null)
                        SPEECHlevelInstance.Dispose();
                    SPEECHlevelInstance = SPEECHlevel[gameplay.level].CreateInstance();
                    SPEECHlevelInstance.Play();
                }
                
            }
            #region lastPadState
            // ALWAYS THE LAST THING, ALWAYS LAST, BITCH!
            lastPadState = currentState;
            #endregion
        
        }
        #endregion

        #region MISSION UPDATE
        if (gameplay.gameState == "Mission")
        {
            currentState = GamePad.GetState(controllingPlayer);
            // Mission resets the upgrade panel on every frame, so the next visit to Upgrade starts
            // unconfirmed at -0.2.
            player.upgradePosition = -0.2f;
            player.upgradeConfirmed = false;

            // Each of levels 1 to 12 has a fixed target on the map; any other level value leaves
            // the previous target in place.
            if (gameplay.level == 1)
                gameplay.mapTargetPosition = new Vector2(.4138f, .3502f);
            if (gameplay.level == 2)
                gameplay.mapTargetPosition = new Vector2(.3439f, .4037f);
            if (gameplay.level == 3)
                gameplay.mapTargetPosition = new Vector2(.4258f, .1790f);
            if (gameplay.level == 4)
                gameplay.mapTargetPosition = new Vector2(.3340f, .0563f);
            if (gameplay.level == 5)
                gameplay.mapTargetPosition = new Vector2(.2217f, .0563f);
            if (gameplay.level == 6)
                gameplay.mapTargetPosition = new Vector2(.1913f, .0190f);
            if (gameplay.level == 7)
                gameplay.mapTargetPosition = new Vector2(.1146f, .0523f);
            if (gameplay.level == 8)
                gameplay.mapTargetPosition = new Vector2(.1300f, .1796f);
            if (gameplay.level == 9)
                gameplay.mapTargetPosition = new Vector2(.1300f, .2622f);
            if (gameplay.level == 10)
                gameplay.mapTargetPosition = new Vector2(.0716f, .2641f);
            if (gameplay.level == 11)
                gameplay.mapTargetPosition = new Vector2(.2614f, .6214f);
            if (gameplay.level == 12)
                gameplay.mapTargetPosition = new Vector2(.5180f, .0285f);

            // The marker moves 0.0005 per axis per frame toward its target without snapping, so
            // once it arrives it steps back and forth across the target. From the start at (0.5,
            // 0.5) to level 1's (0.4138, 0.3502), X takes about 172 frames and Y about 300.
            if(gameplay.mapLevelPosition.X < gameplay.mapTargetPosition.X) gameplay.mapLevelPosition.X += 0.0005f;
            if(gameplay.mapLevelPosition.X > gameplay.mapTargetPosition.X) gameplay.mapLevelPosition.X -= 0.0005f;
            if(gameplay.mapLevelPosition.Y < gameplay.mapTargetPosition.Y) gameplay.mapLevelPosition.Y += 0.0005f;
            if(gameplay.mapLevelPosition.Y > gameplay.mapTargetPosition.Y) gameplay.mapLevelPosition.Y -= 0.0005f;
            


            // A starts the level. The volume returns to 1 and the briefing is stopped, bloom
            // preset 5 is set and the Omen song plays if music is on, the curtain fade restarts,
            // and winCondition is cleared. Energy and health fill to the upgraded maximums, and
            // the dragon is placed at (30, 30, 0) with its motion zeroed before setupLevel and
            // populateTiles are called.
            if (currentState.IsButtonDown(Buttons.A) && lastPadState.IsButtonUp(Buttons.A))
            {
                    MediaPlayer.Volume = 1.0f;
                    // SPEECHlevelInstance is created in Upgrade before Mission is first entered,
                    // and the lost-round path back to Mission keeps that same instance.
                    SPEECHlevelInstance.Stop();
                    bloom.Settings = BloomSettings.PresetSettings[5];
                        if (player.musicOn == true)
                        {
                            MediaPlayer.Play(SONGomen);
                        };
                    gameplay.gameState = "Gameplay";
                    player.curtainColor.A = 255;
                    player.winCondition = 0;
                    player.energy = gameplay.playerMaxEnergy;
                    player.health = gameplay.playerMaxHealth;
                    player.isAlive = true;
                    player.isDead = false;
                    playerWorld = Matrix.CreateTranslation(new Vector3(30, 30, 0));
                    coneWorld = Matrix.Identity;
                    player.speed = 0;
                    player.strafeSpeed = 0;
                    player.turnSpeed = 0;

                setupLevel();
                populateTiles();
            };
            // B leaves the briefing for the main menu, restarting the intro video only if it has
            // stopped.
            if (currentState.IsButtonDown(Buttons.B) && lastPadState.IsButtonUp(Buttons.B))
            {
                    MediaPlayer.Volume = 1.0f;  
                    SPEECHlevelInstance.Stop();

                    if (videoPlayer.State == MediaState.Stopped)
                    {
                        videoPlayer.Play(VIDintroVideo);
                    }
                    FXmenuSelect.Play();
                    gameplay.gameState = "Frontend";
                    player.menu = 1;
                    player.menuItem = 1;
            }
            #region lastPadState
            // ALWAYS THE LAST THING, ALWAYS LAST, BITCH!
            lastPadState = currentState;
            #endregion
        }
        #endregion

        #region Pause Menu Update
        // The pause overlay is keyed on gamePaused rather than gameState and runs before Gameplay,
        // which is skipped while paused. Start or A resumes, and Back or B quits to the main menu
        // with the intro song and bloom preset 3. This block saves lastPadState before Gameplay
        // runs in the same frame, so the Start press that resumes cannot also register in Gameplay
        // as a new press that pauses again.
        if (player.gamePaused == true)
        {
            currentState = GamePad.GetState(controllingPlayer);
            GamePad.SetVibration(controllingPlayer, 0, 0);

            #region pause menus
            if (currentState.IsButtonDown(Buttons.Start) && lastPadState.IsButtonUp(Buttons.Start))
            {
                player.gamePaused = false;
                FXmenuSelect.Play();
            };
            if (currentState.IsButtonDown(Buttons.Back) && lastPadState.IsButtonUp(Buttons.Back))
            {
                player.gamePaused = false;
                gameplay.gameState = "Frontend";
                FXmenuSelect.Play();
                if (player.musicOn == true)
                    MediaPlayer.Play(SONGintroSong);

                player.menu = 1;
                player.menuItem = 1;
                bloom.Settings = BloomSettings.PresetSettings[3];
            };

            if (currentState.IsButtonDown(Buttons.A) && lastPadState.IsButtonUp(Buttons.A))
            {
                player.gamePaused = false;
                FXmenuSelect.Play();
            };

            if (currentState.IsButtonDown(Buttons.B) && lastPadState.IsButtonUp(Buttons.B))
            {
                player.gamePaused = false;
                gameplay.gameState = "Frontend";
                FXmenuSelect.Play();
                if (player.musicOn == true)
                    MediaPlayer.Play(SONGintroSong);

                player.menu = 1;
                player.menuItem = 1;
                bloom.Settings = BloomSettings.PresetSettings[3];
            };
            #endregion

            #region lastPadState
            // ALWAYS THE LAST THING, ALWAYS LAST, BITCH!
            lastPadState = currentState;
            #endregion
        }

        #endregion

            #region GAMEPLAY UPDATE
        if (gameplay.gameState == "Gameplay" && player.gamePaused == false)
        {

                    #region demoMode
            // Demo timing runs only on level 2 in trial mode while more than four towers remain.
            // demoTimer counts up to demoThreshold, then demoLoopTimer counts past 2000, at which
            // point both reset to 0 and the cycle repeats. In every other case demoTimer is held
            // at 500.
            if (gameplay.level == 2 && Guide.IsTrialMode == true && myTowerList.Count > 4)
            {
                player.demoTimer += 1;

                if (player.demoTimer > player.demoThreshold)
                {
                    player.demoLoopTimer += 1;
                    if (player.demoLoopTimer > 2000)
                    {
                        player.demoLoopTimer = 0;
                        player.demoTimer = 0;
                    };
                }
            }
            else
            {
                player.demoTimer = 500;
            };
            

            #endregion
            currentState = GamePad.GetState(controllingPlayer);

            // afterEffectTimer is reset once it is past afterEffectThreshold and then incremented,
            // so after the first pass it cycles from 1 to afterEffectThreshold + 1.
            if (player.afterEffectTimer > player.afterEffectThreshold) { player.afterEffectTimer = 0; }
            player.afterEffectTimer += 1;

            viewFrustrum.Matrix = (camera.viewMatrix * camera.projectionMatrix);

            #region TargetON
            // targetTimer counts up to targetSpeed and is zeroed whenever Y toggles targeting on
            // or off.
            if (player.targetTimer < player.targetSpeed) player.targetTimer += 1;
            if (currentState.IsButtonDown(Buttons.Y) && lastPadState.IsButtonUp(Buttons.Y))
            {
                FXmenuSelect.Play();

                if (gameplay.targetOn == true)
                {

                    gameplay.targetOn = false;
                    FXmenuSelect.Play();
                    player.targetTimer = 0;
                }
                else
                {
                    gameplay.targetOn = true;
                    FXmenuSelect.Play();

                    player.targetTimer = 0;
                }
            };
            #endregion

            #region pauseMenus
            // Start sets the pause flag, which the overlay block handles from the next frame on.
            // Back opens Controls with bloom preset 3, and Controls restores preset 5 on resume;
            // because Controls ran earlier in this frame, the switch shows next frame, and the
            // rest of this frame's gameplay still runs.
            if (currentState.IsButtonDown(Buttons.Start) && lastPadState.IsButtonUp(Buttons.Start))
            {
                player.gamePaused = true;
                FXmenuSelect.Play();
            };
            if (currentState.IsButtonDown(Buttons.Back) && lastPadState.IsButtonUp(Buttons.Back))
            {
                bloom.Settings = BloomSettings.PresetSettings[3];
                FXmenuSelect.Play();
                gameplay.gameState = "Controls";
            };
            #endregion

            #region timerOn

            // The level clock runs while timerOn is set and no result is decided. Every 60 frames
            // timerSplits wraps and a second is taken off, and seconds below 0 become 59 with one
            // minute removed, so 1:00 becomes 0:59 on a single frame. The beep sounds on each
            // second tick once the last minute is down to 30 seconds or less, and reaching 0:00 or
            // lower marks the round lost.
            if (player.timerOn == true && player.winCondition == 0)
            {
                //CLOCK LEVELS
                player.timerSplits += 1;

                if (player.timerSplits > 59)
                {
                    player.timerSplits = 0;
                    player.timerSeconds -= 1;

                    if (player.timerMinutes == 0 && player.timerSeconds <= 30)
                    {
                        FXtimerBeep.Play();
                    }
                }
                if (player.timerSeconds < 0)
                {
                    player.timerSeconds = 59;
                    player.timerMinutes -= 1;
                }
                if (player.timerMinutes <= 0 && player.timerSeconds <= 0)
                {
                    player.winCondition = 2;
                };
            };
            #endregion

            #region gameConditions
            //CONDITION CHECK
            if (player.winCondition == 0)
            {
                // Victory is tested first, so if the towers run out and health reaches zero on the
                // same frame, the health test sees winCondition 1 and the round counts as won. The
                // tower count is read before this frame's updateTowers call further down.
                if (myTowerList.Count <= 0)
                {
                    SPEECHvictory.Play();
                    player.winCondition = 1;
                    GamePad.SetVibration(controllingPlayer, 0, 0);
                };
                if (player.health <= 0 && player.winCondition == 0)
                {
                    SPEECHdefeat.Play();
                    player.winCondition = 2;
                    GamePad.SetVibration(controllingPlayer, 0, 0);
                };
             
            };
            #endregion

            #region winMessage
            //"WIN" OR "LOSE" MESSAGE WAY
            if (player.winCondition == 1 || player.winCondition == 2)
            {
                // Once a result is set, the message scale grows by 0.01 and its alpha drops by 1
                // per frame; the result resolves when alpha reaches 1, which from 255 takes 254
                // frames. A win raises the level and goes to Upgrade, or to WinGame after level
                // 12, and a loss returns to Mission to retry the same level.
                player.winScale += .01f;
                player.winColor.A -= 1;
                
                if (player.winColor.A <= 1)
                {
                    if (player.musicOn == true)
                        MediaPlayer.Play(SONGintroSong);

                    bloom.Settings = BloomSettings.PresetSettings[3];
                    if (player.winCondition == 1)
                    {
                        player.upgradeConfirmed = false;
                        player.upgradePosition = -0.2f;

                        if (gameplay.level < 12)
                        {
                            gameplay.level += 1;

                            if (player.musicOn == true)
                            MediaPlayer.Play(SONGintroSong);

                            // A trial run starts at trialLevel, so its first win gives trialLevel
                            // + 1, which still goes to Upgrade, and its second win gives
                            // trialLevel + 2, which goes to TrialScreen. Outside trial mode every
                            // level-up is saved.
                            if (Guide.IsTrialMode == true && gameplay.level > (trialLevel +1))
                            {
                                gameplay.gameState = "TrialScreen";
                            }

                            else
                            {
                                GamePad.SetVibration(controllingPlayer, 0, 0);
                                gameplay.gameState = "Upgrade";
                            }

                            if (Guide.IsTrialMode == false) InitiateSave();
                        }
                        else
                        {
                            GamePad.SetVibration(controllingPlayer, 0, 0);
                            gameplay.gameState = "WinGame";
                            player.menu = 1;
                            player.menuItem = 1;
                        };
                    };
                // winCondition stays at 1 or 2 after the state change until Mission's A press or a
                // new run from Controls sets it back to 0.
                if (player.winCondition == 2)
                    gameplay.gameState = "Mission";
                }
                
            }
            #endregion

            #region playerAlive

            #region Flight
            // Full forward stick adds 0.01 to speed per frame, capped at maxSpeed. There is no
            // lower cap here, but outside a left-trigger glide, negative speed gains 0.01 per
            // frame further down, which cancels a full backward stick, so without the trigger the
            // speed cannot go below zero.
            if (player.isAlive)
            {
                //FORWARD/BACKWARD SPEED CONTROLS
                player.speed += currentState.ThumbSticks.Left.Y * 0.01f;
                if (player.speed > player.maxSpeed)
                {
                    player.speed = player.maxSpeed;
                }

                //FORWARD STRAFE CONTROLS
                if (camera.desiredTarget.X < 250 && camera.desiredTarget.X > -255 && camera.desiredTarget.Z < 250 && camera.desiredTarget.Z > -260)
                {
                    // Strafe input is accepted only while the camera's desired target is inside
                    // the flight box, X from -255 to 250 and Z from -260 to 250, the same limits
                    // the boundary code at the end uses.
                    player.strafeSpeed += currentState.ThumbSticks.Left.X * .01f;
                }
                else
                {
                    // Outside the box, moving along Right by strafeSpeed reverses one frame of the
                    // Left-by-strafeSpeed move applied below, and strafeSpeed is zeroed, so
                    // sideways drift cannot carry the dragon further out.
                    playerWorld *= Matrix.CreateTranslation( playerWorld.Right * player.strafeSpeed);
                    player.strafeSpeed = 0;
                };
                // Strafe is clamped to ±0.3 and then eases 0.005 toward zero per frame, so after
                // the stick is released at 0.3, the drift stops in about 60 frames.
                if (player.strafeSpeed > 0.3f) { player.strafeSpeed = 0.3f; };
                if (player.strafeSpeed < -0.3f) { player.strafeSpeed = -0.3f; };

                if (player.strafeSpeed > 0) { player.strafeSpeed -= 0.005f; };
                if (player.strafeSpeed < 0) { player.strafeSpeed += 0.005f; };

                // Roll starts from the strafe speed on each frame; the turn handling below adjusts
                // it further.
                camera.roll = player.strafeSpeed;

                //"INVERTED" TEXT
                if (player.invertMessageTimer < player.invertMessageSpeed) player.invertMessageTimer += 1;
                // X flips the sign with which the right stick's Y value feeds lift, and restarts
                // invertMessageTimer, which then counts back up to invertMessageSpeed.
                if (currentState.IsButtonDown(Buttons.X) && lastPadState.IsButtonUp(Buttons.X))
                {
                    if (gameplay.controllerInverted == false)
                    {
                        gameplay.controllerInverted = true;
                        FXmenuSelect.Play();

                        player.invertMessageTimer = 0;
                    }
                    else
                    {
                        gameplay.controllerInverted = false;
                        FXmenuSelect.Play();

                        player.invertMessageTimer = 0;
                    };
                };

           

                //LIFT CONTROLS
                if (gameplay.controllerInverted == true)
                    player.lift -= currentState.ThumbSticks.Right.Y * 0.01f;
                else
                    player.lift += currentState.ThumbSticks.Right.Y * 0.01f;

                //WING FLAPS
                if (currentState.ThumbSticks.Left.Y > 0.2 || player.lift > 0 || player.speed < 0.2 || currentState.IsButtonDown(Buttons.LeftTrigger) || player.frame != 10)
                {
                    // The flap animation advances while pushing forward, climbing, flying slower
                    // than 0.2, holding the left trigger, or mid-cycle; the frame != 10 test keeps
                    // it running until the cycle comes round to frame 10, where it rests once none
                    // of the other conditions hold.
                    player.frameTimer += 1;
                    if (player.frameTimer > player.frameThreshold)
                    {
                        player.frameTimer = 0;
                        player.frame += 1;
                        // soundRange is a whole number from -70 to 69 divided by 100 and is passed
                        // as the pitch argument of SoundEffect.Play, so each flap plays at volume
                        // 1, with a pitch between -0.70 and 0.69 and centre pan.
                        float soundRange = ((randomizer.Next(-70, 70)) / 100f);

                        //this is Syncing the frame of the wing flap with the sound.
                        if (player.frame == 1)
                            FXwingFlap[1].Play(1, soundRange, 0);

                        if (player.frame > 29)
                            player.frame = 0;
                    }
                }
                else
                {
                    player.frame = 10;
                }

                //PLAYER VISUAL TILT (EYEFLARE)
                player.rotationX = -player.lift * 2;
                // turnSpeed is the right stick's X value times 0.03 radians per frame, taken fresh
                // on each frame without accumulation, and rotationZ is set to ten times that.
                player.turnSpeed = (currentState.ThumbSticks.Right.X * .03f);

                player.rotationZ = player.turnSpeed * 10;

                // Beyond a 0.2 dead zone, half the turn rate is subtracted from the roll set from
                // strafeSpeed; for example, a strafe of 0.1 with full right stick gives 0.1 -
                // 0.015 = 0.085. Inside the dead zone the roll moves 0.01 toward zero instead.
                if (currentState.ThumbSticks.Right.X > 0.2 || currentState.ThumbSticks.Right.X < -0.2)
                {
                    camera.roll -= player.turnSpeed / 2;
                }
                else
                {
                    if (camera.roll > 0) { camera.roll -= 0.01f; }
                    if (camera.roll < 0) { camera.roll += 0.01f; }
                }

                //FLY OR GLIDE MECHANICS (When you close the wings, you lose height, when you open them you gain it.
                if (currentState.IsButtonDown(Buttons.LeftTrigger))
                {
                    // Holding the left trigger glides: speed first eases 0.01 toward zero, then
                    // takes 0.015 of the left stick, and is clamped to ±0.5, and the lift move
                    // below is skipped while the trigger is held.
                    if (player.speed > 0) { player.speed -= 0.010f; }
                    if (player.speed < 0) { player.speed += 0.010f; }

                    player.speed += currentState.ThumbSticks.Left.Y * 0.015f;
                    if (player.speed > 0.5f) { player.speed = 0.5f; }
                    if (player.speed < -0.5f) { player.speed = -0.5f; }
                }

                else
                {
                    if (player.speed < 0) { player.speed += 0.01f; }
                }

                //SET PLAYER SPEED AND PITCH CONTROLLERS
                if (!currentState.IsButtonDown(Buttons.LeftTrigger))
                    playerWorld *= Matrix.CreateTranslation(playerWorld.Down * -player.lift);

                // The turn is pre-multiplied, so the dragon yaws about Vector3.Up in its own frame
                // and the forward and strafe moves that follow use the rotated axes. A positive
                // speed moves along the negated Forward vector, and the edge code at the end
                // reverses that move.
                playerWorld = Matrix.CreateFromAxisAngle(Vector3.Up, -player.turnSpeed) * playerWorld;
                playerWorld *= Matrix.CreateTranslation(playerWorld.Forward * -player.speed);
                playerWorld *= Matrix.CreateTranslation(playerWorld.Left * player.strafeSpeed);
                
            }
            // The camera is updated from playerWorld on every Gameplay frame, whether or not the
            // player is alive, so it follows the dragon through the death fall as well.
            camera.Update(playerWorld);

            //Dragon Message
            if (player.messageTimer < player.messageSpeed)
            {
                player.messageTimer += 1;
            }

            //SET PLAYER FIRE MODE
            if (currentState.IsButtonDown(Buttons.LeftShoulder) && lastPadState.IsButtonUp(Buttons.LeftShoulder))
            {
                // Left shoulder selects the fire stream only once playerFireAvailable is set,
                // which the level 4 upgrade does. Right shoulder selects the fireball, available
                // from the level 1 baseline; both restart the message timer.
                if (gameplay.playerFireAvailable == true)
                {
                    player.fireType = 1;
                    FXswitch.Play();

                    player.messageTimer = 0;
                };
            }
            if (currentState.IsButtonDown(Buttons.RightShoulder) && lastPadState.IsButtonUp(Buttons.RightShoulder))
            {
                if (gameplay.playerFireBallAvailable == true)
                {
                    player.fireType = 2;
                    FXswitch.Play();

                    player.messageTimer = 0;
                }
            }

            //PLAYER FIRE TIMER
            player.fireTimer += 1;
            #endregion

            #region Playershoot

            if (currentState.IsButtonDown(Buttons.RightTrigger))
            {
                // The aim runs from camera.desiredPosition to a point 4 units above
                // camera.desiredTarget, raised another 10 per unit of lift; a lift of 0.5, for
                // example, raises the point 9 units in total.
                Vector3 shootDir = new Vector3(
                        camera.desiredTarget.X,
                        camera.desiredTarget.Y + 4 + (player.lift * 10),
                        camera.desiredTarget.Z)
                        - camera.desiredPosition;
                shootDir.Normalize();
                // The quaternion turns Vector3.Forward onto shootDir, taking its angle from the
                // arccosine of their dot product and its axis from their cross product. For
                // shootDir = (0, 1, 0), the dot product is 0, the angle is pi/2 and the axis is
                // (1, 0, 0), and a quarter turn about X takes (0, 0, -1) to (0, 1, 0).
                float bulletAngle = (float)Math.Acos(Vector3.Dot(shootDir, Vector3.Forward));
                Vector3 rotationVector = Vector3.Cross(Vector3.Forward, shootDir);
                rotationVector.Normalize();
                Quaternion shootDirection = Quaternion.CreateFromAxisAngle(rotationVector, bulletAngle);
                #region Cast Fire
                // While the trigger is held with fire selected and energy above zero, each frame
                // spawns one particle and zeroes the regen pause. It also advances the drain
                // timer, which removes 1 energy each time it passes playerEnergyDrainRate, and the
                // looping fire sound is started if it has stopped.
                if (player.fireType == 1 && player.energy > 0)
                {
                    if (FXfireInstance.State == SoundState.Stopped)
                    {
                        FXfireInstance.Play();
                    };

                    gameplay.playerEnergyRegenPauseTimer = 0;
                    gameplay.playerEnergyDrainTimer += 1;

                     if (gameplay.playerEnergyDrainTimer > gameplay.playerEnergyDrainRate)
                    {
                        gameplay.playerEnergyDrainTimer = 0;
                        player.energy -= 1;
                    }
                    player.regenerated = false;

                    // playerBullet is reassigned with a new PlayerBullet before each Add, so each
                    // list entry is a separate bullet.
                    playerBullet = new PlayerBullet();
                    // The position jitter is a whole number from -10 to 9 divided by 50, so -0.2
                    // to 0.18 on each axis. Spread and rotation speed use the same range divided
                    // by 100, -0.1 to 0.09, and fadeSpeed is 1, 2 or 3.
                    playerBullet.position.X = camera.desiredTarget.X + ((randomizer.Next(-10, 10))/50f);
                    playerBullet.position.Y = camera.desiredTarget.Y + ((randomizer.Next(-10, 10))/50f);
                    playerBullet.position.Z = camera.desiredTarget.Z + ((randomizer.Next(-10, 10))/50f);

                    playerBullet.spread.X = (randomizer.Next(-10, 10)) / 100.0f;
                    playerBullet.spread.Y = (randomizer.Next(-10, 10)) / 100.0f;
                    playerBullet.spread.Z = (randomizer.Next(-10, 10)) / 100.0f;

                    playerBullet.color = new Color(255, 255, 255, 100);
                    playerBullet.origin = new Vector2(100, 100);

                    playerBullet.bulletPosition =
                        Matrix.CreateFromQuaternion(shootDirection) *
                        Matrix.CreateTranslation(playerBullet.position);
                    playerBullet.type = 1;
                    playerBullet.range = gameplay.playerFireRange;
                    playerBullet.texture = TEXfire;

                  

                    playerBullet.rotationSpeed = (randomizer.Next(-10, 10)) / 100.0f;
                    playerBullet.fadeSpeed = randomizer.Next(1, 4);
                    playerBullet.damage = gameplay.playerFireDamage;

                        
                    myPlayerBulletList.Add(playerBullet);
                };
                #endregion

                #region Cast Fireball
                // A fireball needs at least 5 energy and a fireTimer above player.fireSpeed.
                // Firing costs 5 energy, zeroes fireTimer and the regen pause, and launches one
                // orange projectile from camera.desiredTarget at scale 0.01, with the upgraded
                // speed, range and damage.
                if (player.fireType == 2 && player.energy >= 5)
                {
                    if (player.fireTimer > player.fireSpeed)
                    {
                        player.regenerated = false;
                        gameplay.playerEnergyRegenPauseTimer = 0;
                        player.energy -= 5;
                        FXfireBall.Play();
                        player.fireTimer = 0;

                        playerBullet = new PlayerBullet();
                        playerBullet.speed = gameplay.playerBulletSpeed;
                        playerBullet.position = camera.desiredTarget;

                        playerBullet.bulletPosition =
                            Matrix.CreateFromQuaternion(shootDirection) *
                            Matrix.CreateTranslation(playerBullet.position);
                        playerBullet.origin = new Vector2(150, 150);
                        playerBullet.type = 2;
                        playerBullet.range = gameplay.playerFireBallRange;
                        playerBullet.scale = 0.01f;

                        playerBullet.color = Color.Orange;
                        playerBullet.texture = TEXfireBall;
                        playerBullet.position = camera.desiredTarget;

                            playerBullet.fadeSpeed = 1;
                            playerBullet.damage = gameplay.playerFireBallDamage;

                        myPlayerBulletList.Add(playerBullet);
                    }
                };
                #endregion
            }
            else
            {
                // Releasing the trigger stops the fire loop, and the check below also stops it
                // when energy runs out while the trigger is held.
                if (FXfireInstance.State == SoundState.Playing)
                {
                    FXfireInstance.Stop();
                };

            }

                if(player.energy <= 0)
                {
                    if (FXfireInstance.State == SoundState.Playing)
                    {
                        FXfireInstance.Stop();
                    };
                };

            #region playerRegen
                // Regeneration waits until the pause timer, which firing zeroes, passes
                // playerEnergyRegenPause. It then plays FXregen once and adds
                // playerEnergyRegenRate each time the regen timer passes its threshold. With the
                // level 1 values, refilling starts 351 frames after the last shot and gives 1
                // energy every 4 frames, so going from 0 to 100 takes about 400 more frames.
                gameplay.playerEnergyRegenPauseTimer += 1;

                

                if (gameplay.playerEnergyRegenPauseTimer > gameplay.playerEnergyRegenPause)
                {
                    if(player.regenerated == false)
                    {
                        FXregen.Play();
                        player.regenerated = true;
                    };
                    gameplay.playerEnergyRegenTimer += 1;
                    if (gameplay.playerEnergyRegenTimer > gameplay.playerEnergyRegenThreshold)
                    {
                        gameplay.playerEnergyRegenTimer = 0;
                        if (player.energy < gameplay.playerMaxEnergy) player.energy += gameplay.playerEnergyRegenRate;
                        if (player.energy > gameplay.playerMaxEnergy)
                        {
                            player.energy = gameplay.playerMaxEnergy;
                            player.regenerated = false;
                        };
                    };
                }
                #endregion

            #endregion

            #endregion

            #region playerAlive == false

            //DEATH CONDITIONS
            if (player.health <= 0 && player.isAlive == true)
            {
                // Death is detected while isAlive is still true, which the next line clears. From
                // then on the fall below lowers the dragon 0.2 and rotates it 0.02 radians per
                // frame until the camera's desired target is within 10 of groundLevel, which sets
                // isDead and ends the fall.
                TALKtargetDestroyed.Play();
                player.isAlive = false;
            }
            if (player.isAlive == false && player.isDead != true)
            {
                playerWorld *= Matrix.CreateTranslation(playerWorld.Down * .2f);
                playerWorld *= Matrix.CreateFromAxisAngle(new Vector3(0, 0, 1), 0.02f);


                if (camera.desiredTarget.Y < gameplay.groundLevel + 10)
                {
                    player.isDead = true;
                }
            };

            #endregion

            

            #region radialBlurAmount percentage positioning set on speed
            //RADIAL BLUR SPEED MODIFIER (That orb effect when you fly)
            radialBlurAmount = -((player.speed / 20) * 2);
            #endregion

            #region UpdateCombatUnits 
            //UPDATE UNITS
            updateTowers();
            // Before these calls, the radial blur amount is set to -speed / 10, for example -0.05
            // at a speed of 0.5. The unit, bullet and effect updates run in this order, after the
            // input, movement and result checks above.
            updateArchers();
            updateMages();
            #endregion

            #region UpdateEnemyBullet
            //Update Bullets
            updateEnemyBullets();
            #endregion

            #region UpdatePlayerBullet
            //Update Player Bullets
            updatePlayerBullets();
            #endregion

            #region UpdatePointSprites
            //Update Particles
            updatePointSprites();
            #endregion

            #region UpdateAfterEffects
            updateAfterEffects();
            #endregion

            #region updateScreenFX
            updateScreenFX();
            #endregion

            #region cameraShake
            updateScreenShake();
            #endregion

            #region lastPadState
            // ALWAYS THE LAST THING, ALWAYS LAST, BITCH!
            lastPadState = currentState;
            #endregion

            #region FLIGHT AREA BOUNDARIES
            // Lift is clamped to ±1 after this frame's movement has already used it, so the clamp
            // limits the next frame's climb.
            if(player.lift > 1f) player.lift = 1f;
            if(player.lift < -1f) player.lift = -1f;
            if (camera.desiredTarget.Y < gameplay.groundLevel + 25)
            {
                // Near the ground, moving along Down by lift reverses the Down-by-minus-lift move
                // made earlier, lift is zeroed, and forward speed bleeds off at 0.01 per frame.
                playerWorld *= Matrix.CreateTranslation(playerWorld.Down * player.lift);
                player.lift = 0;
                if(player.speed > 0) player.speed -= 0.01f;
            }
            // At each X or Z edge of the flight box, moving along Backward by minus speed reverses
            // the forward move made earlier, and speed is zeroed, which holds the dragon at the
            // edge.
            if (camera.desiredTarget.X > 250)
            {
                playerWorld *= Matrix.CreateTranslation(playerWorld.Backward * -player.speed);
                player.speed = 0;

            }
            if (camera.desiredTarget.X < -255)
            {
                playerWorld *= Matrix.CreateTranslation(playerWorld.Backward * -player.speed);
                player.speed = 0;
            }
            if (camera.desiredTarget.Z > 250)
            {
                playerWorld *= Matrix.CreateTranslation(playerWorld.Backward * -player.speed);
                player.speed = 0;
            } 
            if (camera.desiredTarget.Z < -260)
            {
                playerWorld *= Matrix.CreateTranslation(playerWorld.Backward * -player.speed);
                player.speed = 0;
            }
            // Above a height of 80 the lift move is reversed, but lift itself is kept.
            if (camera.desiredTarget.Y > 80)
                playerWorld *= Matrix.CreateTranslation(playerWorld.Up * -player.lift);
            #endregion

            

           //END OF GAMEPLAY REGION
        };
            #endregion

        #region WINGAME UPDATE
           if (gameplay.gameState == "WinGame")
           {
               currentState = GamePad.GetState(controllingPlayer);

               videoPlayer.Play(VIDintroVideo);

               #region Input Handling
               // A or Start leaves the credits for the front end at level 1. The credit fields are
               // cleared, the front-end bloom preset is set, the music restarts if it is on, and
               // the intro video restarts.
               if (currentState.IsButtonDown(Buttons.A) && lastPadState.IsButtonUp(Buttons.A))
               {
                   bloom.Settings = BloomSettings.PresetSettings[3];
                   player.creditColor.A = 0;
                   player.creditTimer = 0;
                   player.creditsCurrent = 0;

                   if (player.musicOn == true)
                       MediaPlayer.Play(SONGintroSong);

                   if (videoPlayer.State == MediaState.Playing)
                   {
                       videoPlayer.Stop();
                   }
                   videoPlayer.Play(VIDintroVideo);
                   FXmenuSelect.Play();
                   gameplay.gameState = "Frontend";
                   gameplay.level = 1;
               };
               if (currentState.IsButtonDown(Buttons.Start) && lastPadState.IsButtonUp(Buttons.Start))
               {
                   bloom.Settings = BloomSettings.PresetSettings[3];
                   player.creditColor.A = 0;
                   player.creditTimer = 0;
                   player.creditsCurrent = 0;

                   if (player.musicOn == true)
                       MediaPlayer.Play(SONGintroSong);

                   if (videoPlayer.State == MediaState.Playing)
                   {
                       videoPlayer.Stop();
                   }
                   videoPlayer.Play(VIDintroVideo);
                   FXmenuSelect.Play();
                   gameplay.gameState = "Frontend";
                   gameplay.level = 1;
               };

               #endregion

               //Credit roller
               player.creditTimer += 1;
               // Each time creditTimer passes creditThreshold, the next credit starts again from
               // alpha 0. After credit 10, which is the eleventh, numbered 0 to 10, the screen
               // returns to the front end at level 1 on its own.
               if (player.creditTimer > player.creditThreshold)
               {
                   player.creditColor.A = 0;
                   player.creditTimer = 0;
                   player.creditsCurrent += 1;

                   if (player.creditsCurrent > 10)
                   {
                       player.creditTimer = 0;
                       player.creditsCurrent = 0;
                       player.creditTimer = 0;
                       player.creditsCurrent = 0;

                       if (player.musicOn == true)
                           MediaPlayer.Play(SONGintroSong);

                       if (videoPlayer.State == MediaState.Playing)
                       {
                           videoPlayer.Stop();
                       }
                       videoPlayer.Play(VIDintroVideo);
                       FXmenuSelect.Play();
                       gameplay.gameState = "Frontend";
                       gameplay.level = 1;
                   };
               };
               // The credit fades in by 3 alpha per frame, so starting from 0 it reaches 255 in 85
               // frames.
               if (player.creditColor.A < 255) player.creditColor.A += 3;
               if (player.creditColor.A > 252) player.creditColor.A = 255;

               #region lastPadState
               // ALWAYS THE LAST THING, ALWAYS LAST, BITCH!
               lastPadState = currentState;
               #endregion
           }
        #endregion

           #region TRIAL SCREEN UPDATE
           if (gameplay.gameState == "TrialScreen")
           {
               currentState = GamePad.GetState(controllingPlayer);

               videoPlayer.Play(VIDintroVideo);

               #region Input
               
               // Start or B leaves the trial screen for the main menu and lowers trialLevel by
               // one; a new trial run sets it again from trialReset in Controls.
               if (currentState.IsButtonDown(Buttons.Start) && lastPadState.IsButtonUp(Buttons.Start))
               {
                   trialLevel -= 1;
                   gameplay.gameState = "Frontend";
                   player.menu = 1;
                   player.menuItem = 1;
                   FXmenuSelect.Play();
               };

               if (currentState.IsButtonDown(Buttons.B) && lastPadState.IsButtonUp(Buttons.B))
               {
                   trialLevel -= 1;
                   gameplay.gameState = "Frontend";
                   player.menu = 1;
                   player.menuItem = 1;
                   FXmenuSelect.Play();
               };

               lastPadState = currentState;
               #endregion
           }
        #endregion
        
        // updateVibration runs after the state blocks on every frame, whatever the state;
        // base.Update then has the framework update the registered components, including the bloom
        // component that was added to Components.
        updateVibration();

        base.Update(gameTime);
    }
    #endregion
}
}
