// Stand-in for Xamarin.Essentials' DeviceDisplay, DisplayInfo and DisplayOrientation (package
// Xamarin.Essentials, whose served build only throws off a device), written from LanteTor's and LanteTor.Droid's
// use. The screen is the host's: it sets MainDisplayInfo (host hook) before the app starts and
// again when it turns or resizes the screen, which raises MainDisplayInfoChanged.
using System;

namespace Xamarin.Essentials
{
    public static class DeviceDisplay
    {
        private static readonly object _lock = new object();
        private static DisplayInfo? _mainDisplayInfo;

        /// <summary>
        /// Raised when the host changes the screen.
        /// </summary>
        public static event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged;

        /// <summary>
        /// The screen. Host hook: the host sets it; reading it before that throws, as there is no
        /// screen without the host.
        /// </summary>
        public static DisplayInfo MainDisplayInfo
        {
            get
            {
                lock (_lock)
                {
                    return _mainDisplayInfo ?? throw new InvalidOperationException("No screen: the host has not set DeviceDisplay.MainDisplayInfo.");
                }
            }
            set
            {
                bool bChanged;
                lock (_lock)
                {
                    bChanged = _mainDisplayInfo.HasValue && !IsSame(_mainDisplayInfo.Value, value);
                    _mainDisplayInfo = value;
                }
                if (bChanged)
                    MainDisplayInfoChanged?.Invoke(null, new DisplayInfoChangedEventArgs(value));
            }
        }

        /// <summary>
        /// Whether the screen is kept on; kept for the host, which has no screen timeout.
        /// </summary>
        public static bool KeepScreenOn { get; set; }

        private static bool IsSame(DisplayInfo a, DisplayInfo b)
        {
            return a.Width == b.Width && a.Height == b.Height && a.Density == b.Density && a.Orientation == b.Orientation;
        }
    }

    public readonly struct DisplayInfo
    {
        /// <summary>
        /// A screen of width by height pixels at density pixels per device-independent unit.
        /// </summary>
        public DisplayInfo(double width, double height, double density, DisplayOrientation orientation)
        {
            Width = width;
            Height = height;
            Density = density;
            Orientation = orientation;
        }

        /// <summary>
        /// Width in pixels.
        /// </summary>
        public double Width { get; }

        /// <summary>
        /// Height in pixels.
        /// </summary>
        public double Height { get; }

        /// <summary>
        /// Pixels per device-independent unit.
        /// </summary>
        public double Density { get; }

        /// <summary>
        /// Which way the screen is turned.
        /// </summary>
        public DisplayOrientation Orientation { get; }
    }

    public enum DisplayOrientation
    {
        Portrait = 1,
        Landscape = 2,
    }

    public class DisplayInfoChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The screen as it now is.
        /// </summary>
        public DisplayInfoChangedEventArgs(DisplayInfo displayInfo)
        {
            DisplayInfo = displayInfo;
        }

        /// <summary>
        /// The screen as it now is.
        /// </summary>
        public DisplayInfo DisplayInfo { get; }
    }
}
