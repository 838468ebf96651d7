#region File Description
//-----------------------------------------------------------------------------
// Floater.cs
//
// This object displays floating scores onscreen
//
// Created 8/5/13
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CyviLix;
#endregion

namespace AirportAnarchy {
    internal static class Floater {
        /// <summary>
        /// Digits and the secs glyph are tinted by sign. NEGATIVE (red) is for scores below zero.
        /// POSITIVE (dark blue) is for zero and above, because Draw treats a score as positive when
        /// its absolute value equals the score itself.
        /// </summary>
        static readonly Color NEGATIVE = new Color(255, 0, 0);
        static readonly Color POSITIVE = new Color(0, 0, 139);

        /// <summary>
        /// This is the lifetime given to floaters added through the two-argument Add. Update
        /// subtracts elapsed time from it and switches the entry off once it reaches zero or below.
        /// </summary>
        public const float DEFAULT_TTL = 2.0f;
        const float FLOAT_SPEED = 15.0f; // This sets how fast floaters float

        /// <summary>
        /// Every Draw call uses this scale. An 8-pixel glyph drawn at 1.25 comes out 10 pixels
        /// wide, which matches SPACER, so neighbouring digits sit edge to edge.
        /// </summary>
        const float SIZE_FACTOR = 1.25f;

        const float SPACER = 10.0f;

        /// <summary>
        /// Expired entries stay in this pool marked inactive, and Add reuses them, so the list only
        /// grows until Reset clears it. It is null until Init runs, so Init must come before Add,
        /// Update, Draw or Reset.
        /// </summary>
        static List<FloaterDets> floaters;
        static Texture2D font;
        static Texture2D secs;

        // * General
        public static void Init(ContentManager thecm) {
            // In the digit sheet, glyph n starts at x = n * 9 and is 8 pixels wide. Negative
            // scores draw the glyph at x = 90, just after the ten digits.
            font = thecm.Load<Texture2D>("fonts/floater");
            secs = thecm.Load<Texture2D>("fonts/secs");
            floaters = new List<FloaterDets>();
        }

        public static void Reset() {
            floaters.Clear();
        }

        // * Add routines
        public static void Add(int theScore, Vector2 thePos) {
            Add(theScore, thePos, DEFAULT_TTL, true);
        }

        public static void Add(int theScore, Vector2 thePos, float theTTL, bool theActive) {
            Add(theScore, thePos, theTTL, theActive, false);
        }
        /// <summary>
        /// Builds a floater whose x position is pulled left by half its estimated width. With
        /// theActive false, the entry is stored but neither updated nor drawn, and the next Add may
        /// overwrite it at once.
        /// </summary>
        public static void Add(int theScore, Vector2 thePos, float theTTL, bool theActive, bool theSecs) {
            bool added = false;
            float offset = SPACER, mathoffset;
            // There is a much better way to do this but this is about 
            // half the number of characters of the alternative http://stackoverflow.com/a/1360716
            // Basically this sets the offset in pixels to get the floaters centred on the plane
            // the check for 100s is there as it looks like all the other floaters are too far over when you get up to 100s
            if(Math.Abs(theScore) > 9999) {
                offset = 50.0f;
            } else if(Math.Abs(theScore) > 999) {
                offset = 40.0f;
            } else if(Math.Abs(theScore) > 99) {
                offset = 30.0f;
            } else if(Math.Abs(theScore) > 9) {
                offset = 20.0f;
            }
            if(theScore < 0) { // Accomodate the minus sign
                offset += SPACER;
            }
            // Example: a score of 150 gives offset 30 and mathoffset 15 * 1.25 = 18.75, so the
            // floater lands at thePos + (6.25, -28). A score of -5 gives offset 10 + 10 = 20 and
            // mathoffset 12.5, so it lands at thePos + (12.5, -28).
            mathoffset = offset/2 * SIZE_FACTOR;
            // This gets the floaters centred on the plane

            // First we need to see if we can put a new score in a used slot
            for(int i = 0; i < floaters.Count; i++) {
                // The first inactive slot wins and its fields are overwritten in place. This works
                // because FloaterDets is a class, so the list holds references.
                if(!floaters[i].Active) {
                    // A reused slot takes theActive, as a new entry does.
                    floaters[i].Active = theActive;
                    floaters[i].Score = theScore;
                    floaters[i].Position = thePos + new Vector2(20.0f - mathoffset + 5, -28.0f);
                    floaters[i].TTL = theTTL;
                    floaters[i].Secs = theSecs;
                    added = true;
                    break;
                }
            }
            if(!added) {
                // No inactive slot was found, so the pool grows by one entry.
                floaters.Add(new FloaterDets(theScore, thePos + new Vector2(20.0f - mathoffset + 5, -28.0f), theTTL, theActive, theSecs));
            }
        }

