namespace LanteTor.Touch
{
    /// <summary>
    /// The stage of a touch reported by <see cref="TouchEffect"/>.
    /// </summary>
    public enum TouchActionType
    {
        Pressed,
        Moved,
        Released
    }
}
