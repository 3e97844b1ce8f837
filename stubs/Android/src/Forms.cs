// Stand-in for Xamarin.Forms.Forms (the Android platform part of Xamarin.Forms): Init, which LanteTor.Droid's
// MainActivity calls before loading the app. It gives Xamarin.Forms its platform: services with
// runtime platform "Android" on the main looper (PlatformServices.cs), the screen of the host
// through Device.Info, the phone or tablet idiom by the screen's smaller side, and the system
// resources Application asks DependencyService for.
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>
        /// Sets up Xamarin.Forms for activity; call before LoadApplication.
        /// </summary>
        public static void Init(global::Android.App.Activity activity, Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices(activity);
            var info = new AndroidDeviceInfo();
            Device.Info = info;
            // Android takes a screen whose smaller side is 600 dp or more for a tablet.
            Size size = info.ScaledScreenSize;
            Device.SetIdiom(System.Math.Min(size.Width, size.Height) >= 600 ? TargetIdiom.Tablet : TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.Register<ISystemResourcesProvider, AndroidSystemResourcesProvider>();
        }
    }
}
