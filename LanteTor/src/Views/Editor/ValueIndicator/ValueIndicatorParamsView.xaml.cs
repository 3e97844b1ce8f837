/*
 * Edits the parameters of a value indicator component through a ValueIndicatorViewModel built from
 * the component's current params, which also serves as the binding context for the XAML.
 * ValidateParams and SaveParams simply forward to that view model. The click handlers change the
 * view model's alert list by adding, deleting and moving alerts, and set which telemetry value the
 * indicator shows.
 */
using LanteTor.Models;
using LanteTor.Services;
using LanteTor.ViewModels.Editor.Text;
using LanteTor.ViewModels.Editor.ValueIndicator;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TelemetryRendering.Components;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using SkiaSharp;
using TelemetryRendering;
using System.Linq;
using LanteTor.Shared;
using LanteTor.Views.Editor.Common;

namespace LanteTor.Views.Editor.ValueIndicator
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ValueIndicatorParamsView : ContentView, IComponentParamsEditor
    {
        // vars
        ValueIndicatorViewModel _viewModel;

        // init
        public ValueIndicatorParamsView(EditableComponentProperties props)
        {
            // If ComponentParams is not a ValueIndicatorParams, the 'as' cast passes null to the
            // view model.
            _viewModel = new ValueIndicatorViewModel(props.ComponentParams as ValueIndicatorParams);
            // The view model exists before the XAML elements are built, and it is assigned as
            // binding context only after they exist.
            InitializeComponent();
            BindingContext = _viewModel;
        }

        // implement IComponentParamsEditor
        public ValidationResult ValidateParams() => _viewModel.ValidateParams();
        public void SaveParams() => _viewModel.SaveParams();

        // event handlers
        void AddAlert_Clicked(object sender, System.EventArgs e)
        {
            // try to find a pattern from the previous alert.
            var lastAlert = _viewModel.Alerts.LastOrDefault();

            // keep the last item in view while the new alert is added
            listColorRanges.ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepLastItemInView;

            // get values for the new config item
            Color backgroundColor = lastAlert?.BackgroundColor ?? Color.Transparent;
            // With no alerts yet, the new alert gets transparent colors, the comparer enum's
            // default value and a value of 0. Otherwise it copies the last alert's colors,
            // comparer and value. Colors go through hex strings to become SKColor values.
            Color textColor = lastAlert?.TextColor ?? Color.Transparent;
            var props = new TextValueAlertParams
            {
                BackgroundColor = SKColor.Parse(backgroundColor.ToHex()),
                TextColor = SKColor.Parse(textColor.ToHex()),
                CompareMethod = lastAlert?.SelectedAlertComparer?.EnumValue ?? default(TelemetryValueAlertComparer),
                Value = lastAlert?.Value ?? 0
            };

            // add the new alert
            var newAlert = new TextValueAlertViewModel(props);
            // Selecting the new alert lets the move buttons act on it straight away.
            _viewModel.AddAlert(newAlert);
            _viewModel.SelectedAlert = newAlert;

            // restore the default scroll mode
            listColorRanges.ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepItemsInView;
        }

        async void DeleteAlert_Clicked(object sender, System.EventArgs e)
        {
            // get the alert
            var button = (Button)sender;
            // The cast assumes the button sits in an alert row whose binding context is a
            // TextValueAlertViewModel. Any other context throws InvalidCastException.
            var item = (TextValueAlertViewModel)button.BindingContext;

            // prompt warning
            var confirmDelete = await PopupManager.ShowAlert(this, TelemetryRendering.Strings.Editor_Prompt_Delete_Header, Shared.Strings.Editor_Description_DeleteEntry, Shared.Strings.Message_Button_Ok, Shared.Strings.Message_Button_Cancel);
            // Choosing cancel leaves the list unchanged.
            if (!confirmDelete)
                return;

            // delete the alert
            _viewModel.RemoveAlert(item);
        }

        void MoveUp_Clicked(object sender, System.EventArgs e)
        {
            // Moving needs a selected alert, so clicks with nothing selected do nothing.
            if (_viewModel.SelectedAlert == null)
                return;

            _viewModel.MoveSelectedUp();
        }

        void MoveDown_Clicked(object sender, System.EventArgs e)
        {
            if (_viewModel.SelectedAlert == null)
                return;

            _viewModel.MoveSelectedDown();
        }

        void ValueSourceCurrent_Clicked(object sender, System.EventArgs e)
        {
            // Each value source button sets one fixed source on the view model.
            _viewModel.ValueSource = TelemetryValueSources.CurrentValue;
        }

        void ValueSourceMinimum_Clicked(object sender, System.EventArgs e)
        {
            _viewModel.ValueSource = TelemetryValueSources.SessionMinimumValue;
        }

        void ValueSourceMaximum_Clicked(object sender, System.EventArgs e)
        {
            _viewModel.ValueSource = TelemetryValueSources.SessionMaximumValue;
        }
    }
}
