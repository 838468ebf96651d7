// Stand-in for the console's game pad, which this machine does not have. It attaches an SDL virtual
// game controller in the game's process (SDL is the library MonoGame already runs on) and mirrors
// the keyboard on it every frame, so GamePad reports a connected pad whose buttons, d-pad, sticks
// and triggers follow the keys listed in the README.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace AirportAnarchy
{
    class VirtualGamePad : GameComponent
    {
        const string SDL = "libSDL2-2.0.so.0";
        [DllImport(SDL)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(SDL)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(SDL)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
        [DllImport(SDL)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);

        // SDL's game controller buttons in its own order: A, B, X, Y, Back, Guide, Start, left and
        // right stick, left and right shoulder, d-pad up, down, left, right.
        static readonly Keys[] ButtonKeys =
        {
            Keys.A, Keys.B, Keys.X, Keys.Y, Keys.Escape, Keys.None, Keys.Enter, Keys.LeftShift, Keys.R,
            Keys.Q, Keys.E, Keys.Up, Keys.Down, Keys.Left, Keys.Right,
        };

        /// <summary>Keys held on top of the keyboard's, for a test's own presses.</summary>
        public readonly HashSet<Keys> Held = new HashSet<Keys>();

        IntPtr joystick;

        public VirtualGamePad(Game game) : base(game) { }

        public override void Initialize()
        {
            joystick = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, ButtonKeys.Length, 0));
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            var keyboard = Keyboard.GetState();
            Func<Keys, bool> down = k => k != Keys.None && (keyboard.IsKeyDown(k) || Held.Contains(k));
            for (int i = 0; i < ButtonKeys.Length; i++)
                SDL_JoystickSetVirtualButton(joystick, i, (byte)(down(ButtonKeys[i]) ? 1 : 0));
            // Axes: left stick X and Y, right stick X and Y (Y grows downward), left and right trigger.
            SDL_JoystickSetVirtualAxis(joystick, 0, Axis(down(Keys.J), down(Keys.L)));
            SDL_JoystickSetVirtualAxis(joystick, 1, Axis(down(Keys.I), down(Keys.K)));
            SDL_JoystickSetVirtualAxis(joystick, 2, Axis(down(Keys.F), down(Keys.H)));
            SDL_JoystickSetVirtualAxis(joystick, 3, Axis(down(Keys.T), down(Keys.G)));
            SDL_JoystickSetVirtualAxis(joystick, 4, down(Keys.Z) ? short.MaxValue : short.MinValue);
            SDL_JoystickSetVirtualAxis(joystick, 5, down(Keys.C) ? short.MaxValue : short.MinValue);
            base.Update(gameTime);
        }

        static short Axis(bool negative, bool positive)
        {
            return (short)((positive ? short.MaxValue : 0) - (negative ? short.MaxValue : 0));
        }
    }
}
