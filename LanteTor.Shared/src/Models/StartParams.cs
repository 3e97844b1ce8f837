/*
 * Carries the choices needed to start a session: dashboard, game interface, console address,
 * recording method and reader mode. Defaults are F1_2018 and SessionHistory, with no dashboard.
 */
using LanteTor.Shared.Enums;
using System;
using TelemetryEngine.Telemetry;

namespace LanteTor.Shared.Models
{
    public class StartParams
    {
        public Guid? DashboardID { get; set; }
        public GameInterfaces GameInterface { get; set; } = GameInterfaces.F1_2018;
        public string ConsoleIPAddress { get; set; }
        public RecordingMethods RecordingOption { get; set; } = RecordingMethods.SessionHistory;
        public bool CreateAsRSTXReader { get; set; }

        public StartParams() { }
    }
}
