// Stand-in for the console's Microsoft.Xna.Framework.GamerServices (sign-in, the guide and the
// marketplace), which MonoGame does not have. It is not the console's service: this machine has no
// dashboard, so gamers are signed in and out through SignedInGamerCollection, and the marketplace
// answers unpaid.
#region Using Statements
using System;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The gamers signed in on this machine.
    /// </summary>
    public class Gamer
    {
        /// <summary>
        /// The gamer signed in on each controller.
        /// </summary>
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
    }

    /// <summary>
    /// One signed-in gamer or null per controller; nobody is signed in at start.
    /// </summary>
    public class SignedInGamerCollection
    {
        private readonly SignedInGamer[] gamers = new SignedInGamer[4];

        /// <summary>
        /// The gamer signed in on that controller, or null when nobody is.
        /// </summary>
        public SignedInGamer this[PlayerIndex index] { get { return gamers[(int)index]; } }

        /// <summary>
        /// Signs a gamer in on a controller, in place of the dashboard this machine lacks.
        /// </summary>
        public void SignIn(PlayerIndex index, string gamertag, bool isSignedInToLive)
        {
            gamers[(int)index] = new SignedInGamer(gamertag, isSignedInToLive);
        }

        /// <summary>
        /// Signs the controller's gamer out.
        /// </summary>
        public void SignOut(PlayerIndex index)
        {
            gamers[(int)index] = null;
        }
    }

    /// <summary>
    /// A gamer signed in on a controller.
    /// </summary>
    public class SignedInGamer
    {
        internal SignedInGamer(string gamertag, bool isSignedInToLive)
        {
            Gamertag = gamertag;
            IsSignedInToLive = isSignedInToLive;
        }

        public string Gamertag { get; }

        public bool IsSignedInToLive { get; }

        public GamerProfile GetProfile()
        {
            return new GamerProfile();
        }
    }

    /// <summary>
    /// A gamer's profile; nothing reads one.
    /// </summary>
    public class GamerProfile
    {
    }

    /// <summary>
    /// The guide: trial mode, the marketplace and the storage device selector.
    /// </summary>
    public static class Guide
    {
        /// <summary>
        /// Always true: this billing stand-in answers unpaid and records no purchase.
        /// </summary>
        public static bool IsTrialMode { get { return true; } }

        public static bool SimulateTrialMode { get; set; }

        /// <summary>
        /// Whether the guide is open; it stays open until a caller sets this back to false.
        /// </summary>
        public static bool IsVisible { get; set; }

        public static bool IsScreenSaverEnabled { get; set; }

        /// <summary>
        /// Opens the marketplace for the gamer on that controller.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            IsVisible = true;
            Console.WriteLine("Marketplace opened for controller " + player);
        }

        /// <summary>
        /// While true, the selector is cancelled as a player would, and hands back no device.
        /// </summary>
        public static bool CancelsStorageDeviceSelector { get; set; }

        /// <summary>
        /// Picks this machine's one storage device at once and hands it to the callback.
        /// </summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            IAsyncResult result = Task.FromResult(CancelsStorageDeviceSelector ? null : new StorageDevice());
            callback(result);
            return result;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return ((Task<StorageDevice>)result).Result;
        }
    }
}
