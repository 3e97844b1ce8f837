/*
 * Edits a gauge's ring style and face tint. Before calling LoadParams, the constructor fills
 * RingTypes with one selectable entry for each GaugeRingType value. This order matters because
 * LoadParams picks the selected entry from that collection by matching EnumValue. SaveParams
 * writes the chosen ring type and the tint back into the params object.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

using LanteTor.Models;
using LanteTor.Views.Editor.Gauge;

using TelemetryRendering.Layouts.ComponentParams;
using TelemetryRendering.Components.Gauge;
using LanteTor.ViewModels.Editor.Common;
using TelemetryRendering.Editor;

namespace LanteTor.ViewModels.Editor.Gauge
{
    public class GaugeViewModel : ComponentBaseViewModel
    {
        public ObservableCollection<SelectableEnum<GaugeRingType>> RingTypes { get; set; } = new ObservableCollection<SelectableEnum<GaugeRingType>>();

        public GaugeViewModel(GaugeParams componentParams)
        {
            _componentParams = componentParams;
            PageTitle = "Gauge Properties";

            // This must run before LoadParams. If RingTypes were still empty, the lookup would
            // find nothing and the stored ring type would become Chrome on save.
            foreach (GaugeRingType ringType in Enum.GetValues(typeof(GaugeRingType)))
                RingTypes.Add(new SelectableEnum<GaugeRingType>(ringType));

            LoadParams();
        }

        private GaugeParams _componentParams;

        private SelectableEnum<GaugeRingType> _selectedRingType;
        public SelectableEnum<GaugeRingType> SelectedRingType
        {
            get => _selectedRingType;
            set { SetProperty(ref _selectedRingType, value); }
        }
        
        private Color _faceColor = Color.Transparent;
        public Color FaceColor
        {
            get => _faceColor;
            set { SetProperty(ref _faceColor, value); }
        }

        public override void LoadParams()
        {
            // If the stored ring type matches no entry, the selection is null; SaveParams then
            // writes GaugeRingType.Chrome.
            SelectedRingType = RingTypes.Where(e => e.EnumValue == _componentParams.RingType).FirstOrDefault();
            FaceColor = ToColor(_componentParams.FaceTintColor) ?? Color.Transparent;
        }

        public override ValidationResult ValidateParams()
        {
            return base.ValidateParams();
        }

        public override void SaveParams()
        {
            _componentParams.RingType = SelectedRingType?.EnumValue ?? GaugeRingType.Chrome;
            // A Transparent tint is saved as null and loads back as Transparent, so an untinted
            // face stays untinted across a load and a save.
            _componentParams.FaceTintColor = FaceColor == Color.Transparent ? null : ToSKColorEx(FaceColor);
        }
    }
}
