/*
 * Event data carrying a loaded page's design width and height, stored exactly as passed in.
 */
using System;

namespace TelemetryRendering.Layouts
{
    public class OnPageLoadedEventArgs : EventArgs
    {
        public int DesignWidth { get; set; }
        public int DesignHeight { get; set; }

        public OnPageLoadedEventArgs(int designWidth, int designHeight)
        {
            DesignWidth = designWidth;
            DesignHeight = designHeight;
        }
    }
}
