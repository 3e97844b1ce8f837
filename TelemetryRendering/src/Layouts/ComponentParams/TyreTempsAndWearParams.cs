/*
 * Holds the JSON-serialized settings for a tyre display: background and border styling, two colour
 * ranges keyed by decimal threshold, and four on/off flags that all default to shown. Clone gives
 * a copy whose range lists can be edited without changing the source.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SkiaSharp;
using TelemetryEngine;
using TelemetryRendering.Components.ValueIndicator;

namespace TelemetryRendering.Layouts.ComponentParams
{
    public class TyreTempsAndWearParams
    {
        /// <summary>
        /// MemberwiseClone first copies every property, including the list references, so both
        /// lists are then replaced with new lists refilled pair by pair. Adding or removing a
        /// threshold in the copy leaves the source unchanged; both source lists must be non-null,
        /// or the foreach throws.
        /// </summary>
        public TyreTempsAndWearParams Clone()
        {
            TyreTempsAndWearParams C = (TyreTempsAndWearParams)this.MemberwiseClone();
            C.TyreColorRangeC = new SortedList<decimal, SKColorEx>();
            foreach (KeyValuePair<decimal, SKColorEx> item in TyreColorRangeC)
            { C.TyreColorRangeC.Add(item.Key, item.Value); }
            C.SurfaceColorRangeC = new SortedList<decimal, SKColorEx>();
            foreach (KeyValuePair<decimal, SKColorEx> item in SurfaceColorRangeC)
            { C.SurfaceColorRangeC.Add(item.Key, item.Value); }
            return C;
        }

        [JsonProperty("BackgroundColor")]
        public SKColorEx BackgroundColor { get; set; }
        [JsonProperty("BorderWidth")]
        public int BorderWidth { get; set; }
        [JsonProperty("BorderColor")]
        public SKColorEx BorderColor { get; set; } = Skins.DataGrid_Border;
        [JsonProperty("TyreColorRangeC")]
        public SortedList<decimal, SKColorEx> TyreColorRangeC { get; set; } = new SortedList<decimal, SKColorEx>();
        [JsonProperty("SurfaceColorRangeC")]
        public SortedList<decimal, SKColorEx> SurfaceColorRangeC { get; set; } = new SortedList<decimal, SKColorEx>();
        [JsonProperty("ShowTyreTemp")]
        public bool ShowTyreTemp { get; set; } = true;
        [JsonProperty("ShowTyreSurfaceTemp")]
        public bool ShowTyreSurfaceTemp { get; set; } = true;
        [JsonProperty("ShowTyrePressure")]
        public bool ShowTyrePressure { get; set; } = true;
        [JsonProperty("ShowTyreWear")]
        public bool ShowTyreWear { get; set; } = true;

    }
}
