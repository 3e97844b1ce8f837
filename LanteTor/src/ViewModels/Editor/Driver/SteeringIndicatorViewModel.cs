/*
 * Backs the steering indicator property page: indicator type, background colour, border colour and
 * border width. The constructor lists every SteeringIndicatorType value as a choice before calling
 * LoadParams. LoadParams selects the stored type and converts the stored colours. SaveParams
 * writes the selections back onto the same SteeringIndicatorParams.
 */
namespace LanteTor.ViewModels.Editor.Driver
{
    using LanteTor.Shared;
    using LanteTor.Models;
    using LanteTor.ViewModels.Editor.Common;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.ComponentModel;
    using TelemetryEngine;
    using TelemetryInterfaces;
    using TelemetryRendering;
    using TelemetryRendering.Components.SteeringIndicator;
    using TelemetryRendering.Editor;
    using TelemetryRendering.Layouts.ComponentParams;
    using Xamarin.Forms;


    public class SteeringIndicatorViewModel : ComponentBaseViewModel
    {
        #region Fields

        private SteeringIndicatorParams _componentParams;

        #endregion Fields


        public ObservableCollection<SelectableEnum<SteeringIndicatorType>> IndicatorTypes { get; set; } = new ObservableCollection<SelectableEnum<SteeringIndicatorType>>();

        #region Constructors

        public SteeringIndicatorViewModel(SteeringIndicatorParams componentParams)
        {
            _componentParams = componentParams;
            // Builds one entry per enum value in Enum.GetValues order, before LoadParams, so that
            // the stored type can be matched.
            foreach(SteeringIndicatorType indicatorType in Enum.GetValues(typeof(SteeringIndicatorType)))
            {
                IndicatorTypes.Add(new SelectableEnum<SteeringIndicatorType>(indicatorType));
            }

            PageTitle = "Steering Indicator Properties";
            LoadParams();
        }

        #endregion Constructors


        private SelectableEnum<SteeringIndicatorType> _selectedIndicatorType;
        public SelectableEnum<SteeringIndicatorType> SelectedIndicatorType
        {
            get => _selectedIndicatorType;
            set => SetProperty(ref _selectedIndicatorType, value);
        }

        private Color _bgColor = Color.Transparent;
        public Color BackgroundColor
        {
            get => _bgColor;
            set => SetProperty(ref _bgColor, value);
        }

        private Color _borderColor = Color.Transparent;
        public Color BorderColor
        {
            get => _borderColor;
            set => SetProperty(ref _borderColor, value);
        }

        private int _borderWidth;
        public int BorderWidth
        {
            get => _borderWidth;
            set => SetProperty(ref _borderWidth, value);
        }


        #region Methods

        public override void LoadParams()
        {
            // A stored type with no matching entry selects the first listed value.
            SelectedIndicatorType = IndicatorTypes.Where(e => e.EnumValue == _componentParams.IndicatorType).FirstOrDefault() ?? IndicatorTypes.First();
            BackgroundColor = ToColor(_componentParams.BackgroundColor) ?? Color.Transparent;
            // Missing colours load as transparent, except the border, which falls back to #333333.
            BorderColor = ToColor(_componentParams.BorderColor) ?? Color.FromHex("#333333");
            BorderWidth = _componentParams.BorderWidth;

        }

        public override ValidationResult ValidateParams()
        {
            return base.ValidateParams();
        }

        public override void SaveParams()
        {
            // If nothing is selected, Wheel is saved rather than keeping the previously stored
            // type.
            _componentParams.IndicatorType = SelectedIndicatorType?.EnumValue ?? SteeringIndicatorType.Wheel;
            // A transparent background is stored as null, while the border colour and width are
            // always written.
            _componentParams.BackgroundColor = BackgroundColor == Color.Transparent ? null : ToSKColorEx(BackgroundColor);
            _componentParams.BorderColor = ToSKColorEx(BorderColor);
            _componentParams.BorderWidth = BorderWidth;
        }

        #endregion Methods
    }
}
