using System;
using System.IO;
using TelemetryInterfaces.TrackMapping;

namespace TelemetryInterfaces.Helpers
{
    /// <summary>
    /// Where a track's map is kept, from its map reference (Utils.ResolveTrackMapReference).
    /// </summary>
    public static class TrackMapExtensions
    {
        /// <summary>
        /// Embedded map of this assembly: "resource://TelemetryInterfaces.TrackMaps.{reference}.json".
        /// Null for no reference.
        /// </summary>
        public static string AsTrackMapEmbeddedResourcePath(this string trackMapReference)
        {
            if (string.IsNullOrEmpty(trackMapReference))
            {
                return null;
            }
            return $"{TrackMapDefinition._RESOURCE_PREFIX_}TelemetryInterfaces.TrackMaps.{trackMapReference}.json";
        }

        /// <summary>
        /// Map saved in the app's local folder: TrackMaps/{reference}.json under the local
        /// application data folder, named even while that folder does not exist yet (Save creates
        /// it). Null for no reference.
        /// </summary>
        public static string AsTrackMapLocalFilePath(this string trackMapReference)
        {
            if (string.IsNullOrEmpty(trackMapReference))
            {
                return null;
            }
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "TrackMaps", $"{trackMapReference}.json");
        }
    }
}
