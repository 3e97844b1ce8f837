using System;

namespace TelemetryEngine.Telemetry
{
    /// <summary>
    /// What a game's telemetry provides. A game sets every flag that applies.
    /// </summary>
    [Flags]
    public enum GameCapabilities : long
    {
        None = 0,
        PlayerLocation = 1L << 0,
        LapDistance = 1L << 1,
        UsesTrackCoords = 1L << 2,
        Driver_UsesClasses = 1L << 3,
        HAS_AUTO_LED_SHIFT_LIGHTS = 1L << 4,
        Temperatures = 1L << 5,
        TyreTemp = 1L << 6,
        TyrePressure = 1L << 7,
        BrakeTemp = 1L << 8,
        TelemetryGameState_TyreFrontLeft_Temp_Outer = 1L << 9,
    }
}
