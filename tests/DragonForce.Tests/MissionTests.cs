/*
 * Drives the game frame by frame, with simulated pad input, to check the mission flow: the upgrade
 * screen, the map briefing, building a level from its layout array, the win, loss and timer
 * outcomes, pausing, the credits and the trial ending. Each test makes its own driver inside a
 * using block, so it is disposed at the end. Most tests reach a mission through NewGame, Upgrade
 * or StartMission, then set fields on Gameplay and Player directly. Assertions read those public
 * fields and read other fields by name through Field.
 */
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DragonForce.Tests
{
    public class MissionTests
    {
        [Fact]
        public void UpgradeSlidesInAppliesTheLevelsUpgradeAndStartsTheBriefing()
        {
            using (GameDriver game = new GameDriver())
            {
                game.NewGame();
                Assert.Equal("Upgrade", game.Gameplay.gameState);
                // Fire is set on first, so the assertion after Upgrade(1) shows that the level 1
                // upgrade turns it off rather than merely leaving it unset.
                game.Gameplay.playerFireAvailable = true;
                game.Frames(20);
                // The check runs before Upgrade, so it tests that twenty frames slide the panel in
                // past -0.2 and not the confirmation.
                Assert.True(game.Player.upgradePosition > -0.2f);
                game.Upgrade(1);
                Assert.False(game.Gameplay.playerFireAvailable);
                // 350 is the regen pause left after the level 1 upgrade; the all-levels test below
                // ends at 225 once the later upgrades are added.
                Assert.Equal(350, game.Gameplay.playerEnergyRegenPause);
                Assert.Equal(Microsoft.Xna.Framework.Audio.SoundState.Playing, game.Field<Microsoft.Xna.Framework.Audio.SoundEffectInstance>("SPEECHlevelInstance").State);
            }
        }

        [Fact]
        public void UpgradesAddUpFromLevelOneToTwelve()
        {
            using (GameDriver game = new GameDriver())
            {
                game.NewGame();
                // Forcing the Upgrade state before each call lets all twelve upgrades be applied
                // in a row without playing the missions. The expected numbers below are a new
                // game's stats with every level's upgrade added.
                for (int level = 1; level <= 12; level++)
                {
                    game.Gameplay.gameState = "Upgrade";
                    game.Upgrade(level);
                }
                Gameplay stats = game.Gameplay;
                Assert.Equal(125, stats.playerMaxHealth);
                Assert.Equal(125, stats.playerMaxEnergy);
                Assert.Equal(225, stats.playerEnergyRegenPause);
                Assert.Equal(2, stats.playerEnergyRegenThreshold);
                Assert.Equal(85, stats.playerFireBallRange);
                Assert.True(stats.playerFireAvailable);
                Assert.Equal(80, stats.playerFireBallDamage);
                Assert.Equal(3, stats.playerFireDamage);
                Assert.Equal(40, stats.playerFireballFireRate);
            }
        }

        [Fact]
        public void BriefingPansTheMapAndBGoesBackToTheMainMenu()
        {
            using (GameDriver game = new GameDriver())
            {
                game.NewGame();
                game.Upgrade(1);
                Vector2 start = game.Gameplay.mapLevelPosition;
                game.Frames(10);
                // Ten frames into the briefing the map position has moved to a lower X, toward
                // level 1's target.
                Assert.True(game.Gameplay.mapLevelPosition.X < start.X, "the pin pans toward level 1's target");
                // B on the briefing abandons it, setting the state to Frontend and the menu index
                // to 1.
                game.Press(Buttons.B);
                Assert.Equal("Frontend", game.Gameplay.gameState);
                Assert.Equal(1, game.Player.menu);
            }
        }

        /// <summary>
        /// Runs once for each of the twelve levels.
        /// </summary>
        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(4)]
        [InlineData(5)]
        [InlineData(6)]
        [InlineData(7)]
        [InlineData(8)]
        [InlineData(9)]
        [InlineData(10)]
        [InlineData(11)]
        [InlineData(12)]
        public void StartingAMissionBuildsItsLevelAndPlacesThePlayer(int level)
        {
            using (GameDriver game = new GameDriver())
            {
                game.StartMission(level);
                Assert.Equal("Gameplay", game.Gameplay.gameState);
                Assert.Equal(game.Gameplay.playerMaxHealth, game.Player.health);
                // The expected counts come from the level's own layout array, read by reflection
                // from the field named level plus the number (level3 for level 3), so the test
                // follows whatever layout data Level holds.
                int[] layout = (int[])typeof(Level).GetField("level" + level).GetValue(new Level());
                // Cells valued 1 through 4 each place one tower, and cells valued 4 give type 4
                // towers; every archer must share its serial with a type 1 tower.
                Assert.Equal(layout.Count(cell => cell >= 1 && cell <= 4), game.Towers.Count);
                Assert.Equal(layout.Count(cell => cell == 4), game.Towers.Count(t => t.type == 4));
                Assert.All(game.Archers, a => Assert.Contains(game.Towers, t => t.serial == a.serial && t.type == 1));
                // The start cell is the first 100 in the layout, on a grid 50 cells wide with 10
                // units per cell from -250. For example, index 123 gives column 23 and row 2, so x
                // = -20 and z = -230, at 30 above ground level.
                int start = System.Array.IndexOf(layout, 100);
                Vector3 expected = new Vector3(-250 + 10 * (start % 50), game.Gameplay.groundLevel + 30, -250 + 10 * (start / 50));
                Assert.Equal(expected, game.Field<Matrix>("playerWorld").Translation);
                // More than 10000 lit pixels on the 1280 by 720 frame shows that a scene was
                // drawn, without checking what it shows.
                Assert.True(game.LitPixels(new Rectangle(0, 0, 1280, 720)) > 10000, "the scene is drawn");
            }
        }

        [Fact]
        public void DestroyingEveryTowerWinsAndTheNextLevelIsSaved()
        {
            // fullMode is used because this test reads the save file from disk, which the default
            // mode's trial test expects never to be written.
            using (GameDriver game = new GameDriver(fullMode: true))
            {
                game.StartMission(1);
                // Letting the new game's save finish first keeps it from being taken for the level
                // 2 save awaited at the end.
                game.WaitFor(() => !game.Player.savingGame); // the new game's save
                // Zero health does not remove towers at once. Two frames later they are marked
                // dead, and their removal from the list is allowed up to 600 frames.
                game.Towers.ForEach(t => t.health = 0);
                game.Frames(2);
                Assert.All(game.Towers, t => Assert.True(t.isDead));
                game.Until(() => game.Towers.Count == 0, 600);
                // winCondition 1 is a win and 2 a loss, as the other tests show; after a win the
                // game returns to the upgrade screen on level 2.
                game.Until(() => game.Player.winCondition == 1, 3);
                game.Until(() => game.Gameplay.gameState == "Upgrade", 300);
                Assert.Equal(2, game.Gameplay.level);
                string save = Path.Combine(game.SaveFolder, "DragonForce", "savegame.sav");
                // The file is read only once saving has ended, so a half-written save is not read.
                game.WaitFor(() => !game.Player.savingGame);
                Assert.Contains("<level>2</level>", File.ReadAllText(save));
            }
        }

        [Fact]
        public void VictoryIsCheckedBeforeDefeat()
        {
            using (GameDriver game = new GameDriver())
            {
                game.StartMission(1);
                // With no towers and zero health in the same frame the result is a win, which
                // requires the tower check to come before the health check.
                game.Towers.Clear();
                game.Player.health = 0;
                game.Frames(1);
                Assert.Equal(1, game.Player.winCondition);
            }
        }

        [Fact]
        public void DeathLosesAndTheBriefingOffersARetry()
        {
            using (GameDriver game = new GameDriver())
            {
                game.StartMission(1);
                // Zero health gives winCondition 2 on the next frame and marks the player as not
                // alive.
                game.Player.health = 0;
                game.Frames(1);
                Assert.Equal(2, game.Player.winCondition);
                Assert.False(game.Player.isAlive);
                // A loss leads to the Mission briefing within 300 frames with the level unchanged.
                // A there restarts the mission with the outcome cleared and health back at 100.
                game.Until(() => game.Gameplay.gameState == "Mission", 300);
                Assert.Equal(1, game.Gameplay.level);
                game.Press(Buttons.A);
                Assert.Equal("Gameplay", game.Gameplay.gameState);
                Assert.Equal(0, game.Player.winCondition);
                Assert.Equal(100, game.Player.health);
            }
        }

        [Fact]
        public void TheLevelTimerRunningOutLoses()
        {
            using (GameDriver game = new GameDriver())
            {
                // Level 3 starts with the timer on at 14 minutes; setting it to 0:01 makes it run
                // out within 70 frames and end in a loss with seconds at 0.
                game.StartMission(3);
                Assert.True(game.Player.timerOn);
                Assert.Equal(14, game.Player.timerMinutes);
                game.Player.timerMinutes = 0;
                game.Player.timerSeconds = 1;
                game.Until(() => game.Player.winCondition == 2, 70);
                Assert.Equal(0, game.Player.timerSeconds);
            }
        }

        [Fact]
        public void StartPausesAndBackOpensTheControlsScreen()
        {
            using (GameDriver game = new GameDriver())
            {
                game.StartMission(1);
                // While the game is paused, holding stick axis 1 for 20 frames must leave the
                // player where it was; A then resumes.
                game.Press(Buttons.Start);
                Assert.True(game.Player.gamePaused);
                Vector3 position = game.PlayerPosition;
                game.Axis(1, 1);
                game.Frames(20);
                game.Axis(1, 0);
                Assert.Equal(position, game.PlayerPosition);
                game.Press(Buttons.A);
                Assert.False(game.Player.gamePaused);

                // Back opens the Controls screen and B returns to play. Start then B quits from
                // the pause to the front end and clears the pause.
                game.Press(Buttons.Back);
                Assert.Equal("Controls", game.Gameplay.gameState);
                game.Press(Buttons.B);
                Assert.Equal("Gameplay", game.Gameplay.gameState);

                game.Press(Buttons.Start);
                game.Press(Buttons.B);
                Assert.False(game.Player.gamePaused);
                Assert.Equal("Frontend", game.Gameplay.gameState);
                Assert.Equal(1, game.Player.menu);
            }
        }

        [Fact]
        public void WinningLevelTwelveRollsTheCreditsBackToTheFrontEnd()
        {
            using (GameDriver game = new GameDriver())
            {
                // Clearing level 12's towers wins the whole game, giving WinGame instead of
                // Upgrade. After 250 undrawn frames the credits have reached entry 1, and within
                // 2300 frames they return to Frontend on their own with the level reset to 1.
                game.StartMission(12);
                game.Towers.Clear();
                game.Until(() => game.Gameplay.gameState == "WinGame", 300);
                game.Frames(250, draw: false);
                Assert.Equal(1, game.Player.creditsCurrent);
                game.Until(() => game.Gameplay.gameState == "Frontend", 2300);
                Assert.Equal(1, game.Gameplay.level);

                // Forcing WinGame again checks that A skips the credits straight to the front end.
                game.Gameplay.gameState = "WinGame";
                game.Press(Buttons.A);
                Assert.Equal("Frontend", game.Gameplay.gameState);
            }
        }

        [Fact]
        public void TrialEndsAfterItsLevelsOnTheTrialScreen()
        {
            using (GameDriver game = new GameDriver())
            {
                game.StartMission(2);
                // Raising demoLoopTimer makes the demo message show on level 2; clearing the
                // towers then ends the trial with TrialScreen instead of an upgrade.
                game.Player.demoLoopTimer = 2000;
                game.Frames(2);
                Assert.True(game.Player.demoTimer < game.Player.demoThreshold, "the demo message shows on level 2");
                game.Towers.Clear();
                game.Until(() => game.Gameplay.gameState == "TrialScreen", 300);
                Assert.True(game.LitPixels(new Rectangle(0, 0, 1280, 720)) > 1000, "TRIAL MODE OVER is drawn");
                // Start leaves the trial screen for the main menu.
                game.Press(Buttons.Start);
                Assert.Equal("Frontend", game.Gameplay.gameState);
                Assert.Equal(1, game.Player.menu);
            }
        }
    }
}
