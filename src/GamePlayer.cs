using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace TwinBee
{
    /// <summary>
    /// Class representing a player who is present and in render space
    /// </summary>
    public class GamePlayer
    {

        /// <summary>
        /// Profile and Gamertag look up the gamer by this controller. With no one signed in on it,
        /// the lookup yields null and the member access throws.
        /// </summary>
        private PlayerIndex controllerIndex;
        /// <summary>
        /// Player slot 0 to 3, handed out by XNAFramework.RegisterPlayer. It stays with the player
        /// as the object moves between the disconnected and signed-out lists.
        /// </summary>
        private int playerIndex;
        /// <summary>
        /// a datatype (from the game engine) representing which controller is associated with the player
        /// </summary>
        public PlayerIndex ControllerIndex { get { return controllerIndex; } }

        /// <summary>
        /// what number player is this 0-3
        /// </summary>
        public int PlayerIndex { get { return playerIndex; } }

        /// <summary>
        /// The XNA GamerProfile which contains all properties of the player set forth by
        /// the Xna Framework
        /// </summary>
        public GamerProfile Profile { get { return Gamer.SignedInGamers[controllerIndex].GetProfile(); } }

        /// <summary>
        /// Holds the Xbox Live Gamertag for that person
        /// </summary>
        public string Gamertag { get { return Gamer.SignedInGamers[controllerIndex].Gamertag; } }

        /// <summary>
        /// Creates a new game player with the given player index and controller
        /// </summary>
        /// <param name="contIndex">the XNA PlayerIndex associated with the controller to be mapped to</param>
        /// <param name="plyrIndex">the player number</param>
        public GamePlayer(PlayerIndex contIndex, int plyrIndex)
        {
            controllerIndex = contIndex;
            this.playerIndex = plyrIndex;
        }
        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="other">the other player being copied</param>
        public GamePlayer(GamePlayer other)
        {
            // Copies both fields, so callers of GetGamePlayer hold a snapshot apart from the
            // objects kept in the player lists.
            controllerIndex = other.controllerIndex;
            playerIndex = other.playerIndex;

        }
    };
}
