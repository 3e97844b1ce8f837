/*
 * Exposes a refresh command that hands loading to the base class. It supplies the factory's editor
 * sync helper, the app start parameters and Device.BeginInvokeOnMainThread as the UI-thread
 * dispatcher.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.ObjectModel;
using LanteTor.Shared;
using LanteTor.Shared.ViewModels;
using TelemetryRendering.Editor;
using LanteTor.Services;

namespace LanteTor.ViewModels
{
    public class DashboardsViewModel : DashboardsViewModelBase
    {
        public AsyncCommand LoadItemsCommand { get; }

        public DashboardsViewModel()
        {
            // refresh data
            LoadItemsCommand = new AsyncCommand(async () =>
            {
                await ExecuteLoadItemsCommand();
            });
        }
        private async Task ExecuteLoadItemsCommand()
        {
            await base.ExecuteLoadItemsCommand(ServiceFactory.Factory.GetEditorSyncHelper(), App.StartParams, Device.BeginInvokeOnMainThread);
        }
    }
}
