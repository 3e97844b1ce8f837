using System;
using System.IO;
using Newtonsoft.Json;

namespace TelemetryInterfaces.TrackMapping
{
    /// <summary>
    /// A track map: the racing line as x/z points, the finish line, an optional joker loop, the
    /// drawing options and where the map came from. Stored as JSON, either embedded in this
    /// assembly or saved in the app's local folder.
    /// </summary>
    public class TrackMapDefinition
    {
        /// <summary>
        /// Paths that start with this prefix name an embedded resource of this assembly.
        /// </summary>
        public const string _RESOURCE_PREFIX_ = "resource://";

        /// <summary>
        /// Game and track the map was recorded for
        /// </summary>
        public TrackMap_Metadata metadata { get; set; }

        /// <summary>
        /// Finish line position and heading
        /// </summary>
        public TrackMap_FinishLine finishLine { get; set; }

        /// <summary>
        /// Joker loop of the track, if it has one; only its map is drawn
        /// </summary>
        public TrackMapDefinition joker { get; set; }

        /// <summary>
        /// How the map is mirrored and turned when drawn
        /// </summary>
        public TrackMap_Options options { get; set; }

        /// <summary>
        /// The track's points in game coordinates
        /// </summary>
        public TrackMap_Path map { get; set; }

        /// <summary>
        /// Reads a map from an embedded resource ("resource://" and the manifest name) or from a
        /// file path. Returns null when there is no such resource or file, or it cannot be read as
        /// a map.
        /// </summary>
        public static TrackMapDefinition Load(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            try
            {
                string json;
                if (path.StartsWith(_RESOURCE_PREFIX_))
                {
                    var stream = typeof(TrackMapDefinition).Assembly.GetManifestResourceStream(path.Substring(_RESOURCE_PREFIX_.Length));
                    if (stream == null)
                    {
                        return null;
                    }
                    using (var reader = new StreamReader(stream))
                    {
                        json = reader.ReadToEnd();
                    }
                }
                else
                {
                    if (!File.Exists(path))
                    {
                        return null;
                    }
                    json = File.ReadAllText(path);
                }

                return JsonConvert.DeserializeObject<TrackMapDefinition>(json);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes the map as JSON to a file path, creating its folder. A null map, an empty path or
        /// a resource path writes nothing; false when nothing was written.
        /// </summary>
        public static bool Save(TrackMapDefinition map, string path)
        {
            if (map == null || string.IsNullOrEmpty(path) || path.StartsWith(_RESOURCE_PREFIX_))
            {
                return false;
            }

            try
            {
                string folder = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                File.WriteAllText(path, JsonConvert.SerializeObject(map));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
