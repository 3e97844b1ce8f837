/*
 * Edits the settings of an analog speedometer component through data-bound properties. The
 * constructor fills four option lists with every value of their enum types. LoadParams then copies
 * the shared params object into the bound properties, clamping sweep and top speed. SaveParams
 * writes the properties back into that same object, which the caller passed in and keeps. Top
 * speed is stored in km/h but shown in the account's speed unit, which is read once when the view
 * model is built. Changing StartAngle or SweepLength calls the caller's preview callback.
 */
using System;
using System.Linq;

using LanteTor.Models;
using LanteTor.ViewModels.Editor.Common;

using SyreBex.Enums;

using TelemetryRendering.Editor;
using TelemetryRendering.Components.RPMIndicator;
using TelemetryRendering.Layouts.ComponentParams;

using Xamarin.Essentials;
using Xamarin.Forms;

using Newtonsoft.Json;
using System.Collections.ObjectModel;
using TelemetryEngine.Extensions;

namespace LanteTor.ViewModels.Editor.RPMIndicator
{
    public class AnalogSpeedoViewModel : ComponentBaseViewModel
    {
        #region Data-Bound Collections
        public ObservableCollection<SelectableEnum<AnalogSpeedoStyle>> SpeedoStyles { get; set; } = new ObservableCollection<SelectableEnum<AnalogSpeedoStyle>>();
        public ObservableCollection<SelectableEnum<AnalogSpeedoGearStyle>> GearStyles { get; set; } = new ObservableCollection<SelectableEnum<AnalogSpeedoGearStyle>>();
        public ObservableCollection<SelectableEnum<AnalogSpeedIndicatorStyle>> SpeedIndicatorStyles { get; set; } = new ObservableCollection<SelectableEnum<AnalogSpeedIndicatorStyle>>();
        public ObservableCollection<SelectableEnum<AnalogSpeedoShiftIndicatorStyle>> ShiftStyles { get; set; } = new ObservableCollection<SelectableEnum<AnalogSpeedoShiftIndicatorStyle>>();
        #endregion

        #region Backing Fields
        /// <summary>
        /// Read once at construction. With no account or settings, the enum's default value is
        /// used. Only MPH switches the slider range, the label and the conversion to miles per
        /// hour.
        /// </summary>
        private UOM_Method_Speed _speedUOM = App.Account?.Settings?.UOM_Speed ?? default(UOM_Method_Speed);
        private AnalogSpeedoParams _componentParams;

        private SelectableEnum<AnalogSpeedoStyle> _selectedSpeedoStyle;
        private SelectableEnum<AnalogSpeedoGearStyle> _selectedGearStyle;
        private SelectableEnum<AnalogSpeedIndicatorStyle> _selectedSpeedIndicatorStyle;
        private SelectableEnum<AnalogSpeedoShiftIndicatorStyle> _selectedShiftStyle;

        private Color _faceColor = Color.Transparent;
        private int _startAngle;
        private int _sweepLength;
        private bool _bShowUOM;
        /// <summary>
        /// These starting values are replaced by LoadParams, which sets the slider range first and
        /// then clamps MaxSpeed into it.
        /// </summary>
        private int _maxSpeed = 100;
        private int _maxSpeedSliderMinimum = 60;
        private int _maxSpeedSliderMaximum = 400;
        /// <summary>
        /// Called after every StartAngle or SweepLength assignment, including those LoadParams
        /// makes inside the constructor, so it must be non-null and callable before construction
        /// finishes.
        /// </summary>
        private Action _refreshSweepPreview;
        #endregion