        public static void Update(float gametime) {
            for(int i = 0; i < floaters.Count; i++) {
                if(floaters[i].Active) {

                    // Expired entries are switched off rather than removed. This keeps indices
                    // stable while looping and leaves the slot for Add to reuse.
                    floaters[i].TTL -= gametime;
                    if(floaters[i].TTL <= 0.0f) {
                        floaters[i].Active = false;
                    } else {
                        // Subtracting from Y moves the floater up the screen by FLOAT_SPEED per
                        // unit of gametime.
                        floaters[i].Position.Y -= (gametime * FLOAT_SPEED);
                    }
                }
            }
        }

        public static void Draw(SpriteBatch sbatch) {
            for(int i = 0; i < floaters.Count; i++) {
                if(floaters[i].Active) {
                    // Only the magnitude is split into digits. The sign is shown through the
                    // colour and the separate glyph drawn after the loop.
                    int score = Math.Abs(floaters[i].Score);
                    bool positive = Math.Abs(floaters[i].Score) == floaters[i].Score;
                    int linc = 0;
                    // The secs glyph is placed 20 pixels to the right of Position, which is to the
                    // right of the ones digit.
                    if(floaters[i].Secs) {
                        sbatch.Draw(secs,
                            floaters[i].Position + new Vector2(20.0f, 0.0f),
                            null, 
                            positive ? POSITIVE : NEGATIVE, 
                            0,
                            new Vector2(0.0f, 0.0f),
                            SIZE_FACTOR, 
                            SpriteEffects.None, 
                            CyviLixG.Layer_Floater);
                        sbatch.Draw(secs,
                            floaters[i].Position + new Vector2(1, -1) + new Vector2(20.0f, 0.0f),
                            null, 
                            positive ? POSITIVE : NEGATIVE, 
                            0,
                            new Vector2(0.0f, 0.0f),
                            SIZE_FACTOR, 
                            SpriteEffects.None, 
                            CyviLixG.Layer_Floater);
                    }
                    // Digits are emitted least significant first, each one SPACER pixels further
                    // left. For example, 150 draws 0 at Position, 5 at x - 10 and 1 at x - 20. A
                    // score of 0 skips the loop and draws no digits.
                    while(score > 0) {
                        int digit = score % 10;
                        sbatch.Draw(font,
                            floaters[i].Position - new Vector2(SPACER * linc, 0),
                            new Rectangle(digit * 9, 0, 8, 8),
                            positive ? POSITIVE : NEGATIVE,
                            0,
                            new Vector2(0.0f, 0.0f),
                            SIZE_FACTOR,
                            SpriteEffects.None,
                            CyviLixG.Layer_Floater);
                        // Each glyph is drawn a second time, shifted one pixel right and one pixel
                        // up, in the same colour.
                        sbatch.Draw(font,
                            floaters[i].Position + new Vector2(1, -1) - new Vector2(SPACER * linc, 0),
                            new Rectangle(digit * 9, 0, 8, 8),
                            positive ? POSITIVE : NEGATIVE,
                            0,
                            new Vector2(0.0f, 0.0f),
                            SIZE_FACTOR,
                            SpriteEffects.None,
                            CyviLixG.Layer_Floater);
                        score /= 10;
                        linc++;
                    }
                    // At this point linc equals the number of digits drawn, so this glyph lands
                    // one SPACER to the left of the leading digit.
                    if(floaters[i].Score < 0) {
                        sbatch.Draw(font,
                            floaters[i].Position - new Vector2(SPACER * linc, 0),
                            new Rectangle(90, 0, 8, 8),
                            positive ? POSITIVE : NEGATIVE,
                            0,
                            new Vector2(0.0f, 0.0f),
                            SIZE_FACTOR,
                            SpriteEffects.None,
                            CyviLixG.Layer_Floater);
                        sbatch.Draw(font,
                            floaters[i].Position + new Vector2(1, -1) - new Vector2(SPACER * linc, 0),
                            new Rectangle(90, 0, 8, 8),
                            positive ? POSITIVE : NEGATIVE,
                            0,
                            new Vector2(0.0f, 0.0f),
                            SIZE_FACTOR,
                            SpriteEffects.None,
                            CyviLixG.Layer_Floater);
                    }
                }
            }
        }
    }

    internal class FloaterDets {
        public int Score;
        public Vector2 Position;
        public float TTL;
        public bool Active;
        public bool Secs;

        public FloaterDets(int theScore, Vector2 thePos, float theTTL, bool theActive, bool theSecs) {
            Score = theScore;
            Position = thePos;
            TTL = theTTL;
            Active = theActive;
            Secs = theSecs;
        }
    }
}
