/*
 * Edits one shift indicator light: its RPMOffset, whether it can beep, and its colour. LoadParams
 * copies these values from the params object during construction, and SaveParams writes them back
 * into that same object. ComponentParams exposes that object so owning view models can collect it
 * after saving.
 */
using LanteTor.ViewModels.Editor.Common;
using System;
using TelemetryRendering.Editor;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using Xamarin.Forms;
using TelemetryRendering.Components.ShiftIndicator;
using LanteTor.Models;

namespace LanteTor.ViewModels.Editor.ShiftIndicator
{
    public class ShiftIndicatorLightViewModel : ComponentBaseViewModel
    {
        private ShiftIndicatorLightParams _componentParams;

        private bool _bCanBeep;

        private int _rpmOffset;

        /// <summary>
        /// This is the same object the constructor received. Owning view models add it to their
        /// light lists after calling SaveParams.
        /// </summary>
        public ShiftIndicatorLightParams ComponentParams { get { return _componentParams; } }

        public ShiftIndicatorLightViewModel(ShiftIndicatorLightParams componentParams)
        {
            _componentParams = componentParams;
            PageTitle = "Shift Indicator Light Range Properties";
            LoadParams();
        }
        public int RPMOffset
        {
            get { return _rpmOffset; }
            set
            {
                SetProperty(ref _rpmOffset, value);
            }
        }
        public bool CanBeep
        {
            get
            {
                return _bCanBeep;
            }
            set
            {
                SetProperty(ref _bCanBeep, value);
            }
        }

        private Color _lightColor = Color.Coral;

        public Color LightColor
        {
            get { return _lightColor; }
            set {
                SetProperty(ref _lightColor, value);
            }
        }

        /// <summary>
        /// Converted from LightColor on each read rather than stored, so it always reflects the
        /// current colour.
        /// </summary>
        public SKColorEx AsLightSkColorEx { get { return ToSKColorEx(LightColor); } }

        public override void LoadParams()
        {
            RPMOffset = _componentParams.RPMOffset;
            CanBeep = _componentParams.CanBeep;
            // A missing stored colour loads as Transparent. SaveParams then stores that
            // Transparent colour as a value instead of leaving it absent.
            LightColor = ToColor(_componentParams.Color) ?? Color.Transparent;
        }
        public override ValidationResult ValidateParams()
        {
            return base.ValidateParams();
        }
        public override void SaveParams()
        {
            _componentParams.Color = ToSKColorEx(LightColor);
            _componentParams.CanBeep = CanBeep;
            _componentParams.RPMOffset = RPMOffset;
        }
    }
}
