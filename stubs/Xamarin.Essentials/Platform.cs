// Stand-in for Xamarin.Essentials' Platform (package Xamarin.Essentials, whose served build only
// throws off a device), the two calls LanteTor.Droid's MainActivity makes. Their Android parameters (the
// Activity, the Bundle and the Permission[] results) are typed object here so this project needs
// no Android stand-in. Nothing in this stand-in keeps the activity or asks for permissions, so
// neither call has anything to do.
namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>
        /// Called once by the activity as it is created.
        /// </summary>
        public static void Init(object activity, object bundle)
        {
        }

        /// <summary>
        /// Called by the activity with the answer to a permission request; none is ever made here.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, object grantResults)
        {
        }
    }
}
