using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CyviLix;
using Action = CyviLix.Const.Action;

namespace AirportAnarchy
{
    /// <summary>
    /// Keeps the high score tables in Game1.saveGameData.ScoreList (table mode * 10 + airport),
    /// lets the player enter a name for a new entry and draws the tables.
    /// </summary>
    static class HighScoreController
    {
        public const int NUM_SCORES = 6;
        private const int NAME_LENGTH = 8;
        private const string NAME_CHARS = " ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

        private static readonly string[] modeNames = { "Arcade", "Endless" };
        private static readonly string strHighScores = "High Scores";

        /// <summary>
        /// Airport names in load order; the index is the airport's.
        /// </summary>
        private static List<string> airportNames = new List<string>();

        private static char[] name = "A       ".ToCharArray();
        private static int cursor;

        private static PrettyFont bigFont;
        private static PrettyFont font;

        public static void Init(ContentManager cm)
        {
            airportNames.Clear();

            bigFont = new PrettyFont();
            bigFont.Init(cm.Load<Texture2D>("fonts/menubigfont"),
                "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz-=.!?0123456789[]{}()\"_:*+'");
            font = new PrettyFont();
            font.Init(cm.Load<Texture2D>("fonts/menufont"),
                "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz-=.!?0123456789[]{}()\"_:*+'/,");
        }

        public static void AddAirportName(string theName)
        {
            airportNames.Add(theName);
        }

        /// <summary>
        /// Puts the entry below every entry with the same or a higher score and keeps the best six.
        /// </summary>
        public static void AddHighScore(int thePtr, string theName, int theScore, string theDisplay)
        {
            List<HighScore> scores = Game1.saveGameData.ScoreList[thePtr];
            int i = 0;
            while (i < scores.Count && scores[i].Score >= theScore)
            {
                i++;
            }
            scores.Insert(i, new HighScore { Name = theName, Score = theScore, ScoreString = theDisplay });
            if (scores.Count > NUM_SCORES)
            {
                scores.RemoveRange(NUM_SCORES, scores.Count - NUM_SCORES);
            }
        }

        public static string GetName()
        {
            return new string(name).TrimEnd();
        }

        /// <summary>
        /// Up and Down change the letter under the cursor, Left and Right move the cursor.
        /// </summary>
        public static void Update(Player thePlayer)
        {
            int letter = NAME_CHARS.IndexOf(name[cursor]);
            if (thePlayer.IsPressed(Action.Up))
            {
                name[cursor] = NAME_CHARS[(letter + 1) % NAME_CHARS.Length];
            }
            else if (thePlayer.IsPressed(Action.Down))
            {
                name[cursor] = NAME_CHARS[(letter + NAME_CHARS.Length - 1) % NAME_CHARS.Length];
            }
            else if (thePlayer.IsPressed(Action.Left))
            {
                cursor = (cursor == 0) ? 0 : cursor - 1;
            }
            else if (thePlayer.IsPressed(Action.Right))
            {
                cursor = (cursor == NAME_LENGTH - 1) ? cursor : cursor + 1;
            }
        }

        /// <summary>
        /// The name being entered, under "Enter Your Name"; a blank place shows as '_', and the
        /// cursor's place is yellow.
        /// </summary>
        public static void Draw(SpriteBatch sbatch)
        {
            int width = font.MeasureStringX("W") + 4;
            Vector2 pos = new Vector2(640 - width * NAME_LENGTH / 2, 460);
            for (int i = 0; i < NAME_LENGTH; i++)
            {
                string c = (name[i] == ' ') ? "_" : name[i].ToString();
                font.DrawString(sbatch, pos + new Vector2(i * width + (width - font.MeasureStringX(c)) / 2, 0), c,
                    (i == cursor) ? Color.Yellow : Color.White, CyviLixG.Layer_UI);
            }
        }

        /// <summary>
        /// Draws table mode * 10 + level: the airport's name, the mode and the six entries.
        /// </summary>
        public static void Draw(SpriteBatch sbatch, int level, int mode)
        {
            List<HighScore> scores = Game1.saveGameData.ScoreList[mode * 10 + level];

            bigFont.DrawString(sbatch, new Vector2(640 - bigFont.MeasureStringX(strHighScores) / 2, 20), strHighScores, Color.White, CyviLixG.Layer_Top);
            font.DrawString(sbatch, new Vector2(640 - font.MeasureStringX(airportNames[level]) / 2, 100), airportNames[level], Color.Yellow, CyviLixG.Layer_Top);
            font.DrawString(sbatch, new Vector2(640 - font.MeasureStringX(modeNames[mode]) / 2, 150), modeNames[mode], Color.DeepSkyBlue, CyviLixG.Layer_Top);

            for (int i = 0; i < scores.Count; i++)
            {
                float y = 240 + i * 60;
                string rank = (i + 1).ToString();
                font.DrawString(sbatch, new Vector2(360 - font.MeasureStringX(rank), y), rank, Color.Yellow, CyviLixG.Layer_Top);
                font.DrawString(sbatch, new Vector2(420, y), scores[i].Name, Color.White, CyviLixG.Layer_Top);
                font.DrawString(sbatch, new Vector2(920 - font.MeasureStringX(scores[i].ScoreString), y), scores[i].ScoreString, Color.White, CyviLixG.Layer_Top);
            }
        }
    }
}
