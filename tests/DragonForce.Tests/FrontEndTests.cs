/*
 * Drives the front end through the virtual controller: the intro sequence, the press-start screen,
 * main menu navigation, and the graphics, music and exit options. Each test checks the result
 * through the game's state, private fields read with GameDriver.Field, and counts of non-black
 * pixels. Each test starts its own GameDriver and disposes it, which ends the game and deletes its
 * save folder.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace DragonForce.Tests
{
    public class FrontEndTests
    {
        /// <summary>
        /// The default 1280 by 720 back buffer. LitPixels indexes rows by the current back buffer
        /// width, so this area only fits while that size is active.
        /// </summary>
        static readonly Rectangle Screen = new Rectangle(0, 0, 1280, 720);

        /// <summary>Opens a main menu entry (1 to 5) and picks its second option.</summary>
        static void PickSecondOption(GameDriver game, int entry)
        {
            game.ToMainMenu();
            // Sets the cursor directly instead of stepping to it. A opens that entry, DPadDown
            // moves to its second option, and A picks it.
            game.Player.menuItem = entry;
            game.Press(Buttons.A);
            game.Press(Buttons.DPadDown);
            game.Press(Buttons.A);
        }

        [Fact]
        public void IntroPlaysTheVideosThenTheFrontEndStartsTheTheme()
        {
            using (GameDriver game = new GameDriver())
            {
                Assert.Equal("Intro", game.Gameplay.gameState);
                // The game opens on the intro, and its first frame is all black.
                Assert.Equal(0, game.LitPixels(Screen));

                // Each wait is bounded: Until throws a TimeoutException after its frame count. So
                // the dragon video, the paused player and the front end must each come within 800,
                // 400 and 200 frames.
                game.Until(() => game.Gameplay.gameState == "Dragon", 800);
                game.Until(() => game.Field<VideoPlayer>("videoPlayer").State == MediaState.Paused, 400);
                game.Until(() => game.Gameplay.gameState == "Frontend", 200);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                Assert.Equal(0, game.Player.menu);
                Assert.True(game.LitPixels(Screen) > 1000, "Press Start is drawn");
            }
        }

        [Fact]
        public void StartClaimsThePadAndOpensTheMainMenu()
        {
            using (GameDriver game = new GameDriver())
            {
                // Skips the intro by setting the state directly. Two frames run so the press-start
                // screen is on the back buffer before it is measured.
                game.Gameplay.gameState = "Frontend";
                game.Frames(2);
                int pressStart = game.LitPixels(Screen);
                game.Press(Buttons.Start);
                Assert.Equal(1, game.Player.menu);
                // The driver's virtual joystick pressed Start, and the game records it as
                // PlayerIndex.One.
                Assert.Equal(PlayerIndex.One, game.Field<PlayerIndex>("controllingPlayer"));
                Assert.True(game.LitPixels(Screen) > 2 * pressStart, "the five menu entries are drawn");
            }
        }

        [Fact]
        public void MainMenuCursorWrapsAndBackOrBGoUp()
        {
            using (GameDriver game = new GameDriver())
            {
                game.ToMainMenu();
                // From entry 1, up wraps to 5, and down from 5 wraps back to 1.
                game.Press(Buttons.DPadUp);
                Assert.Equal(5, game.Player.menuItem);
                game.Press(Buttons.DPadDown);
                Assert.Equal(1, game.Player.menuItem);
                // The left stick pushed down (-1 in XNA's sign) also steps the cursor. It is
                // released and two frames run before the check.
                game.Axis(1, -1);
                game.Frames(2);
                game.Axis(1, 0);
                game.Frames(2);
                Assert.Equal(2, game.Player.menuItem);

                // Entry 3 opens menu 4. B goes back to the main menu with the cursor still on 3,
                // and Back from there returns to the press-start screen (menu 0).
                game.Press(Buttons.DPadDown);
                game.Press(Buttons.A);
                Assert.Equal(4, game.Player.menu);
                game.Press(Buttons.B);
                Assert.Equal(1, game.Player.menu);
                Assert.Equal(3, game.Player.menuItem);
                game.Press(Buttons.Back);
                Assert.Equal(0, game.Player.menu);
            }
        }

        [Fact]
        public void GraphicsSettingsSwitchTheBackBufferAndFontAndKeepDrawing()
        {
            using (GameDriver game = new GameDriver())
            {
                // The old references are taken before the switch, so the asserts below can show
                // that Game1 made a new bloom component and a new video player.
                BloomComponent bloom = game.Field<BloomComponent>("bloom");
                VideoPlayer videoPlayer = game.Field<VideoPlayer>("videoPlayer");
                float sdLine = game.Field<SpriteFont>("TEXTdragonForce").LineSpacing;
                PickSecondOption(game, 3);
                Assert.Equal(1920, game.Game.GraphicsDevice.PresentationParameters.BackBufferWidth);
                Assert.NotSame(bloom, game.Field<BloomComponent>("bloom"));
                Assert.NotSame(videoPlayer, game.Field<VideoPlayer>("videoPlayer"));
                Assert.True(game.Field<SpriteFont>("TEXTdragonForce").LineSpacing > sdLine);
                // The right half of a 1920 by 1080 buffer. Lit pixels there show the menu is drawn
                // at the new size, not in the old 1280 area.
                Assert.True(game.LitPixels(new Rectangle(960, 0, 960, 1080)) > 100, "the menu is centred on 1920");

                game.Press(Buttons.DPadUp);
                game.Press(Buttons.A);
                Assert.Equal(1280, game.Game.GraphicsDevice.PresentationParameters.BackBufferWidth);
                Assert.Equal(sdLine, game.Field<SpriteFont>("TEXTdragonForce").LineSpacing);
                Assert.True(game.LitPixels(Screen) > 1000, "the front end keeps drawing");
            }
        }

        [Fact]
        public void MusicSettingsTurnTheThemeOffAndOn()
        {
            using (GameDriver game = new GameDriver())
            {
                // The second option turns music off and stops the MediaPlayer. Up then A picks the
                // first option, which turns it back on.
                PickSecondOption(game, 4);
                Assert.False(game.Player.musicOn);
                Assert.NotEqual(MediaState.Playing, MediaPlayer.State);
                game.Press(Buttons.DPadUp);
                game.Press(Buttons.A);
                Assert.True(game.Player.musicOn);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
            }
        }

        [Fact]
        public void ReturnToDashboardNoGoesBackAndYesExits()
        {
            using (GameDriver game = new GameDriver())
            {
                // Picking the second option leaves the main menu open with the cursor still on
                // entry 5.
                PickSecondOption(game, 5);
                Assert.Equal(1, game.Player.menu);
                Assert.Equal(5, game.Player.menuItem);

                // A reopens entry 5, and A held on its first option ends Game1.Run. Frames still
                // returns, because the driver's Run sets Exited and releases the pause in its
                // finally block.
                game.Press(Buttons.A);
                game.Hold(Buttons.A, true);
                game.Frames(3);
                Assert.True(game.Exited);
            }
        }
    }
}
