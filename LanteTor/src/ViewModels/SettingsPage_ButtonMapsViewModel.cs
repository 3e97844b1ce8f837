/*
 * Lists the saved button-to-function mappings from local settings for a settings page. On
 * appearing, the selection is cleared and the list is reloaded on the main thread. The load
 * rebuilds the collection from the settings and then selects the first entry. Only
 * telemetry-sourced mappings become list items.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using TelemetryInterfaces.ButtonMappings;
using LanteTor.Shared.Models;
using LanteTor.Shared.ViewModels;
using SharedStrings = LanteTor.Shared.Strings;

namespace LanteTor.ViewModels
{
    public class SettingsPage_ButtonMapsViewModel : BaseViewModel
    {
        ButtonMapItem _selectedButtonMap = null;
        public AsyncCommand LoadItemsCommand { get; }
        public ObservableCollection<ButtonMapItem> ButtonMaps { get; set; } = new ObservableCollection<ButtonMapItem>();
        public SettingsPage_ButtonMapsViewModel()
        {
            LoadItemsCommand = new AsyncCommand(execute: async () => await ExecuteLoadItemsCommand());
        }

        public ButtonMapItem SelectedButtonMap
        {
            get { return _selectedButtonMap; }
            set { SetProperty(ref _selectedButtonMap, value); }
        }

        public void OnAppearing()
        {
            // Cleared before the reload so that the load below always falls back to the first
            // item.
            SelectedButtonMap = null;

            Device.InvokeOnMainThreadAsync(async () =>
                await LoadItemsCommand.ExecuteAsync());
        }

        async Task ExecuteLoadItemsCommand()
        {
            IsBusy = true;
            
            try
            {
                // Takes a snapshot with ToList before clearing, so the settings list itself is not
                // touched while the collection is rebuilt.
                var currentMaps = App.SettingsSvc.Settings.ButtonMaps.ToList();
                ButtonMaps.Clear();
                foreach(var cm in currentMaps)
                {
                    AddToButtonMap(cm);
                }

                // Only fills an empty selection, so a selection made before the load survives a
                // reload.
                if(SelectedButtonMap == null)
                {
                    SelectedButtonMap = ButtonMaps.FirstOrDefault();
                }

                await Task.CompletedTask;
            }
            catch (Exception)
            {
                // On an exception the collection may be partly rebuilt. The finally block still
                // resets IsBusy.
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Turns one assignment into a list row. Local-sourced and any other unhandled sources add
        /// nothing.
        /// </summary>
        public void AddToButtonMap(ButtonMapAssignment btnMap)
        {
            switch (btnMap.Source)
            {
                case ButtonMapInputSource.Local:
                    break;
                case ButtonMapInputSource.Telemetry:
                    {
                        var map = btnMap.GetMappingAs_Telemetry();
                        // A missing telemetry mapping still yields a row, labelled Unknown with no
                        // game name, so the assignment stays visible.
                        if (map == null)
                        {
                            map = new ButtonMap_Telemetry()
                            {
                                ButtonName = "Unknown"
                            };
                        }

                        // Tag keeps the original assignment so a selected row can be traced back
                        // to it.
                        var item = new ButtonMapItem()
                        {
                            SourceName = map.GameName,
                            ButtonName = map.ButtonName,
                            FunctionName = btnMap.Function.ToString(),
                            Tag = btnMap

                        };

                        ButtonMaps.Add(item);
                    }
                    break;
            }
        }
    }
}
