/*
 * Code-behind for an account screen. It creates its view model, subscribes to the view model's
 * download-error event and the telemetry processor's status event while the page is visible, and
 * routes button taps to navigation, logout or account deletion. Status updates become a message
 * and colour that are pushed to the view model on the main thread. Deletion runs a confirmation
 * popup and then a service call, and a finally block restores the view model's delete flags unless
 * the account was removed.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SelroLix;
using SelroLix.Shared.Logging;
using LanteTor.Models;
using LanteTor.Services;
using static LanteTor.Services.SelvoVan;
using LanteTor.Shared.Enums;
using LanteTor.ViewModels;

using SyreBex.AppLogging;
using SyreBex.Sync;
using SyreBex.BindingModels;

using TelemetryProcessing;
using LanteTor.Shared;

namespace LanteTor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AccountPage : ContentPage
	{
		/// <summary>
		/// Fetched on the first appearance and cleared on disappearance, so each visit subscribes
		/// once and unsubscribes when the page leaves.
		/// </summary>
		SelroLixTelemetryProcessor _telemetryProcessor = null;

		private AccountPageViewModel _viewModel;

		private ILog _log = LogFactory.CreateLogger(LogCategory.PlatformUI, "AccountPage");

		public AccountPage()
		{
			InitializeComponent();

			BindingContext = _viewModel = new AccountPageViewModel();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Paired with the removal in OnDisappearing; without it, each reappearance would add
			// another handler and show the alert more than once.
			_viewModel.OnDownloadError += _viewModel_OnDownloadError;
			_viewModel.OnAppearing();

			if (_telemetryProcessor == null)
			{
				_telemetryProcessor = ServiceFactory.Factory.GetTelemetryProcessor(false);

				if (_telemetryProcessor != null)
				{
					_telemetryProcessor.OnStatusUpdated += TelemetryProcessor_OnStatusUpdated;
					// Calls the handler directly with the current status so the view shows the
					// sync state at once, not only after the next event.
					TelemetryProcessor_OnStatusUpdated(this, _telemetryProcessor.GetStatus());
				}
			}
		}

		protected override void OnDisappearing()
		{
			_viewModel.OnDownloadError -= _viewModel_OnDownloadError;
			if (_telemetryProcessor != null)
			{
				_telemetryProcessor.OnStatusUpdated -= TelemetryProcessor_OnStatusUpdated;
				_telemetryProcessor = null;
			}

			base.OnDisappearing();
		}

		/// <summary>
		/// Returning true swallows the hardware back press, so leaving goes through
		/// btnBack_Clicked.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			return true;
		}

		async void btnBack_Clicked(object sender, EventArgs e)
		{
			await AppNav.Back();
		}

		async void Logout_Clicked(object sender, EventArgs e)
		{
			// Passes false here, while the logout after a successful deletion passes true.
			App.Logout(false);
			await AppNav.Login();
		}

		async void ViewLicenseHistory_Clicked(object sender, EventArgs e)
		{
			await AppNav.GoToAsync_LicenseHistoryPage();
		}

		async void ViewSubscriptionOptions_Clicked(object sender, EventArgs e)
		{
			await AppNav.GoToAsync_SubscriptionPurchasePage();
		}

		async void CancelSubscription_Clicked(object sender, EventArgs e)
		{
			await AppNav.GoToAsync_WebViewPage(TargetPages.CancelSubscription);
		}

		private async void _viewModel_OnDownloadError(object sender, String e)
		{
			if (!String.IsNullOrEmpty(e))
			{
				await PopupManager.ShowAlert(this, Strings.Licensing_Title_ActiveLicenses, e, Strings.Popup_Button_Close);
			}
		}

		private void TelemetryProcessor_OnStatusUpdated(object sender, ProcessorStatus e)
		{
			try
			{
				if (e == null)
				{
					return;
				}

				// An empty message means not syncing, because IsSyncing is derived from it: Idle
				// with zero pending records, or any status not listed below, hides the indicator.
				string syncStatus = "";
				Color syncStatusColor = Color.White;

				switch (e.SyncStatus)
				{
					case SyncStatus.Idle:
						if (e.PendingCount > 0)
						{
							// For example, Idle with PendingCount 3 gives "3 records pending." in
							// dark grey.
							syncStatus = String.Format("{0} records pending.", e.PendingCount);
							syncStatusColor = Color.FromHex("#333333");
						}
						break;

					case SyncStatus.LogginIn:
						syncStatus = Strings.SyncStatus_LoggingIn;
						syncStatusColor = Color.Orange;
						break;

					case SyncStatus.SubmitSession:
						syncStatus = Strings.SyncStatus_SubmitSession;
						syncStatusColor = Color.FromHex("#3897f0");
						break;

					case SyncStatus.SubmitAnalysisLaps:
						App.SetAccountStatusStale();
						syncStatus = Strings.SyncStatus_SubmitAnalysisLap;
						syncStatusColor = Color.FromHex("#3897f0");
						break;
				}

				// The view model properties bound to the page are set inside a main-thread invoke,
				// so status events that arrive on another thread still update the UI on the main
				// thread.
				Device.BeginInvokeOnMainThread(() =>
				{
					_viewModel.IsSyncing = !(String.IsNullOrEmpty(syncStatus));
					_viewModel.SyncStausMessage = syncStatus;
					_viewModel.SyncStatusColor = syncStatusColor;
				});
			}
			catch (Exception ex)
			{
				_log.AddExceptionLog("TelemetryProcessor_OnStatusUpdated Exception:", ex);
			}
		}


		private async void DeleteAccount_Clicked(object sender, EventArgs e)
		{
			// Set only after the service reports success; the finally block uses it to keep
			// CanDelete false once the account is gone.
			bool bDeleted = false;

			try
			{
				// Disabled first so further taps cannot start a second deletion while this one
				// runs.
				_viewModel.CanDelete = false;
				User_DeleteAccountBindingModel request = new User_DeleteAccountBindingModel();

				try
				{
					DeleteAccountConfirmationPage page = new DeleteAccountConfirmationPage();

					bool bOK = await PopupManager.ShowPageAsPopup(page);
					// Dismissing the popup or not agreeing returns early, and the finally block
					// then re-enables deletion.
					if (!bOK)
					{
						return;
					}

					if (!page.HasAgreed)
					{
						return;
					}

					request.Password = page.Password;
				}
				catch (Exception ex)
				{
					await PopupManager.ShowAlert(this, Strings.Account_Title_Error, String.Format(Strings.Account_DeleteException, ex.Message), Strings.Message_Button_Ok);
					return;
				}

				// A blank password stops here before any service call.
				if (String.IsNullOrEmpty(request.Password))
				{
					await PopupManager.ShowAlert(this, Strings.Account_Title_Error, Strings.Account_DeleteFailedPasswordRequired, Strings.Message_Button_Ok);
					return;
				}

				_viewModel.IsDeleting = true;
				try
				{
					(bool bSuccess, string errorMessage) = await Service.DeleteAccount(request);
					if (!bSuccess)
					{
						if (!String.IsNullOrEmpty(errorMessage))
						{
							await PopupManager.ShowAlert(this, Strings.Account_Title_Error, errorMessage, Strings.Message_Button_Ok);
						}
						// A failure with no error message returns without an alert.
						return;
					}

					bDeleted = true;
					await PopupManager.ShowAlert(this, Strings.Account_Title_Deleted, Strings.Account_Description_Deleted, Strings.Message_Button_Ok);

					App.Logout(true);
					await AppNav.Login();
				}
				catch (Exception ex)
				{
					await PopupManager.ShowAlert(this, Strings.Account_Title_Error, String.Format(Strings.Account_DeleteException, ex.Message), Strings.Message_Button_Ok);
					return;
				}
			}
			finally
			{
				if (!bDeleted)
				{
					_viewModel.CanDelete = true;
				}
				_viewModel.IsDeleting = false;
			}
		}
	}
}
