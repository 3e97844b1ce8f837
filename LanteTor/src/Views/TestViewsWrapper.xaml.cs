/*
 * Hosts a list of editor views on one page, with an optional shared-parameters widget placed above
 * them. The Ok handler runs two passes over the same views: it first collects validation errors
 * from every view implementing IComponentParamsEditor and shows them in an alert, then asks each
 * of those views to save. The hardware back button is routed through the cancel handler.
 */
using System;
using System.Collections.Generic;
using LanteTor.Models;
using LanteTor.Services;
using LanteTor.ViewModels;
using LanteTor.Views.Editor.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestViewsWrapper : ContentPage
    {
        private List<ContentView> _views;

        /// <summary>
        /// A null commonPropsViewWidget is allowed and simply leaves layoutCommon unchanged.
        /// </summary>
        public TestViewsWrapper(CommonParamsWidgetView commonPropsViewWidget, List<ContentView> views)
        {
            _views = views;
            InitializeComponent();

            if (commonPropsViewWidget != null)
                layoutCommon.Children.Insert(0, commonPropsViewWidget);

            foreach (ContentView view in views)
            {
                layoutComponentProperties.Children.Add(view);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            Cancel_Clicked(this, EventArgs.Empty);
            // Returning true consumes the back press, so the page is not popped by the default
            // back handling.
            return true;
        }

        private async void Cancel_Clicked(object sender, EventArgs e)
        {
        }

        private async void Ok_Clicked(object sender, EventArgs e)
        {
            string sValidationErrors = "";
            foreach (ContentView view in _views)
            {
                if (view is IComponentParamsEditor)
                {
                    ValidationResult validation = ((IComponentParamsEditor)view).ValidateParams();
                    if (!validation.Valid)
                    {
                        sValidationErrors += string.Join("\r\n", validation.Errors);
                    }
                }
            }

            // Saving is skipped only when the alert returns false; without errors no alert is
            // shown and saving follows directly.
            if (!string.IsNullOrEmpty(sValidationErrors))
            {
                bool ok = await PopupManager.ShowAlert(this, Shared.Strings.Editor_ValidationFailed, sValidationErrors, Shared.Strings.Message_Button_Ok);
                if (!ok)
                    return;
            }


            // Views that do not implement IComponentParamsEditor are shown but never validated or
            // saved.
            foreach (ContentView view in _views)
            {
                if (view is IComponentParamsEditor)
                    ((IComponentParamsEditor)view).SaveParams();
            }
        }
    }
}
