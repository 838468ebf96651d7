/*
 * Holds one global error flag and message: SetException raises it, Init clears it, and
 * Storage.Load checks it after deserializing, clears it and rethrows the message as an exception.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using CyviLix;

namespace AirportAnarchy
{
    static class ExceptionHandler
    {
        #region Vars
        public static bool IsException;
        public static string ExceptionMessage;
        #endregion

        public static void Init()
        {
            IsException = false;
        }

        public static void SetException(string theEx)
        {
            IsException = true;
            ExceptionMessage = theEx;
        }
    }

}
