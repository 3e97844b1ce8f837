/*
 * Forwards both the appearing hook and the load command to the base class. Each passes getters for
 * the account settings and the local settings, plus a main-thread dispatcher. Because the getters
 * are lambdas, the base reads whichever settings objects are current at the moment it calls them.
 */
using Plugin.SimpleAudioPlayer;
using Xamarin.Forms;
using SyreBex.BindingModels;
using static LanteTor.Services.SelvoVan;
using LanteTor.Shared.Models;
using LanteTor.Shared.ViewModels;
using SharedStrings = LanteTor.Shared.Strings;

namespace LanteTor.ViewModels
{
    /// <summary>Cached user prefs view model for intermittent sync-down attempts from the cloud.</summary>
    public class SettingsPage_UserPrefsViewModel : SettingsPage_UserPrefsViewModelBase
    {
        public Command LoadItemsCommand { get; }

        public SettingsPage_UserPrefsViewModel() : base()
        {
            // A plain synchronous Command, since the base loader is invoked without awaiting.
            LoadItemsCommand = new Command(execute: () => ExecuteLoadItemsCommand());
        }

        public void OnAppearing()
        {
            base.OnAppearing(
                getUserSettingsFunc: () => App.Account.Settings,
                getLocalSettingsFunc: () => App.SettingsSvc.Settings,
                Device.BeginInvokeOnMainThread);
        }

        void ExecuteLoadItemsCommand()
        {
            base.ExecuteLoadItemsCommand(
                getUserSettingsFunc: () => App.Account.Settings,
                getLocalSettingsFunc: () => App.SettingsSvc.Settings, 
                Device.BeginInvokeOnMainThread);
        }
    }
}
