using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using CyviLix;

namespace AirportAnarchy
{
    /// <summary>
    /// The pad buttons and keys bound to one action. The keyboard and pad states are taken once a
    /// frame in BeginUpdate and kept as last frame's in EndUpdate, so every action reads the same
    /// frame. A binding with isReleasedPreviously counts only in the frame it goes down; one
    /// without counts in every frame it is held.
    /// </summary>
    class Input
    {
        static KeyboardState keyboard, oldKeyboard;
        static GamePadState[] pads = new GamePadState[4];
        static GamePadState[] oldPads = new GamePadState[4];

        private List<KeyValuePair<Buttons, bool>> buttons = new List<KeyValuePair<Buttons, bool>>();
        private List<KeyValuePair<Keys, bool>> keys = new List<KeyValuePair<Keys, bool>>();

        public static void BeginUpdate()
        {
            keyboard = Keyboard.GetState();
            for (int i = 0; i < pads.Length; i++)
            {
                pads[i] = GamePad.GetState((PlayerIndex)i, CyviLixG.GDDeadZone);
            }
        }

        public static void EndUpdate()
        {
            oldKeyboard = keyboard;
            pads.CopyTo(oldPads, 0);
        }

        public static Vector2 GetLeftAxis(PlayerIndex thePlayer)
        {
            return pads[(int)thePlayer].ThumbSticks.Left;
        }

        public void AddGamepadInput(Buttons theButton, bool isReleasedPreviously)
        {
            buttons.Add(new KeyValuePair<Buttons, bool>(theButton, isReleasedPreviously));
        }

        public void AddKeyboardInput(Keys theKey, bool isReleasedPreviously)
        {
            keys.Add(new KeyValuePair<Keys, bool>(theKey, isReleasedPreviously));
        }

        public bool IsPressed(PlayerIndex thePlayer)
        {
            GamePadState pad = pads[(int)thePlayer];
            GamePadState oldPad = oldPads[(int)thePlayer];
            foreach (var b in buttons)
            {
                if (pad.IsButtonDown(b.Key) && (!b.Value || oldPad.IsButtonUp(b.Key)))
                {
                    return true;
                }
            }
            foreach (var k in keys)
            {
                if (keyboard.IsKeyDown(k.Key) && (!k.Value || oldKeyboard.IsKeyUp(k.Key)))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
