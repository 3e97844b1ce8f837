namespace LanteTor.Interfaces
{
    /// <summary>
    /// The app's version and build, supplied by the platform project through the DependencyService.
    /// </summary>
    public interface IAppVersionAndBuild
    {
        /// <summary>
        /// Version as shown to the user
        /// </summary>
        string GetDisplayVersion();

        /// <summary>
        /// The app's code at the maker's service
        /// </summary>
        string GetAppCode();

        /// <summary>
        /// Major version
        /// </summary>
        int Major { get; }

        /// <summary>
        /// Minor version
        /// </summary>
        int Minor { get; }

        /// <summary>
        /// Build number
        /// </summary>
        int Build { get; }
    }
}
