/*
 * Base for the editor property pages: subclasses implement LoadParams and SaveParams, may override
 * ValidateParams, and share converters between Xamarin.Forms Color and SkiaSharp types. The base
 * constructor titles the page "Common", which the derived constructors shown replace afterwards.
 */
using LanteTor.Models;
using LanteTor.Shared.ViewModels;

using SkiaSharp;


using TelemetryRendering.Layouts;

using Xamarin.Forms;

namespace LanteTor.ViewModels.Editor.Common
{
    public abstract class ComponentBaseViewModel : BaseViewModel, IComponentParamsViewModel
    {
        public ComponentBaseViewModel()
        {
            this.PageTitle = "Common";
        }

        public abstract void LoadParams();
        public virtual ValidationResult ValidateParams() => new ValidationResult();
        public abstract void SaveParams();


        #region Color Helpers

        /// <summary>
        /// Returns null only for a null input; a fully transparent color converts like any other.
        /// </summary>
        public Color? ToColor(SKColorEx skColorEx)
        {
            if (skColorEx == null)
                return null;
            else
                return Color.FromRgba((int)skColorEx.Red, (int)skColorEx.Green, (int)skColorEx.Blue, (int)skColorEx.Alpha);
        }
        /// <summary>
        /// Unlike the one-argument overload, treats alpha 0 as none, the same as null.
        /// </summary>
        public Color ToColor(SKColorEx skColorEx, Color fallbackForNone)
        {
            if (skColorEx == null)
                return fallbackForNone;

            //if we have ALPHA 0, just fall back to NONE (aka transparent)
            else if (skColorEx.Alpha == 0)
                return fallbackForNone;

            else
                return Color.FromRgba((int)skColorEx.Red, (int)skColorEx.Green, (int)skColorEx.Blue, (int)skColorEx.Alpha);
        }

        /// <summary>
        /// Channels are doubles from 0 to 1, scaled by 255 and truncated: 0.5 gives 127.5, stored
        /// as 127. Only a color equal to Color.Transparent maps to null; other colors with alpha 0
        /// still produce an SKColorEx.
        /// </summary>
        public SKColorEx ToSKColorEx(Color color)
        {
            //We want to default to NULL
            if (color == Color.Transparent)
                return null;

            return new SKColorEx(new SKColor(
                (byte)(255 * color.R),
                (byte)(color.G * 255),
                (byte)(color.B * 255),
                (byte)(color.A * 255)));
        }
        /// <summary>
        /// Same scaling as ToSKColorEx but never returns null, so Transparent stays a real color.
        /// </summary>
        public SKColor ToSKColor(Color color)
        {
            return new SKColor(
                (byte)(255 * color.R),
                (byte)(color.G * 255),
                (byte)(color.B * 255),
                (byte)(color.A * 255));
        }
        #endregion
    }

}
