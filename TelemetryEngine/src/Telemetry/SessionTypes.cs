namespace TelemetryEngine.Telemetry
{
    /// <summary>
    /// The kind of session being driven. The number is stored with each recorded session (as a
    /// byte), so the values below must never change: None is 0 and Race is 5.
    /// </summary>
    public enum SessionTypes
    {
        /// <summary>
        /// No session. A recorded session of this type is never synced.
        /// </summary>
        None = 0,
        Unknown = 1,
        Practice = 2,
        Qualify = 3,
        TimeTrial = 4,
        Race = 5,
        HotStint = 6,
        Solo = 7,
        Practice_Q_Heat = 8,
        Q_Heat_Race = 9,
        NASCAR_Race = 10,
        NASCAR_Qualify = 11,
        /// <summary>
        /// Not a session the game reports: the key of the layout used for any session type that
        /// has no layout of its own.
        /// </summary>
        Default = 12,
    }
}
