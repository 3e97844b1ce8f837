using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using SyreBex.AppLogging;
using SelroLix.Shared.Logging;

namespace TelemetryRendering.Layouts.Default
{
    /// <summary>
    /// Common access point for default layouts of dashboards, pages etc
    /// </summary>
    public class DefaultsHelper
    {
        /// <summary>
        /// Preload thread lock
        /// </summary>
        private static object _preloadLock = new object();
        /// <summary>
        /// Set by the first thread to preload; reset to false if an error was encountered
        /// </summary>
        private static bool _preLoadInitialised = false;
        /// <summary>
        /// Defaults dashboards
        /// </summary>
        private static ConcurrentDictionary<Guid, Dashboard> _dashboards = new ConcurrentDictionary<Guid, Dashboard>();
        /// <summary>
        /// Defaults pages
        /// </summary>
        private static ConcurrentDictionary<Guid, Page> _pages = new ConcurrentDictionary<Guid, Page>();

        /// <summary>
        /// This field is per instance, but the flag and dictionaries are static; every helper logs
        /// through its own logger while sharing one cache.
        /// </summary>
        public ILog _log = LogFactory.CreateLogger(LogCategory.Dashboard, "DefaultsHelper");

        #region Properties

        /// <summary>
        /// Default dashboard (with default pages)
        /// </summary>
        public Dashboard DefaultDashboard
        {
            get
            {
                // Guid.Empty is the key for the default dashboard, so the embedded default
                // dashboard JSON must use that ID or this returns null.
                return GetDashboard(System.Guid.Empty);
            }
        }

        /// <summary>
        /// Default page, landscape, session timing (with telemtry that is customised for timing screens)
        /// </summary>
        public Page DefaultPage_Landscape_SessionTiming
        {
            get
            {
                // These fixed IDs must match the PageID in the embedded page JSON; if the resource
                // is missing or fails to load, the property returns null.
                return GetPage(new Guid("86841A97-DCF6-4127-9C71-446B4487DEA1"));
            }
        }

        /// <summary>
        /// Default page, landscape, lap timing (with telemtry that is customised for timing screens)
        /// </summary>
        public Page DefaultPage_Landscape_LapTiming
        {
            get
            {
                return GetPage(new Guid("7F2F710B-D319-4FE8-8244-1E1C518EB0A1"));
            }
        }

        /// <summary>
        /// Default page, landscape, track map)
        /// </summary>
        public Page DefaultPage_Landscape_TrackMap
        {
            get
            {
                return GetPage(new Guid("F7DFBB66-95D0-4069-9DAD-A0B3DC2775AA"));
            }
        }

        /// <summary>
        /// Default page, portrait, session timing (with telemtry that is customised for timing screens)
        /// </summary>
        public Page DefaultPage_Portrait_SessionTiming
        {
            get
            {
                return GetPage(new Guid("FEAEB90C-C2B0-4366-9ACE-72078A417E65"));
            }
        }

        /// <summary>
        /// Default page, portrait, lap timing (with telemtry that is customised for timing screens)
        /// </summary>
        public Page DefaultPage_Portrait_LapTiming
        {
            get
            {
                return GetPage(new Guid("5A046274-BBCC-4E66-9448-E3DF2352E4E5"));
            }
        }

        /// <summary>
        /// Default page, portrait, track map)
        /// </summary>
        public Page DefaultPage_Portrait_TrackMap
        {
            get
            {
                return GetPage(new Guid("C642AE4E-C1D0-469D-A601-28DB7F191F5E"));
            }
        }

        /// <summary>
        /// All default dashboards
        /// </summary>
        public List<Dashboard> Dashboards
        {
            get
            {
                return _dashboards.Values.ToList();
            }
        }

        /// <summary>
        /// All default pages
        /// </summary>
        public List<Page> Pages
        {
            get
            {
                return _pages.Values.ToList();
            }
        }

        #endregion

        #region Constructor(s)

        /// <summary>
        /// Every instance calls the preload, but the static flag means only the first caller does
        /// the loading.
        /// </summary>
        public DefaultsHelper()
        {
            // Loads the defaults once (and only once)
            PreloadDefaults();
        }

        #endregion

        #region Shortcut accessors

        /// <summary>
        /// Find a default embeded dashboard by ID
        /// </summary>
        private Dashboard GetDashboard(Guid id)
        {
            // The ContainsKey check followed by the indexer is two separate lookups; the indexer
            // would throw if the entry were removed in between, for instance by a concurrent
            // reload clearing the dictionary.
            if (!_dashboards.ContainsKey(id))
            {
                return null;
            }
            return _dashboards[id];
        }

        /// <summary>
        /// Find a default embeded page by ID
        /// </summary>
        private Page GetPage(Guid id)
        {
            if (!_pages.ContainsKey(id))
            {
                return null;
            }
            return _pages[id];
        }

        #endregion

        #region Preload

