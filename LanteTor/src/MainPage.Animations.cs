/*
 * Builds the main page's data bindings in code and runs its background and statistics animations.
 * ApplyBindings wraps the existing page content in a pull-to-refresh view, adds one title and
 * value row for each driver statistic, and binds the licence, storage and user widgets by property
 * name to a MainPageViewModel used as the binding context. StartInAnim checks two flags and then
 * starts LoadInAnim without waiting for it. LoadOutAnim scales the background up and slides the
 * statistics below the page.
 */
using LanteTor.ViewModels;
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace LanteTor
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// While either flag is true, StartInAnim does nothing, so a second call cannot start an
        /// overlapping animation.
        /// </summary>
        bool isInAnim = false;
        bool isOutAnim = false;

        void ApplyBindings()
        {
            // The current Content goes inside the RefreshView, so pull-to-refresh covers the whole
            // page; this must run after Content has been built.
            var refreshView = new RefreshView { Content = Content };
            refreshView.SetBinding(RefreshView.CommandProperty, nameof(MainPageViewModel.LoadItemsCommand));
            // TwoWay lets a user's pull set IsBusy, and lets the view model clear IsBusy to stop
            // the spinner.
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, nameof(MainPageViewModel.IsBusy), BindingMode.TwoWay);
            Content = refreshView;

            // Rows are appended in call order, so this order is the on-screen order.
            AddStatistic("Races", nameof(MainPageViewModel.Statistic_Races));
            AddStatistic("Wins", nameof(MainPageViewModel.Statistic_Wins));
            AddStatistic("Podiums", nameof(MainPageViewModel.Statistic_Podiums));
            AddStatistic("Poles", nameof(MainPageViewModel.Statistic_Poles));
            AddStatistic("Laps completed", nameof(MainPageViewModel.Statistic_LapsCompleted));
            AddStatistic("Distance covered", nameof(MainPageViewModel.Statistic_DistanceCovered));
            AddStatistic("Avg. qualifying position", nameof(MainPageViewModel.Statistic_AvgQualifyingPos));
            AddStatistic("Avg. finishing position", nameof(MainPageViewModel.Statistic_AvgFinishingPos));

            gridLicensed.SetBinding(VisualElement.IsVisibleProperty, nameof(MainPageViewModel.IsLicensed));
            btnLicenseName.SetBinding(Button.TextProperty, nameof(MainPageViewModel.LicenseName));
            lblExpires.SetBinding(Label.TextProperty, nameof(MainPageViewModel.LicenseExpiryString));
            gridNoLicense.SetBinding(VisualElement.IsVisibleProperty, nameof(MainPageViewModel.IsNotLicensed));
            layoutUserBar.SetBinding(VisualElement.IsVisibleProperty, nameof(MainPageViewModel.IsLicensed));
            progressStorage.SetBinding(ProgressBar.ProgressProperty, nameof(MainPageViewModel.AnalysisUsage));
            lblStoragePct.SetBinding(Label.TextProperty, nameof(MainPageViewModel.AnalysisUsagePct));
            lblUserName.SetBinding(Label.TextProperty, nameof(MainPageViewModel.UserEmail));
        }

        void AddStatistic(string title, string path)
        {
            // EndAndExpand pushes the value to the right end of its row, opposite the title.
            var value = new Label { HorizontalOptions = LayoutOptions.EndAndExpand };
            // The path is resolved against the inherited binding context, not against the label
            // itself.
            value.SetBinding(Label.TextProperty, path);

            layoutStatistics.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { new Label { Text = title }, value }
            });
        }

        private async System.Threading.Tasks.Task LoadInAnim()
        {
            uint duration = 1000;

            await System.Threading.Tasks.Task.Delay(500);

            // Any exception from the animations is swallowed, so the returned task still completes
            // normally.
            try
            {
                // Both animations run at once, and the await ends when the slower one finishes,
                // about 1000 ms after the 500 ms delay.
                await System.Threading.Tasks.Task.WhenAll(
                    imgBackground.ScaleTo(1.05, duration, Easing.CubicOut),

                    layoutStatistics.TranslateTo(0, 0, duration, Easing.CubicOut));
            }
            catch { }
        }

        private async System.Threading.Tasks.Task LoadOutAnim()
        {
            uint duration = 1000;

            await System.Threading.Tasks.Task.Delay(500);

            try
            {
                await System.Threading.Tasks.Task.WhenAll(
                    imgBackground.ScaleTo(1.25, duration, Easing.CubicOut),

                    layoutStatistics.TranslateTo(0, this.Height + 50, duration, Easing.CubicOut));
            }
            catch { }
        }

        public void StartInAnim()
        {
            if (isInAnim == false && isOutAnim == false)
            {
                isInAnim = true;

                // The task is not awaited, so StartInAnim returns at once while the animation
                // runs.
                LoadInAnim();
            }            
        }
    }
}
