/*
 * Anchor flags: values 1 to 8 name edges and combine into corners, while 16 to 128 each mark a
 * locked side.
 */
using System;

namespace TelemetryRendering
{
    [Flags]
    public enum Anchor
    {
        None = 0,
        Left = 1,
        Right = 2,
        Top = 4,
        TopLeft = Top | Left,
        TopRight = Top | Right,
        Bottom = 8,
        BottomLeft = Bottom | Left,
        BottomRight = Bottom | Right,
        LockLeft = 16,
        LockRight = 32,
        LockTop = 64,
        LockBottom = 128
    }
}
