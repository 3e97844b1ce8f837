using System.Collections.Generic;

namespace TelemetryInterfaces.TrackMapping
{
    /// <summary>
    /// Points of a path in game coordinates; x[i] and z[i] make point i.
    /// </summary>
    public class TrackMap_Path
    {
        /// <summary>
        /// x of each point
        /// </summary>
        public List<float> x { get; set; } = new List<float>();

        /// <summary>
        /// z of each point
        /// </summary>
        public List<float> z { get; set; } = new List<float>();
    }
}
