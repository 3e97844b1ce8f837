using Newtonsoft.Json;
using SkiaSharp;
using System;

namespace TelemetryRendering.Layouts
{
    /// <summary>
    /// Telemetry Engine Simple Colour Wrapper
    /// </summary>
    public class SKColorEx
    {
        // Arbg rep
        private SKColor _skColor;

        /// <summary>
        /// ARBG representation
        /// </summary>
        [JsonProperty("ARGB")]
        public string ARGB
        {
            get
            {
                // This string is what is written to JSON, and it must stay in a form that
                // SKColor.TryParse accepts, or a save and load round trip would lose the colour.
                return _skColor.ToString();
            }
            set
            {
                // The result of TryParse is ignored, so an unparsable or null string leaves the
                // colour as the default all-zero colour rather than throwing during
                // deserialisation.
                SKColor.TryParse(value, out _skColor);
            }
        }

        /// <summary>
        /// SkiaSharp color structure
        /// </summary>
        [JsonIgnore]
        public SKColor SKColor
        {
            get
            {
                return _skColor;
            }
            set
            {
                _skColor = value;
            }
        }

        /// <summary>
        /// Simple red component
        /// </summary>
        [JsonIgnore]
        public byte Red
        {
            get
            {
                return _skColor.Red;
            }
        }
        /// <summary>
        /// Simple green component
        /// </summary>
        [JsonIgnore]
        public byte Green
        {
            get
            {
                return _skColor.Green;
            }
        }
        /// <summary>
        /// Simple blue component
        /// </summary>
        [JsonIgnore]
        public byte Blue
        {
            get
            {
                return _skColor.Blue;
            }
        }
        /// <summary>
        /// Simple alpha component
        /// </summary>
        [JsonIgnore]
        public byte Alpha
        {
            get
            {
                return _skColor.Alpha;
            }
        }

        #region Constructor(s)

        /// <summary>
        /// Default constructo
        /// </summary>
        public SKColorEx() { }

        /// <summary>
        /// Convert a <see cref="SKColor"/> into a wrapped <see cref="SKColorEx"/> object 
        /// </summary>
        public SKColorEx(SKColor skColor)
        {
            _skColor = skColor;
        }

        /// <summary>
        /// Implicitly convert a <see cref="SKColor"/> into a wrapped <see cref="SKColorEx"/> object 
        /// </summary>
        public static implicit operator SKColorEx(SKColor c)
        {
            return new SKColorEx(c);
        }

        /// <summary>
        /// Implicitly convert a <see cref="SKColor"/> into a wrapped <see cref="SKColorEx"/> object 
        /// </summary>
        public static implicit operator SKColorEx(SKColor? c)
        {
            // A null SKColor? becomes a null wrapper rather than a transparent colour, so an unset
            // optional colour is kept unset.
            if (!c.HasValue)
            {
                return null;
            }
            return new SKColorEx(c.Value);
        }

        /// <summary>
        /// Implicitly convert a <see cref="SKColorEx"/> into nullable <see cref="SKColor"/>
        /// </summary>
        public static implicit operator SKColor?(SKColorEx d)
        {
            // A null wrapper gives a null SKColor? here, whereas the SKColor conversion below
            // gives transparent black instead.
            return d?.SKColor;
        }

        /// <summary>
        /// Implicitly convert a <see cref="SKColorEx"/> into a <see cref="SKColor"/> (if the <see cref="SKColorEx"/> is null, fully transparent black is returned)
        /// </summary>
        public static implicit operator SKColor(SKColorEx d)
        {
            // Null turns into black with alpha 0, so drawing with a missing colour paints nothing
            // instead of throwing.
            return d?.SKColor ?? SkiaSharp.SKColors.Black.WithAlpha(0);
        }

        /// <summary>
        /// Override to string
        /// </summary>
        /// <returns>ARGB string</returns>
        public override string ToString()
        {
            return ARGB;
        }

        /// <summary>
        /// The same as <see cref="ARGB"/>
        /// </summary>
        /// <returns>ARGB string</returns>
        public string ToHex()
        {
            return ARGB;
        }

        #endregion
    }
}
