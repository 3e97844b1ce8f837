/*
 * Lazily creates and caches one telemetry processor and one editor sync helper, using abstract
 * Resolve methods that a subclass supplies for app info, license, storage, sync interface,
 * dashboard helper and user settings. Creation and reset run under one lock, so concurrent callers
 * share the same cached instances. Logout drops the editor helper and detaches the processor
 * before dropping it. Both getters log any exception and return null instead of throwing, while
 * the licensing helper is built fresh on each call, outside the lock.
 */
using System;
using TelemetryInterfaces;
using TelemetryRendering.Editor;
using TelemetryProcessing;
using SyreBex.Sync;
using SyreBex.Helpers;
using TelemetryEngine.Telemetry;
using LanteTor.Shared.Helpers;
using SyreBex.AppLogging;

namespace LanteTor.Shared.Services
{
    public abstract class ServiceFactoryBase : IServiceFactory
    {
        /// <summary>
        /// Guards both cached fields; Logout and both getters take it.
        /// </summary>
        object _lock = new object();
        SelroLix.Shared.Logging.ILog _log = SelroLix.Shared.Logging.LogFactory.CreateLogger(LogCategory.General, "ServiceFactory");
        EditorSyncHelper _editorSyncHelper = null;
        SelroLixTelemetryProcessor _telemetryProcessor = null;

        protected abstract Models.AppVersionInfo ResolveAppInfo();
        protected abstract SyreBex.ViewModels.User_LicenseViewModel ResolveUserLicense();
        protected abstract ILocalTelemetryStorageInterface ResolveStorageInterface();
        protected abstract SyncInterface_Telemetry ResolveTelemetrySyncInterface();
        protected abstract DashboardHelper ResolveDashboardHelper();
        protected abstract SyreBex.BindingModels.User_SettingsBindingModel ResolveUserSettings();  

        public void Logout()
        {
            lock(_lock)
            {
                _editorSyncHelper = null;
                CleanupTelemetryProcessor();
            }
        }

        private void CleanupTelemetryProcessor()
        {
            // Called only with the lock held, from Logout and a forced GetTelemetryProcessor; a
            // null processor is a no-op.
            if (_telemetryProcessor == null) return;

            //If anything is currently using the telemetry processor, clean it up first before destructing this instance
            _telemetryProcessor.DetachTelemetryInterface();
            // Nulls for both sync and storage interfaces, then the reference is dropped so the
            // next GetTelemetryProcessor call builds a new processor.
            _telemetryProcessor.AttachSyncInterface(null, null);
            _telemetryProcessor = null;
        }

        /// <summary>
        /// With bForceCreate the cached processor is replaced; otherwise the first call creates it
        /// and later calls return the same instance.
        /// </summary>
        public SelroLixTelemetryProcessor GetTelemetryProcessor(bool bForceCreate = false)
        {
            try
            {
                lock (_lock)
                {
                    //Force the current instance to dispose
                    if (bForceCreate && _telemetryProcessor != null)
                        CleanupTelemetryProcessor();


                    // The Resolve calls run inside the lock, so a slow subclass implementation
                    // holds up Logout and the other getter meanwhile.
                    if (_telemetryProcessor == null)
                    {
                        //Create the sync interface for the processor
                        var ilocal = ResolveStorageInterface();
                        var sync = ResolveTelemetrySyncInterface();
                        var appInfo = ResolveAppInfo();
                        // A null app info throws here; the exception is logged, null is returned
                        // and the field stays null, so the next call tries again.
                        _telemetryProcessor = new SelroLixTelemetryProcessor(appInfo.AppCode, appInfo.AppVersion, appInfo.DeviceID);
                        _telemetryProcessor.AttachSyncInterface(sync, ilocal);
                    }
                    return _telemetryProcessor;
                }
            }
            catch (Exception ex)
            {
                _log.AddExceptionLog("GetTelemetryProcessor Exception", ex);
                return null;
            }
        }

        public EditorSyncHelper GetEditorSyncHelper()
        {
            try
            {
                lock(_lock)
                {
                    //Return the current instance
                    if (_editorSyncHelper != null) return _editorSyncHelper;

                    //Create a new sync helper
                    DashboardHelper helper = ResolveDashboardHelper();
                    // A null dashboard helper returns null without caching, so the next call tries
                    // again; a null user settings object throws on reading its units and also ends
                    // in a logged null.
                    if (helper == null) return null;                    

                    //Fetch measurement systems
                    var us = ResolveUserSettings();

                    //Create the resort class interface
                    IInterfaceReader readerInterface = null;    // no preview reader (GameInterfaces.Player) in the tree; the helper takes none

                    //Create a new instance with the helper
                    _editorSyncHelper = new EditorSyncHelper(helper, readerInterface, us.UOM_Fuel, us.UOM_Pressure, us.UOM_Speed, us.UOM_Temperature);
                    return _editorSyncHelper;
                }
            }
            catch (Exception ex)
            {
                _log.AddExceptionLog("GetEditorSyncHelper Exception", ex);
                return null;
            }
        }

        /// <summary>
        /// Not cached or locked: each call resolves the license again and wraps it in a new helper.
        /// </summary>
        public InterfaceLicensingHelper GetLicensingHelper()
        {
            var license = ResolveUserLicense();
            return new InterfaceLicensingHelper(license);
        }
    }
}
