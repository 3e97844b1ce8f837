/*
 * Backs the page for creating a button mapping by offering a choice of mapping function and game.
 * The constructor fills the fixed function list and the game list once, keeping only games whose
 * interface supports telemetry button mapping. Each time the page appears, OnAppearing clears both
 * selections and runs LoadItemsCommand on the main thread. That load fills them with defaults: the
 * first function, and the game matching the start parameters' interface or else the first game.
 */
using LanteTor.Shared;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces;
using TelemetryInterfaces.ButtonMappings;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace LanteTor.ViewModels
{
    public class CreateButtonMapPageViewModel : LanteTor.Shared.ViewModels.BaseViewModel
    {
        public AsyncCommand LoadItemsCommand { get; }

        public ObservableCollection<FunctionItem> Functions { get; set; } = new ObservableCollection<FunctionItem>();
        public ObservableCollection<GameItem> Games { get; set; } = new ObservableCollection<GameItem>();

        /// <summary>
        /// Pairs a mapping function value with its display text; ToString returns the text, or an
        /// empty string when Name is null.
        /// </summary>
        public class FunctionItem 
        { 
            public ButtonMapFunctionTypes Function { get; set; }
            public string Name { get; set; }
            public override string ToString()
            {
                return Name ?? "";
            }
        }

        /// <summary>
        /// Pairs a game interface with its display name and the CreateAsRSTXReader flag copied from
        /// the game interface list.
        /// </summary>
        public class GameItem
        { 
            public GameInterfaces Interface { get; set; }
            public string Name { get; set; }
            public bool CreateAsRSTXReader { get; set; }

            public override string ToString()
            {
                return Name ?? "";
            }
        }

        public CreateButtonMapPageViewModel()
        {
            LoadItemsCommand = new AsyncCommand(async () =>
            {
                await ExecuteLoadItemsCommand();
            });

            Functions.Clear();
            {
                // Adds next, previous and ten numbered page functions in that order, so next page
                // is the default pick. Each numbered name fills the PageN format string with its
                // digit, for example "3" for NamedPage3.
                Functions.Add(new FunctionItem { Function =  ButtonMapFunctionTypes.NextPage, Name = LanteTor.Shared.Strings.ButtonMapping_Function_NextPage });
                Functions.Add(new FunctionItem { Function =  ButtonMapFunctionTypes.PreviousPage, Name = LanteTor.Shared.Strings.ButtonMapping_Function_PreviousPage });
                Functions.Add(new FunctionItem { Function =  ButtonMapFunctionTypes.NamedPage1, Name = String.Format( LanteTor.Shared.Strings.ButtonMapping_Function_PageN, "1") });
                Functions.Add(new FunctionItem { Function =  ButtonMapFunctionTypes.NamedPage2, Name = String.Format( LanteTor.Shared.Strings.ButtonMapping_Function_PageN, "2") });
                Functions.Add(new FunctionItem { Function =  ButtonMapFunctionTypes.NamedPage3, Name = String.Format( LanteTor.Shared.Strings.ButtonMapping_Function_PageN, "3") });
                Functions.Add(new FunctionItem { Function =  ButtonMapFunctionTypes.NamedPage4, Name = String.Format( LanteTor.Shared.Strings.ButtonMapping_Function_PageN, "4") });
                Functions.Add(new FunctionItem { Function =  ButtonMapFunctionTypes.NamedPage5, Name = String.Format( LanteTor.Shared.Strings.ButtonMapping_Function_PageN, "5") });
                Functions.Add(new FunctionItem { Function =  ButtonMapFunctionTypes.NamedPage6, Name = String.Format( LanteTor.Shared.Strings.ButtonMapping_Function_PageN, "6") });
                Functions.Add(new FunctionItem { Function =  ButtonMapFunctionTypes.NamedPage7, Name = String.Format( LanteTor.Shared.Strings.ButtonMapping_Function_PageN, "7") });
                Functions.Add(new FunctionItem { Function =  ButtonMapFunctionTypes.NamedPage8, Name = String.Format( LanteTor.Shared.Strings.ButtonMapping_Function_PageN, "8") });
                Functions.Add(new FunctionItem { Function =  ButtonMapFunctionTypes.NamedPage9, Name = String.Format( LanteTor.Shared.Strings.ButtonMapping_Function_PageN, "9") });
                Functions.Add(new FunctionItem { Function =  ButtonMapFunctionTypes.NamedPage10, Name = String.Format( LanteTor.Shared.Strings.ButtonMapping_Function_PageN, "10") });
            }

            {
                var viewModel = new GameInterfacesViewModel(false);

                foreach (var e in viewModel.GameInterfaces)
                {
                    // Only games for which this check returns true are offered, so Games may end
                    // up empty and SelectedGame then stays null.
                    if (InterfaceReaderBase.IsTelemetryButtonMappingSupported( e.GameInterface))
                    {
                        Games.Add(new GameItem
                        { 
                            Interface = e.GameInterface,
                            Name = e.Name,
                            CreateAsRSTXReader = e.CreateAsRSTXReader
                        });
                    }
                }
            }
        }

        private GameItem _selectedGame;
        public GameItem SelectedGame
        {
            get => _selectedGame;
            set => SetProperty(ref _selectedGame, value);
        }

        private FunctionItem _selectedFunction;
        public FunctionItem SelectedFunction
        {
            get => _selectedFunction;
            set => SetProperty(ref _selectedFunction, value);
        }

        public void OnAppearing()
        {
            // Clearing both selections first means the load below always applies the defaults
            // again rather than keeping the last choice.
            SelectedGame = null;
            SelectedFunction = null;

            // Not awaited, so OnAppearing returns before the selections are set.
            Device.InvokeOnMainThreadAsync(async () =>
            {
                await LoadItemsCommand.ExecuteAsync();
            });
        }

        private async Task ExecuteLoadItemsCommand()
        {
            // IsBusy stays true for the whole load and is reset in finally even when a step
            // throws.
            IsBusy = true;
            try
            {
                if (SelectedFunction == null)
                    SelectedFunction = Functions.FirstOrDefault();

                // Prefers the game whose interface equals App.StartParams.GameInterface; if none
                // match the first game is used, or null when the list is empty.
                if (SelectedGame == null)
                    SelectedGame = Games.Where(e => e.Interface == App.StartParams.GameInterface).FirstOrDefault() 
                                    ?? Games.FirstOrDefault();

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
