using System;
using System.Collections.Generic;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces.CustomEventArgs;

namespace TelemetryInterfaces
{
    /// <summary>
    /// The common part of every reader: owns the telemetry model that the game's decoder writes,
    /// and raises the reader's events.
    /// </summary>
    public abstract class InterfaceReaderBase : IInterfaceReader
    {
        protected readonly Telemetry _telemetry = new Telemetry();
        protected readonly IInterfaceLicensing _licensing;

        public event EventHandler<TelemetryUpdatedEventArgs> OnUpdateUI;
        public event EventHandler<TelemetryUpdatedEventArgs> OnUpdateSelvoVan;
        public event EventHandler OnReset;
        public event EventHandler<InterfaceStatusEventArgs> OnInterfaceStatusUpdate;
        public event EventHandler<TelemetryFormatInvalidEventArgs> OnTelemetryFormatInvalid;

        public GameInterfaces GameInterface { get; }
        public string GameName { get; }
        public string GameIPAddress { get; }
        public string DefaultPlayerName { get; }
        public string InterfaceCode => Telemetry.ToInterfaceCode(GameInterface);
        public abstract TelemetryInterfaceMethods TelemetryInterfaceMethod { get; }

        /// <summary>
        /// A missing licence allows nothing.
        /// </summary>
        public bool IsAnalysisAllowed => IsAnalysisSupported(GameInterface) && (_licensing?.IsLicensedForAnalysis(GameInterface) ?? false);

        /// <summary>
        /// A missing licence allows nothing.
        /// </summary>
        protected bool IsLicensed => _licensing?.IsLicensed(GameInterface) ?? false;

        protected InterfaceReaderBase(GameInterfaces gameInterface, string gameName, string defaultPlayerName, IInterfaceLicensing licensing, string gameIPAddress)
        {
            GameInterface = gameInterface;
            GameName = gameName;
            DefaultPlayerName = defaultPlayerName;
            GameIPAddress = gameIPAddress;
            _licensing = licensing;
            _telemetry.GameInterface = gameInterface;
        }

        public abstract void Start();

        public abstract void Stop();

        /// <summary>
        /// Games without button telemetry name no buttons.
        /// </summary>
        public virtual string GetButtonName(long flags)
        {
            return "";
        }

        /// <summary>
        /// Orders by the position the game reports; drivers with no position come last.
        /// </summary>
        public virtual IComparer<Driver> GetSessionResultsComparer(SessionTypes sessionType)
        {
            return Comparer<Driver>.Create((a, b) => (a.CurrentPosition <= 0 ? int.MaxValue : a.CurrentPosition).CompareTo(b.CurrentPosition <= 0 ? int.MaxValue : b.CurrentPosition));
        }

        public virtual void FinaliseForSelvoVan()
        {
        }

        /// <summary>
        /// True for games whose readers give what analysis laps need (positions, inputs and lap times).
        /// </summary>
        public static bool IsAnalysisSupported(GameInterfaces gameInterface)
        {
            return gameInterface != GameInterfaces.Player;
        }

        /// <summary>
        /// True for games whose readers report the wheel's buttons (Telemetry.ControllerButtonFlags),
        /// so a button can be mapped to a dashboard function: the F1 22 and F1 23 readers.
        /// </summary>
        public static bool IsTelemetryButtonMappingSupported(GameInterfaces gameInterface)
        {
            return gameInterface == GameInterfaces.F1_2022 || gameInterface == GameInterfaces.F1_2023;
        }

        protected void RaiseUpdate(bool bIsLapIsBeingRepeated = false)
        {
            var args = new TelemetryUpdatedEventArgs(_telemetry, bIsLapIsBeingRepeated);
            OnUpdateSelvoVan?.Invoke(this, args);
            OnUpdateUI?.Invoke(this, args);
        }

        protected void RaiseReset()
        {
            OnReset?.Invoke(this, EventArgs.Empty);
        }

        protected void RaiseInterfaceStatus(bool bIsListeningPortOpen)
        {
            OnInterfaceStatusUpdate?.Invoke(this, new InterfaceStatusEventArgs(bIsListeningPortOpen));
        }

        protected void RaiseTelemetryFormatInvalid(string userMessage)
        {
            OnTelemetryFormatInvalid?.Invoke(this, new TelemetryFormatInvalidEventArgs(userMessage));
        }

        /// <summary>
        /// The colours of the game's own rev LEDs, left to right (the order of the bits in
        /// Car.ShiftIndicatorLEDBitState): lit, unlit (null where the game shows none), and whether
        /// each one may sound the shift beep; null for a game whose telemetry reports no LEDs.
        /// F1 22 and 23 report 15: five green, five red, five purple.
        /// </summary>
        public static List<(System.Drawing.Color On, System.Drawing.Color? Off, bool Beep)> GetShiftIndicatorLEDColours(GameInterfaces gameInterface)
        {
            switch (gameInterface)
            {
                case GameInterfaces.F1_2022:
                case GameInterfaces.F1_2023:
                    var lights = new List<(System.Drawing.Color On, System.Drawing.Color? Off, bool Beep)>();
                    for (int i = 0; i < 15; i++)
                    {
                        lights.Add(i < 5 ? (System.Drawing.Color.LimeGreen, null, false) : i < 10 ? (System.Drawing.Color.Red, null, false) : (System.Drawing.Color.MediumPurple, null, true));
                    }
                    return lights;

                default:
                    return null;
            }
        }
    }
}