        /// <summary>
        /// Load default pages and dashboards
        /// </summary>
        private void PreloadDefaults()
        {
            // Only initialise once (thanks to static flag)
            lock (_preloadLock)
            {
                if (_preLoadInitialised)
                {
                    return;
                }
                // The flag is set and the load runs inside the lock, so a second thread waits
                // until the dictionaries are filled.
                _preLoadInitialised = true;

                try
                {
                    // Clear down
                    _dashboards.Clear();
                    // Clearing only matters on a retry after an earlier failure, when the flag was
                    // reset and partial results may still be present.
                    _pages.Clear();

                    // Enumerate all embedded resources
                    var resourcePaths = typeof(DefaultsHelper).Assembly.GetManifestResourceNames();

                    // Grab any layouts
                    foreach (var path in resourcePaths)
                    {
                        // Manifest resource names are the default namespace plus the folder path with
                        // dots, so this prefix selects the files under Layouts/Default.
                        if (!path.StartsWith("TelemetryRendering.Layouts.Default"))
                        {
                            continue;
                        }
                        // Load dashboard
                        if (path.StartsWith("TelemetryRendering.Layouts.Default.Dashboards"))
                        {
                            var dash = GetDashboardFromResource(path);
                            // Anything that fails to parse, or has no name, is skipped without a
                            // trace, so a broken embedded file simply leaves that default missing.
                            if (dash == null || string.IsNullOrEmpty(dash.DashboardName))
                            {
                                continue;
                            }
                            // TryAdd keeps the first item with a given ID; a later resource with a
                            // duplicate ID is dropped without any notice.
                            _dashboards.TryAdd(dash.DashboardID, dash);
                        }
                        // Load page
                        if (path.StartsWith("TelemetryRendering.Layouts.Default.Pages"))
                        {
                            var page = GetPageFromResource(path);
                            if (page == null || string.IsNullOrEmpty(page.PageName))
                            {
                                continue;
                            }
                            _pages.TryAdd(page.PageID, page);
                        }
                    }

                    // Go thrugh the dashboards and attach the loaded default pages
                    foreach (var dashboard in _dashboards.Values)
                    {
                        foreach (var dp in dashboard.DashboardPages_Landscape)
                        {
                            // A dashboard page whose PageID has no loaded page keeps whatever Page it
                            // had after deserialisation.
                            if (_pages.ContainsKey(dp.PageID))
                            {
                                dp.Page = _pages[dp.PageID];
                            }
                        }
                        foreach (var dp in dashboard.DashboardPages_Portrait)
                        {
                            if (_pages.ContainsKey(dp.PageID))
                            {
                                dp.Page = _pages[dp.PageID];
                            }
                        }
                    }
                }
                catch (Exception error)
                {
                    // A failure anywhere resets the flag so that the next constructor retries the
                    // whole load; dashboards and pages already added stay until that retry clears
                    // them.
                    _log.AddExceptionLog("Preload Exception", error);
                    lock (_preloadLock)
                    {
                        _preLoadInitialised = false;
                    }
                }
            }
        }

        /// <summary>
        /// Used when UI expects either a dashboard or landscape or portrait pages but none defined
        /// </summary>
        private (Dashboard Dashboard, List<Page> Pages) EmptyDashboard()
        {
            // Fresh page objects are built on each call, so the caller may change them without
            // affecting other placeholders.
            var defaultPages = DefaultPage_NoLayoutDefined();
            // Dashboard
            return (new Dashboard()
            {
                DashboardID = Guid.NewGuid(),
                DashboardName = "Not Found",
                // Landscape
                DashboardPages_Landscape = new List<DashboardPage>() {
                    new DashboardPage()
                    {
                        // New GUIDs make each placeholder unique, so it never collides with the
                        // IDs of the embedded defaults.
                        DashboardPageID = Guid.NewGuid(),
                        Page = defaultPages.Landscape,
                        PageID = defaultPages.Landscape.PageID,
                        PageSymbol = "X",
                        PageSymbolType = DashboardPage.SymbolType.DefaultFont
                    }
                },
                // Portrait
                DashboardPages_Portrait = new List<DashboardPage>() {
                    new DashboardPage()
                    {
                        DashboardPageID = Guid.NewGuid(),
                        Page = defaultPages.Portrait,
                        PageID = defaultPages.Portrait.PageID,
                        PageSymbol = "X",
                        PageSymbolType = DashboardPage.SymbolType.DefaultFont
                    }
                },
            }, new List<Page>() {
                defaultPages.Landscape,
                defaultPages.Portrait
                }
                );
        }

        /// <summary>
        /// Used when UI expects either a dashboard or landscape or portrait pages but none defined
        /// </summary>
        public static (Page Landscape, Page Portrait) DefaultPage_NoLayoutDefined()
        {
            // Both orientations use a 512 by 512 square design size, so the one placeholder
            // renders the same either way.
            var pageLand = new Page()
            {
                PageOrientation = PageOrientation.Landscape,
                DesignWidth = 512,
                DesignHeight = 512,
                PageName = "No Layout",
            };
            var pagePort = new Page()
            {
                PageOrientation = PageOrientation.Portrait,
                DesignWidth = 512,
                DesignHeight = 512,
                PageName = "No Layout",
            };
            return (pageLand, pagePort);
        }


        /// <summary>
        /// Reload a dashboard from embedded resource
        /// </summary>
        private Dashboard GetDashboardFromResource(string resourcePath)
        {
            try
            {
                // If the resource stream is missing, the text is null and DeserializeObject
                // throws, so the catch below also covers a missing resource.
                return JsonConvert.DeserializeObject<Dashboard>(GetResourceRaw(resourcePath));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reload a page from embedded resource
        /// </summary>
        private Page GetPageFromResource(string resourcePath)
        {
            try
            {
                return JsonConvert.DeserializeObject<Page>(GetResourceRaw(resourcePath));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Get raw data from embedded resource
        /// </summary>
        private string GetResourceRaw(string resourcePath)
        {
            // The resource path could be an actual path
            string path = resourcePath.Replace("resource://", "");
            // Transform resource path into fully qualified name
            var stream = typeof(DefaultsHelper).Assembly.GetManifestResourceStream(path);
            if (stream == null)
            {
                return null;
            }
            // Disposing the reader also disposes the stream; the outer using covers the stream on
            // its own as well, and a second dispose is harmless.
            using (stream)
            {
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        #endregion




    }
}
