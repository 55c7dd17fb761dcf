#region Using Statements
using Microsoft.Xna.Framework;
#endregion

namespace TwinBee
{
    /// <summary>
    /// Holds the animation a sprite is showing.
    /// </summary>
    struct AnimationPlayer
    {
        public Animation Animation
        {
            get { return animation; }
        }
        Animation animation;

        /// <summary>
        /// The bottom centre of a frame.
        /// </summary>
        public Vector2 Origin
        {
            get { return new Vector2(Animation.FrameWidth / 2.0f, Animation.FrameHeight); }
        }

        public void PlayAnimation(Animation animation)
        {
            this.animation = animation;
        }
    }
}
