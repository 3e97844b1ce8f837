// Stand-in for Xamarin.Essentials' Launcher (package Xamarin.Essentials, whose served build only
// throws off a device), written from LanteTor's MainPage and MoreOptionsPage: opening a URI hands it
// to the host through UriOpened (host hook), which prints it. With no host listening there is no
// app to open it, and OpenAsync fails as a device without one does.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        /// <summary>
        /// Host hook: raised with each URI the app opens.
        /// </summary>
        public static event EventHandler<Uri> UriOpened;

        /// <summary>
        /// Opens uri in the app that handles it (here: hands it to the host).
        /// </summary>
        public static Task OpenAsync(Uri uri)
        {
            EventHandler<Uri> handler = UriOpened;
            if (handler == null)
                return Task.FromException(new InvalidOperationException($"No app on this machine opens {uri}."));

            handler(null, uri);
            return Task.CompletedTask;
        }
    }
}
