/*
 * Holds one Const.Action together with a gamepad button, a keyboard key, an InputType and a flag
 * for an earlier release.
 */
using System;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace AirportAnarchy
{
    struct GameInputHelper
    {
        public CyviLix.Const.Action Action;
        public Buttons Button;
        public Keys Key;
        public bool isReleasedPreviously;
        public InputType InputType;
    }
}
