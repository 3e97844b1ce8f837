using System;

namespace TelemetryInterfaces.CustomEventArgs
{
    public class TelemetryFormatInvalidEventArgs : EventArgs
    {
        /// <summary>
        /// The message to show the user.
        /// </summary>
        public string UserMessage { get; }

        public TelemetryFormatInvalidEventArgs(string userMessage)
        {
            UserMessage = userMessage;
        }
    }
}
