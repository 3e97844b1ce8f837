namespace LanteTor.Shared.Enums
{
    /// <summary>
    /// This is here to break the references on the shared projects so that we can compile telemetry processor with dotnet core 2.x
    /// Windows 10 UWP don't support NET STD v2.x yet
    /// </summary>
    public enum RuntimePlatform
    {
        /// <summary>
        /// StorageInterfaceDBContext supports Windows, iOS and Android only; UWP throws there.
        /// </summary>
        Windows,
        iOS,
        Android,
        UWP,
    }
}
