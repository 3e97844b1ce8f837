namespace LanteTor.Touch
{
    /// <summary>
    /// Handler for <see cref="TouchEffect.TouchAction"/>; the sender is the touched element.
    /// </summary>
    public delegate void TouchActionEventHandler(object sender, TouchActionEventArgs args);
}