        #region Constructor        
        public AnalogSpeedoViewModel(AnalogSpeedoParams componentParams, Action refreshSweepPreview)
        {
            _componentParams = componentParams;
            PageTitle = "Component Properties";
            _refreshSweepPreview = refreshSweepPreview;

            // Each list holds one wrapper per enum value, in the order Enum.GetValues returns
            // them. LoadParams picks its selections from these lists, so they must be filled
            // before it runs.
            foreach (var enumValue in Enum.GetValues(typeof(AnalogSpeedoStyle)))
                SpeedoStyles.Add(new SelectableEnum<AnalogSpeedoStyle>((AnalogSpeedoStyle)enumValue));
            foreach (var enumValue in Enum.GetValues(typeof(AnalogSpeedoGearStyle)))
                GearStyles.Add(new SelectableEnum<AnalogSpeedoGearStyle>((AnalogSpeedoGearStyle)enumValue));
            foreach (var enumValue in Enum.GetValues(typeof(AnalogSpeedIndicatorStyle)))
                SpeedIndicatorStyles.Add(new SelectableEnum<AnalogSpeedIndicatorStyle>((AnalogSpeedIndicatorStyle)enumValue));
            foreach (var enumValue in Enum.GetValues(typeof(AnalogSpeedoShiftIndicatorStyle)))
                ShiftStyles.Add(new SelectableEnum<AnalogSpeedoShiftIndicatorStyle>((AnalogSpeedoShiftIndicatorStyle)enumValue));

            LoadParams();
        }
        #endregion

        #region Public Properties
        public SelectableEnum<AnalogSpeedoStyle> SelectedSpeedoStyle
        {
            get => _selectedSpeedoStyle; set => SetProperty(ref _selectedSpeedoStyle, value);
        }
        public SelectableEnum<AnalogSpeedoGearStyle> SelectedGearStyle
        {
            get => _selectedGearStyle; set => SetProperty(ref _selectedGearStyle, value);
        }
        public SelectableEnum<AnalogSpeedIndicatorStyle> SelectedSpeedIndicatorStyle
        {
            get => _selectedSpeedIndicatorStyle; set => SetProperty(ref _selectedSpeedIndicatorStyle, value);
        }
        public SelectableEnum<AnalogSpeedoShiftIndicatorStyle> SelectedShiftStyle
        {
            get => _selectedShiftStyle; set => SetProperty(ref _selectedShiftStyle, value);
        }
        public Color FaceColor
        {
            get => _faceColor; set => SetProperty(ref _faceColor, value);
        }
        public bool ShowUOM
        {
            get => _bShowUOM; set => SetProperty(ref _bShowUOM, value);
        }
        public int StartAngle
        {
            get => _startAngle;
            set
            {
                SetProperty(ref _startAngle, value);
                // Runs even when SetProperty finds the value unchanged, since the call does not
                // depend on its result.
                _refreshSweepPreview();
            }
        }
        public int SweepLength
        {
            get => _sweepLength;
            set
            {
                SetProperty(ref _sweepLength, value);
                _refreshSweepPreview();
            }
        }
        public int MaxSpeed
        {
            get => _maxSpeed; set => SetProperty(ref _maxSpeed, value);
        }
        public int MaxSpeedSliderMinimum
        {
            get => _maxSpeedSliderMinimum; set => SetProperty(ref _maxSpeedSliderMinimum, value);
        }
        public int MaxSpeedSliderMaximum
        {
            get => _maxSpeedSliderMaximum; set => SetProperty(ref _maxSpeedSliderMaximum, value);
        }
        public string MaxSpeedUOM
        {
            // Any unit other than MPH is labelled km/h.
            get => $"({(_speedUOM == UOM_Method_Speed.MPH ? "mph" : "km/h")})";
        }
        public double CanvasScale
        {
            // On Android the canvas is sized at 70 times the screen scale and scaled back by the
            // inverse, so both platforms show a 70-unit area. For example, a scale of 3 gives a
            // size of 210 and a canvas scale of 1/3.
            get => DeviceInfo.Platform == DevicePlatform.Android
                ? 1d / App.PlatformScreenScale
                : 1d;
        }
        public double CanvasSize
        {
            get => DeviceInfo.Platform == DevicePlatform.Android
                ? 70 * App.PlatformScreenScale
                : 70;
        }
        #endregion

