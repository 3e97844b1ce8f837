using System;
using TelemetryInterfaces;
using TelemetryRendering.Layouts;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces.ButtonMappings;
using SyreBex.Sync;

namespace LanteTor.Shared.Profiles
{
    /// <summary>
    /// Everything needed to launch a dashboard: licensing, dashboard, reader, optional input and
    /// processor hooks, device and units.
    /// </summary>
    public class LaunchProfile
    {
        //Necessary properties to start an interface (can't be null)
        public Dashboard Dashboard { get; private set; }
        /// <summary>
        /// The public constructor rejects a null licensing helper or dashboard; the private one
        /// does not check.
        /// </summary>
        public IInterfaceLicensing LicensingHelper { get; private set; }

        //Optional
        public ITelemetryInputMonitoringHelper TelemetryInputHelper { get; private set; } = null;
        public IInterfaceReader InterfaceReader { get; private set; } = null;
        public TelemetryProcessing.ITelemetryProcessor TelemetryProcessor { get; private set; } = null;

        public string DeviceID { get; private set; }
        public string DeviceName { get; private set; }

        public SyreBex.Enums.UOM_Method_Fuel UOM_Fuel { get; set; }
        public SyreBex.Enums.UOM_Method_Pressure UOM_Pressure { get; set; }
        public SyreBex.Enums.UOM_Method_Speed UOM_Speed { get; set; }
        public SyreBex.Enums.UOM_Method_Temperature UOM_Temperature { get; set; }

        public Enums.ShiftAlertOptions ShiftAlertOption { get; set; } = Enums.ShiftAlertOptions.All;

        public string ControlChannelServerIP { get; set; } = null; 

        public bool HideWaitingForTelemetry { get; set; } = false;

        /// <summary>
        /// Chains to the private constructor first, so LicensingHelper and TelemetryProcessor are
        /// set before the reader is created and attached below.
        /// </summary>
        public LaunchProfile(IInterfaceLicensing licensingHelper, Dashboard dashboard, GameInterfaces gameInterface, bool bCreateAsRSTXReader,
            ITelemetryInputMonitoringHelper telemetryInputMonitor, TelemetryProcessing.ITelemetryProcessor telemetryProcessor, SyncOptions syncOptions,
            string deviceID, string deviceName,
            SyreBex.Enums.UOM_Method_Fuel uomFuel, SyreBex.Enums.UOM_Method_Pressure uomPressure, SyreBex.Enums.UOM_Method_Speed uomSpeed, SyreBex.Enums.UOM_Method_Temperature uomTemperature,
            Enums.ShiftAlertOptions shiftAlertOption, string defaultPlayerName = "Player", InterfaceReaderOptions readerOptions = InterfaceReaderOptions.NoOptions, string consoleIPAddress = null) : this(licensingHelper, dashboard, null, telemetryInputMonitor, telemetryProcessor, deviceID, deviceName, uomFuel, uomPressure, uomSpeed, uomTemperature, shiftAlertOption)
        {
            // These null checks run only after the chained constructor has already stored the
            // values.
            if (licensingHelper == null) throw new ArgumentNullException(nameof(licensingHelper));
            if (dashboard == null) throw new ArgumentNullException(nameof(dashboard));
            // A null sync option is replaced by defaults before it is passed to the processor.
            if (syncOptions == null) syncOptions = new SyncOptions();

            //Launching without a profile, so be sure to inform the telemetry interface
            //of its license and input access (if none is given it will assume maximum licensing and no input access)
            InterfaceReader = InterfaceFactory.NewInterface(gameInterface, readerOptions, defaultPlayerName, bCreateAsRSTXReader, LicensingHelper, consoleIPAddress);

            //Attach a telemetry interface (if any), so that the processor can get a reference
            if (TelemetryProcessor != null) TelemetryProcessor.AttachTelemetryInterface(InterfaceReader, syncOptions);
        }

        /// <summary>
        /// Stores values as given with no checks; the read-only copy uses it to pass its wrapper
        /// reader and null processor.
        /// </summary>
        private LaunchProfile(IInterfaceLicensing licensingHelper, Dashboard dashboard, 
            IInterfaceReader interfaceReader, ITelemetryInputMonitoringHelper telemetryInputMonitor, 
            TelemetryProcessing.ITelemetryProcessor telemetryProcessor, string deviceID, string deviceName,
            SyreBex.Enums.UOM_Method_Fuel uomFuel, SyreBex.Enums.UOM_Method_Pressure uomPressure, SyreBex.Enums.UOM_Method_Speed uomSpeed, SyreBex.Enums.UOM_Method_Temperature uomTemperature, Enums.ShiftAlertOptions shiftAlertOption)
        {
            LicensingHelper = licensingHelper;
            Dashboard = dashboard;
            InterfaceReader = interfaceReader;
            TelemetryInputHelper = telemetryInputMonitor;
            TelemetryProcessor = telemetryProcessor;
            DeviceID = deviceID;
            DeviceName = deviceName;

            UOM_Fuel = uomFuel;
            UOM_Pressure = uomPressure;
            UOM_Speed = uomSpeed;
            UOM_Temperature = uomTemperature;

            ShiftAlertOption = shiftAlertOption;
        }

        /// <summary>
        /// Without an input helper no button function is ever reported.
        /// </summary>
        public ButtonMapFunctionTypes GetTelemetryInput(Telemetry telemetry)
        {
            if (TelemetryInputHelper == null) return ButtonMapFunctionTypes.None;
            return TelemetryInputHelper.CheckForInput(telemetry);
        }

        public void ResetTelemetryInput()
        {
            if (TelemetryInputHelper == null) return;
            TelemetryInputHelper.Reset();
        }

        /// <summary>
        /// The copy has a cloned dashboard, a read-only reader and no input helper or processor, so
        /// using it cannot change the original dash or its sync.
        /// </summary>
        public LaunchProfile AsReadOnlyInterfaceReaderWrapper()
        {
            //Create a read-only version of the interface reader
            ReadOnlyInterfaceReaderWrapper wrapper = new ReadOnlyInterfaceReaderWrapper(this.InterfaceReader);

            //Clone the dashboard
            Dashboard clonedDashboard = Dashboard.Clone(true);

            //Return a new launch profile with the wrapper and the cloned dash, but no playback or sync - so this doesn't interfere with our original dashboard state or overwrite or delete our archived sessions
            return new LaunchProfile(this.LicensingHelper, clonedDashboard, wrapper, null, null, DeviceID, DeviceName, UOM_Fuel, UOM_Pressure, UOM_Speed, UOM_Temperature, ShiftAlertOption);
        }
    }
}
