#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace TwinBee
{
    /// <summary>
    /// all relevant operations for a game type of application on the Xbox Platform
    /// </summary>
    public class XNAFramework
    {
        /// <summary>
        /// A player object sits in one of these three lists at a time, and Update moves it between
        /// them. Together they hold at most four, one per player slot.
        /// </summary>
        private List<GamePlayer> registeredPlayers;             //all connected and signed in players
        private List<GamePlayer> signedOutPlayers;              //all signed out players
        private List<GamePlayer> disconnectedPlayers;           //all disconnected players
        GameFrameworkManagerErrorCallback errorCallback;        //error callback defined by the game
        /// <summary>
        /// The storage fields are static so the static StorageDeviceCallback can set them. They are
        /// shared by every instance, and each constructor resets them.
        /// </summary>
        private static StorageDevice strDevice;                 //the default storage device
        private static StorageContainer strContainer;           //the folder associated with this game on the storage device
        /// <summary>
        /// While true, GetStoragePath returns null and opens no second selector.
        /// </summary>
        private static bool isAskingStorageDevice;              //currently getting a storage device
        private static bool hasStorageDevice;                   //the game has retrieved a storage device
        private bool requireSignIn;                             //determines if a signed out controller is an error condition
        private static String GameName;                         //The name of the game for the storage path ie /name/gamefiles.xml

        /// <summary>
        /// returns if current game play mode is just a trial
        /// </summary>
        public bool IsTrialMode { get { return Guide.IsTrialMode; } }

        /// <summary>
        /// gets or sets whether trial mode is being simulated
        /// </summary>
        public bool SimulateTrialMode { get { return Guide.SimulateTrialMode; } set { Guide.SimulateTrialMode = value; } }
        
        /// <summary>
        /// Returns if a guide is currently open
        /// </summary>
        public Boolean IsGuideVisible { get { return Guide.IsVisible; } }
        
        /// <summary>
        /// returns if the screen saver is enabled
        /// </summary>
        public Boolean IsBurnInReductionActive { get { return Guide.IsScreenSaverEnabled; } }

        /// <summary>
        /// if set to true then a player must be signed in to have priveleges (play, input,etc)
        /// </summary>
        public bool RequireSignIn { get { return requireSignIn; } set { requireSignIn = value; } }
        


        /// <summary>
        /// basic constructor
        /// </summary>
        public XNAFramework()
        {
            registeredPlayers = new List<GamePlayer>();
            signedOutPlayers = new List<GamePlayer>();
            disconnectedPlayers = new List<GamePlayer>();
            isAskingStorageDevice = false;
            hasStorageDevice = false;
            strContainer = null;
            strDevice = null;
            errorCallback = null;
            GameName = null;
        }

        /// <summary>
        /// Initialize all operations - none are guaranteed until initialized
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// Shutdown all ops
        /// </summary>
        public void Shutdown()
        {
            //do not recall any more operations!
            if (hasStorageDevice)
            {
                // A container exists only when hasStorageDevice is set.
                strContainer.Dispose();
                strContainer = null;
                strDevice = null;
            }
        }

        /// <summary>
        /// Sets the current game name for the  Storage path use as identifier
        /// The game name is used to finde the identifier for the framework to operate on 
        /// </summary>
        /// <param name="gameName">the game name/identifier to use</param>
        public void SetGameName(String gameName)
        {
            XNAFramework.GameName = gameName;
        }

        /// <summary>
        /// Sets the appropiate callbackk for error handling
        /// </summary>
        /// <param name="callback">the game error which is desired</param>
        public void SetErrorCallback(GameFrameworkManagerErrorCallback callback)
        {
            // ShowBuyGame and GetGamePlayer invoke the callback directly on most paths, so set it
            // before calling them.
            errorCallback = callback;
        }

        #region Player Management
        /// <summary>
        /// update the player connection status, sign in status, and storage status 
        /// </summary>
        /// <param name="gameTime">xna gametime type for gettting current time</param>
        public void Update(GameTime gameTime)
        {
            //check whether a Storage Device disconnected after aquiring it.
            if (XNAFramework.hasStorageDevice && !XNAFramework.strDevice.IsConnected)
            {
                //notify the game which the error was given
                if (errorCallback != null)
                    errorCallback(GameFrameWorkManagerError.StorageDeviceDisconnected, "Error, Storage Device was disconnected");

                //disconnect
                XNAFramework.hasStorageDevice = false;
                // The game is told first, then the container is released. With both flags now
                // false, the next GetStoragePath call opens a new selector.
                XNAFramework.strContainer.Dispose();
                strContainer = null;
                strDevice = null;
            }

            //check any disconnected controller for reconnect
            for (int i = 0; i < disconnectedPlayers.Count; i++)
            {
                if(GamePad.GetState(disconnectedPlayers[i].ControllerIndex).IsConnected)
                { 
                    //reconnected!
                    registeredPlayers.Add(disconnectedPlayers[i]);
                    // Remove takes out this same object. The index then steps back so the player
                    // that shifted into slot i is not skipped.
                    disconnectedPlayers.Remove(disconnectedPlayers[i]);
                    // The message reads the player just appended at the end of the registered
                    // list, with controller numbers shown 1-based.
                    if (errorCallback != null)
                        errorCallback(GameFrameWorkManagerError.InformAndContinue, "Solution, Player " + registeredPlayers[registeredPlayers.Count - 1].PlayerIndex + " reconnected Controller " + ((int)registeredPlayers[registeredPlayers.Count - 1].ControllerIndex + 1));
               
                    //reset since player might have moved
                    i--;
                }
            }

            //check the signed out players to see if they are signed in
            if (requireSignIn)
            {
                // Signed-out players leave this list only while RequireSignIn is on. Otherwise
                // they stay until ClearSignedOuts, UnregisterPlayer or UnregisterAll.
                for (int i = 0; i < signedOutPlayers.Count; i++)
                {
                    if (Gamer.SignedInGamers[signedOutPlayers[i].ControllerIndex] != null)
                    {
                        //player signed in
                        registeredPlayers.Add(signedOutPlayers[i]);
                        signedOutPlayers.Remove(signedOutPlayers[i]);
                        if (errorCallback != null)
                            errorCallback(GameFrameWorkManagerError.InformAndContinue, "Solution, Player " + registeredPlayers[registeredPlayers.Count - 1].PlayerIndex + " using Controller " + ((int)registeredPlayers[registeredPlayers.Count - 1].ControllerIndex + 1) + " has Signed in to an Xbox Profile");
                        i--;
                    }
                }
            }

            //check if any old registered players (they dont know they are old ) have disconnected or signed out
            for (int i = 0; i < registeredPlayers.Count; i++)
            {
                // Runs after the two recovery passes, so a player moved back into the registered
                // list in this call is checked again at once. A lost connection is reported ahead
                // of a sign-out.
                if (!GamePad.GetState(registeredPlayers[i].ControllerIndex).IsConnected)
                {
                    //this one has disconnected
                    disconnectedPlayers.Add(registeredPlayers[i]);
                    if (errorCallback != null)
                        errorCallback(GameFrameWorkManagerError.InformAndPause, "Error, Player " + registeredPlayers[i].PlayerIndex + " disconnected Controller " + ((int)registeredPlayers[i].ControllerIndex + 1));
                    registeredPlayers.Remove(registeredPlayers[i]);
                    i--;
                }
                else if (requireSignIn && Gamer.SignedInGamers[registeredPlayers[i].ControllerIndex] == null)
                {
                    //this one has signed out
                    signedOutPlayers.Add(registeredPlayers[i]);
                    if (errorCallback != null)
                        errorCallback(GameFrameWorkManagerError.InformAndPause, "Error, Player " + registeredPlayers[i].PlayerIndex + " using Controller " + ((int)registeredPlayers[i].ControllerIndex + 1) + " has Signed out of an Xbox Profile");
                    registeredPlayers.Remove(registeredPlayers[i]);
                    i--;
                }
            }

        }
        /// <summary>
        /// Registers a new player for the given controller
        /// </summary>
        /// <param name="controllerIndex">the controller the player wants to register for</param>
        /// <returns>the player number or -1 if there are no available players</returns>
        public int RegisterPlayer(PlayerIndex controllerIndex)
        {
            // Marks which of the four player slots are taken across all three lists. Slots held by
            // signed-out or disconnected players therefore stay reserved.
            bool[] playerExists = { false, false, false, false };

            //check our four possible sources to see if the player exists and to find out 
            //what numbers are used
            for (int i = 0; i < 4; i++)
            {
                //check registered list
                if (i < registeredPlayers.Count)
                {
                    // A controller already known in any list gets its existing slot back, so
                    // repeated calls add nothing.
                    if (registeredPlayers[i].ControllerIndex == controllerIndex)
                        return registeredPlayers[i].PlayerIndex;
                    playerExists[registeredPlayers[i].PlayerIndex] = true;
                }
                if (i < signedOutPlayers.Count)
                {
                    if (signedOutPlayers[i].ControllerIndex == controllerIndex)
                        return signedOutPlayers[i].PlayerIndex;
                    playerExists[signedOutPlayers[i].PlayerIndex] = true;
                }

                if (i < disconnectedPlayers.Count)
                {
                    if (disconnectedPlayers[i].ControllerIndex == controllerIndex)
                        return disconnectedPlayers[i].PlayerIndex;
                    playerExists[disconnectedPlayers[i].PlayerIndex] = true;
                }
            }

            //if we didnt already find out if the player existed , then create this player
            for (int i = 0; i < 4; i++)
            {
                // The lowest free slot wins, so with slots 0 and 2 taken the new player gets 1.
                // With all four taken, -1 is returned until a Clear or Unregister call frees one.
                if (!playerExists[i])
                {
                    //found a player number which does not exist create player and return
                    registeredPlayers.Add(new GamePlayer(controllerIndex, i));
                    return i;
                }
            }
            //player not created since there were none available
            return -1;
        }
        #endregion
        #region Storage Medium
        /// <summary>
        /// gets the path for the storage medium to save information to
        /// </summary>
        /// <returns>the path as a string  or null if the storage device was not chosen</returns>
        public string GetStoragePath()
        {
            //if we already got a strorage device return the path
            if (XNAFramework.hasStorageDevice && !XNAFramework.isAskingStorageDevice)
                return XNAFramework.strContainer.Path;

            //else if we havent asked yet , then ask first
            else if (!XNAFramework.hasStorageDevice && !XNAFramework.isAskingStorageDevice)

            {
                // The name becomes the container folder, so it must be set before the first
                // request.
                if (GameName == null)
                    throw new System.InvalidOperationException("Must set Game Name before a Storage Path is available");

                // Set before the selector opens, so calls made in the meantime do not open
                // another.
                XNAFramework.isAskingStorageDevice = true;

                Console.Write("asking for storage");
                

                //get the device
                Guide.BeginShowStorageDeviceSelector(XNAFramework.StorageDeviceCallback, null);
            }
            
            // Both the first request and a pending one return null. Callers poll until the
            // callback has opened a container.
            return null;
        }

       
        /// <summary>
        /// static callback function for XNA to call when the system storage has been retrieved
        /// This will Create a folder for the name of the game - use SetGameName to set name first
        /// </summary>
        /// <param name="result">xna object passing back information</param>
        public static void StorageDeviceCallback(IAsyncResult result)
        {
            XNAFramework.strDevice = Guide.EndShowStorageDeviceSelector(result);

            // A cancelled selector returns no device; the next GetStoragePath call asks again.
            if (XNAFramework.strDevice == null)
            {
                XNAFramework.isAskingStorageDevice = false;
                return;
            }

            //the name of the game will be the folder
            XNAFramework.strContainer = XNAFramework.strDevice.OpenContainer(XNAFramework.GameName);
            // The container is assigned before hasStorageDevice, and hasStorageDevice before the
            // asking flag clears. GetStoragePath therefore never sees the device flag with no
            // container, nor both flags false and asks again.
            XNAFramework.hasStorageDevice = true;
            XNAFramework.isAskingStorageDevice = false;
        }
        #endregion

        #region Marketplace
        /// <summary>
        /// call to show the guide and allow the player to purchase the game  - Must be called on a player who's gamer exists and
        /// who is signed into xbox LIVE!!
        /// </summary>
        /// <param name="playerindex">the player number to sign into the gamer</param>
        public void ShowBuyGame(int playerindex)
        {
            //only open the Guide if a guide is not already open
            if (!Guide.IsVisible)
            {
                // -1 is a sentinel cast to PlayerIndex. It stays negative if no registered player
                // holds this slot.
                PlayerIndex cntindex = (PlayerIndex)(-1);
                //find the correct controller
                for (int i = 0; i < registeredPlayers.Count; i++)
                {
                    // Only registered players are searched, so a disconnected or signed-out player
                    // gets the NoValidGamer error.
                    if (registeredPlayers[i].PlayerIndex == playerindex)
                        cntindex = registeredPlayers[i].ControllerIndex;
                }

                
                //if there was a valid controller
                if ((int)cntindex >= 0)
                {
                    //only open the guide if the player is signed in to xbox live
                    if (Gamer.SignedInGamers[cntindex] == null || !Gamer.SignedInGamers[cntindex].IsSignedInToLive)
                    {
                        // Needs a Live sign-in on that controller, not just a local profile.
                        this.errorCallback(GameFrameWorkManagerError.Inform, "Error, Player " + playerindex + " using Controller " + (((int)cntindex) + 1) + " must be signed in to Xbox Live to buy the game");
                        return;
                    }
                    //show the guide at this index
                    Guide.ShowMarketplace(cntindex);
                }

                //else tell the game what happened
                else
                    errorCallback(GameFrameWorkManagerError.NoValidGamer, "Error, no gamer with Player Index " + playerindex + ".  Check for disconnects and sign-outs");

                
            }
            else
                //the game is open also tell the game what happened
                errorCallback(GameFrameWorkManagerError.GuideOpen, "The Xbox Guide is already open.  Please close current Guide before opening a new one");
        }
        #endregion
        #region Sources of Truth
        /// <summary>
        /// returns wether or not the player number is valid or not
        /// </summary>
        /// <param name="gamerindex">player number</param>
        /// <returns>see above</returns>
        public bool IsValidPlayer(int gamerindex)
        {
            // Only registered players count. A slot held in the signed-out or disconnected list is
            // not valid.
            for (int i = 0; i < registeredPlayers.Count; i++)
                if (registeredPlayers[i].PlayerIndex == gamerindex)
                    return true;
            return false;
        }

        /// <summary>
        /// gets the player at post gamerindex
        /// </summary>
        /// <param name="gamerindex"></param>
        /// <returns></returns>
        public GamePlayer GetGamePlayer(int gamerindex)
        {
            // Returns a copy made by the copy constructor. When nothing matches, the callback is
            // told and null is returned.
            for (int i = 0; i < registeredPlayers.Count; i++)
                if (registeredPlayers[i].PlayerIndex == gamerindex)
                    return new GamePlayer(registeredPlayers[i]);

            errorCallback(GameFrameWorkManagerError.NoValidGamer, "There is no valid gamer for gamerindex " + gamerindex);
            return null;
        }
        /// <summary>
        /// call to get a list of signed out gamers which are not yet removed from the gamepool
        /// </summary>
        /// <returns>an int array of player numbers - this array is a copy, so it can be saved</returns>
        public int[] GetSignedOutList()
        {
            // Player numbers come in list order, with an empty array when no one is signed out.
            List<int> ret = new List<int>();
            for (int i = 0; i < signedOutPlayers.Count; i++)
            {
                ret.Add(signedOutPlayers[i].PlayerIndex);
            }
            return ret.ToArray();
        }
        /// <summary>
        /// call to get a list of disconnected gamers which are not yet removed from the gamepool
        /// </summary>
        /// <returns>an int array of player numbers - this array is a copy, so it can be saved</returns>
        public int[] GetDisconnectedList()
        {
            List<int> ret = new List<int>();
            for (int i = 0; i < disconnectedPlayers.Count; i++)
            {
                ret.Add(disconnectedPlayers[i].PlayerIndex);
            }
            return ret.ToArray();
        }
        #endregion
        #region PlayerManagement 2
        /// <summary>
        /// Removes any signed out player numbers from the signed out list, so the player index can be reused
        /// </summary>
        public void ClearSignedOuts()
        {
            // Frees these players' slots for RegisterPlayer.
            signedOutPlayers.Clear();
        }
        /// <summary>
        /// Removes any disconnected player numers from the disconnected list , so that the player index can be reused
        /// </summary>
        public void ClearDisconnects()
        {
            // Frees these players' slots for RegisterPlayer.
            disconnectedPlayers.Clear();
        }
        /// <summary>
        /// removes all players from the player pool
        /// </summary>
        public void UnregisterAll()
        {
            signedOutPlayers.Clear();
            disconnectedPlayers.Clear();
            registeredPlayers.Clear();

        }
        /// <summary>
        /// unregisters a single player and lets that player index be reused - all references become useless
        /// </summary>
        /// <param name="controllerIndex"></param>
        public void UnregisterPlayer(PlayerIndex controllerIndex)
        {
            // Each list is searched separately and only the first match is removed. RegisterPlayer
            // keeps one entry per controller, so that removes the whole player.
            for (int i = 0; i < registeredPlayers.Count; i++)
                if (registeredPlayers[i].ControllerIndex == controllerIndex)
                {
                    registeredPlayers.RemoveAt(i);
                    break;
                }

            for (int i = 0; i < signedOutPlayers.Count; i++)
                if (signedOutPlayers[i].ControllerIndex == controllerIndex)
                {
                    signedOutPlayers.RemoveAt(i);
                    break;
                }

            for (int i = 0; i < disconnectedPlayers.Count; i++)
                if (disconnectedPlayers[i].ControllerIndex == controllerIndex)
                {
                    disconnectedPlayers.RemoveAt(i);
                    break;
                }


        }
        #endregion
    }
}
