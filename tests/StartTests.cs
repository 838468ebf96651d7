/*
 * Checks the press-start path. Enter on PreTitle reaches the title and leaves a save file in the
 * fixture's storage root. The fifth title item then opens a Dynamic screen that A leaves again.
 */
using System.IO;
using CyviLix;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace AirportAnarchy.Tests
{
    [Collection("game")]
    public class StartTests
    {
        readonly GameFixture game;
        public StartTests(GameFixture theGame) { game = theGame; }

        [Fact]
        public void StartLoadsTheSettingsAndShowsTheTitleAndItsCredits()
        {
            game.Do(() => Game1.State = GameState.PreTitle);
            game.Press(Keys.Enter);
            game.Frames(10);
            Assert.Equal(GameState.Title, game.Get(() => Game1.State));
            Assert.True(File.Exists(Path.Combine(StorageDevice.Root, Storage.containerName, Storage.filename)));

            game.Do(() => game.Game.menu.Init(game.Game.Content));
            // The menu is reset first so that four Downs land on the fifth item, the credits.
            for (int i = 0; i < 4; i++) game.Press(Keys.Down);
            game.Press(Keys.A);
            Assert.Equal(GameState.Dynamic, game.Get(() => Game1.State));
            game.Press(Keys.A);
            Assert.Equal(GameState.Title, game.Get(() => Game1.State));
        }
    }
}
