/*
 * Edits a drawn shape's type, colours, border width, chamfer and angle. The constructor lists
 * every ShapeType value as a SelectableEnum for a picker. LoadParams then copies the params object
 * into bindable properties, and SaveParams writes them back into the same object. Colours move
 * between the params' SKColorEx form and Xamarin.Forms Color through the base helpers ToColor and
 * ToSKColorEx, and defaults fill in when a stored colour is absent. SupportsChamfer is derived
 * from the selected type and is refreshed whenever that selection changes.
 */
using LanteTor.Helpers;
using LanteTor.Models;
using LanteTor.ViewModels.Editor.Common;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using TelemetryRendering.Components.ShiftIndicator;
using TelemetryRendering.Components.Background;
using TelemetryRendering.Editor;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LanteTor.ViewModels.Editor.Shape
{
    public class ShapeViewModel : ComponentBaseViewModel
    {
        private ShapeParams _componentParams;
        public ObservableCollection<SelectableEnum<ShapeType>> ShapeTypes { get; set; } = new ObservableCollection<SelectableEnum<ShapeType>>();
        private SelectableEnum<ShapeType> _selectedShapeType;

        private Color _bgColor = Color.Transparent;

        private Color _borderColor = Color.Transparent;
        private int _borderWidth;
        private int _chamfer;
        private int _angle;

        public ShapeViewModel(ShapeParams componentParams)
        {
            _componentParams = componentParams;

            // The list is filled before LoadParams so the stored type can be matched to one of
            // these exact instances.
            foreach (ShapeType en in Enum.GetValues(typeof(ShapeType)))
                ShapeTypes.Add(new SelectableEnum<ShapeType>(en));

            PageTitle = "Shape Properties";
            LoadParams();
        }
        public SelectableEnum<ShapeType> SelectedShapeType
        {
            get
            {
                return _selectedShapeType;
            }
            set
            {
                SetProperty(ref _selectedShapeType, value);
                // SupportsChamfer depends on the selection, so its binding is told here to read it
                // again.
                OnPropertyChanged(nameof(SupportsChamfer));
            }
        }

        public Color BackgroundColor
        {
            get
            {
                return _bgColor;
            }
            set
            {
                SetProperty(ref _bgColor, value);
            }
        }

        public Color BorderColor
        {
            get
            {
                return _borderColor;
            }
            set
            {
                SetProperty(ref _borderColor, value);
            }
        }
        public int BorderWidth
        {
            get
            {
                return _borderWidth;
            }
            set
            {
                SetProperty(ref _borderWidth, value);
            }
        }
        public int Chamfer
        {
            get
            {
                return _chamfer;
            }
            set
            {
                SetProperty(ref _chamfer, value);
            }
        }
        public int Angle
        {
            get
            {
                return _angle;
            }
            set
            {
                SetProperty(ref _angle, value);
            }
        }

        public bool SupportsChamfer
        {
            get
            {
                // Returns false when nothing is selected. A Circle gives false, and any other type
                // gives true.
                return SelectedShapeType != null && SelectedShapeType.EnumValue != ShapeType.Circle;
            }
        }

        public override void LoadParams()
        {
            // Falls back to the first listed type if the stored Shape matches no entry.
            SelectedShapeType = ShapeTypes.Where(e => e.EnumValue == _componentParams.Shape).FirstOrDefault() ?? ShapeTypes.First();
            // A missing background loads as Transparent, the same value that SaveParams turns back
            // into null, so an absent background survives a load and a save.
            BackgroundColor = ToColor(_componentParams.BackgroundColor) ?? Color.Transparent;
            // A missing border loads as dark grey #333333. SaveParams writes the border colour
            // through ToSKColorEx with no transparent-to-null step, so an absent border is stored
            // as a colour after one save.
            BorderColor = ToColor(_componentParams.BorderColor) ?? Color.FromHex("#333333");
            BorderWidth = _componentParams.BorderWidth;
            Chamfer = _componentParams.Chamfer;
            Angle = _componentParams.Angle;
        }

        public override ValidationResult ValidateParams()
        {
            return base.ValidateParams();
        }

        public override void SaveParams()
        {
            _componentParams.Shape = SelectedShapeType?.EnumValue ?? ShapeType.Rectangle;
            _componentParams.BackgroundColor = BackgroundColor == Color.Transparent ? null : ToSKColorEx(BackgroundColor);
            _componentParams.BorderColor = ToSKColorEx(BorderColor);
            _componentParams.BorderWidth = BorderWidth;
            // Chamfer is written even when SupportsChamfer is false.
            _componentParams.Chamfer = Chamfer;
            _componentParams.Angle = Angle;
        }
    }
}
