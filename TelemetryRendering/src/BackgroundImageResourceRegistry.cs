using System.Collections.Generic;

namespace TelemetryRendering
{
    /// <summary>
    /// The page background images embedded in this assembly, as the page editor offers them.
    /// </summary>
    public static class BackgroundImageResourceRegistry
    {
        /// <summary>
        /// A background image: its display name and its resource path (the form a page's
        /// BackgroundImage holds).
        /// </summary>
        public class ImageRegistration
        {
            public string Name { get; }
            public string ResourcePath { get; }

            public ImageRegistration(string name, string resourcePath)
            {
                Name = name;
                ResourcePath = resourcePath;
            }

            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// Every registered background image
        /// </summary>
        public static IEnumerable<ImageRegistration> Images { get; } = new List<ImageRegistration>()
        {
            new ImageRegistration("Carbon", "resource://TelemetryRendering.Resources.bg_carbon_2.jpg"),
        };
    }
}
