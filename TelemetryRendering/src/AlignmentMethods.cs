/*
 * Byte-sized alignment flags: the edge bits combine into corners, and Center is zero, with no bits
 * set.
 */
using System;

namespace TelemetryRendering
{
    [Flags]
    public enum AlignmentMethods: byte
    {
        Center = 0,
        Left = 1,
        Right = 2,
        Top = 4,
        TopLeft = Top | Left,
        TopRight = Top | Right,
        Bottom = 8,
        BottomLeft = Bottom | Left,
        BottomRight = Bottom | Right,

        // special modes for text
        OuterLeft = 11,
        /// <summary>
        /// 11 sets the Bottom, Right and Left bits, so compare these text modes by exact value.
        /// </summary>
        OuterRight = 12,
        OuterTop = 13,
        OuterBottom = 14,
    }
}
