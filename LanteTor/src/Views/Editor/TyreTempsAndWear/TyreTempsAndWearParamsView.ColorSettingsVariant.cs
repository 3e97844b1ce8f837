/*
 * Code-behind for a tyre temperature and wear parameter editor. It caches the bound view model and
 * a temperature-ordered copy of its surface-temperature color ranges whenever the binding context
 * changes. Tapping a component row resets every mode on the view model, sets only the tapped one,
 * and raises ParamsVisibilityChanged with Parameters. Selecting an item may reset the tyre display
 * parameter once and raises the event with None. Entry unfocus and unit taps write values back
 * through the view model.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static LanteTor.ViewModels.Editor.TyreTempsAndWear.TyreTempsAndWearParamsViewModel;
using LanteTor.ViewModels;
using LanteTor.ViewModels.Editor.Common;
using LanteTor.ViewModels.Editor.TyreTempsAndWear;
using LanteTor.Views.Editor.Common;
using LanteTor.Views.Editor.Common.Cells;
using LanteTor.ViewModels.Editor.Common.Params;

namespace LanteTor.Views.Editor.TyreTempsAndWear
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TyreTempsAndWearParamsView : ContentView, IComponentParamsEditor
    {
        TyreTempsAndWearParamsViewModel viewModel;

        /// <summary>
        /// Built once per binding context change. Its order, not the view model's, decides the list
        /// sent on entry unfocus. For example, ranges at 90, 60 and 120 become 60, 90, 120.
        /// </summary>
        ObservableCollection<TyreSurfaceTempColorRangeViewModel> sortedSurfaceTempsColorRange;

        /// <summary>
        /// Handlers read the tyre display flags from here without a null check, so the property
        /// must be assigned before any component item is tapped.
        /// </summary>
        private new SelroLixParametersModel Parameters;
        public SelroLixParametersModel parameters
        {
            set
            {
                Parameters = value;
            }
            get
            {
                return this.Parameters;
            }
        }

        /// <summary>
        /// Snapshot of Parameters.TyreDisplay taken on each tap. Selection compares against it to
        /// tell whether TyreDisplay changed in between.
        /// </summary>
        private bool TyreLineDisplay;
        public event EventHandler<ParamsVisibilityChangedEventArgs> ParamsVisibilityChanged;


        public TyreTempsAndWearParamsView()
        {
            InitializeComponent();
            // Only a TyreTempsAndWearParamsViewModel context refreshes the cached fields; any
            // other context keeps the previous ones.
            BindingContextChanged += (s, e) =>
            {
                if (this.BindingContext is TyreTempsAndWearParamsViewModel)
                {
                    viewModel = this.BindingContext as TyreTempsAndWearParamsViewModel;
                    // Dirty fix fot sorting
                    sortedSurfaceTempsColorRange = new ObservableCollection<TyreSurfaceTempColorRangeViewModel>(viewModel.TyreSurfaceTempsColorRange.OrderBy(c => c.TyreSurfaceTemp));
                }
            };

        }

        void Handle_ComponentItemTapped(object sender, ComponentItemTappedEventArgs e)
        {
            Settings.MapPickerClicked = false;
            viewModel = this.BindingContext as TyreTempsAndWearParamsViewModel;

            if (viewModel != null)
            {

                // Every mode is cleared first, so at most one is set after the switch. The
                // separators below are therefore always hidden at this point.
                viewModel.AppearanceMode = null;
                viewModel.PositionMode = null;
                viewModel.FontSizeMode = null;
                viewModel.FunctionalMode = null;
                viewModel.IsSubParamsVisible = false;

                FrameSource.IsEnabled = false;
                AppearanceCell.ShowSeparator(AppearanceCellSeparator, viewModel.AppearanceMode != null);
                PositionCell.ShowSeparator(PositionCellSeparator, viewModel.PositionMode != null);
                FontSizeCell.ShowSeparator(FontSizeCellSeparator, viewModel.FontSizeMode != null);
                FunctionalCell.ShowSeparator(FunctionalCellSeparator, viewModel.FunctionalMode != null);


                // Taken before the switch, on every tap whatever the mode.
                this.TyreLineDisplay = Parameters.TyreDisplay;
                switch (e.Mode)
                {
                    case ParametersComponentMode.Appearance:
                        FrameSource.IsEnabled = true;
                        viewModel.AppearanceMode = viewModel.SelectedItem;
                        break;

                    case ParametersComponentMode.Position:
                        viewModel.PositionMode = viewModel.SelectedItem;
                        break;

                    case ParametersComponentMode.FontSize:
                        viewModel.FontSizeMode = viewModel.SelectedItem;
                        break;

                    case ParametersComponentMode.Functional:
                        viewModel.FunctionalMode = viewModel.SelectedItem;
                        break;

                    case ParametersComponentMode.SubParams:
                        viewModel.IsSubParamsVisible = true;
                        break;

                    // Modes not listed enable FrameSource like Appearance but set no mode.
                    default:
                        FrameSource.IsEnabled = true;
                        break;
                }

            }

            ParamsVisibilityChanged?.Invoke(this, new ParamsVisibilityChangedEventArgs(ParamsVisibility.Parameters));
        }

        /// <summary>
        /// Latch that lets the reset below run only once while all four tyre flags stay off.
        /// </summary>
        bool isHideParamByLastAvailable;
        void Handle_ComponentItemSelected(object sender, ComponentItemSelectedEventArgs e)
        {
            var viewModel = BindingContext as TyreTempsAndWearParamsViewModel;

            if (viewModel != null)
            {

                // Example: all four per-tyre flags off, TyreDisplay equal to the tap snapshot,
                // latch false. The service resets the param and the latch is set, so an identical
                // next selection does nothing. Once TyreDisplay differs from the snapshot, the
                // latch clears.
                if (!this.Parameters.TyreDriverDisplay && !this.Parameters.TyrePassengerDisplay && !this.Parameters.TyreRearLeftDisplay && !this.Parameters.TyreRearRightDisplay && this.TyreLineDisplay == this.Parameters.TyreDisplay && !isHideParamByLastAvailable)
                {
                    viewModel.ParamsService.InitTyreDisplayParam(this.Parameters);
                    isHideParamByLastAvailable = true;
                    // Notifies bindings after the service has changed the parameters.
                    viewModel.OnPropertyChanged();
                }
                else if (this.TyreLineDisplay != this.Parameters.TyreDisplay && isHideParamByLastAvailable)
                    isHideParamByLastAvailable = false;
            }

            ParamsVisibilityChanged?.Invoke(this, new ParamsVisibilityChangedEventArgs(ParamsVisibility.None));
        }

        void Handle_TyreSurfaceTempEntryUnfocused(object sender, EventArgs e)
        {
            if (BindingContext is TyreTempsAndWearParamsViewModel tyreTempsAndWearParamsViewModel)
            {
                // Sends the surface temperatures in ascending order taken from the cached copy.
                tyreTempsAndWearParamsViewModel.SetTyreSurfaceTemps(sortedSurfaceTempsColorRange.Select(c => c.TyreSurfaceTemp).ToList());
            }
        }

        void Handle_TyreTempUOMTapGestureRecognizerTapped(object sender, System.EventArgs e)
        {
            if (BindingContext is TyreTempsAndWearParamsViewModel tyreTempsAndWearParamsViewModel)
            {
                // Picks the first option that differs from the current unit, so with two options
                // each tap toggles. First throws if no option differs.
                var chosenUom = tyreTempsAndWearParamsViewModel.TyreTempUOMOptions.First(t => t != tyreTempsAndWearParamsViewModel.TyreTempUOM);
                tyreTempsAndWearParamsViewModel.TyreTempUOM = chosenUom;
                // Runs after the new unit is assigned, so it sees the chosen value.
                tyreTempsAndWearParamsViewModel.SetUomForTempSurfaceTemp();
            }
        }
    }
}
