#region File Description
//-----------------------------------------------------------------------------
// TipController.cs
//
// This object provides tips to the player
//
// Created 23/3/13
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using CyviLix;
#endregion

namespace AirportAnarchy {
    static class TipController {
        /// <summary>
        /// Each tip is a list of lines drawn together as one block, and tipptr selects the current
        /// tip. Init must run before Add.
        /// </summary>
        static List<List<string>> tips;
        static int tipptr = 0;

        public static void Init() {
            tips = new List<List<string>>();
        }

        public static void Add(List<string> theTip) {
            tips.Add(theTip);
        }

        /// <summary>
        /// Picks a starting tip by passing the tip count to RNG.randInt.
        /// </summary>
        public static void RandomizePtr() {
            tipptr = RNG.randInt(tips.Count());
        }

        public static void NextTip() {
            // Advances cyclically; after the last tip, the modulo wraps back to index 0.
            tipptr++;
            tipptr %= tips.Count();
        }

        public static void DrawTip(SpriteBatch sbatch, PrettyFont theFont, Vector2 thePos) {
            int c = tips[tipptr].Count();
            if(c > 0) {
                int ydist = theFont.MeasureStringY();
                for(int i = 0; i < c; i++) {
                    // Each line is centred horizontally on thePos. Vertically, the block is raised
                    // by half of ydist * (c - 1) and lowered by half a line height. With ydist 20
                    // and three lines, the y offsets are 10 - 20 + (i - 1) * 20, giving -30, -10
                    // and 10.
                    theFont.DrawString(sbatch, thePos -
                        new Vector2(theFont.MeasureStringX(tips[tipptr][i]) / 2, 
                        -theFont.MeasureStringY() / 2) -
                        new Vector2(0, (ydist * (c - 1))/2) +
                        new Vector2(0, ((i - 1) * ydist)),
                        tips[tipptr][i], Color.SeaShell, CyviLixG.Layer_UI);
                }
            }
        }

    }
}
