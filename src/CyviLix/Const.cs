/*
 * Holds the Action enum that Menu passes to Player.IsPressed, two negative integer constants, an
 * endless-mode penalty count and the gamepad dead-zone mode.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;


using AirportAnarchy;

namespace CyviLix
{
    static class Const
    {
        /// <summary>
        /// None is 0 and the other members count up from 1 in declaration order, so inserting a
        /// member shifts the value of every member after it.
        /// </summary>
        public enum Action
        {
            None = 0,
            Debug,
            Y,
            A,
            B,
            X,
            Start,
            Pause,
            Left,
            Right,
            Up,
            Down,
            SpeedUpReticule,
            ShowScore,
            ShowTips,
            MenuUp,
            MenuDown,
            RB,
            LB,
            ResizeScreenIn, ResizeScreenOut,
            MoveScreenUp, MoveScreenDown, MoveScreenLeft, MoveScreenRight,
            VolMenu, VolInc, VolDec, HoldLT, HoldRT,
            Back,
            LS

        }



        public const int CRASH = -40000;
        public const int ABORT_LANDING = -5000;
        /// <summary>
        /// Spawn decay steps that an aborted landing costs in endless mode.
        /// </summary>
        public const int ABORT_LANDING_PENALTY_COUNT = 5;

        /// <summary>
        /// IndependentAxes is the XNA mode that applies the dead zone to each stick axis
        /// separately.
        /// </summary>
        public const GamePadDeadZone GDDeadZone = GamePadDeadZone.IndependentAxes;


    }
}
