/*
 * One high-score entry, holding a numeric score, its display string and a name.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace CyviLix
{
    public struct HighScore
    {
        public int Score;
        public string ScoreString;
        public string Name;
    }
}
