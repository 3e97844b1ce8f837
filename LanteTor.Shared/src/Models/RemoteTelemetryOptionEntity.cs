/*
 * Pairs an optional remote telemetry mode with a display name.
 */
using LanteTor.Shared.Enums;

namespace LanteTor.Shared.Models
{
    public class RemoteTelemetryOptionEntity
    {
        /// <summary>
        /// Null means no mode is fixed: RemoteTelemetryMode then reports None and RequiresPrompting
        /// is true. This lets callers tell it apart from an explicit None, for which no prompt is
        /// needed.
        /// </summary>
        private RemoteTelemetryModes? _remoteTelemetryMode;
        public RemoteTelemetryModes RemoteTelemetryMode
        {
            get {

                if (!_remoteTelemetryMode.HasValue)
                {
                    return RemoteTelemetryModes.None;
                }
                else
                {
                    return _remoteTelemetryMode.Value;
                }

            }
        }
        public string Name { get; set; }

        public bool RequiresPrompting
        {
            get
            {
                return !_remoteTelemetryMode.HasValue;
            }
        }
        public RemoteTelemetryOptionEntity(RemoteTelemetryModes? remoteTelemetryMode, string name)
        {
            this._remoteTelemetryMode = remoteTelemetryMode;
            this.Name = name;
        }

        public override string ToString()
        {
            return Name ?? base.ToString();
        }
    }
}
