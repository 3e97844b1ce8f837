using System;

using LanteTor.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(LanteTor.Droid.VersionAndBuild))]

namespace LanteTor.Droid
{
    /// <summary>
    /// The app's version and build for the DependencyService: the version of this Android head
    /// (its assembly version, set as Version in the project) and the app's code at the maker's
    /// service.
    /// </summary>
    public class VersionAndBuild : IAppVersionAndBuild
    {
        private static readonly Version _version = typeof(VersionAndBuild).Assembly.GetName().Version;

        /// <summary>
        /// Major version
        /// </summary>
        public int Major => _version.Major;

        /// <summary>
        /// Minor version
        /// </summary>
        public int Minor => _version.Minor;

        /// <summary>
        /// Build number
        /// </summary>
        public int Build => _version.Build;

        /// <summary>
        /// Version as shown to the user, major.minor.build (e.g. 1.0.0)
        /// </summary>
        public string GetDisplayVersion()
        {
            return $"{Major}.{Minor}.{Build}";
        }

        /// <summary>
        /// The app's code at the maker's service
        /// </summary>
        public string GetAppCode()
        {
            return App.AppCode;
        }
    }
}
