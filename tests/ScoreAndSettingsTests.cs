/*
 * Exercises the save file under the fixture's temporary StorageDevice.Root. LoadAsOnANewStart
 * empties the score list, loads the defaults and passes the press-start screen, which reads or
 * writes the save. Tests enter a high score by pad and change settings by pad. They then reload to
 * see what round-trips, and feed in a broken save.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyviLix;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace AirportAnarchy.Tests
{
    [Collection("game")]
    public class ScoreAndSettingsTests
    {
        readonly GameFixture game;
        public ScoreAndSettingsTests(GameFixture theGame) { game = theGame; }

        /// <summary>
        /// Full path of the save: the storage root, then the container, then the file name.
        /// </summary>
        string SaveFile { get { return Path.Combine(StorageDevice.Root, Storage.containerName, Storage.filename); } }

        /// <summary>The press-start screen's load, as on the next start of the program.</summary>
        void LoadAsOnANewStart()
        {
            game.Do(() =>
            {
                // A new SaveGameData with an empty score list, so the tables come only from the
                // defaults and the save file.
                Game1.saveGameData = new SaveGameData { ScoreList = new SerializableDictionary<int, List<HighScore>>() };
                XMLParser.LoadXML(game.Game.Content, "XML/defaults.xml");
                // PreTitle followed by Enter runs the same load the program does when it starts.
                Game1.State = GameState.PreTitle;
            });
            game.Press(Keys.Enter);
            game.Frames(10);
            Assert.Equal(GameState.Title, game.Get(() => Game1.State));
        }

        [Fact]
        public void AGoodEndlessTimeIsEnteredSavedAndLoadedBack()
        {
            LoadAsOnANewStart();
            Player player = game.StartGame(Menu.ENDLESS, 1, 0);
            game.Do(() =>
            {
                AirplaneController ac = player.GetAirport().AirplaneController();
                // A timer of 100 seconds is later shown as "01:40". Two planes at one spot and
                // height then end the endless game with a high score.
                player._updateTimer(100);
                ac.SpawnPlane();
                ac.SpawnPlane();
                ac.airplanes[1].SetPosition(ac.airplanes[0].Position);
                ac.airplanes[1].Altitude = ac.airplanes[0].Altitude;
                player.Update(1.0f / 60.0f);
                Assert.Equal(GameState.GameOver, Game1.State);
                Assert.True(player.IsHighScore());
            });
            // Up, Right and Down on the name entry are expected to spell "B9"; Y then saves it and
            // shows the board.
            game.Press(Keys.Up);
            game.Press(Keys.Right);
            game.Press(Keys.Down);
            string name = game.Get(() => HighScoreController.GetName());
            Assert.Equal("B9", name);
            game.Press(Keys.Y);
            game.Frames(10);
            Assert.Equal(GameState.ShowHighScores, game.Get(() => Game1.State));
            Assert.Contains("<Name>B9</Name>", File.ReadAllText(SaveFile));

            LoadAsOnANewStart();
            // Table 10 is the one this endless game is written to. After the reload it leads with
            // B9 and holds six entries.
            HighScore best = game.Get(() => Game1.saveGameData.ScoreList[10][0]);
            Assert.Equal("B9", best.Name);
            Assert.Equal("01:40", best.ScoreString);
            Assert.Equal(6, game.Get(() => Game1.saveGameData.ScoreList[10].Count));
        }

        [Fact]
        public void EasyGamesAreNotOnTheBoard()
        {
            // Difficulty 0 is Easy: StartGame presses Up from Normal. Even a million points is not
            // a high score there, and Y leaves table 0 as it was.
            Player player = game.StartGame(Menu.ARCADE, 0, 0);
            game.Do(() => { player.AddScore(1000000); Game1.State = GameState.GameOver; });
            Assert.False(game.Get(() => player.IsHighScore()));
            List<HighScore> before = game.Get(() => Game1.saveGameData.ScoreList[0].ToList());
            game.Press(Keys.Y);
            game.Frames(10);
            Assert.Equal(GameState.ShowHighScores, game.Get(() => Game1.State));
            Assert.Equal(before, game.Get(() => Game1.saveGameData.ScoreList[0]));
            game.Press(Keys.B);
            Assert.Equal(GameState.Title, game.Get(() => Game1.State));
        }

        [Fact]
        public void HighScoresAreKeptInOrderAndCutAtSix()
        {
            game.Do(() =>
            {
                XMLParser.LoadXML(game.Game.Content, "XML/defaults.xml");
                HighScoreController.AddHighScore(1, "LOW", 10, "10");
                HighScoreController.AddHighScore(1, "TOP", 50000, "50000");
                HighScoreController.AddHighScore(1, "TIE", 10000, "10000");
                List<HighScore> table = Game1.saveGameData.ScoreList[1];
                // With the defaults loaded, only TOP's 50000 enters the table, at the head. LOW
                // and TIE are left out, and the table stays at six.
                Assert.Equal(new[] { "TOP", "ACE", "ACE", "ACE", "ACE", "ACE" }, table.Select(h => h.Name));
            });
        }

        [Fact]
        public void SettingsChangeAtOnceAndAreSavedAndLoadedBack()
        {
            LoadAsOnANewStart();
            game.Do(() => { Game1.State = GameState.Title; game.Game.menu.Init(game.Game.Content); });
            // Three Downs from the first title item reach the fourth, Settings.
            for (int i = 0; i < 3; i++) game.Press(Keys.Down);
            game.Press(Keys.A);
            Assert.Equal(GameState.Settings, game.Get(() => Game1.State));

            float music = game.Get(() => Game1.saveGameData.MusicVolume);
            // The volume follows a held d-pad; the volume choice counts once however long it is held.
            game.Hold(Keys.Down, 10);
            game.Hold(Keys.Right, 20);
            Assert.Equal(music, game.Get(() => Game1.saveGameData.MusicVolume));
            Assert.InRange(game.Get(() => Game1.saveGameData.SoundVolume), 0.6f, 0.8f);
            // Held C, Q and H are expected to raise brightness, shrink the screen and move it
            // right of 640. X turns the tip off.
            game.Hold(Keys.C, 20);
            game.Hold(Keys.Q, 20);
            game.Hold(Keys.H, 20);
            game.Press(Keys.X);
            SaveGameData changed = game.Get(() => Game1.saveGameData);
            Assert.True(changed.Brightness > 1.1f);
            Assert.True(changed.ScreenSize < 1.0f);
            Assert.True(changed.ScreenPosition.X > 640.0f);
            Assert.False(changed.ShowTip);

            // A saves the changes and returns to the title; the reload then finds the same values.
            game.Press(Keys.A);
            game.Frames(10);
            Assert.Equal(GameState.Title, game.Get(() => Game1.State));

            LoadAsOnANewStart();
            SaveGameData loaded = game.Get(() => Game1.saveGameData);
            Assert.Equal(changed.SoundVolume, loaded.SoundVolume);
            Assert.Equal(changed.Brightness, loaded.Brightness);
            Assert.Equal(changed.ScreenPosition, loaded.ScreenPosition);
            Assert.False(loaded.ShowTip);

            // B leaves without keeping what was changed; Y brings the defaults back.
            game.Do(() => { Game1.oldSaveGameData = Game1.saveGameData; Game1.State = GameState.Settings; });
            game.Press(Keys.Y);
            Assert.Equal(1.0f, game.Get(() => Game1.saveGameData.Brightness));
            game.Press(Keys.B);
            Assert.Equal(GameState.Title, game.Get(() => Game1.State));
            Assert.Equal(changed.Brightness, game.Get(() => Game1.saveGameData.Brightness));
            Assert.Equal(changed.SoundVolume * CyviLixG.MaxVolume, game.Get(() => Microsoft.Xna.Framework.Audio.SoundEffect.MasterVolume), 3);
        }

        [Fact]
        public void ASaveThatFailsToLoadShowsTheMessageAndTurnsStorageOff()
        {
            LoadAsOnANewStart();
            // An unclosed document with non-numeric brightness fails to load. The press-start load
            // shows a message in Dynamic state, and A dismisses it to the title.
            File.WriteAllText(SaveFile, "<SaveGameData><Brightness>bright</Brightness>");
            game.Do(() => Game1.State = GameState.PreTitle);
            game.Press(Keys.Enter);
            game.Frames(10);
            Assert.Equal(GameState.Dynamic, game.Get(() => Game1.State));
            game.Press(Keys.A);
            Assert.Equal(GameState.Title, game.Get(() => Game1.State));

            game.Do(() => Storage.StartSaving());
            // With storage off, a save finishes at once and leaves the broken file untouched. The
            // file is then deleted so later loads start afresh.
            Assert.True(game.Get(() => Storage.IsFinished()));
            Assert.StartsWith("<SaveGameData><Brightness>bright", File.ReadAllText(SaveFile));
            File.Delete(SaveFile);
        }
    }
}
