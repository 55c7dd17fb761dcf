namespace TwinBee
{
    /// <summary>
    /// What can kill a player; the level has none, so Player.OnKilled is passed null.
    /// </summary>
    class Enemy
    {
    }
}
