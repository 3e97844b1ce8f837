/*
 * A named rectangle on a physical screen, serialised to JSON inside PhysicalScreen.Layouts.
 */
using Newtonsoft.Json;

namespace LanteTor.Shared.Models
{
    public class VirtualScreenLayout
    {
        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Rect")]
        public System.Drawing.Rectangle Rect { get; set; }

        /// <summary>
        /// Stored under the JSON key IsFrameless, so renaming the property leaves saved files
        /// compatible, but changing the key breaks them.
        /// </summary>
        [JsonProperty("IsFrameless")]
        public bool IsFullscreen { get; set; }

        public VirtualScreenLayout() { }

        public VirtualScreenLayout Clone()
        {
            // A shallow copy is enough because the fields are a string, a Rectangle value and a
            // bool.
            return (VirtualScreenLayout)this.MemberwiseClone();
        }
    }
}
