/*
 * Runs one level with the framework beside it: Initialize names the game and sets the error
 * callback before base.Initialize, LoadContent builds the sprite batch and the level, each Update
 * handles Back and Start and then advances framework and level, Draw draws the level inside one
 * sprite batch, and OnExiting shuts the framework down.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace TwinBee
{
    /// <summary>
    /// The game: one level with two ghosts, over the console's services.
    /// </summary>
    public class Game1 : Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        /// <summary>
        /// Created with the object, so it exists before Initialize; internal, like level, so the
        /// test fixture can reach and drive it.
        /// </summary>
        internal XNAFramework framework = new XNAFramework();
        internal Level level;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            // 20 columns of 64-pixel tiles by 15 rows of 48.
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";
        }

        protected override void Initialize()
        {
            framework.Initialize();
            framework.SetGameName("TwinBee");
            framework.SetErrorCallback(OnFrameworkError);

            base.Initialize();
        }

        /// <summary>
        /// Writes the framework's errors to the console.
        /// </summary>
        void OnFrameworkError(GameFrameWorkManagerError error, string message)
        {
            Console.WriteLine(message);
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            // Read through TitleContainer relative to the game's folder; an unknown character in
            // the file makes the Level constructor throw.
            level = new Level(Services, "Content/Levels/0.txt");
        }

        protected override void Update(GameTime gameTime)
        {
            // Allows the game to exit
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                Exit();

            // Start on a pad joins it.
            for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++)
                if (GamePad.GetState(index).Buttons.Start == ButtonState.Pressed)
                    framework.RegisterPlayer(index);

            // Runs after this frame's Start presses are registered and before the level moves the
            // ghosts.
            framework.Update(gameTime);
            level.Update(gameTime);

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);

            spriteBatch.Begin();
            level.Draw(gameTime, spriteBatch);
            spriteBatch.End();

            base.Draw(gameTime);
        }

        protected override void OnExiting(object sender, ExitingEventArgs args)
        {
            // The framework is shut down before the base class finishes exiting.
            framework.Shutdown();
            base.OnExiting(sender, args);
        }
    }
}
