#region Using Statements
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace TwinBee
{
    /// <summary>
    /// A grid of tiles read from a level file, with the two ghosts and the exit.
    /// </summary>
    class Level
    {
        /// <summary>
        /// Indexed as tiles[x, y].
        /// </summary>
        public Tile[,] tiles;

        /// <summary>
        /// The ghosts, each with its start and whether it has reached the exit.
        /// </summary>
        public List<Player> players = new List<Player>();
        List<Vector2> starts = new List<Vector2>();
        public List<Player> reachedExit = new List<Player>();

        /// <summary>
        /// The centre of the exit tile.
        /// </summary>
        Point exit;

        public int BlocksLeft { get; set; }

        public int MovesMade { get; set; }

        public ContentManager Content
        {
            get { return content; }
        }
        ContentManager content;

        /// <summary>
        /// Loads the level file at path, relative to the game's folder.
        /// </summary>
        public Level(IServiceProvider serviceProvider, string path)
        {
            content = new ContentManager(serviceProvider, "Content");

            List<string> lines = new List<string>();
            using (StreamReader reader = new StreamReader(TitleContainer.OpenStream(path)))
            {
                for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                    lines.Add(line);
            }

            tiles = new Tile[lines[0].Length, lines.Count];
            for (int y = 0; y < lines.Count; ++y)
                for (int x = 0; x < lines[0].Length; ++x)
                    tiles[x, y] = LoadTile(lines[y][x], x, y);
        }

        /// <summary>
        /// Makes the tile for one character of the level file.
        /// </summary>
        public Tile LoadTile(char tileType, int x, int y)
        {
            switch (tileType)
            {
                case '.':
                    return new Tile { Collision = TileCollision.Passable, putdownable = true };
                case '#':
                    return LoadTile("Block", TileCollision.Impassable);
                case '-':
                    return LoadTile("Platform", TileCollision.Platform);
                case 'P':
                    Tile block = LoadTile("Pickup", TileCollision.PlayerTile);
                    block.pickupable = true;
                    return block;
                case 'D':
                    return LoadTile("Death", TileCollision.Death);
                case 'X':
                    exit = GetBounds(x, y).Center;
                    return LoadTile("Exit", TileCollision.Passable);
                case '1':
                case '2':
                    Vector2 start = GetBounds(x, y).GetBottomCenter();
                    Player player = new Player(this, start);
                    player.playerLeft = tileType == '1';
                    players.Add(player);
                    starts.Add(start);
                    return new Tile { Collision = TileCollision.Passable };
                default:
                    throw new NotSupportedException(String.Format("Unsupported tile type character '{0}' at position {1}, {2}.", tileType, x, y));
            }
        }

        Tile LoadTile(string name, TileCollision collision)
        {
            return new Tile { Texture = Content.Load<Texture2D>("Tiles/" + name), Collision = collision };
        }

        /// <summary>
        /// Columns left and right of the level are walls; rows above and below it are open.
        /// </summary>
        public TileCollision GetCollision(int x, int y)
        {
            if (x < 0 || x >= tiles.GetLength(0))
                return TileCollision.Impassable;
            if (y < 0 || y >= tiles.GetLength(1))
                return TileCollision.Passable;
            return tiles[x, y].Collision;
        }

        /// <summary>
        /// The tile's rectangle in pixels.
        /// </summary>
        public Rectangle GetBounds(int x, int y)
        {
            return new Rectangle(x * Tile.Width, y * Tile.Height, Tile.Width, Tile.Height);
        }

        /// <summary>
        /// Updates each ghost that has not reached the exit: a dead one comes back at its start.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            for (int i = 0; i < players.Count; ++i)
            {
                Player player = players[i];
                if (reachedExit.Contains(player))
                    continue;

                player.Update(gameTime);

                if (!player.IsAlive)
                    player.Reset(starts[i]);
                else if (player.BoundingRectangle.Contains(exit))
                {
                    player.OnReachedExit();
                    reachedExit.Add(player);
                }
            }
        }

        /// <summary>
        /// Draws each tile, then each ghost.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            for (int y = 0; y < tiles.GetLength(1); ++y)
                for (int x = 0; x < tiles.GetLength(0); ++x)
                    if (tiles[x, y].Texture != null)
                        spriteBatch.Draw(tiles[x, y].Texture, GetBounds(x, y), Color.White);

            foreach (Player player in players)
                player.Draw(gameTime, spriteBatch);
        }
    }
}
