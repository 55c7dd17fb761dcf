using System;

namespace TwinBee;

/// <summary>
/// Delegate used to warn the game about an abnormal game framework behavior.
/// </summary>
/// <param name="e">The error code (<see cref="GameFrameWorkManagerError"/>)</param>
/// <param name="message">The error message</param>
public delegate void GameFrameworkManagerErrorCallback(GameFrameWorkManagerError e, String message);

/// <summary>
/// Describes the possible Game Framework error codes.
/// </summary>
public enum GameFrameWorkManagerError
{
    /// <summary>
    /// No error.
    /// </summary>
    None,

    /// <summary>
    /// A controller has been disconnected. (i.e. unplugged)
    /// </summary>
    ControllerDisconnected,

    /// <summary>
    /// A controller has been reconnected (i.e. plugged again).
    /// </summary>
    ControllerReconnected,

    /// <summary>
    /// Unable to periodically sign-in a logged-in gamer (i.e. network connection problem)
    /// </summary>
    GamerSignedOut,

    /// <summary>
    /// Automatically signed-in a gamer after re-established network connection. 
    /// </summary>
    GamerSignedIn,

    /// <summary>
    /// User unplugged a storage device.
    /// </summary>
    StorageDeviceDisconnected,

    /// <summary>
    /// No valid player connected.
    /// </summary>
    NoValidGamer,

    /// <summary>
    /// The open guide prevents the action.
    /// </summary>
    GuideOpen,

    /// <summary>
    /// No user signed-in.
    /// </summary>
    NotSignedIn,

    /// <summary>
    /// Information for the game; play goes on.
    /// </summary>
    Inform,

    /// <summary>
    /// Information for the game; play should pause until the player returns.
    /// </summary>
    InformAndPause,

    /// <summary>
    /// The cause of an earlier pause is solved; play can go on.
    /// </summary>
    InformAndContinue,
}
