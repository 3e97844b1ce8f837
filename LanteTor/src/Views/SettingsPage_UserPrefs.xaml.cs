using System;
using LanteTor.Services;
using LanteTor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SettingsPage_UserPrefs : ContentPage
	{
		private SettingsPage_UserPrefsViewModel _viewModel;

		public SettingsPage_UserPrefs()
		{
			InitializeComponent();
			BindingContext = _viewModel = new SettingsPage_UserPrefsViewModel();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			_viewModel.OnAppearing();
		}

		/// <summary>
		/// Hardware back acts as Cancel: unsaved choices are dropped.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			btnCancel_Clicked(this, EventArgs.Empty);
			return true;
		}

		private async void btnCancel_Clicked(object sender, EventArgs e)
		{
			await AppNav.ReturnFromAsync_SettingsPage_UserPrefs();
		}

		/// <summary>
		/// The shift alert option is kept in the local settings; the units are the account's user
		/// settings and are sent to the service. The page stays open if the service refuses them.
		/// </summary>
		private async void btnSave_Clicked(object sender, EventArgs e)
		{
			if (_viewModel.SelectedShiftAlertOption != null)
			{
				App.SettingsSvc.Settings.ShiftAlertOption = _viewModel.SelectedShiftAlertOption.EnumValue;
				App.SettingsSvc.Save();
			}

			var userSettings = App.Account.Settings;
			userSettings.UOM_Fuel = _viewModel.SelectedFuelUOM?.EnumValue ?? userSettings.UOM_Fuel;
			userSettings.UOM_Pressure = _viewModel.SelectedPressureUOM?.EnumValue ?? userSettings.UOM_Pressure;
			userSettings.UOM_Speed = _viewModel.SelectedSpeedUOM?.EnumValue ?? userSettings.UOM_Speed;
			userSettings.UOM_Temperature = _viewModel.SelectedTemperatureUOM?.EnumValue ?? userSettings.UOM_Temperature;

			var result = await SelvoVan.Service.UpdateUserSettings(userSettings);
			if (!result.success)
			{
				await PopupManager.ShowAlert(this, "User Preferences", result.errorMsg, LanteTor.Shared.Strings.Message_Button_Close);
				return;
			}

			await AppNav.ReturnFromAsync_SettingsPage_UserPrefs();
		}
	}
}
