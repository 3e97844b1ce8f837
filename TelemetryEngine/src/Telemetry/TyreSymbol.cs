namespace TelemetryEngine.Telemetry
{
    /// <summary>
    /// The short mark a game shows for a tyre compound, e.g. "S" for soft.
    /// </summary>
    public class TyreSymbol
    {
        public string Symbol { get; set; }
    }
}
