using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace DragonForce.Tests
{
    public class FrontEndTests
    {
        [Fact]
        public void IntroPlaysTheVideosThenTheFrontEndStartsTheTheme()
        {
            using (GameDriver game = new GameDriver())
            {
                Assert.Equal("Intro", game.Gameplay.gameState);
                Assert.Equal(0, game.LitPixels(new Rectangle(0, 0, 1280, 720)));

                game.Until(() => game.Gameplay.gameState == "Dragon", 800);
                game.Until(() => game.Field<VideoPlayer>("videoPlayer").State == MediaState.Paused, 400);
                game.Until(() => game.Gameplay.gameState == "Frontend", 200);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                Assert.Equal(0, game.Player.menu);
                Assert.True(game.LitPixels(new Rectangle(0, 0, 1280, 720)) > 1000, "Press Start is drawn");
            }
        }
    }
}
