/*
 * Shows a popup with a header, a message and a list of actions, and reports which action the user
 * picked. Choosing an action stores it in Result; cancel or the back button stores null. Each path
 * then pops the popup and sets Completed. The body's height is capped so that it fits within the
 * page alongside the header, footer, margins and padding.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Services;

using LanteTor.ViewModels;
using LanteTor.Models;

namespace LanteTor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RGActionPage : PopUpBase
    {
        private RGActionPageViewModel _viewModel;

        /// <summary>
        /// Holds the chosen action, or null after cancel or back.
        /// </summary>
        public SelectableAction Result { get; set; }
        /// <summary>
        /// Turns true once the popup closes, through selection, cancel or disappearing.
        /// </summary>
        public bool Completed { get; private set; }

        /// <summary>
        /// Sums everything around the body plus a slack of one thirty-second of the page height, so
        /// for a 640-high page 20 is added.
        /// </summary>
        private double NonBodyHeight => header.Height + footer.Height + 
                                        pageStackLayout.Margin.Top + pageStackLayout.Margin.Bottom +
                                        pageStackLayout.Padding.Top + pageStackLayout.Padding.Bottom + 
                                        frame.Margin.Top + frame.Margin.Bottom +
                                        frame.Padding.Top + frame.Padding.Bottom + (int)Height / 32;

        // =======================================================================
        public RGActionPage() : this("", "", null, 0)
        {
            
        }

        // =======================================================================
        public RGActionPage(string header,
                            string message,
                            List<SelectableAction> buttons,
                            int width)
        {          
            _viewModel = new RGActionPageViewModel(header, message, buttons);
          
            InitializeComponent();

            BindingContext = _viewModel;

            // A width of zero or less, as from the parameterless constructor, keeps the layout's
            // own width.
            if (width > 0)
            {
                pageStackLayout.WidthRequest = width;
            }
        }
        // ===================================================================
        protected override void OnAppearing()
        {
            // Registers gridScrollView with PopUpBase before the base OnAppearing runs, passing
            // PreferredHeight as the height limit.
            RegisterGrid(gridScrollView, 0, 0.7, 80, PreferredHeight, App.PlatformScreenScale);  
            
            base.OnAppearing();

            // Caps an overflowing body: with Height 600, NonBodyHeight 200 and body 500,
            // HeightRequest becomes 400. Skipped until both heights are positive.
            if (Height > 0 && body.Height > 0 && body.Height > (Height - NonBodyHeight))
            {
                body.HeightRequest = Height - NonBodyHeight;
            }

            gridScrollView.IsVisible = true;
        }

        // ===================================================================
        protected override void OnDisappearing()
        {
            UnregisterGrid(gridScrollView);

            base.OnDisappearing();

            Completed = true;
        }

        // =======================================================================
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Repeats the cap whenever the page is resized.
            if (Height > 0 && body.Height > 0 && body.Height > (Height - NonBodyHeight))
            {
                body.HeightRequest = Height - NonBodyHeight;
            }
        }

        // ==============================================================
        private int PreferredHeight
        {
            get
            {
                // Starts from the view model's list item height plus the list's vertical margins.
                int preferredHeight = (int)(_viewModel.ListItemHeight + 
                                               listActions.Margin.Top + 
                                               listActions.Margin.Bottom);

                // Before layout Height is not positive, so the uncapped value is returned.
                if (Height > 0)
                {
                    return (int)Math.Min(Height - NonBodyHeight, preferredHeight);
                }

                return preferredHeight;
            }
        }

        // ==================================================================
        protected override bool OnBackButtonPressed()
        {
            btnCancel_Clicked(this, EventArgs.Empty);
            // Returning true stops the default back handling, so the popup closes only through the
            // cancel path with a null Result.
            return true;
        }

        // ==============================================================
        private async void btnCancel_Clicked(object sender, EventArgs e)
        {
            // Send back null as result
            Result = null;

            // Completed is set only after the pop finishes.
            await PopupNavigation.Instance.PopAsync(false);          
            Completed = true;
        }

        // ==============================================================
        private async void listActions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selection change with nothing selected is ignored, which leaves Result and the
            // popup unchanged.
            if (_viewModel.SelectedAction == null)
            {
                return;
            }

            Result = _viewModel.SelectedAction;

            await PopupNavigation.Instance.PopAsync(false);
            Completed = true;
        }
    }
}
