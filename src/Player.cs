#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace TwinBee
{
    /// <summary>
    /// Our fearless adventurer!
    /// </summary>
    class Player
    {
        #region Fields

        // constants for controling horizontal movement
        private const float MoveAcceleration = 8000.0f;
        /// <summary>
        /// Caps horizontal speed only. Vertical speed is clamped separately, to plus or minus
        /// 14000, after gravity is added.
        /// </summary>
        private const float MaxMoveSpeed = 2000.0f;
        private const float GroundDragFactor = 0.58f;
        /// <summary>
        /// Air drag also damps vertical speed every frame, whether or not the player is on the
        /// ground.
        /// </summary>
        private const float AirDragFactor = 0.65f;

        // constants for controlling vertical movement
        private const float MaxJumpTime = 0.35f;
        /// <summary>
        /// Negative because screen Y grows downward, so a jump moves the player up.
        /// </summary>
        private const float JumpLaunchVelocity = -4000.0f;
        /// <summary>
        /// Added every frame, even while the stick thrusts upward. At 60 frames a second that is 50
        /// units of speed per frame.
        /// </summary>
        private const float GravityAcceleration = 3000.0f;
        private const float MaxFallSpeed = 3500.0f;
        private const float JumpControlPower = 0.14f;

        // constants for moving with 2-sticks
        private const float MoveStickScale = 1.5f;

        // constants for jumping with one button
        private const Buttons JumpButton = Buttons.A;

        public Animation idleAnimation;
        private Animation runAnimation;
        private Animation jumpAnimation;
        private Animation celebrateAnimation;
        private Animation dieAnimation;
        private SpriteEffects flip = SpriteEffects.None;
        private AnimationPlayer sprite;
        private SoundEffect killedSound;
        private SoundEffect jumpSound;
        private SoundEffect fallSound;
        private SoundEffect blockSound;
        private SoundEffect walkSound;
        public SoundEffect boySound;
        public SoundEffect girlSound;
        private SoundEffectInstance walkSFX;

        /// <summary>
        /// Rewritten by every GetInput call to the last active pad, so it is not fixed at
        /// construction.
        /// </summary>
        public PlayerIndex controllerIndex;

        public bool walkSoundisPlaying = false;

        /// <summary>
        /// True selects the left stick, the MistyRose trail tint and the girl sound. False selects
        /// the right stick, PowderBlue and the boy sound.
        /// </summary>
        public bool playerLeft = false;

        public Level Level
        {
            get { return level; }
        }
        Level level;

        public bool IsAlive
        {
            get { return isAlive; }
        }
        bool isAlive;

        // Physics state



        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }
        Vector2 position;

        /// <summary>
        /// Bounds bottom left by the previous collision pass. A tile counts as landed on only if
        /// this was at or above its top.
        /// </summary>
        float previousBottom;

        public Vector2 Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }
        Vector2 velocity;

        public bool IsOnGround
        {
            get { return isOnGround; }
        }

        bool isOnGround;

        // Input configuration
        float movement;
        float thrust;

        bool isJumping;
        bool wasJumping;
        float jumpTime;
        /// <summary>
        /// Number of trail positions kept and drawn, and the divisor for trail fade and shrink.
        /// Each hit past the shield lowers it by 3, never below 1.
        /// </summary>
        public int ghosting = 30;
        /// <summary>
        /// The newest position sits at index 0.
        /// </summary>
        List<Vector2> trails = new List<Vector2>();

        int jumpStartPointX;
        int jumpStartPointY;

        bool isDigging;
        int digDir;
        bool canAdd;
        bool canDig = true;
        bool wasDigging;
        /// <summary>
        /// Contacts with Death tiles absorbed before a hit counts. Each overlapping Death tile in
        /// each collision pass uses one, and it refills to 20 after a hit.
        /// </summary>
        public int shield = 20;
        /// <summary>
        /// Alpha multiplier for the trail, cut to 30 percent per hit: 1, then 0.3, then 0.09.
        /// </summary>
        public float hurt = 1f;

        private Rectangle localBounds;
        /// <summary>
        /// Gets a rectangle which bounds this player in world space.
        /// </summary>
        public Rectangle BoundingRectangle
        {
            get
            {
                float x = Position.X - sprite.Origin.X;
                float y = Position.Y - sprite.Origin.Y;

                //trying to get feet to overlap crates when crouching
                int left = (int)Math.Round(x) + localBounds.X;
                int top = (int)Math.Round(y) + localBounds.Y;

                // Only the upper half of localBounds is used, so the lower half of the sprite can
                // overlap tiles without colliding. With a localBounds height of 80 the box is 40
                // tall.
                return new Rectangle(left, top, localBounds.Width, localBounds.Height / 2);
            }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Constructors a new player.
        /// </summary>
        public Player(Level level, Vector2 position)
        {
            this.level = level;

            // Content must load before Reset, which plays the idle animation.
            LoadContent();

            Reset(position);

        }

        /// <summary>
        /// Loads the player sprite sheet and sounds.
        /// </summary>
        public void LoadContent()
        {
            // Load animated textures.
            idleAnimation = new Animation(Level.Content.Load<Texture2D>("Sprites/ghost_1"), 0.1f, true);

            runAnimation = new Animation(Level.Content.Load<Texture2D>("Sprites/ghost_1"), 0.1f, true);

            jumpAnimation = new Animation(Level.Content.Load<Texture2D>("Sprites/ghost_1"), 0.1f, false);

            celebrateAnimation = new Animation(Level.Content.Load<Texture2D>("Sprites/ghost_1"), 0.1f, false);

            dieAnimation = new Animation(Level.Content.Load<Texture2D>("Sprites/ghost_1"), 0.1f, false);


            // Calculate bounds within texture size.   

            int width = (int)(idleAnimation.FrameWidth * 0.4);

            // Centres the box horizontally. A 100 wide frame gives width 40 and left 30.
            int left = (idleAnimation.FrameWidth - width) / 2;



            // Height comes from the frame width, and top places the box's bottom on the frame's
            // bottom edge. A 100 by 100 frame gives height 80 and top 20.
            int height = (int)(idleAnimation.FrameWidth * 0.8);

            int top = idleAnimation.FrameHeight - height;

            localBounds = new Rectangle(left, top, width, height);

            // Load sounds.		
            boySound = Level.Content.Load<SoundEffect>("Sounds/boy");
            girlSound = Level.Content.Load<SoundEffect>("Sounds/girl");
        }

        /// <summary>
        /// Resets the player to life.
        /// </summary>
        /// <param name="position">The position to come to life at.</param>
        public void Reset(Vector2 position)
        {
            Position = position;
            Velocity = Vector2.Zero;
            isAlive = true;
            sprite.PlayAnimation(idleAnimation);
        }

        #endregion

        #region Update

        /// <summary>
        /// Handles input, performs physics, and animates the player sprite.
        /// </summary>
        public void Update(GameTime gameTime)
        {

            GetInput();

            ApplyPhysics(gameTime);

            // Animation only changes on the ground. Any horizontal speed above 0.02 counts as
            // running.
            if (IsAlive && IsOnGround)
            {
                if (Math.Abs(Velocity.X) - 0.02f > 0)
                {
                    sprite.PlayAnimation(runAnimation);
                }
                else
                {
                    sprite.PlayAnimation(idleAnimation);
                }
            }

            // Clear input.
            movement = 0.0f;
            thrust = 0.0f;
            isJumping = false;
            isDigging = false;


        }

        /// <summary>
        /// Gets player horizontal movement and jump commands from input.
        /// </summary>
        private void GetInput()
        {

            // Scans PlayerIndex.One to Three only, and the last pad showing activity wins. Both
            // Player instances run this scan, so both follow the same controller and differ only
            // in which stick they read.
            for (PlayerIndex index = PlayerIndex.One; index < PlayerIndex.Four; index++)
            {
                // Activity means A, Start, or the left stick pushed past a squared length of 0.1,
                // about 0.32 of full tilt. The right stick alone does not claim a pad.
                if ((GamePad.GetState(index).Buttons.A == ButtonState.Pressed) ||
                    (GamePad.GetState(index).Buttons.Start == ButtonState.Pressed) ||
                    (GamePad.GetState(index).ThumbSticks.Left.LengthSquared() > 0.1f)
                )
                {
                    controllerIndex = index;
                }
            }

            GamePadState gamepadState = GamePad.GetState(controllerIndex);
            isJumping = gamepadState.IsButtonDown(JumpButton);

            // Get analog horizontal movement.

            KeyboardState keyboardState = Keyboard.GetState();

            if (playerLeft)
            {

                movement = gamepadState.ThumbSticks.Left.X * MoveStickScale;
                // Stick up is positive but screen Y grows downward, so thrust is negated.
                thrust = (gamepadState.ThumbSticks.Left.Y * MoveStickScale) * -1;

                // The dead zone applies after scaling, so raw tilt under about 0.33 is ignored.
                // For example, 0.3 becomes 0.45 and is zeroed.
                if (Math.Abs(movement) < 0.5f)
                    movement = 0.0f;

                if (Math.Abs(thrust) < 0.5f)
                    thrust = 0.0f;
                
            }
            else
            {
                movement = gamepadState.ThumbSticks.Right.X * MoveStickScale;
                thrust = (gamepadState.ThumbSticks.Right.Y * MoveStickScale) * -1;


                if (Math.Abs(movement) < 0.5f)
                    movement = 0.0f;

                if (Math.Abs(thrust) < 0.5f)
                    thrust = 0.0f;
            }
        }

        /// <summary>
        /// Updates the player's velocity and position based on input, gravity, etc.
        /// </summary>
        public void ApplyPhysics(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            Vector2 previousPosition = Position;

            // Base velocity is a combination of horizontal movement control and
            // acceleration downward due to gravity.
            velocity.X += movement * MoveAcceleration * elapsed;
            // Vertical stick input uses the same acceleration as horizontal. Full tilt at 60
            // frames a second adds 1.5 × 8000 / 60 = 200 per frame.
            velocity.Y += thrust * MoveAcceleration * elapsed;

            velocity.Y = MathHelper.Clamp(velocity.Y + GravityAcceleration * elapsed, -14000, 14000);

            try
            {
                velocity.Y = DoJump(velocity.Y, gameTime);
            }
            catch
            {

            }


            // Apply pseudo-drag horizontally.
            if (IsOnGround)
                velocity.X *= GroundDragFactor;
            else
                velocity.X *= AirDragFactor;


            // With no stick input, vertical speed settles where drag cancels gravity. From v = (v
            // + 50) × 0.65 that is about 93 at 60 frames a second.
            velocity.Y *= AirDragFactor;


            // Prevent the player from running faster than his top speed.            
            velocity.X = MathHelper.Clamp(velocity.X, -MaxMoveSpeed, MaxMoveSpeed);


            // Apply velocity.
            Position += velocity * elapsed;
            // Rounding to whole pixels lets the equality tests below detect a frame with no net
            // movement.
            Position = new Vector2((float)Math.Round(Position.X), (float)Math.Round(Position.Y));

            // If the player is now colliding with the level, separate them.
            HandleCollisions();

            // If the collision stopped us from moving, reset the velocity to zero.
            if (Position.X == previousPosition.X)
                velocity.X = 0;

            // Being blocked vertically also ends any jump, so holding the button does not keep
            // pushing against a ceiling or floor.
            if (Position.Y == previousPosition.Y)
            {
                velocity.Y = 0;
                jumpTime = 0;
            }
        }

        /// <summary>
        /// Calculates the Y velocity accounting for jumping and
        /// animates accordingly.
        /// </summary>
        /// <remarks>
        /// During the accent of a jump, the Y velocity is completely
        /// overridden by a power curve. During the decent, gravity takes
        /// over. The jump velocity is controlled by the jumpTime field
        /// which measures time into the accent of the current jump.
        /// </remarks>
        /// <param name="velocityY">
        /// The player's current velocity along the Y axis.
        /// </param>
        /// <returns>
        /// A new Y velocity if beginning or continuing a jump.
        /// Otherwise, the existing Y velocity.
        /// </returns>
        private float DoJump(float velocityY, GameTime gameTime)
        {
            if (isDigging && isOnGround == true && canDig == true && digDir == 1)
            {
                //get the tile to the left or right

                Rectangle bounds = BoundingRectangle;

                int bottom = (int)Math.Ceiling(bounds.Bottom / (float)Tile.Height);

                bottom = bottom - 1;

                int left = (int)Math.Round(bounds.Left / (float)Tile.Width);

                if (flip == SpriteEffects.None)
                {
                    left = (int)Math.Floor(bounds.Left / (float)Tile.Width);
                    left = left - 1;
                }
                else
                {
                    left = (int)Math.Round(bounds.Left / (float)Tile.Width);
                    left = left + 1;
                }




                Console.WriteLine("tile " + bottom);


                if (left > -1 && left < 20 && bottom > 1)
                {
                    if (level.tiles[left, bottom].pickupable == true)
                    {
                        level.tiles[left, bottom] = level.LoadTile('.',left, bottom);
                        level.BlocksLeft++;
                        level.MovesMade++;
                    }
                    else if (level.tiles[left, bottom].Collision == TileCollision.Passable && level.tiles[left, bottom].putdownable == true && level.BlocksLeft > 0)
                    {
                        level.BlocksLeft--;
                        level.tiles[left, bottom] = level.LoadTile('P', left, bottom);
                        level.MovesMade++;
                    }
                }

                canDig = false;

            }




            if (isJumping)
            {
                if (IsOnGround)
                {
                    Rectangle bounds = BoundingRectangle;

                    // Bounds are converted to tile coordinates with 64 by 48 tiles. The bottom
                    // edge is exclusive, so a bottom of 96 gives row 1 and a bottom of 100 gives
                    // row 2.
                    int bottom = (int)Math.Ceiling(bounds.Bottom / (float)Tile.Height);
                    bottom = bottom - 1;
                    int left = (int)Math.Floor(bounds.Left / (float)Tile.Width);


                    jumpStartPointX = left;
                    jumpStartPointY = bottom;
                }

                // && binds tighter than ||. A jump starts only on the frame the button goes down
                // while grounded, and continues while jumpTime is nonzero.
                if (!wasJumping && IsOnGround || jumpTime > 0)
                {
                    // A nonzero jumpTime marks the jump as active for the range test below.
                    if (jumpTime == 0)
                    {
                        jumpTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    }

                    sprite.PlayAnimation(jumpAnimation);
                }

                // Begin or continue a jump
                if (0 < jumpTime && jumpTime <= MaxJumpTime)
                {
                    // Launch speed fades along a power curve and reaches 0 at MaxJumpTime. At
                    // jumpTime 1/60, (0.0476)^0.14 ≈ 0.653, so speed ≈ -4000 × 0.347 ≈ -1388.
                    velocityY = JumpLaunchVelocity * (1f - (float)Math.Pow(jumpTime / MaxJumpTime, JumpControlPower));
                }
                else
                {
                    // Reached the apex of the jump
                    jumpTime = 0.0f;
                }

            }
            else
            {

                // Releasing the button clears jumpTime, so a new press is needed for the next
                // jump.
                jumpTime = 0.0f;
                canAdd = true;
            }

            // Kept for the next frame's edge test of the jump button.
            wasJumping = isJumping;
            wasDigging = isDigging;

            return velocityY;
        }

        /// <summary>
        /// Detects and resolves all collisions between the player and his neighboring
        /// tiles. When a collision is detected, the player is pushed away along one
        /// axis to prevent overlapping. There is some special logic for the Y axis to
        /// handle platforms which behave differently depending on direction of movement.
        /// </summary>
        private void HandleCollisions()
        {
            // Get the player's bounding rectangle and find neighboring tiles.
            Rectangle bounds = BoundingRectangle;

            // Right and Bottom are exclusive, hence Ceiling minus one. With 64 wide tiles, a Right
            // of 128 gives last column 1 and a Right of 129 gives 2.
            int leftTile = (int)Math.Floor((float)bounds.Left / Tile.Width);
            int rightTile = (int)Math.Ceiling(((float)bounds.Right / Tile.Width)) - 1;
            int topTile = (int)Math.Floor((float)bounds.Top / Tile.Height);
            int bottomTile = (int)Math.Ceiling(((float)bounds.Bottom / Tile.Height)) - 1;


            // Reset flag to search for ground collision.
            isOnGround = false;

            // For each potentially colliding tile,
            for (int y = topTile; y <= bottomTile; ++y)
            {
                for (int x = leftTile; x <= rightTile; ++x)
                {
                    // If this tile is collidable,
                    TileCollision collision = Level.GetCollision(x, y);

                    if (collision != TileCollision.Passable)
                    {
                        // Determine collision depth (with direction) and magnitude.
                        Rectangle tileBounds = Level.GetBounds(x, y);

                        Vector2 depth = bounds.GetIntersectionDepth(tileBounds);

                        if (depth != Vector2.Zero)
                        {
                            float absDepthX = Math.Abs(depth.X);
                            float absDepthY = Math.Abs(depth.Y);

                            // While the shield lasts, Death tiles only drain it and do not push
                            // the player out.
                            if (collision == TileCollision.Death)
                            {

                                // The shield is spent, so this contact is a hit. It costs trail
                                // alpha and length, refills the shield and pushes the player back
                                // out.
                                if (shield < 1)
                                {
                                    //lose a life
                                    hurt = hurt * .3f;

                                    ghosting -= 3;

                                    if (ghosting < 1)
                                    {
                                        ghosting = 1;
                                    }

                                    shield = 20;
                                    if (ghosting < 1)
                                    {
                                        OnKilled(null);
                                    }
                                    else
                                    {
                                        //move back
                                        if (absDepthY < absDepthX)
                                            Position = new Vector2(Position.X, Position.Y + (depth.Y * 2));
                                        else
                                            Position = new Vector2(Position.X + depth.X, Position.Y);

                                    }
                                }
                                else
                                {
                                    shield -= 1;
                                }

                                // A deep overlap kills at once, whatever the shield holds.
                                if (absDepthX > 40 || absDepthY > 30)
                                {
                                    OnKilled(null);
                                }


                            }
                            // Resolve the collision along the shallow axis.
                            else if (absDepthY < absDepthX || collision == TileCollision.Platform)
                            {
                                // If we crossed the top of a tile, we are on the ground.
                                if (previousBottom <= tileBounds.Top)
                                    isOnGround = true;

                                // Ignore platforms, unless we are on the ground.
                                if (collision == TileCollision.Impassable || IsOnGround)
                                {
                                    // Resolve the collision along the Y axis.
                                    Position = new Vector2(Position.X, Position.Y + depth.Y);

                                    // Perform further collisions with the new bounds.
                                    bounds = BoundingRectangle;
                                }

                            }
                            else if (collision == TileCollision.Impassable) // Ignore platforms.
                            {
                                // Resolve the collision along the X axis.
                                Position = new Vector2(Position.X + depth.X, Position.Y);

                                // Perform further collisions with the new bounds.
                                bounds = BoundingRectangle;
                            }
                        }
                    }
                }
            }

            // Save the new bounds bottom.
            previousBottom = bounds.Bottom;
        }

        /// <summary>
        /// Called when the player has been killed.
        /// </summary>
        /// <param name="killedBy">
        /// The enemy who killed the player. This parameter is null if the player was
        /// not killed by an enemy (fell into a hole).
        /// </param>
        public void OnKilled(Enemy killedBy)
        {
            isAlive = false;

            sprite.PlayAnimation(dieAnimation);
        }


        /// <summary>
        /// Called when this player reaches the level's exit.
        /// </summary>
        public void OnReachedExit()
        {
            sprite.PlayAnimation(celebrateAnimation);

            // Plays at a tenth of full volume.
            if (playerLeft)
                girlSound.Play(0.1f, 0.0f, 0.0f);
            else
                boySound.Play(0.1f, 0.0f, 0.0f);
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the animated player.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Moving right flips the sprite. Zero horizontal speed keeps the last facing.
            if (this.Velocity.X > 0)
                flip = SpriteEffects.FlipHorizontally;

            else if (this.Velocity.X < 0)
                flip = SpriteEffects.None;

            // One position is added per Draw call, so trail length is counted in drawn frames.
            trails.Insert(0, Position);
            Boolean ischeck = true;
            // Entries past ghosting are dropped, so after ghosting falls the list is cut to the
            // new length at once.
            while (trails.Count > ghosting)
            {
                trails.RemoveAt(trails.Count - 1);
            }

            for (int i = trails.Count; i > 0; i--)
            {
                // Alternates each step, so only every second trail entry is drawn.
                ischeck = !ischeck;

                if (i > trails.Count - ghosting)
                {
                    // A square as tall as the texture, taken from its left edge.
                    Rectangle sourceRectangle = new Rectangle(0, 0, sprite.Animation.Texture.Height, sprite.Animation.Texture.Height);
                    Color color = Color.PowderBlue;
                    if (playerLeft) { color = Color.MistyRose; }
                    var transparentColor = color.ToVector4();
                    // Older entries fade and shrink. With ghosting 30, hurt 1 and a full list,
                    // entry i = 15 gets alpha 0.5 and scale 0.75, and i = 30 gets alpha 0.
                    transparentColor.W = hurt * (1f - (1f / ghosting * i));
                    color = new Color(transparentColor);
                    



                    if (ischeck)
                      spriteBatch.Draw(sprite.Animation.Texture, trails[i - 1],sourceRectangle, color, 0, sprite.Origin, (1f - (0.5f / ghosting * i)),flip, 0f);
                }

            }
        }

        #endregion


    }

}
