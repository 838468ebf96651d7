/*
 * Binds each game action to its own Input object, created the first time the action is used.
 * Bindings come from the gamepad, keyboard or helper methods, and IsPressed queries them per
 * player. BeginUpdate, EndUpdate and GetLeftAxis pass straight through to Input's static methods.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;

namespace AirportAnarchy
{
	class GameInput
	{
		private Dictionary<CyviLix.Const.Action, Input> mInputs = new Dictionary<CyviLix.Const.Action, Input>();

		public GameInput()
		{
		}

		/// <summary>
		/// Creating the entry on first use means adding a binding never fails for a new action.
		/// </summary>
		public Input MyInput(CyviLix.Const.Action theAction)
		{
			if (!mInputs.ContainsKey(theAction)) {
				mInputs.Add(theAction, new Input());
			}
            return mInputs[theAction];
		}
        public void BeginUpdate() {
            Input.BeginUpdate();
        }
        public void EndUpdate() {
            Input.EndUpdate();
        }
        /// <summary>
        /// An action with no bindings reports not pressed instead of throwing.
        /// </summary>
        public bool IsPressed(CyviLix.Const.Action theAction, PlayerIndex thePlayer) {
            if (!mInputs.ContainsKey(theAction)) {
                return false;
            }
            return (mInputs[theAction]).IsPressed(thePlayer);
        }

        public Vector2 GetLeftAxis(PlayerIndex thePlayer) {
            return Input.GetLeftAxis(thePlayer);
        }


        public void AddGamePadInput(CyviLix.Const.Action theAction, Buttons theButton, Boolean isReleasedPreviously) {
			MyInput(theAction).AddGamepadInput(theButton, isReleasedPreviously);
		}

		public void AddKeyboardInput(CyviLix.Const.Action theAction, Keys theKey, Boolean isReleasedPreviously) {
			MyInput(theAction).AddKeyboardInput(theKey, isReleasedPreviously);
		}
        
		/// <summary>
		/// InputType Both adds the gamepad button and the keyboard key to the same action.
		/// </summary>
		public void AddInput(GameInputHelper theHelper)
		{
			if ((theHelper.InputType == InputType.Gamepad) || (theHelper.InputType == InputType.Both))
			{
				MyInput(theHelper.Action).AddGamepadInput(theHelper.Button, theHelper.isReleasedPreviously);
			}
			if ((theHelper.InputType == InputType.Keyboard) || (theHelper.InputType == InputType.Both))
			{
				MyInput(theHelper.Action).AddKeyboardInput(theHelper.Key, theHelper.isReleasedPreviously);
			}
		}

	}
}
