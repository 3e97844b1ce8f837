/*
 * Edits the stored button mappings through a view model that the constructor creates and binds.
 * Adds and removals change only the view model's list. Nothing reaches App.SettingsSvc until save,
 * which copies each item's Tag into the settings, persists them and navigates back. Cancel and the
 * hardware back button navigate back without writing anything.
 */
using FFImageLoading.Forms;
using SyreBex.AppLogging;
using SelroLix.Shared.Logging;
using LanteTor.ViewModels;
using LanteTor.Shared.Models;
using LanteTor.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using TelemetryInterfaces.ButtonMappings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SettingsPage_ButtonMaps : ContentPage
	{
		private readonly ILog _log = LogFactory.CreateLogger(default(LogCategory), "SettingsPage_ButtonMaps");

		private SettingsPage_ButtonMapsViewModel _viewModel;

		public SettingsPage_ButtonMaps()
		{
			InitializeComponent();
			BindingContext = _viewModel = new SettingsPage_ButtonMapsViewModel();

		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			_viewModel.OnAppearing();
		}

		protected override bool OnBackButtonPressed()
		{
			btnCancel_Clicked(this, EventArgs.Empty);
			// Returning true stops the default back navigation, so the cancel path is the only one
			// that navigates.
			return true;
		}

		private async void btnCancel_Clicked(object sender, EventArgs e)
		{
			await AppNav.ReturnFromAsync_SettingsPage_ButtonMaps();
		}

		private async void btnSave_Clicked(object sender, EventArgs e)
		{
			// This replaces the whole stored list rather than merging, so removals made on this
			// page take effect when saved.
			App.SettingsSvc.Settings.ButtonMaps = _viewModel.ButtonMaps
				.Select(t => t.Tag)
				.ToList();

			App.SettingsSvc.Save();
			await AppNav.ReturnFromAsync_SettingsPage_ButtonMaps();
		}

		private void btnRemoveButtonMap_Clicked(object sender, EventArgs e)
		{
			try
			{
				if (listButtonMaps.SelectedItem == null ||
				    !(listButtonMaps.SelectedItem is ButtonMapItem listItem))
					return;

				// The entry removed comes from the view model's SelectedButtonMap; the list's
				// selection only decides whether removal runs at all.
				var item = _viewModel.SelectedButtonMap;

				if (item != null)
					_viewModel.ButtonMaps.Remove(item);
			}
			catch (Exception ex)
			{
				_log.AddExceptionLog("BtnRemove_Click Exception: ", ex);
			}
		}

		private async void btnAddButtonMap_Clicked(object sender, EventArgs ea)
		{
			try
			{
				var popupPage = new CreateButtonMapPage();

				var result = await PopupManager.ShowPageAsPopup(popupPage);
				// A false result from the popup ends the handler with the list untouched.
				if (!result)
					return;

				// If no popup result selected, bypass.
				if (popupPage.ClickInfo == null)
					return;

				var clickInfo = popupPage.ClickInfo;

				// A telemetry mapping with the same game interface and button flags is replaced
				// instead of duplicated; only the first match is removed.
				var existingItem = _viewModel.ButtonMaps
					.Where(e => e.Tag.Source == ButtonMapInputSource.Telemetry &&
					            e.Tag.GetMappingAs_Telemetry() != null &&
					            e.Tag.GetMappingAs_Telemetry().GameInterface == clickInfo.GameInterface &&
					            e.Tag.GetMappingAs_Telemetry().ControllerButtonFlags == clickInfo.ControllerButtonFlags)
					.FirstOrDefault();

				if (existingItem != null)
					_viewModel.ButtonMaps.Remove(existingItem);

				// Every mapping added here goes into button group 0.
				_viewModel.AddToButtonMap(new ButtonMapAssignment
				{
					Source = ButtonMapInputSource.Telemetry,
					Function = popupPage.Function,
					RawMappingObject = clickInfo,
					ButtonGroup = 0,
				});
			}
			catch (Exception ex)
			{
				_log.AddExceptionLog("btnAddButtonMap_Clicked Exception: ", ex);
			}
		}
	}
}
