// Part of the stand-in for the Android platform of Xamarin.Forms: Device.Info, the screen as
// Xamarin.Forms sees it. It is the host's screen, Xamarin.Essentials' DeviceDisplay.MainDisplayInfo
// (pixels and density), and follows its changes (the host turns the screen).
using Xamarin.Essentials;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class AndroidDeviceInfo : Xamarin.Forms.Internals.DeviceInfo
    {
        public AndroidDeviceInfo()
        {
            CurrentOrientation = OrientationOf(DeviceDisplay.MainDisplayInfo);
            DeviceDisplay.MainDisplayInfoChanged += (sender, e) =>
            {
                OnPropertyChanged(nameof(PixelScreenSize));
                OnPropertyChanged(nameof(ScaledScreenSize));
                OnPropertyChanged(nameof(ScalingFactor));
                CurrentOrientation = OrientationOf(e.DisplayInfo);
            };
        }

        /// <summary>
        /// The screen in pixels.
        /// </summary>
        public override Size PixelScreenSize
        {
            get
            {
                DisplayInfo display = DeviceDisplay.MainDisplayInfo;
                return new Size(display.Width, display.Height);
            }
        }

        /// <summary>
        /// The screen in device-independent units (pixels / density).
        /// </summary>
        public override Size ScaledScreenSize
        {
            get
            {
                DisplayInfo display = DeviceDisplay.MainDisplayInfo;
                return new Size(display.Width / display.Density, display.Height / display.Density);
            }
        }

        /// <summary>
        /// Pixels per device-independent unit: the screen's density.
        /// </summary>
        public override double ScalingFactor
        {
            get { return DeviceDisplay.MainDisplayInfo.Density; }
        }

        private static DeviceOrientation OrientationOf(DisplayInfo display)
        {
            return display.Width > display.Height ? DeviceOrientation.Landscape : DeviceOrientation.Portrait;
        }
    }
}
