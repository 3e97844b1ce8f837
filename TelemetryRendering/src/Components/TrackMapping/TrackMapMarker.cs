/*
 * Holds one car's marker state for the track map: its place in the order, name, status flags and X
 * and Z coordinates. The colour properties derive fill and border colours from the flags,
 * DisplayName and CanDisplayName decide the label, and UpdateMarkerPos stores new coordinates,
 * optionally averaged with the previous raw sample.
 */
using SkiaSharp;
using System;

namespace TelemetryRendering.Components.TrackMapping
{
    public class TrackMapMarker
    {
        private string _driverName = string.Empty;
        private float _lastRawX = 0;
        private float _lastRawZ = 0;

        /// <summary>
        /// Cached scale for the name text; it is set back to null whenever DriverName changes to a
        /// different value, so a value kept for the old name is not reused.
        /// </summary>
        public float?   DriverNameTextScale = null;

        public int Position { get; set; }
        public string DriverName
        {
            get { return _driverName; }

            set
            {
                if (_driverName != value)
                {
                    _driverName = value;
                    DriverNameTextScale = null;
                }
            }
        }
        public string DisplayName
        {
            get
            {
                // In a race with a positive position the number is prefixed, e.g. position 3 and
                // name ABC give "3: ABC".
                if (IsRace && Position > 0)
                    return $"{Position}: {DriverName}";
                else
                    return DriverName;
            }
        }

        public bool IsLeader { get; set; }
        public bool IsFocused { get; set; }
        public bool IsHidden { get; set; }
        public bool IsInPits { get; set; }
        public bool IsRace { get; set; }

        public bool CanDisplayName
        {
            get
            {
                // Needs a non-empty name; a car in the pits shows its name only when it is
                // focused.
                return (!string.IsNullOrEmpty(DriverName) && (IsFocused || !IsInPits));
            }
        }

        public float X { get; set; }
        public float Z { get; set; }

        public static SKColor PlayerColor = new SKColor(46, 250, 46, 255);
        public static SKColor LeaderColor = new SKColor(20, 250, 250, 255);
        public static SKColor OpponentColor = new SKColor(107, 168, 217, 255);
        public static SKColor OtherClassColor = new SKColor(171, 110, 5, 255);
        public static SKColor InPitsColor = new SKColor(150, 150, 150, 255);

        public static SKColor PlayerBorderColor = new SKColor(9, 50, 9, 128);
        public static SKColor LeaderBorderColor = new SKColor(4, 50, 50, 128);
        public static SKColor OpponentBorderColor = new SKColor(21, 33, 43, 128);
        public static SKColor OtherClassBorderColor = new SKColor(34, 22, 1, 128);

        public SKColor BorderColor
        {
            // A focused car gets the player border, then a leader gets the leader border; there is
            // no separate border for a car in the pits.
            get
            {
                if (IsFocused)
                    return PlayerBorderColor;
                else if (IsLeader)
                    return LeaderBorderColor;
                else
                    return OpponentBorderColor;
            }
        }

        public SKColor FillColor
        {
            // Pit status outranks every other flag, so a focused car in the pits is grey; after
            // that come focused, leader and opponent.
            get
            {
                if (IsInPits)
                    return InPitsColor;
                else if (IsFocused)
                    return PlayerColor;
                else if (IsLeader)
                    return LeaderColor;
                else
                    return OpponentColor;
            }
        }

        /// <summary>
        /// With smoothing on, the result is the average of this sample and the previous raw one if
        /// either axis moved less than 25; a larger move on both axes is taken directly. E.g. a
        /// last raw X of 100 and a new X of 110 give X = 105.
        /// </summary>
        public void UpdateMarkerPos(float x, float z, bool bSmooth)
        {
            if (bSmooth)
            {
                // positionally smooth the racing line to preventing jitter
                if (Math.Abs(x - _lastRawX) < 25 || Math.Abs(z - _lastRawZ) < 25)
                {
                    X = ((_lastRawX + x) / 2);
                    Z = ((_lastRawZ + z) / 2);
                }
                else
                {
                    X = x;
                    Z = z;
                }
            }
            else
            {
                X = x;
                Z = z;
            }

            // The raw input is kept rather than the averaged output, so each average uses only the
            // two latest samples.
            _lastRawX = x;
            _lastRawZ = z;
        }
    }
}
