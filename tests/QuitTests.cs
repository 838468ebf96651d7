using System;
using CyviLix;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace AirportAnarchy.Tests
{
    public class QuitTests
    {
        [Fact]
        public void QuitClosesTheProgram()
        {
            var game = new GameFixture();
            game.Do(() => Game1.State = GameState.PreTitle);
            game.Press(Keys.Enter);
            game.Frames(10);
            game.Press(Keys.Up);
            game.Press(Keys.A);
            Assert.True(game.Exited(TimeSpan.FromSeconds(10)));
        }
    }
}