        #region BaseVM Methods
        public override void LoadParams()
        {
            // FirstOrDefault yields null when no listed item has the stored value; SaveParams then
            // writes that enum's default value.
            SelectedGearStyle = GearStyles.Where(e => e.EnumValue == _componentParams.GearStyle).FirstOrDefault();
            SelectedShiftStyle = ShiftStyles.Where(e => e.EnumValue == _componentParams.ShiftIndicatorStyle).FirstOrDefault();
            SelectedSpeedIndicatorStyle = SpeedIndicatorStyles.Where(e => e.EnumValue == _componentParams.SpeedIndicatorStyle).FirstOrDefault();
            SelectedSpeedoStyle = SpeedoStyles.Where(e => e.EnumValue == _componentParams.SpeedoStyle).FirstOrDefault();
            // A missing tint colour becomes Transparent here, and SaveParams turns Transparent
            // back into null. A fully transparent colour chosen by the user is therefore also
            // stored as no tint.
            FaceColor = ToColor(_componentParams.FaceTintColor) ?? Color.Transparent;
            ShowUOM = _componentParams.ShowUOM;
            StartAngle = _componentParams.StartAngle;
            // Sweep is kept within 30 to 360: a stored 20 loads as 30, 400 loads as 360, and 180
            // stays unchanged. StartAngle is taken as stored, without limits.
            SweepLength = _componentParams.SweepLength < 30 ? 30 : _componentParams.SweepLength > 360 ? 360 : _componentParams.SweepLength;

            // The slider bounds are set before MaxSpeed, so the bound range already fits the value
            // when it arrives. In MPH mode the stored km/h is converted and clamped to 40..250.
            // Otherwise it is clamped to 60..400, so 500 km/h loads as 400 and 0 loads as 60.
            if (_speedUOM == UOM_Method_Speed.MPH)
            {
                this.MaxSpeedSliderMinimum = 40;
                this.MaxSpeedSliderMaximum = 250;
                this.MaxSpeed = Math.Max(this.MaxSpeedSliderMinimum, 
                    Math.Min(this.MaxSpeedSliderMaximum, (int)TelemetryEngine.Extensions.ValueExtensions.ToMPH((decimal)_componentParams.MaxSpeedKPH, 0)));
            }
            else
            {
                this.MaxSpeedSliderMinimum = 60;
                this.MaxSpeedSliderMaximum = 400;
                this.MaxSpeed = Math.Max(this.MaxSpeedSliderMinimum,
                    Math.Min(this.MaxSpeedSliderMaximum, _componentParams.MaxSpeedKPH));
            }
        }
        public override ValidationResult ValidateParams()
        {
            return base.ValidateParams();
        }
        public override void SaveParams()
        {
            // A null selection is saved as the default value of its enum.
            _componentParams.GearStyle = SelectedGearStyle?.EnumValue ?? default(AnalogSpeedoGearStyle);
            _componentParams.ShiftIndicatorStyle = SelectedShiftStyle?.EnumValue ?? default(AnalogSpeedoShiftIndicatorStyle);
            _componentParams.SpeedIndicatorStyle = SelectedSpeedIndicatorStyle?.EnumValue ?? default(AnalogSpeedIndicatorStyle);
            _componentParams.SpeedoStyle = SelectedSpeedoStyle?.EnumValue ?? default(AnalogSpeedoStyle);
            _componentParams.FaceTintColor = FaceColor == Color.Transparent ? null : ToSKColorEx(FaceColor);
            _componentParams.ShowUOM = ShowUOM;
            _componentParams.StartAngle = StartAngle;
            _componentParams.SweepLength = SweepLength;
            // The params always hold km/h, so an MPH value is converted back with FromMPH before
            // it is stored.
            _componentParams.MaxSpeedKPH = _speedUOM == UOM_Method_Speed.MPH
                ? (int)TelemetryEngine.Extensions.ValueExtensions.FromMPH((decimal)this.MaxSpeed, 0)
                : this.MaxSpeed;
        }
        #endregion
    }
}
