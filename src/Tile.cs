#region Using Statements
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace TwinBee
{
    /// <summary>
    /// One cell of the level: its look and how it collides.
    /// </summary>
    struct Tile
    {
        public const int Width = 64;
        public const int Height = 48;

        /// <summary>
        /// Null for a tile that is not drawn.
        /// </summary>
        public Texture2D Texture;
        public TileCollision Collision;

        /// <summary>
        /// A block a ghost can lift out of the level.
        /// </summary>
        public bool pickupable;

        /// <summary>
        /// An empty cell a ghost can put a block down in.
        /// </summary>
        public bool putdownable;
    }
}
