/*
 * Builds the lists of choices for fuel, pressure, speed and temperature units and for shift alert
 * options, then selects the entries that match stored settings when the page appears. OnAppearing
 * first sets all five selections to null, then calls ExecuteLoadItemsCommand. That method reads
 * user settings and local settings through caller-supplied delegates on the current thread and
 * assigns the selections inside invokeOnMainThread. The unit choices come from
 * User_SettingsBindingModel and the shift alert choice from Settings. When a stored value has no
 * matching entry, the first entry in its list is selected.
 */
using SyreBex.BindingModels;
using SyreBex.Enums;
using LanteTor.Shared.Enums;
using LanteTor.Shared.Models;
using TelemetryRendering.Editor;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace LanteTor.Shared.ViewModels
{
    public class SettingsPage_UserPrefsViewModelBase : BaseViewModel
    {
        /// <summary>
        /// The order in which each list is filled matters: its first entry is the fallback
        /// selection in ExecuteLoadItemsCommand.
        /// </summary>
        public ObservableCollection<SelectableEnum<UOM_Method_Fuel>> FuelUOMs { get; set; } = new ObservableCollection<SelectableEnum<UOM_Method_Fuel>>();
        public ObservableCollection<SelectableEnum<UOM_Method_Pressure>> PressureUOMs { get; set; } = new ObservableCollection<SelectableEnum<UOM_Method_Pressure>>();
        public ObservableCollection<SelectableEnum<UOM_Method_Speed>> SpeedUOMs { get; set; } = new ObservableCollection<SelectableEnum<UOM_Method_Speed>>();
        public ObservableCollection<SelectableEnum<UOM_Method_Temperature>> TemperatureUOMs { get; set; } = new ObservableCollection<SelectableEnum<UOM_Method_Temperature>>();
        public ObservableCollection<SelectableEnum<ShiftAlertOptions>> ShiftAlertOptions { get; set; } = new ObservableCollection<SelectableEnum<ShiftAlertOptions>>();

        private SelectableEnum<UOM_Method_Fuel> _selectedFuelUOM;
        private SelectableEnum<UOM_Method_Pressure> _selectedPressureUOM;
        private SelectableEnum<UOM_Method_Speed> _selectedSpeedUOM;
        private SelectableEnum<UOM_Method_Temperature> _selectedTemperatureUOM;
        private SelectableEnum<ShiftAlertOptions> _selectedShiftAlertOption;

        /// <summary>
        /// The fallback entries are therefore Litre, Bar, KPH, Celcius and ShiftAlertOptions.None.
        /// </summary>
        public SettingsPage_UserPrefsViewModelBase()
        {
            FuelUOMs.Clear();
            FuelUOMs.Add(new SelectableEnum<UOM_Method_Fuel>(UOM_Method_Fuel.Litre));
            FuelUOMs.Add(new SelectableEnum<UOM_Method_Fuel>(UOM_Method_Fuel.USGallon));

            PressureUOMs.Clear();
            PressureUOMs.Add(new SelectableEnum<UOM_Method_Pressure>(UOM_Method_Pressure.Bar));
            PressureUOMs.Add(new SelectableEnum<UOM_Method_Pressure>(UOM_Method_Pressure.PSI));

            SpeedUOMs.Clear();
            SpeedUOMs.Add(new SelectableEnum<UOM_Method_Speed>(UOM_Method_Speed.KPH));
            SpeedUOMs.Add(new SelectableEnum<UOM_Method_Speed>(UOM_Method_Speed.MPH));

            TemperatureUOMs.Clear();
            TemperatureUOMs.Add(new SelectableEnum<UOM_Method_Temperature>(UOM_Method_Temperature.Celcius));
            TemperatureUOMs.Add(new SelectableEnum<UOM_Method_Temperature>(UOM_Method_Temperature.Fahrenheit));

            ShiftAlertOptions.Clear();
            // The enum is qualified as Enums.ShiftAlertOptions because inside this class the bare
            // name ShiftAlertOptions binds to the collection property, not the enum type. The type
            // argument in SelectableEnum<ShiftAlertOptions> still resolves to the enum.
            ShiftAlertOptions.Add(new SelectableEnum<ShiftAlertOptions>(Enums.ShiftAlertOptions.None));
            ShiftAlertOptions.Add(new SelectableEnum<ShiftAlertOptions>(Enums.ShiftAlertOptions.All));
            ShiftAlertOptions.Add(new SelectableEnum<ShiftAlertOptions>(Enums.ShiftAlertOptions.BeepOnly));
            ShiftAlertOptions.Add(new SelectableEnum<ShiftAlertOptions>(Enums.ShiftAlertOptions.BackgroundOnly));
        }

        public SelectableEnum<UOM_Method_Fuel> SelectedFuelUOM
        {
            get { return _selectedFuelUOM; }
            set { SetProperty(ref _selectedFuelUOM, value, nameof(SelectedFuelUOM)); }
        }

        public SelectableEnum<UOM_Method_Pressure> SelectedPressureUOM
        {
            get { return _selectedPressureUOM; }
            set { SetProperty(ref _selectedPressureUOM, value, nameof(SelectedPressureUOM)); }
        }

        public SelectableEnum<UOM_Method_Speed> SelectedSpeedUOM
        {
            get { return _selectedSpeedUOM; }
            set { SetProperty(ref _selectedSpeedUOM, value, nameof(SelectedSpeedUOM)); }
        }

        public SelectableEnum<UOM_Method_Temperature> SelectedTemperatureUOM
        {
            get { return _selectedTemperatureUOM; }
            set { SetProperty(ref _selectedTemperatureUOM, value, nameof(SelectedTemperatureUOM)); }
        }

        public SelectableEnum<ShiftAlertOptions> SelectedShiftAlertOption
        {
            get { return _selectedShiftAlertOption; }
            set { SetProperty(ref _selectedShiftAlertOption, value, nameof(SelectedShiftAlertOption)); }
        }

        public void OnAppearing(
                Func<User_SettingsBindingModel> getUserSettingsFunc,
                Func<Settings> getLocalSettingsFunc,
                Action<Action> invokeOnMainThread
            )
        {
            SelectedFuelUOM = null;
            SelectedPressureUOM = null;
            SelectedSpeedUOM = null;
            SelectedTemperatureUOM = null;
            SelectedShiftAlertOption = null;

            // Called without awaiting, since ExecuteLoadItemsCommand is synchronous and returns
            // void.
            ExecuteLoadItemsCommand(getUserSettingsFunc, getLocalSettingsFunc, invokeOnMainThread);
        }

        protected void ExecuteLoadItemsCommand(
                Func<User_SettingsBindingModel> getUserSettingsFunc,
                Func<Settings> getLocalSettingsFunc,
                Action<Action> invokeOnMainThread
            )
        {
            IsBusy = true;

            try
            {
                // Both delegates run on the calling thread before anything is marshalled. If
                // either throws, the catch below swallows the exception and the selections stay
                // null from OnAppearing.
                var userSettings = getUserSettingsFunc();
                var localSettings = getLocalSettingsFunc();

                // The bound selection properties are assigned only inside this delegate, so the
                // caller decides which thread performs the property changes.
                invokeOnMainThread(() =>
                {
                    // Example: if UOM_Fuel is USGallon, the second entry is selected. A value
                    // matching neither entry leaves FirstOrDefault null, and the ?? falls back to
                    // the Litre entry.
                    SelectedFuelUOM = FuelUOMs.Where(e => e.EnumValue == userSettings.UOM_Fuel).FirstOrDefault() ?? FuelUOMs.FirstOrDefault();
                    SelectedPressureUOM = PressureUOMs.Where(e => e.EnumValue == userSettings.UOM_Pressure).FirstOrDefault() ?? PressureUOMs.FirstOrDefault();
                    SelectedSpeedUOM = SpeedUOMs.Where(e => e.EnumValue == userSettings.UOM_Speed).FirstOrDefault() ?? SpeedUOMs.FirstOrDefault();
                    SelectedTemperatureUOM = TemperatureUOMs.Where(e => e.EnumValue == userSettings.UOM_Temperature).FirstOrDefault() ?? TemperatureUOMs.FirstOrDefault();
                    // Unlike the unit selections above, this one reads from the local Settings
                    // object rather than from the user settings model.
                    SelectedShiftAlertOption = ShiftAlertOptions.Where(e => e.EnumValue == localSettings.ShiftAlertOption).FirstOrDefault() ?? ShiftAlertOptions.FirstOrDefault();
                });
            }
            catch (Exception)
            {

            }
            finally
            {
                // IsBusy is cleared even when the settings delegates throw.
                IsBusy = false;
            }
        }
    }
}
