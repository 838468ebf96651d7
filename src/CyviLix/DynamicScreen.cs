/*
 * Shows a full-screen page of centred message lines over a fixed background. Init loads the
 * background and font and must run first, because SetupScreen measures each line with that font.
 * SetupScreen stores the lines, their positions, the colour and the state to move to next, and
 * Draw paints them. Storage fills this screen with its error text and then switches Game1 to the
 * Dynamic state.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using AirportAnarchy;

namespace CyviLix
{
    static class DynamicScreen
    {
        #region Vars

        static List<string> mainMessages;
        static List<Vector2> mainMessagePos;
        
        static Texture2D background;
        static SpriteFont mainFont;
        static Color mainColor;

        static int mainYOffsetInc;

        public static GameState NextScreen;

        #endregion

        public static void Init(ContentManager thecm)
        {
            background = thecm.Load<Texture2D>("CoverArt/dynamic");
            mainYOffsetInc = 40;
            mainFont = thecm.Load<SpriteFont>("fonts/dynamic");
        }

        public static void SetupScreen(GameState theState, Color theColor, string[] theMessages)
        {
            var t1 = new List<string>();
            var t2 = new List<Vector2>();

            NextScreen = theState;
            mainColor = theColor;

            for (int i = 0; i < theMessages.Length; i++)
            {
                t1.Add(theMessages[i]);
                // Centres the line horizontally on CyviLixG.XRes and truncates the result to whole
                // pixels.
                var xPos = (int)((CyviLixG.XRes - mainFont.MeasureString(theMessages[i]).X) / 2);
                // Lines sit mainYOffsetInc apart, and the block starts above y 360 by half the
                // line count using integer division; four lines at 40 give y values 280, 320, 360
                // and 400.
                var yPos = 360 - (theMessages.Length/2)*mainYOffsetInc + i*mainYOffsetInc;
                t2.Add(new Vector2(xPos, yPos));
            }

            // Both lists are built completely before either is stored, so Draw always finds one
            // position for each message at the same index.
            mainMessages = t1;
            mainMessagePos = t2;
        }

        public static void Draw(SpriteBatch sbatch)
        {
            sbatch.Draw(background, new Vector2(0, 0), null, Color.White,
                        0, new Vector2(0, 0), 1.0f, SpriteEffects.None, CyviLixG.Layer_Background);

            for (int i = 0; i < mainMessages.Count; i++)
            {
                sbatch.DrawStringShadow(mainFont, mainMessages[i], mainMessagePos[i], mainColor, 0.0f, new Vector2(0, 0), 1.0f, SpriteEffects.None, CyviLixG.Layer_UI);
            }
        }
    }
}
