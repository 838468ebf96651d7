using System;
using System.IO;

namespace AirportAnarchy
{
    static class Program
    {
        /// <summary>
        /// The game with the pad stand-in added, run from the program's folder so that the XML
        /// paths resolve.
        /// </summary>
        public static Game1 CreateGame(out VirtualGamePad thePad)
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            Game1 game = new Game1();
            thePad = new VirtualGamePad(game);
            game.Components.Add(thePad);
            return game;
        }

        static void Main()
        {
            VirtualGamePad pad;
            using (Game1 game = CreateGame(out pad))
            {
                game.Run();
            }
        }
    }
}
