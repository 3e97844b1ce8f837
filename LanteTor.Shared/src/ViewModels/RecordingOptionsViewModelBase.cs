/*
 * Offers a fixed list of recording options and picks one from StartParams. The constructor fills
 * four options in a set order. ExecuteLoadItemsCommand selects the option matching
 * StartParams.RecordingOption and falls back to the first entry, SessionHistory.
 */
using LanteTor.Shared.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace LanteTor.Shared.ViewModels
{
    public class RecordingOptionsViewModelBase : BaseViewModel
    {
        public ObservableCollection<RecordingOptionEntity> RecordingOptions { get; set; } = new ObservableCollection<RecordingOptionEntity>();

        RecordingOptionEntity _selectedRecordingOption;
        public RecordingOptionEntity SelectedRecordingOption
        {
            get { return _selectedRecordingOption; }
            set { SetProperty(ref _selectedRecordingOption, value); }
        }

        public RecordingOptionsViewModelBase()
        {
            RecordingOptions.Clear();

            // Order matters: the first entry is the fallback selection used when StartParams has
            // no matching option.
            RecordingOptions.Add(new RecordingOptionEntity(Enums.RecordingMethods.SessionHistory, "Standard"));
            RecordingOptions.Add(new RecordingOptionEntity(Enums.RecordingMethods.AdvancedAnalysisFastestLapPPS, "Advanced Analysis (Fastest Lap per Pitstop)"));
            RecordingOptions.Add(new RecordingOptionEntity(Enums.RecordingMethods.AdvancedAnalysisAllLaps, "Advanced Analysis (All Laps)"));
            RecordingOptions.Add(new RecordingOptionEntity(Enums.RecordingMethods.None, "Disable"));
        }

        public void OnAppearing()
        {
            SelectedRecordingOption = null;
            IsBusy = true;
        }

        public async Task ExecuteLoadItemsCommand(StartParams startParams, Action<Action> invokeOnMainThread)
        {
            IsBusy = true;

            try
            {
                invokeOnMainThread(() =>
                {
                    // Skipped when startParams or its RecordingOption is null. In that case any
                    // earlier selection is kept.
                    if (startParams?.RecordingOption != null)
                    {
                        SelectedRecordingOption = RecordingOptions.Where(e => e.RecordingOption == startParams.RecordingOption).FirstOrDefault();
                    }

                    // Example: if StartParams holds a value matching no entry, FirstOrDefault
                    // yields null here, and the selection falls back to the first entry.
                    if (SelectedRecordingOption == null)
                    {
                        SelectedRecordingOption = RecordingOptions.FirstOrDefault();
                    }
                });

                // The method has no asynchronous work of its own.
                await Task.CompletedTask;
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
