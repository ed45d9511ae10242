/*
 * Checks saving and loading through the front-end menus. The trial never writes a save, a new full
 * game writes one, and Continue restores a saved Gameplay or, with no save, stays on the front
 * end. Saves sit at savegame.sav under the driver's save folder. One test writes a save itself by
 * XML-serializing a Gameplay, so that loading of the level, color, vector and stat fields can be
 * checked.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DragonForce.Tests
{
    public class SaveTests
    {
        /// <summary>
        /// Path of the game's save file, shared by every test here.
        /// </summary>
        static string SaveFile(GameDriver game)
        {
            return Path.Combine(game.SaveFolder, "DragonForce", "savegame.sav");
        }

        /// <summary>Main menu, Continue, then A on Yes (or on the trial's only entry).</summary>
        static void Continue(GameDriver game)
        {
            game.ToMainMenu();
            game.Press(Buttons.DPadDown);
            game.Press(Buttons.A);
            game.Press(Buttons.A);
        }

        [Fact]
        public void TrialRefusesSavedGamesAndNeverSaves()
        {
            using (GameDriver game = new GameDriver())
            {
                // In the trial, Continue opens menu 3; moving down to item 1 and pressing A goes
                // back to menu 1 on the front end without loading.
                game.ToMainMenu();
                game.Press(Buttons.DPadDown);
                game.Press(Buttons.A);
                Assert.Equal(3, game.Player.menu);
                game.Press(Buttons.DPadDown);
                Assert.Equal(1, game.Player.menuItem);
                game.Press(Buttons.A);
                Assert.Equal(1, game.Player.menu);
                Assert.Equal("Frontend", game.Gameplay.gameState);

                // Level 5 is set before a new game to show that starting one resets the level to
                // 1; even after 30 frames no save file exists.
                game.Gameplay.level = 5;
                game.Press(Buttons.B);
                game.Press(Buttons.A);
                game.Press(Buttons.A);
                game.Press(Buttons.A);
                Assert.Equal("Upgrade", game.Gameplay.gameState);
                Assert.Equal(1, game.Gameplay.level);
                game.Frames(30);
                Assert.False(File.Exists(SaveFile(game)));
            }
        }

        [Fact]
        public void NewGameSavesAndContinueLoadsIt()
        {
            using (GameDriver game = new GameDriver(fullMode: true))
            {
                game.NewGame();
                // Waits for both the file and the end of saving, so the text read is complete.
                game.WaitFor(() => File.Exists(SaveFile(game)) && !game.Player.savingGame);
                Assert.Contains("<level>1</level>", File.ReadAllText(SaveFile(game)));
            }
            using (GameDriver game = new GameDriver(fullMode: true))
            {
                // The second driver writes its own save before Continue, with values unlike a new
                // game's, so each assertion shows a loaded value.
                Directory.CreateDirectory(Path.GetDirectoryName(SaveFile(game)));
                Gameplay saved = new Gameplay { level = 6, playerMaxHealth = 125, backgroundColor = Color.Purple, mapTargetPosition = new Vector2(0.25f, 0.5f), lightDirection = new Vector3(1, 2, 3) };
                using (Stream file = File.Create(SaveFile(game)))
                    new System.Xml.Serialization.XmlSerializer(typeof(Gameplay)).Serialize(file, saved);

                Continue(game);
                game.WaitFor(() => game.Gameplay.gameState == "Upgrade");
                Assert.Equal(6, game.Gameplay.level);
                Assert.Equal(125, game.Gameplay.playerMaxHealth);
                Assert.Equal(Color.Purple, game.Gameplay.backgroundColor);
                Assert.Equal(new Vector2(0.25f, 0.5f), game.Gameplay.mapTargetPosition);
                Assert.Equal(new Vector3(1, 2, 3), game.Gameplay.lightDirection);
                // Loading lands on the upgrade screen with the upgrade not yet confirmed.
                Assert.False(game.Player.upgradeConfirmed);
            }
        }

        [Fact]
        public void ContinueWithNoSaveReturnsToTheFrontEnd()
        {
            using (GameDriver game = new GameDriver(fullMode: true))
            {
                Continue(game);
                // Waiting until the save folder exists shows the load attempt has run before the
                // test checks that the game stayed on the front end at level 1.
                game.WaitFor(() => Directory.Exists(Path.GetDirectoryName(SaveFile(game))));
                game.Frames(30);
                Assert.Equal("Frontend", game.Gameplay.gameState);
                Assert.Equal(1, game.Gameplay.level);
            }
        }
    }
}
