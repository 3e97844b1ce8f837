/*
 * Edits an RPM indicator's type and bar colour over the RPMIndicatorParams passed in. The
 * constructor lists every RPMIndicatorType, and LoadParams selects the stored type and converts
 * the stored colour. SaveParams writes both values back into the same params object.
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

namespace LanteTor.ViewModels.Editor.RPMIndicator
{
    public class RPMIndicatorViewModel : ComponentBaseViewModel
    {
        #region properties

        /// <summary>
        /// Changed in place only by SaveParams.
        /// </summary>
        private readonly RPMIndicatorParams _componentParams;

        public ObservableCollection<SelectableEnum<RPMIndicatorType>> IndicatorTypes { get; set; } = new ObservableCollection<SelectableEnum<RPMIndicatorType>>();

        private SelectableEnum<RPMIndicatorType> _selectedIndicatorType;

        public SelectableEnum<RPMIndicatorType> SelectedIndicatorType
        {
            get { return _selectedIndicatorType; }
            set { SetProperty(ref _selectedIndicatorType, value); }
        }

        /// <summary>
        /// Transparent stands for no bar colour: a null params colour loads as Transparent and is
        /// saved back as null.
        /// </summary>
        private Xamarin.Forms.Color _rpmBarColor = Xamarin.Forms.Color.Transparent;
        public Xamarin.Forms.Color RPMBarColor
        {
            get { return _rpmBarColor; }
            set { this.SetProperty(ref _rpmBarColor, value); }
        }

        #endregion properties

        #region constructor

        public RPMIndicatorViewModel(RPMIndicatorParams componentParams)
        {
            _componentParams = componentParams;

            PageTitle = "RPM Indicator Properties";

            //populate xaml controls                       
            foreach (RPMIndicatorType typeEnum in Enum.GetValues(typeof(RPMIndicatorType)))
            {
                // The list must be filled before LoadParams, which searches it for the stored
                // type.
                IndicatorTypes.Add(new SelectableEnum<RPMIndicatorType>(typeEnum));
            }

            LoadParams();
        }

        #endregion constructor

        #region methods

        public override void LoadParams()
        {
            //populate properties
            SelectedIndicatorType = IndicatorTypes.Where(e => e.EnumValue == _componentParams.IndicatorType).FirstOrDefault();

            // If the stored type matches no listed entry, the selection above stays null.
            RPMBarColor = ToColor(_componentParams.BarColor) ?? Xamarin.Forms.Color.Transparent;
        }

        /// <summary>
        /// There are no indicator-specific checks; the result comes from the base class.
        /// </summary>
        public override ValidationResult ValidateParams()
        {


            return base.ValidateParams();
        }

        /// <summary>
        /// If no type is selected, Rectangle is saved rather than the enum default.
        /// </summary>
        public override void SaveParams()
        {
            //save properties
            _componentParams.IndicatorType = SelectedIndicatorType?.EnumValue ?? RPMIndicatorType.Rectangle;

            // Converts back only when a colour other than Transparent was chosen.
            _componentParams.BarColor = RPMBarColor == Xamarin.Forms.Color.Transparent ? null : ToSKColorEx(RPMBarColor);
        }

        #endregion methods
    }
}
