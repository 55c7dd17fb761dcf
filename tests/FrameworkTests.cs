/*
 * Checks XNAFramework as Game1 runs it, through the shared GameFixture: each f.Do step runs inside
 * the game's Update, before the framework's own per-frame Update, so consecutive steps are at
 * least a frame apart. Errors holds only the codes the fixture's callback records. Tests that sign
 * gamers in or set RequireSignIn or Guide.IsVisible undo them in a finally.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace TwinBee.Tests
{
    /// <summary>
    /// Game1's XNAFramework, updated every frame by the running game.
    /// </summary>
    [Collection("Game")]
    public class FrameworkTests
    {
        readonly GameFixture f;

        public FrameworkTests(GameFixture fixture)
        {
            f = fixture;
            // xUnit builds a new instance per test, so each test starts with no registered players
            // and an empty Errors list.
            f.Do(() =>
            {
                f.Framework.UnregisterAll();
                f.Errors.Clear();
            });
        }

        [Fact]
        public void StartRegistersAPadAndSlotsAreHandedOutLowestFirst()
        {
            using (VirtualPad pad = new VirtualPad(f))
            {
                pad.Button(VirtualPad.Start, true);
                // Two frames let MonoGame see the new pad and Game1.Update see Start held,
                // registering PlayerIndex.One into slot 0.
                f.Frames(2);
                pad.Button(VirtualPad.Start, false);
                f.Do(() =>
                {
                    Assert.Equal(PlayerIndex.One, f.Framework.GetGamePlayer(0).ControllerIndex);
                    Assert.Equal(1, f.Framework.RegisterPlayer(PlayerIndex.Two));
                    Assert.Equal(2, f.Framework.RegisterPlayer(PlayerIndex.Three));
                    // Trace: One holds 0, Two took 1, Three 2; unregistering Two frees 1, which
                    // Four takes as the lowest free slot. One again returns its existing 0, Two
                    // now gets 3, and an index past Four gets -1.
                    f.Framework.UnregisterPlayer(PlayerIndex.Two);
                    Assert.Equal(1, f.Framework.RegisterPlayer(PlayerIndex.Four));
                    Assert.Equal(0, f.Framework.RegisterPlayer(PlayerIndex.One));
                    Assert.Equal(3, f.Framework.RegisterPlayer(PlayerIndex.Two));
                    Assert.Equal(-1, f.Framework.RegisterPlayer((PlayerIndex)4));
                });
            }
        }

        [Fact]
        public void AnUnpluggedPadPausesUntilItIsPluggedBack()
        {
            VirtualPad pad = new VirtualPad(f);
            Assert.Equal(0, f.Do(() => f.Framework.RegisterPlayer(PlayerIndex.One)));
            // Disposing detaches the pad and waits two frames, so the framework's Update has seen
            // slot 0's controller go missing.
            pad.Dispose();
            f.Do(() =>
            {
                Assert.Equal(new[] { GameFrameWorkManagerError.InformAndPause }, f.Errors);
                Assert.Equal(new[] { 0 }, f.Framework.GetDisconnectedList());
            });

            // A new virtual pad is read as PlayerIndex.One again, so slot 0 reconnects.
            pad = new VirtualPad(f);
            f.Do(() =>
            {
                Assert.Equal(GameFrameWorkManagerError.InformAndContinue, f.Errors[1]);
                Assert.Empty(f.Framework.GetDisconnectedList());
                Assert.True(f.Framework.IsValidPlayer(0));
            });

            pad.Dispose();
            f.Do(() =>
            {
                // Two is expected to get slot 0, so clearing disconnects also frees that slot.
                f.Framework.ClearDisconnects();
                Assert.Equal(0, f.Framework.RegisterPlayer(PlayerIndex.Two));
                // With no error callback set, pad Two's absence is still noted, unreported.
                f.Framework.SetErrorCallback(null);
                // Update is called directly here; the finally puts a recording callback back so
                // later tests still see errors.
                try { f.Framework.Update(new GameTime()); }
                finally { f.Framework.SetErrorCallback((error, message) => f.Errors.Add(error)); }
                Assert.Equal(new[] { 0 }, f.Framework.GetDisconnectedList());
            });
        }

        [Fact]
        public void WithRequireSignInASignedOutPlayerWaitsForASignIn()
        {
            using (VirtualPad pad = new VirtualPad(f))
            {
                try
                {
                    f.Do(() =>
                    {
                        f.Framework.RequireSignIn = true;
                        f.Framework.RegisterPlayer(PlayerIndex.One);
                    });
                    f.Do(() =>
                    {
                        Assert.Equal(new[] { GameFrameWorkManagerError.InformAndPause }, f.Errors);
                        Assert.Equal(new[] { 0 }, f.Framework.GetSignedOutList());
                        // The sign-in is expected to be picked up by the next frame's framework
                        // Update.
                        Gamer.SignedInGamers.SignIn(PlayerIndex.One, "Misty", false);
                    });
                    f.Do(() =>
                    {
                        Assert.Equal(GameFrameWorkManagerError.InformAndContinue, f.Errors[1]);
                        Assert.Empty(f.Framework.GetSignedOutList());
                        Assert.Equal("Misty", f.Framework.GetGamePlayer(0).Gamertag);
                        // No slot 1 exists, so GetGamePlayer returns null and records NoValidGamer
                        // as the third code.
                        Assert.Null(f.Framework.GetGamePlayer(1));
                        Assert.Equal(GameFrameWorkManagerError.NoValidGamer, f.Errors[2]);
                    });
                }
                finally
                {
                    f.Do(() =>
                    {
                        // Reset so later tests register without a sign-in.
                        f.Framework.RequireSignIn = false;
                        Gamer.SignedInGamers.SignOut(PlayerIndex.One);
                    });
                }
            }
        }

        [Fact]
        public void TheStoragePathComesAfterTheSelectorAndIsAskedForAgainWhenUnplugged()
        {
            f.Do(() =>
            {
                // A new framework has no game name; Game1 sets its own again below.
                Assert.Throws<InvalidOperationException>(() => new XNAFramework().GetStoragePath());
                f.Framework.SetGameName("TwinBee");
                // A cancelled selector gives no path, and the next call asks again.
                Guide.CancelsStorageDeviceSelector = true;
                try { Assert.Null(f.Framework.GetStoragePath()); }
                finally { Guide.CancelsStorageDeviceSelector = false; }
                // With the selector no longer cancelling, this same step still gets null; a path
                // is expected only from the next step's call.
                Assert.Null(f.Framework.GetStoragePath());
            });
            string path = f.Do(() => f.Framework.GetStoragePath());
            Assert.True(Directory.Exists(path));
            // The container folder is named by the game name and sits inside the device folder.
            Assert.Equal("TwinBee", Path.GetFileName(path));

            // Deleting the device folder makes StorageDevice.IsConnected false, as it only checks
            // that the folder exists.
            Directory.Delete(Path.GetDirectoryName(path), true);
            f.Frames(1);
            f.Do(() =>
            {
                // After one frame the disconnect is the only code; the next call returns null and
                // the one after gives a recreated folder.
                Assert.Equal(new[] { GameFrameWorkManagerError.StorageDeviceDisconnected }, f.Errors);
                Assert.Null(f.Framework.GetStoragePath());
                Assert.True(Directory.Exists(f.Framework.GetStoragePath()));
            });
        }

        [Fact]
        public void BuyingOpensTheMarketplaceOnlyForAPlayerOnLive()
        {
            f.Do(() =>
            {
                try
                {
                    // Guide.IsTrialMode always answers true.
                    Assert.True(f.Framework.IsTrialMode);
                    f.Framework.RegisterPlayer(PlayerIndex.Two);
                    Gamer.SignedInGamers.SignIn(PlayerIndex.Two, "Powder", false);
                    // Slot 0 is Two, signed in but not on Live, which records Inform; slot 1 is
                    // empty, which records NoValidGamer. The guide stays closed.
                    f.Framework.ShowBuyGame(0);
                    f.Framework.ShowBuyGame(1);
                    Assert.Equal(new[] { GameFrameWorkManagerError.Inform, GameFrameWorkManagerError.NoValidGamer }, f.Errors);
                    Assert.False(f.Framework.IsGuideVisible);

                    Gamer.SignedInGamers.SignIn(PlayerIndex.Two, "Powder", true);
                    f.Framework.ShowBuyGame(0);
                    Assert.True(f.Framework.IsGuideVisible);
                    Assert.Equal(2, f.Errors.Count);
                    f.Framework.ShowBuyGame(0);
                    // A third call while the guide is open records GuideOpen.
                    Assert.Equal(GameFrameWorkManagerError.GuideOpen, f.Errors[2]);
                }
                finally
                {
                    // Guide.IsVisible stays true until set back, so it is cleared for later tests.
                    Guide.IsVisible = false;
                    Gamer.SignedInGamers.SignOut(PlayerIndex.Two);
                    f.Framework.UnregisterAll();
                }
            });
        }
    }
}
