/*
 * Launch page view model. It gives the base class the editor sync helper, start parameters,
 * App.RSDL and the license access flags, which are read once at construction. Its refresh command
 * and OnAppearing pass the main-thread dispatcher.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.ObjectModel;
using LanteTor.Shared.ViewModels;
using SelroLix.Shared;
using LanteTor.Services;
using LanteTor.Shared;

namespace LanteTor.ViewModels
{
    public class LaunchPageViewModel : LaunchPageViewModelBase
    {
        public AsyncCommand LoadItemsCommand { get; }

        public LaunchPageViewModel() : base(ServiceFactory.Factory.GetEditorSyncHelper(), App.StartParams, App.RSDL, App.Account.License.AccessFlags)
        {
            LoadItemsCommand = new AsyncCommand(async () =>
            {
                await ExecuteLoadItemsCommand();
            });
        }

        public void OnAppearing()
        {
            OnAppearing(Device.BeginInvokeOnMainThread);
        }

        private async Task ExecuteLoadItemsCommand()
        {
            await base.ExecuteLoadItemsCommand(Device.BeginInvokeOnMainThread);

        }
    }
}
