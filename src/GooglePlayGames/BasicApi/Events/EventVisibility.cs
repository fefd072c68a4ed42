namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>
    /// Values start at 1, so the default 0 names no member.
    /// </summary>
    public enum EventVisibility
    {
        /// Event is hidden from users.
        Hidden = 1,
        /// Event is visible to users.
        Revealed = 2
    }
}
