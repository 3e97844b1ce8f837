/*
 * JSON-serialised record of one physical display: its name, full bounds, working area and the
 * virtual screen layouts placed on it.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LanteTor.Shared.Models
{
    public class PhysicalScreen
    {
        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Bounds")]
        public System.Drawing.Rectangle Bounds { get; set; }

        [JsonProperty("WorkingArea")]
        public System.Drawing.Rectangle WorkingArea { get; set; }

        [JsonProperty("Layouts")]
        public List<VirtualScreenLayout> Layouts { get; set; } 

        public PhysicalScreen() { }

        public PhysicalScreen Clone()
        {
            // MemberwiseClone copies Name and both Rectangle values. Layouts is then rebuilt from
            // per-layout clones, so editing the clone's layouts leaves the original untouched. A
            // null Layouts stays null.
            PhysicalScreen clone = (PhysicalScreen)this.MemberwiseClone();
            if (this.Layouts != null)
            {
                clone.Layouts = new List<VirtualScreenLayout>();
                foreach (VirtualScreenLayout vsl in this.Layouts)
                {
                    clone.Layouts.Add(vsl.Clone());
                }
            }
            return clone;
        }
    }
}
