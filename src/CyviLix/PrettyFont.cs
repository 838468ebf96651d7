/*
 * Draws text from a bitmap font strip. Init reads the texture's alpha, treats each run of columns
 * holding any opaque pixel as one glyph, and maps the runs from left to right onto the given
 * characters. All glyphs share one vertical band. DrawString and MeasureStringX then walk the text
 * and place each glyph after the previous glyph's width plus the gap. Init must run before drawing
 * or measuring. Spaces use the width of the 'Z' glyph, so the character list needs a 'Z'.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Text;

namespace CyviLix
{
    class PrettyFont
    {
        Dictionary<char, Rectangle> _pos;
        Texture2D tFont;
        int gap;
        int height;

        /// <summary>
        /// Init resets the gap to 3, so a value set here only lasts when SetGap is called after
        /// Init.
        /// </summary>
        public void SetGap(int theGap)
        {
            gap = theGap;
        }

        public void Init(Texture2D theTexture, string theChars)
        {
            Init(theTexture, theChars.ToCharArray());
        }

        public void Init(Texture2D theTexture, char[] theChars)
        {
            Color[] pixelData = new Color[theTexture.Width * theTexture.Height];
            int top = -1;
            int bottom = -1;
            _pos = new Dictionary<char, Rectangle>();
            gap = 3;
            tFont = theTexture;

            int textureWidth = theTexture.Width;
            int textureHeight = theTexture.Height;

            theTexture.GetData<Color>(pixelData);

            // Copies the row-major pixel array into a column-major array, so the glyph scan can
            // test one whole column at a time.
            Color[][] surfaceColors = new Color[textureWidth][];

            for (int x = 0; x < textureWidth; x++)
            {
                surfaceColors[x] = new Color[textureHeight];
                for (int y = 0; y < textureHeight; y++)
                {
                    surfaceColors[x][y] = pixelData[x + (y * textureWidth)];
                }
            }

            for (int y = 0; y < textureHeight; y++)
            {
                for (int x = 0; x < textureWidth; x++)
                {
                    // top is the first row with any opaque pixel and bottom the last, shared by
                    // all glyphs. height counts both, so a glyph spanning rows 2..17 gives
                    // height 16.
                    if (surfaceColors[x][y].A > 0)
                    {
                        if (top == -1) { top = y; }
                        if (bottom == -1 || y > bottom) { bottom = y; }
                    }
                }
            }

            height = bottom - top + 1;
            int currentIndex = 0;
            int spotStart = -1;

            // A glyph ends at the first fully transparent column after opaque ones. Opaque columns
            // 4 to 9 followed by an empty column 10 give a rectangle at x 4 with width 6. A run
            // that reaches the right edge of the texture has no closing column and is not
            // recorded.
            for (int x = 0; x < textureWidth; x++)
            {
                bool hasPixels = false;
                for (int y = 0; y < textureHeight; y++)
                {
                    if (surfaceColors[x][y].A > 0)
                    {
                        hasPixels = true;
                    }
                }
                if (hasPixels && spotStart == -1) { spotStart = x; }
                else if (!hasPixels && spotStart != -1)
                {
                    // Each run takes the next character, so the strip must not hold more runs than
                    // there are characters. A repeated character makes Dictionary.Add throw.
                    _pos.Add(theChars[currentIndex], new Rectangle(spotStart, top, x - spotStart, height));
                    spotStart = -1;
                    currentIndex++;
                }
            }
        }

        public void DrawString(SpriteBatch sbatch, Vector2 thePos, string theText, Color theColor, float theDepth)
        {
            DrawString(sbatch, thePos, theText.ToCharArray(), theColor, theDepth);
        }

        public void DrawString(SpriteBatch sbatch, Vector2 thePos, char[] theChars, Color theColor, float theDepth)
        {
            float xOffset = 0;
            for (int i = 0; i < theChars.Count(); i++)
            {
                if (theChars[i] == ' ')
                { 
                    // A space draws nothing and only advances by the width of the 'Z' glyph plus
                    // the gap.
                    xOffset += _pos['Z'].Width + gap;
                }
                else
                {
                    // Every glyph is drawn at the same y with its stored source rectangle. A
                    // character missing from the map throws KeyNotFoundException.
                    sbatch.Draw(tFont, thePos + new Vector2(xOffset, 0), _pos[theChars[i]], theColor, 0, new Vector2(0, 0), 1.0f, SpriteEffects.None, theDepth);
                    xOffset += _pos[theChars[i]].Width + gap;
                }
            }
        }

        /// <summary>
        /// Works like the char[] overload but indexes the StringBuilder directly instead of copying
        /// it to an array.
        /// </summary>
        public void DrawString(SpriteBatch sbatch, Vector2 thePos, StringBuilder theStr, Color theColor, float theDepth)
        {
            float xOffset = 0;
            for (int i = 0; i < theStr.Length; i++)
            {
                if (theStr[i] == ' ')
                {
                    xOffset += _pos['Z'].Width + gap;
                }
                else
                {
                    sbatch.Draw(tFont, thePos + new Vector2(xOffset, 0), _pos[theStr[i]], theColor, 0, new Vector2(0, 0), 1.0f, SpriteEffects.None, theDepth);
                    xOffset += _pos[theStr[i]].Width + gap;
                }
            }
        }

        public int MeasureStringX(string theStr)
        {
            return MeasureStringX(theStr.ToCharArray());
        }

        public int MeasureStringX(StringBuilder theStr)
        {
            int w = 0;
            for (int i = 0; i < theStr.Length; i++)
            {
                // The gap is added before every glyph except the first. With widths 5 and 7 and
                // gap 3, "AB" measures 5 + 3 + 7 = 15, with no trailing gap.
                w += w == 0 ? 0 : gap;
                w += _pos[theStr[i] == ' ' ? 'Z' : theStr[i]].Width;
            }
            return w;
        }

        public int MeasureStringX(char[] theChars)
        {
            int w = 0;
            for (int i = 0; i < theChars.Count(); i++)
            {
                w += w == 0 ? 0 : gap;
                w += _pos[theChars[i] == ' ' ? 'Z' : theChars[i]].Width;
            }
            return w;
        }

        /// <summary>
        /// Returns the shared band height that Init computed, the same for every glyph.
        /// </summary>
        public int MeasureStringY()
        {
            return height;
        }
    }
}
