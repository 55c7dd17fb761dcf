/*
 * Checks the level and its two ghosts on the shared running game. Most tests first call Restart,
 * which reloads Content/Levels/0.txt and runs 60 frames, then move ghosts with a VirtualPad or by
 * setting Position and check them in later steps, reading Player's private fields by reflection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Xunit;

namespace TwinBee.Tests
{
    [Collection("Game")]
    public class LevelTests
    {
        readonly GameFixture f;

        public LevelTests(GameFixture fixture)
        {
            f = fixture;
        }

        /// <summary>
        /// Both ghosts start on the bottom row (13) of Content/Levels/0.txt: the left one in column 3,
        /// the right one in column 15. The floor's top is at row 14.
        /// </summary>
        const float LeftStartX = 3 * Tile.Width + Tile.Width / 2, RightStartX = 15 * Tile.Width + Tile.Width / 2;
        /// <summary>
        /// LeftStartX is 3 × 64 + 32 = 224 and RightStartX 15 × 64 + 32 = 992, the middle X of each
        /// start column; FloorTop is 14 × 48 = 672.
        /// </summary>
        const int FloorTop = 14 * Tile.Height;

        [Fact]
        public void GhostsComeToRestOnTheFloorUnderTheirStarts()
        {
            f.Restart();
            f.Do(() =>
            {
                // Level fills players while reading rows top to bottom and each row left to right,
                // so the column 3 ghost comes first.
                Player left = f.Level.players[0], right = f.Level.players[1];
                Assert.True(left.playerLeft);
                Assert.False(right.playerLeft);
                Assert.Equal(new[] { LeftStartX, RightStartX }, new[] { left.Position.X, right.Position.X });
                foreach (Player ghost in f.Level.players)
                {
                    Assert.True(ghost.IsOnGround);
                    Assert.Equal(FloorTop, ghost.BoundingRectangle.Bottom);
                }
            });
        }

        [Fact]
        public void EachStickFliesItsOwnGhostAndAWallStopsIt()
        {
            f.Restart();
            using (VirtualPad pad = new VirtualPad(f))
            {
                // The left stick moves only players[0]; after five pushed frames and twenty
                // released, players[1] must still be at 992.
                pad.Axis(VirtualPad.LeftX, 1);
                f.Frames(5);
                pad.Axis(VirtualPad.LeftX, 0);
                f.Frames(20);
                Vector2[] moved = f.Do(() => new[] { f.Level.players[0].Position, f.Level.players[1].Position });
                Assert.True(moved[0].X > LeftStartX);
                Assert.Equal(RightStartX, moved[1].X);

                pad.Axis(VirtualPad.RightX, 1);
                f.Frames(5);
                pad.Axis(VirtualPad.RightX, 0);
                f.Frames(20);
                f.Do(() =>
                {
                    Assert.Equal(moved[0].X, f.Level.players[0].Position.X);
                    Assert.True(f.Level.players[1].Position.X > RightStartX);
                });

                // The level's left wall is column 0.
                pad.Axis(VirtualPad.LeftX, -1);
                f.Frames(60);
                // Column 0 spans x 0 to 63, so a ghost held left stops with its left edge at 64.
                f.Do(() => Assert.Equal(Tile.Width, f.Level.players[0].BoundingRectangle.Left));
            }
        }

        [Fact]
        public void ALiftsAGhostOffTheGround()
        {
            f.Restart();
            using (VirtualPad pad = new VirtualPad(f))
            {
                pad.Button(VirtualPad.A, true);
                f.Frames(5);
                // Five frames with A held must lift the bottom more than 10 pixels above 672.
                f.Do(() => Assert.True(f.Level.players[0].BoundingRectangle.Bottom < FloorTop - 10));
            }
        }

        [Fact]
        public void DeathTilesDrainTheShieldThenHurtAndAPlungeKills()
        {
            f.Restart();
            // Over the line between death tiles 8 and 9 of the floor, touching both.
            Player ghost = f.Do(() => f.Level.players[0]);
            // x 576 is the edge between column 8 (512–575) and column 9; y 712 lies in row 14
            // (672–719).
            f.Do(() => ghost.Position = new Vector2(9 * Tile.Width, FloorTop + 40));
            // Until checks once per frame: the shield must fall below 20 within 10 frames, then
            // ghosting must start falling within 30.
            Assert.True(f.Until(() => ghost.shield < 20, 10));
            f.Do(() => Assert.Equal(30, ghost.ghosting));
            Assert.True(f.Until(() => ghost.ghosting < 30, 30));
            f.Frames(2);
            f.Do(() =>
            {
                Assert.Equal(27, ghost.ghosting);
                Assert.Equal(0.3f, ghost.hurt, 0.0001f);
                // The trail, full at 30 before the hit, is cut to the new length.
                FieldInfo trails = typeof(Player).GetField("trails", BindingFlags.NonPublic | BindingFlags.Instance);
                Assert.Equal(27, ((List<Vector2>)trails.GetValue(ghost)).Count);
            });

            using (VirtualPad pad = new VirtualPad(f))
            {
                // Axis flips odd axes, so -1 on LeftY is sent as raw 32767, the stick pushed down.
                // The ghost is expected to die and be reset by Level.Update at X 224, alive.
                pad.Axis(VirtualPad.LeftY, -1);
                Assert.True(f.Until(() => ghost.Position.X == LeftStartX, 30));
                f.Do(() => Assert.True(ghost.IsAlive));
            }
        }

        [Fact]
        public void AGhostReachingTheExitCelebratesAndStays()
        {
            f.Restart();
            // The exit is tile (14, 3), above the platform of row 4; the ghost drops onto the platform.
            Player ghost = f.Do(() => f.Level.players[1]);
            // x 832 is column 13's left edge and y 222 lies in row 4 (192–239). The exit centre is
            // (928, 168); Level.Update counts the ghost in once its rectangle contains it.
            f.Do(() => ghost.Position = new Vector2(13 * Tile.Width, 4 * Tile.Height + 30));
            using (VirtualPad pad = new VirtualPad(f))
            {
                pad.Axis(VirtualPad.RightX, 1);
                Assert.True(f.Until(() => f.Level.reachedExit.Contains(ghost), 30));
                Vector2 atExit = f.Do(() => ghost.Position);
                // Level.Update skips ghosts in reachedExit, so the position must not change over
                // ten more frames.
                f.Frames(10);
                f.Do(() =>
                {
                    Assert.Equal(atExit, ghost.Position);
                    FieldInfo sprite = typeof(Player).GetField("sprite", BindingFlags.NonPublic | BindingFlags.Instance);
                    FieldInfo celebrate = typeof(Player).GetField("celebrateAnimation", BindingFlags.NonPublic | BindingFlags.Instance);
                    // sprite is an AnimationPlayer struct, so GetValue returns a boxed copy; its
                    // Animation must be the celebrateAnimation object itself.
                    Assert.Same(celebrate.GetValue(ghost), ((AnimationPlayer)sprite.GetValue(ghost)).Animation);
                });
            }
        }

        [Fact]
        public void TheTrailShowsEachGhostsTint()
        {
            f.Restart();
            using (VirtualPad pad = new VirtualPad(f))
            {
                pad.Axis(VirtualPad.LeftX, 1);
                f.Frames(10);
            }
            f.Frames(40);
            f.Do(() =>
            {
                Color[] screen = new Color[1280 * 720];
                f.Game.GraphicsDevice.GetBackBufferData(screen);
                Color[] tints = { Color.MistyRose, Color.PowderBlue };
                for (int i = 0; i < 2; i++)
                {
                    Point middle = f.Level.players[i].BoundingRectangle.Center;
                    // The 1280-wide back buffer is stored row by row, so pixel (x, y) is at y ×
                    // 1280 + x; only red and blue are compared, within 20.
                    Color seen = screen[middle.Y * 1280 + middle.X];
                    Assert.InRange(seen.R - tints[i].R, -20, 20);
                    Assert.InRange(seen.B - tints[i].B, -20, 20);
                }
            });
        }

        [Fact]
        public void OutsideTheLevelAndUnknownTiles()
        {
            f.Do(() =>
            {
                Level level = f.Level;
                Assert.Equal(TileCollision.Impassable, level.GetCollision(-1, 5));
                // Columns -1 and 20 lie outside the level and read as walls; rows -1 and 15 lie
                // outside it and read as open.
                Assert.Equal(TileCollision.Impassable, level.GetCollision(20, 5));
                Assert.Equal(TileCollision.Passable, level.GetCollision(5, -1));
                Assert.Equal(TileCollision.Passable, level.GetCollision(5, 15));
                // A '?' matches no case, so LoadTile throws before adding anything; the message
                // names the character and its position.
                NotSupportedException e = Assert.Throws<NotSupportedException>(() => level.LoadTile('?', 3, 4));
                Assert.Contains("'?' at position 3, 4", e.Message);
            });
        }
    }
}
