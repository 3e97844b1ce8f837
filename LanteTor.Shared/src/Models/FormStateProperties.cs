/*
 * Holds a window's bounds, state, modality and minimum size, with a Clone for copying them.
 */
using System.Drawing;

namespace LanteTor.Shared.Models
{
    public class FormStateProperties
    {
        public enum WindowStates
        {
            Maximised = 0,
            Window = 1,
            Fullscreen = 2,
            Window_NoBorder = 3
        }

        public Rectangle Bounds { get; set; }
        public WindowStates WindowState { get; set; }
        public bool Modal { get; set; } = true;
        public Size MinimumSize { get; set; } = new Size(480, 320);

        public FormStateProperties Clone()
        {
            // A memberwise copy is enough because every property is a value type (Rectangle, Size,
            // enum, bool), so the copy shares nothing with the original.
            return (FormStateProperties)this.MemberwiseClone();
        }
    }
}
