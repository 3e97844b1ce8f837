/*
 * Hosts a popup that shows parameter-editor views, plus an optional common-parameters widget, and
 * limits the scrolling body's height so the dialog fits the page. After the page appears, the
 * views are added on the main thread in place of the activity indicator. OK checks every
 * IComponentParamsEditor and shows any errors in one alert. If the alert returns false the page
 * stays open; otherwise every editor saves, Result becomes true and the popup is popped. Cancel
 * and the back button set Result to false and pop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Extensions;
using LanteTor.Models;
using LanteTor.Services;
using LanteTor.Shared;
using LanteTor.Views.Editor.Common;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views.Editor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ComponentPropertiesPage : PopUpBase, IPopupPage
    {
        /// <summary>
        /// True only after the OK path has saved every editor; the cancel and back-button paths set
        /// it to false.
        /// </summary>
        public bool Result
        {
            get;
            set;
        }

        /// <summary>
        /// Set after a button handler's pop finishes, or when the page disappears.
        /// </summary>
        public bool Completed { get; private set; }

        /// <summary>
        /// Header, footer and the margins and paddings of the stack layout and frame, plus a
        /// reserve of one thirty-second of the page height. For example, a page height of 800 adds
        /// 25.
        /// </summary>
        private double NonBodyHeight => header.Height + footer.Height + pageStackLayout.Margin.Top + pageStackLayout.Margin.Bottom + pageStackLayout.Padding.Top + pageStackLayout.Padding.Bottom +
            frame.Margin.Top + frame.Margin.Bottom + frame.Padding.Top + frame.Padding.Bottom + (int)Height / 32;

        public Thickness TopEdgeMargin
        {
            get
            {
                var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
                // Converts pixels to device-independent units, so 2400 px at density 3 gives 800.
                int height = (int)(mainDisplayInfo.Height / mainDisplayInfo.Density);
                //If the height of the dialog window is insufficient, we set the margin to 0.
                int topMargin = height < 450 ? 0 : height < 700 ? (int)(16 / mainDisplayInfo.Density) : (int)(32 / mainDisplayInfo.Density);
                // At 800 units and density 3, 32/3 truncates to 10 for both top and bottom. Below
                // 450 units the margin is 0.
                return new Thickness(0, topMargin, 0, topMargin);
            }
        }

        /// <summary>
        /// Editors added to the body on appearing; OK validates and saves those that implement
        /// IComponentParamsEditor.
        /// </summary>
        List<ContentView> _views;
        CommonParamsWidgetView _commonPropsViewWidget;

        public ComponentPropertiesPage(List<ContentView> views) : this(null, views)
        {

        }

        public ComponentPropertiesPage(CommonParamsWidgetView commonPropsViewWidget, List<ContentView> views)
        {
            _views = views;
            _commonPropsViewWidget = commonPropsViewWidget;

            InitializeComponent();

            // Lets XAML bindings such as TopEdgeMargin resolve against this page.
            BindingContext = this;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Removed in OnDisappearing, so repeated appearances don't stack handlers.
            body.SizeChanged += Body_SizeChanged;

            Device.BeginInvokeOnMainThread(
                () => {
                    if (_commonPropsViewWidget != null)
                    {
                        // Index 0 places the widget ahead of layoutCommon's existing children.
                        layoutCommon.Children.Insert(0, _commonPropsViewWidget);
                    }

                    foreach (var view in _views)
                    {
                        layoutComponentProperties.Children.Add(view);
                    }

                    activityIndicator.IsVisible = false;
                    layoutComponentProperties.IsVisible = true;

                    // Re-measures the page so the newly added views trigger the body height clamp.
                    ForceLayout();
                    UpdateChildrenLayout();
                });
        }

        protected override void OnDisappearing()
        {
            body.SizeChanged -= Body_SizeChanged;
            base.OnDisappearing();
            Completed = true;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Both heights are zero before the first layout pass, so the clamp waits until then.
            if (Height > 0 && body.Height > 0)
            {
                // With Height 800, Scale 1 and NonBodyHeight 300, maxHeight is 500, so a 620-high
                // body is capped at 500.
                int maxHeight = (int)(Height / layout.Scale - NonBodyHeight);
                if (body.Height > maxHeight)
                {
                    body.HeightRequest = maxHeight;
                }
            }
        }

        private void Body_SizeChanged(object sender, EventArgs e)
        {
            // Runs again when adding views makes the body grow after the page has been sized.
            if (Height > 0 && body.Height > 0)
            {
                int maxHeight = (int)(Height / layout.Scale - NonBodyHeight);
                if (body.Height > maxHeight)
                {
                    body.HeightRequest = maxHeight;
                }
            }
        }

        protected override bool OnBackButtonPressed()
        {
            Cancel_Clicked(this, EventArgs.Empty);
            // Returning true stops the default back handling; the cancel path closes the popup
            // instead.
            return true;
        }

        async void Cancel_Clicked(object sender, EventArgs e)
        {
            Result = false;
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(false);
            Completed = true;
        }

        async void Ok_Clicked(object sender, EventArgs e)
        {
            //Validation
            string comulativeError = "";
            foreach (var view in _views)
            {
                if (view is IComponentParamsEditor)
                {
                    ValidationResult validationResult = ((IComponentParamsEditor)view).ValidateParams();

                    if (!validationResult.Valid)
                    {
                        comulativeError += string.Join("\r\n", validationResult.Errors);
                    }
                }
            }

            if (!string.IsNullOrEmpty(comulativeError))
            {
                // A false answer leaves the page open for corrections; true saves despite the
                // errors.
                var goOn = await PopupManager.ShowAlert(this, Strings.Editor_ValidationFailed, comulativeError, Strings.Message_Button_Ok);
                if (!goOn)
                {
                    return;

                }
            }

            // Saving starts only after every editor has been validated; views that don't implement
            // the interface are skipped.
            foreach (var view in _views)
            {
                if (view is IComponentParamsEditor)
                {
                    ((IComponentParamsEditor)view).SaveParams();
                }
            }

            Result = true;
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(false);
            Completed = true;
        }
    }
}
