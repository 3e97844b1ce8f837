/*
 * Turns controller button telemetry from a game interface reader into input events. StartCapture
 * replaces any running reader, subscribes to its updates and starts it. Each update raises
 * OnTelemetryActive once per start, keeps the first button state as a baseline, and then raises
 * OnInput with the bits not set in that stored baseline. GetButtonNameForInterface and InputState
 * use the same reader to turn flags into names.
 */
using TelemetryInterfaces;
using LanteTor.Shared.Models;
using System;

namespace LanteTor.Shared.Helpers
{
    public class InputAssignmentHelper_Telemetry : IDisposable
    {
        #region Properties

        /// <summary>
        /// True only after the most recent StartCapture call had Start return without throwing.
        /// </summary>
        public bool InterfaceReady { get; private set; }
        /// <summary>
        /// Null unless Start threw. It then holds the exception message formatted into a localized
        /// text.
        /// </summary>
        public string InterfaceError { get; private set; }

        #endregion // Properties

        #region Fields

        private bool _disposed;
        /// <summary>
        /// Becomes true on the first update after a start and goes back to false when a running
        /// reader is replaced.
        /// </summary>
        private bool _telemetryActive;

        private IInterfaceReader _interfaceReader;
        /// <summary>
        /// Baseline state, created from the first update and then used as the reference for
        /// Difference.
        /// </summary>
        private InputState _lastInputState;

        #endregion // Fields

        #region Events

        public event EventHandler<InputState> OnInput;
        public event EventHandler<bool> OnTelemetryActive;

        #endregion // Events

        #region Implements IDisposable

        /// <summary>
        /// With disposing false only the disposed flag is set. The _disposed guard stops a second
        /// Stop call on the reader.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Already been disposed, do not dispose again.
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // We are disposing managed resources.
                if (_interfaceReader != null)
                {
                    _interfaceReader.Stop();
                    _interfaceReader = null;
                }
            }

            // Mark disposed.
            _disposed=true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion // Implements IDisposable

        #region Game Data Capture Methods

        /// <summary>
        /// The old reader is unsubscribed before it is stopped, so its late updates cannot raise
        /// events. The new handler is attached before Start so the first update is not missed. The
        /// reader stays assigned even when Start fails.
        /// </summary>
        public bool StartCapture(
            TelemetryEngine.Telemetry.GameInterfaces gameInterface,
            bool bCreateAsRSTXReader,
            IInterfaceLicensing licHelper)
        {
            InterfaceReady = false;
            InterfaceError = null;

            if (_interfaceReader!=null)
            {
                _interfaceReader.OnUpdateUI -= _interfaceReader_OnUpdateUI;
                _interfaceReader.Stop();
                _interfaceReader = null;

                _telemetryActive = false;
                OnTelemetryActive?.Invoke(this, _telemetryActive);
            }

            _interfaceReader = InterfaceFactory.NewInterface(
                gameInterface,
                InterfaceReaderOptions.None,
                "Player",
                bCreateAsRSTXReader,
                licHelper,
                null);

            _interfaceReader.OnUpdateUI += _interfaceReader_OnUpdateUI;

            try
            {
                _interfaceReader.Start();
                InterfaceReady = true;
            }
            catch (Exception ex)
            {
                // The error text depends on whether the reader uses shared memory or the network.
                if(_interfaceReader.TelemetryInterfaceMethod==TelemetryInterfaceMethods.SharedMemory)
                {
                    InterfaceError = string.Format(LanteTor.Shared.Strings.Message_Description_InitSharedMemoryError, ex.Message);
                } else
                {
                    InterfaceError = string.Format(LanteTor.Shared.Strings.Message_Description_InitNetworkError, ex.Message);
                }
            }

            return InterfaceReady;
        }

        /// <summary>
        /// Needs a prior StartCapture call. Before that, _interfaceReader is null.
        /// </summary>
        public string GetButtonNameForInterface(long buttonFlags)
        {
            return _interfaceReader.GetButtonName(buttonFlags);
        }


        #endregion // Game Data Capture Methods

        #region Private Methods

        /// <summary>
        /// Runs on every telemetry update from the reader.
        /// </summary>
        private void _interfaceReader_OnUpdateUI(object sender, TelemetryUpdatedEventArgs e)
        {
            // Mark telemetry data as active
            if (_telemetryActive==false)
            {
                _telemetryActive = true;
                OnTelemetryActive?.Invoke(this, _telemetryActive);
            }

            // Initial state
            if (_lastInputState==null)
            {
                // The first update only records the baseline, so buttons already held at that
                // point raise no OnInput.
                _lastInputState = new InputState(_interfaceReader, e.Telemetry.ControllerButtonFlags);
                return;
            }

            // Get difference
            var inputState = _lastInputState.Difference(_interfaceReader, e.Telemetry.ControllerButtonFlags);
            // A null result means the update set no bits beyond the baseline.
            if (inputState!=null)
            {
                OnInput?.Invoke(this, inputState);
            }

            return;
        }

        #endregion // Private Methods

        /// <summary>
        /// A snapshot of button flags, tagged with the reader's game and the button name for those
        /// flags.
        /// </summary>
        public class InputState : ButtonMap_Telemetry
        {
            #region Constructors

            /// <summary>
            /// Used by Difference through its object initializer.
            /// </summary>
            public InputState() { }

            public InputState(IInterfaceReader interfaceReader, long controllerButtonFlags)
            {
                GameInterface = interfaceReader.GameInterface;
                GameName = interfaceReader.GameName;
                ControllerButtonFlags = controllerButtonFlags;
                ButtonName = interfaceReader.GetButtonName(controllerButtonFlags);
            }

            #endregion // Constructors

            #region Methods

            /// <summary>
            /// Subtracting the overlap keeps the bits set now but not in this state. For example, a
            /// stored value of 5 (0101) and a new value of 6 (0110) give 6 &amp; 5 = 4, and 6 − 4 =
            /// 2, so only bit 1 is reported.
            /// </summary>
            public InputState Difference(IInterfaceReader interfaceReader, long controllerButtonFlags)
            {
                // Get the difference between ControllerButtonFlags and flags
                // i.e. pressed, but not held, flags

                long buttonFlags = controllerButtonFlags - (ControllerButtonFlags & controllerButtonFlags);
                if (buttonFlags==0)
                {
                    return (null);
                }

                return(new InputState()
                {
                    GameInterface = interfaceReader.GameInterface,
                    GameName = interfaceReader.GameName,
                    ControllerButtonFlags = buttonFlags,
                    ButtonName = interfaceReader.GetButtonName(buttonFlags)
                });
            }

            #endregion // Methods
        }
    }
}
