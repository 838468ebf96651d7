// Stand-in for the console's sign-in and marketplace service (Microsoft.Xna.Framework.GamerServices),
// which this machine does not have. It answers unpaid: the game is in trial mode and nobody is
// signed in, so a purchase request ends in the warning message box, which is written to the console.
using System;
using System.Threading;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon { Warning }

    public static class Guide
    {
        /// <summary>True while a message box is open, from its Begin to its End.</summary>
        public static bool IsVisible { get; private set; }

        /// <summary>Only a test's own call sets this to false.</summary>
        public static bool SimulateTrialMode = true;

        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Marketplace ({0}): no marketplace on this machine", player);
        }

        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text,
            string[] buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            IsVisible = true;
            Console.WriteLine("[{0}] {1}: {2} ({3})", icon, title, text, string.Join(", ", buttons));
            var result = new CompletedResult(state, (int?)focusButton);
            if (callback != null) callback(result);
            return result;
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            IsVisible = false;
            return (int?)((CompletedResult)result).Value;
        }
    }

    public static class Gamer
    {
        public static readonly SignedInGamerCollection SignedInGamers = new SignedInGamerCollection();
    }

    /// <summary>Nobody is signed in on any pad.</summary>
    public class SignedInGamerCollection
    {
        public SignedInGamer this[PlayerIndex index] { get { return null; } }
    }

    public class SignedInGamer
    {
        public bool IsSignedInToLive;
        public GamerPrivileges Privileges = new GamerPrivileges();
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent;
    }

    /// <summary>An operation that finished when it was begun.</summary>
    internal class CompletedResult : IAsyncResult
    {
        public readonly object Value;
        public CompletedResult(object state, object value) { AsyncState = state; Value = value; }
        public object AsyncState { get; private set; }
        public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
        public bool CompletedSynchronously { get { return true; } }
        public bool IsCompleted { get { return true; } }
    }
}
