/*
 * Edits an analog tacho component's four style choices, face tint, unit display, start angle and
 * sweep length, all backed by the AnalogTachoParams passed in. The constructor fills one option
 * list per style enum, and then LoadParams picks the matching entry from each list and copies the
 * other values. SaveParams writes everything back into the same params object. Setting StartAngle
 * or SweepLength invokes a callback supplied by the caller so a sweep preview can redraw.
 * CanvasSize and CanvasScale give a preview canvas size, and a matching inverse scale, that depend
 * on the platform.
 */
using LanteTor.Models;
using LanteTor.ViewModels.Editor.Common;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using TelemetryInterfaces;
using TelemetryRendering.Components.RPMIndicator;
using TelemetryRendering.Editor;
using TelemetryRendering.Layouts.ComponentParams;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LanteTor.ViewModels.Editor.RPMIndicator
{
    public class AnalogTachoViewModel : ComponentBaseViewModel
    {
        #region properties

        /// <summary>
        /// Changed in place, but only when SaveParams is called; edits stay in this view model
        /// until then.
        /// </summary>
        private readonly AnalogTachoParams _componentParams;

        /// <summary>
        /// Each option list is filled once in the constructor with every value of its enum, in
        /// Enum.GetValues order.
        /// </summary>
        public ObservableCollection<SelectableEnum<AnalogTachoStyle>> TachoStyles { get; set; } = new ObservableCollection<SelectableEnum<AnalogTachoStyle>>();

        public ObservableCollection<SelectableEnum<AnalogTachoGearStyle>> GearStyles { get; set; } = new ObservableCollection<SelectableEnum<AnalogTachoGearStyle>>();

        public ObservableCollection<SelectableEnum<AnalogTachoSpeedoStyle>> SpeedoStyles { get; set; } = new ObservableCollection<SelectableEnum<AnalogTachoSpeedoStyle>>();

        public ObservableCollection<SelectableEnum<AnalogTachoShiftIndicatorStyle>> ShiftStyles { get; set; } = new ObservableCollection<SelectableEnum<AnalogTachoShiftIndicatorStyle>>();

        private SelectableEnum<AnalogTachoStyle> _selectedTachoStyle;

        public SelectableEnum<AnalogTachoStyle> SelectedTachoStyle
        {
            get { return _selectedTachoStyle; }
            set { SetProperty(ref _selectedTachoStyle, value); }
        }

        private SelectableEnum<AnalogTachoGearStyle> _selectedGearStyle;

        public SelectableEnum<AnalogTachoGearStyle> SelectedGearStyle
        {
            get { return _selectedGearStyle; }
            set { SetProperty(ref _selectedGearStyle, value); }
        }

        private SelectableEnum<AnalogTachoSpeedoStyle> _selectedSpeedoStyle;

        public SelectableEnum<AnalogTachoSpeedoStyle> SelectedSpeedoStyle
        {
            get { return _selectedSpeedoStyle; }
            set { SetProperty(ref _selectedSpeedoStyle, value); }
        }

        private SelectableEnum<AnalogTachoShiftIndicatorStyle> _selectedShiftStyle;

        public SelectableEnum<AnalogTachoShiftIndicatorStyle> SelectedShiftStyle
        {
            get { return _selectedShiftStyle; }
            set { SetProperty(ref _selectedShiftStyle, value); }
        }

        /// <summary>
        /// Transparent means no tint: it is loaded when the params tint is null and saved back as
        /// null.
        /// </summary>
        private Xamarin.Forms.Color _faceColor = Xamarin.Forms.Color.Transparent;
        public Xamarin.Forms.Color FaceColor
        {
            get { return _faceColor; }
            set { this.SetProperty(ref _faceColor, value); }
        }

        private bool _bShowUOM;

        public bool ShowUOM
        {
            get { return _bShowUOM; }
            set { SetProperty(ref _bShowUOM, value); }
        }

        private int _startAngle;

        public int StartAngle
        {
            get { return _startAngle; }
            set
            {
                SetProperty(ref _startAngle, value);
                // The callback runs on every set, after the field is updated, including the sets
                // made by LoadParams during construction.
                _refreshSweepPreview();
            }
        }

        /// <summary>
        /// Loaded clamped to the range 30 to 360, but the setter itself does not enforce that
        /// range.
        /// </summary>
        private int _sweepLength;

        public int SweepLength
        {
            get { return _sweepLength; }
            set
            {
                SetProperty(ref _sweepLength, value);
                _refreshSweepPreview();
            }
        }

        /// <summary>
        /// On Android this is the inverse of the screen scale and pairs with CanvasSize; with a
        /// screen scale of 3, a 210-unit canvas scaled by about 0.333 covers 70 units.
        /// </summary>
        public double CanvasScale
        {
            get
            {
                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    //canvas size needs increasing by the screen density
                    return 1 / App.PlatformScreenScale;
                }
                else
                { return 1; }
            }
        }

        /// <summary>
        /// Other platforms use a fixed 70 with a scale of 1.
        /// </summary>
        public double CanvasSize
        {
            get
            {
                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    //canvas size needs increasing by the screen density
                    return 70 * App.PlatformScreenScale;
                }
                else
                { return 70; }
            }
        }

        #endregion properties

        #region constructor

        /// <summary>
        /// Assigned in the constructor before LoadParams, because LoadParams sets StartAngle and
        /// SweepLength and their setters invoke this callback.
        /// </summary>
        private Action _refreshSweepPreview;

        public AnalogTachoViewModel(AnalogTachoParams componentParams, Action refreshSweepPreview)
        {
            _componentParams = componentParams;
            _refreshSweepPreview = refreshSweepPreview;

            PageTitle = "Component Properties";

            // The option lists must be filled before LoadParams, which looks up the current
            // selections in them.
            foreach (AnalogTachoStyle styleEnum in Enum.GetValues(typeof(AnalogTachoStyle)))
            {
                TachoStyles.Add(new SelectableEnum<AnalogTachoStyle>(styleEnum));
            }

            foreach (AnalogTachoGearStyle gearEnum in Enum.GetValues(typeof(AnalogTachoGearStyle)))
            {
                GearStyles.Add(new SelectableEnum<AnalogTachoGearStyle>(gearEnum));
            }

            foreach (AnalogTachoSpeedoStyle speedoEnum in Enum.GetValues(typeof(AnalogTachoSpeedoStyle)))
            {
                SpeedoStyles.Add(new SelectableEnum<AnalogTachoSpeedoStyle>(speedoEnum));
            }

            foreach (AnalogTachoShiftIndicatorStyle shiftEnum in Enum.GetValues(typeof(AnalogTachoShiftIndicatorStyle)))
            {
                ShiftStyles.Add(new SelectableEnum<AnalogTachoShiftIndicatorStyle>(shiftEnum));
            }

            LoadParams();
        }

        #endregion constructor

        #region methods

        public override void LoadParams()
        {
            //populate properties
            SelectedGearStyle = GearStyles.Where(e => e.EnumValue == _componentParams.GearStyle).FirstOrDefault();
            // Each lookup yields null if the stored value matches no listed entry, which leaves
            // that selection empty.
            SelectedShiftStyle = ShiftStyles.Where(e => e.EnumValue == _componentParams.ShiftIndicatorStyle).FirstOrDefault();
            SelectedSpeedoStyle = SpeedoStyles.Where(e => e.EnumValue == _componentParams.SpeedoStyle).FirstOrDefault();
            SelectedTachoStyle = TachoStyles.Where(e => e.EnumValue == _componentParams.TachoStyle).FirstOrDefault();

            // A null tint from ToColor falls back to Transparent.
            FaceColor = ToColor(_componentParams.FaceTintColor) ?? Xamarin.Forms.Color.Transparent;

            ShowUOM = _componentParams.ShowUOM;

            // StartAngle is taken as stored, with no clamping.
            StartAngle = _componentParams.StartAngle;
            // Clamped to the range 30 to 360: 20 loads as 30, 400 loads as 360, and 180 stays 180.
            // SaveParams writes the clamped value back.
            SweepLength = _componentParams.SweepLength < 30 ? 30 : (_componentParams.SweepLength > 360 ? 360 : _componentParams.SweepLength);
        }

        /// <summary>
        /// There are no checks of its own; angle values are not validated here.
        /// </summary>
        public override ValidationResult ValidateParams()
        {


            return base.ValidateParams();
        }

        /// <summary>
        /// SpeedoStyle is written back along with the other style selections.
        /// </summary>
        public override void SaveParams()
        {
            //save properties
            _componentParams.GearStyle = SelectedGearStyle?.EnumValue ?? default(AnalogTachoGearStyle);
            // An empty selection saves that enum's default value.
            _componentParams.ShiftIndicatorStyle = SelectedShiftStyle?.EnumValue ?? default(AnalogTachoShiftIndicatorStyle);
            _componentParams.SpeedoStyle = SelectedSpeedoStyle?.EnumValue ?? default(AnalogTachoSpeedoStyle);
            _componentParams.TachoStyle = SelectedTachoStyle?.EnumValue ?? default(AnalogTachoStyle);

            // Transparent is saved as null, so a null tint survives a load and save unchanged.
            _componentParams.FaceTintColor = FaceColor == Xamarin.Forms.Color.Transparent ? null : ToSKColorEx(FaceColor);

            _componentParams.ShowUOM = ShowUOM;

            // Both angles are written as edited, with no range check at save time.
            _componentParams.StartAngle = StartAngle;
            _componentParams.SweepLength = SweepLength;
        }

        #endregion methods
    }
}
