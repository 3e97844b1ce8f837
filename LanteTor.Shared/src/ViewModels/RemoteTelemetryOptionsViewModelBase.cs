/*
 * Offers the three remote telemetry modes for selection and holds the chosen one. The constructor
 * fills the list in a fixed order: None, Transmitter, Receiver, each with its display label.
 * OnAppearing clears the selection and marks the model busy. ExecuteLoadItemsCommand clears IsBusy
 * in its finally block.
 */
using LanteTor.Shared.Enums;
using LanteTor.Shared.Models;
using LanteTor.Shared.Services;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace LanteTor.Shared.ViewModels
{
    public class RemoteTelemetryOptionsViewModelBase : BaseViewModel
    {
        public ObservableCollection<RemoteTelemetryOptionEntity> RemoteTelemetryOptions { get; set; } = new ObservableCollection<RemoteTelemetryOptionEntity>();

        private RemoteTelemetryOptionEntity _selectedRemoteTelemetryOption;

        public RemoteTelemetryOptionsViewModelBase()
        {
            RemoteTelemetryOptions.Clear();
            RemoteTelemetryOptions.Add(new RemoteTelemetryOptionEntity(RemoteTelemetryModes.None, "Disable"));
            RemoteTelemetryOptions.Add(new RemoteTelemetryOptionEntity(RemoteTelemetryModes.Transmitter, "Send to other devices"));
            RemoteTelemetryOptions.Add(new RemoteTelemetryOptionEntity(RemoteTelemetryModes.Receiver, "Receive from other devices"));
        }

        public RemoteTelemetryOptionEntity SelectedRemoteTelemetryOption
        {
            get { return _selectedRemoteTelemetryOption; }
            // Goes through the base SetProperty with the property's own name, like the other bound
            // properties.
            set { SetProperty(ref _selectedRemoteTelemetryOption, value, nameof(SelectedRemoteTelemetryOption)); }
        }

        public void OnAppearing()
        {
            // Clearing the selection and setting IsBusy here means the page appears busy with
            // nothing chosen until ExecuteLoadItemsCommand finishes.
            SelectedRemoteTelemetryOption = null;
            IsBusy = true;
        }

        public async Task ExecuteLoadItemsCommand(StartParams startParams, Action<Action> invokeOnMainThread)
        {
            IsBusy = true;
            try
            {
                invokeOnMainThread(() =>
                {

                });

                await Task.CompletedTask;
            }
            catch (Exception)
            {

            }
            finally
            {
                // Runs whether or not the body throws; exceptions are caught and discarded above,
                // so the caller never sees a failure.
                IsBusy = false;
            }
        }
    }
}
