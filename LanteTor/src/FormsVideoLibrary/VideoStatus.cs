namespace FormsVideoLibrary
{
    /// <summary>
    /// What the player is doing, as its platform reports it.
    /// </summary>
    public enum VideoStatus
    {
        NotReady,
        Playing,
        Paused
    }
}
