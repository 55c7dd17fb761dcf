#region Using Statements
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace TwinBee
{
    /// <summary>
    /// A strip of square frames, each as wide as the texture is tall.
    /// </summary>
    class Animation
    {
        /// <summary>
        /// Player.Draw only ever draws the first frame, so frameTime and isLooping are not kept.
        /// </summary>
        public Animation(Texture2D texture, float frameTime, bool isLooping)
        {
            Texture = texture;
        }

        public Texture2D Texture { get; }

        public int FrameWidth { get { return Texture.Height; } }

        public int FrameHeight { get { return Texture.Height; } }
    }
}
