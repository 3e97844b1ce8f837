/*
 * Shows subscription offers one at a time and drives purchase, trial activation and restore
 * through a shared licensing helper. On first appearance the page creates the helper, loads
 * license descriptions from the SelvoVan service into item views, registers each monthly or yearly
 * product id with the helper, then asks the store for product details and passes them to every
 * view. On each appearance it attaches buy, trial and more-info handlers to every item view and
 * starts a silent check of existing purchases; disappearing detaches them again. A successful
 * purchase, trial activation or restore re-fetches the account and goes to the home page when the
 * app is licensed. Previous and Next move between offers by fading out the visible item and fading
 * in a neighbour.
 */
using Plugin.InAppBilling;
using LanteTor.Helpers;
using LanteTor.Models;
using LanteTor.Services;
using static LanteTor.Services.SelvoVan;
using LanteTor.Shared;
using SelroLix.Shared.Logging;
using LanteTor.Views;
using SyreBex.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using SyreBex.AppLogging;

namespace LanteTor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubscriptionPurchasePage : ContentPage
    {
        private ILog _log = LogFactory.CreateLogger(LogCategory.General, "LicensingPage");
        private Color buyNowBackColor = Xamarin.Forms.Color.Green;
        private Color buyNowTextColor = Xamarin.Forms.Color.White;
        /// <summary>
        /// Item views in the order the server returned them, also appended in that order to
        /// subscriptionLayout; the prev/next handlers treat the first visible entry as the current
        /// item.
        /// </summary>
        private List<BuySubscriptionItemView> _subscriptions = new List<BuySubscriptionItemView>();
        /// <summary>
        /// Stays null until the first OnAppearing, so its presence marks that products were already
        /// loaded and a returning page does not reload them.
        /// </summary>
        private LicensingHelper _helper = null;

        public SubscriptionPurchasePage()
        {
            InitializeComponent();

            // Both buttons stay disabled until the product count is known.
            this.btnPrev.IsEnabled = false;
            this.btnNext.IsEnabled = false;

            this.BindingContext = this;
        }

        /// <summary>
        /// async void, so any exception thrown by the awaited calls is caught here rather than
        /// escaping the page.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                // Only the first appearance creates the helper and loads products; later
                // appearances reuse the existing views.
                if (_helper == null)
                {
                    _helper = new LicensingHelper(this);

                    await this.PopulateProducts();

                    this.btnPrev.IsEnabled = false;
                    // The first item is shown first, so Next is enabled only when there are at
                    // least two items.
                    this.btnNext.IsEnabled = (_subscriptions.Count > 1);
                }

                if (_subscriptions != null)
                {
                    // Handlers are attached on every appearance because OnDisappearing removes
                    // them, so each view ends up with exactly one set of handlers.
                    foreach (BuySubscriptionItemView s in _subscriptions)
                    {
                        s.RegisterBuyCallback(_subscription_OnBuyCallback, _subscription_ActivateTrialCallback);
                        s.OnMoreInfo += _subscription_OnMoreInfo;
                    }

                    // Not awaited, so the restore check runs while the page is already usable;
                    // silent mode suppresses the alerts for no purchases, timeouts and errors.
                    this.CheckExistingPurchases(bSilent: true);
                }

                // If licensing file / data is not available, navigate back
                // this should never happen as logic elsewhere in app ensures data is loaded as
                // a pre-req, so likely something odd going on.
                if ((this._subscriptions == null) || (this._subscriptions.Count == 0))
                {
                    // With no offers to show, the page leaves instead of staying empty.
                    await AppNav.Back();
                    return;
                }
            }
            catch (Exception x)
            {
            }
        }

        /// <summary>
        /// Undoes the registration made in OnAppearing so that the next appearance does not add the
        /// more-info handler a second time.
        /// </summary>
        protected override void OnDisappearing()
        {
            if (_subscriptions != null)
            {
                foreach (BuySubscriptionItemView s in _subscriptions)
                {
                    s.RegisterBuyCallback(null, null);
                    s.OnMoreInfo -= _subscription_OnMoreInfo;
                }
            }

            base.OnDisappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // Routes the hardware back button through the same AppNav path as the on-screen back
            // button; returning true stops the default page pop.
            Back_Clicked(this, EventArgs.Empty);
            return true;
        }

        // ### Product Setup

        private async Task PopulateProducts()
        {
            // The server fetch runs only while the list is empty; the store lookup further down
            // runs on every call.
            if ((_subscriptions == null)||(_subscriptions.Count == 0 ))
            {
                _subscriptions = new List<BuySubscriptionItemView>();

                this.lblBusy.Text = Strings.Licensing_ConnectingToSelvoVanServer;
                this.layoutBusy.IsVisible = true;

                try
                {
                    // Example: if the server returns three entries and one has a null LicenseInfo,
                    // only two item views are created.
                    List<Licensing_AppLicenseInfoViewModel> licenceInfos = await LanteTor.Services.SelvoVan.Service.GetAppLicensesForPurchasing();

                    if (licenceInfos != null)
                    {
                        foreach (var licenceInfo in licenceInfos)
                        {
                            if (licenceInfo.LicenseInfo != null)
                            {
                                BuySubscriptionItemView subscription = new BuySubscriptionItemView(licenceInfo);

                                if (licenceInfo.LicenseInfo.FeatureLines != null)
                                {
                                    subscription.AddFeatures(licenceInfo.LicenseInfo.FeatureLines.Select(e => new BuySubscriptionItemView.FeatureLine() { Name = e.Name, bIncluded = e.bIncluded }).ToList());
                                }

                                // Items start hidden; the finally block below reveals only the
                                // first one.
                                subscription.IsVisible = false;
                                _subscriptions.Add(subscription);
                                subscriptionLayout.Children.Add(subscription);

                                // Register products with IAP service helper, we need to be able to search for subscription
                                // by product Id, and this allows us to determine the interval (MONTHLY or YEARLY)
                                if (!string.IsNullOrEmpty(subscription.MonthlyProductId))
                                {
                                    // A product may register both ids; an empty id is skipped so
                                    // the helper is never given a blank product id.
                                    _helper.RegisterSubscription(subscription.MonthlyProductId, 1);
                                }
                                if (!string.IsNullOrEmpty(subscription.YearlyProductId))
                                {
                                    _helper.RegisterSubscription(subscription.YearlyProductId, 12);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Runs even if the server call throws, so the busy layout is hidden; the
                    // exception then leaves PopulateProducts without reaching the store lookup.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        this.layoutBusy.IsVisible = false;

                        if (_subscriptions.Count > 0)
                        {
                            _subscriptions[0].IsVisible = true;
                        }

                        if (_subscriptions.Count > 1)
                        {
                            this.layoutPrevNext.IsVisible = true;
                        }
                    });
                }
            }

            try
            {
                // Stays null when there are no offers, and the views are still updated with that
                // null.
                IEnumerable<InAppBillingProduct> products = null;

                // Only go out to store for product info if we have subscriptions
                if (_subscriptions.Count > 0)
                {
                    products = await this._helper.GetSubscriptionProducts();
                }

                // Separate alerts for missing license info from the server and for an empty store
                // response.
                if (_subscriptions.Count == 0)
                {
                    await PopupManager.ShowAlert(this, Strings.Licensing_Title_Error, Strings.Licensing_Description_AppLicenseInfoDownloadFailed, Strings.Message_Button_Ok);
                }
                else if ((products == null) || (products.Count() == 0))
                {
                    await PopupManager.ShowAlert(this, Strings.Licensing_Title_Error, Strings.Licensing_Description_ProductDownloadFailed, Strings.Message_Button_Ok);
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    this.layoutBusy.IsVisible = false;

                    if (_subscriptions!=null)
                    {
                        // Each view receives the same product sequence and picks out what applies
                        // to it.
                        _subscriptions.ForEach(e => e.Update(products));
                    }

                    if (_subscriptions.Count > 1)
                    {
                        this.layoutPrevNext.IsVisible = true;
                    }
                });
            }
            catch (Exception e)
            {
                // On a store failure the busy layout is hidden before the alert so it does not
                // stay on screen behind the message.
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.layoutBusy.IsVisible = false;
                });

                await PopupManager.ShowAlert(this, Strings.Licensing_Title_Error, Strings.Licensing_Description_ProductDownloadFailed, Strings.Message_Button_Ok);

                _log.AddExceptionLog("PopulateProducts Exception: ", e);
            }
        }

        /// <summary>
        /// bSilent only controls the alerts; general exceptions are logged either way, while
        /// timeouts are not logged.
        /// </summary>
        private async Task CheckExistingPurchases(bool bSilent)
        {
            IEnumerable<InAppBillingPurchase> existing;

            try
            {
                existing = await this._helper.RestoreAllPurchases();

                // Returning here leaves every view in its current state when the store reports no
                // purchases.
                if ((existing == null) || (existing.Count() == 0))
                {
                    if (!bSilent)
                    {
                        await PopupManager.ShowAlert(this, Strings.Licensing_Title_RestoreSubscriptions, Strings.Licensing_Description_NoSubscriptions, Strings.Message_Button_Ok);
                    }

                    return;
                }

                // The view updates are marshalled to the main thread, and the closure captures the
                // restored purchases.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (_subscriptions != null)
                    {
                        _subscriptions.ForEach(e => e.Update(_helper, existing));
                    }
                });
            }
            catch (TaskCanceledException e)
            {
                // A TaskCanceledException from the restore is treated as a timeout and gets its
                // own title and message.
                if (!bSilent)
                {
                    await PopupManager.ShowAlert(this, Strings.Licensing_Title_Timeout, Strings.Licensing_Description_RestoreTimedOut, Strings.Message_Button_Ok);
                }
            }
            catch (Exception e)
            {
                if (!bSilent)
                {
                    await PopupManager.ShowAlert(this, Strings.Licensing_Title_Error, Strings.Licensing_Description_RestoreException, Strings.Message_Button_Ok);
                }

                _log.AddExceptionLog("CheckExistingPurchases Exception: ", e);
            }
        }

        private async void _subscription_OnMoreInfo(object sender, BuySubscriptionItemView.MoreInfoEventArgs e)
        {
            try
            {
                // Offers without a link do nothing when More Info is tapped.
                if (string.IsNullOrEmpty(e.Url))
                {
                    return;
                }

                // A malformed Url makes the Uri constructor throw, which is logged below instead
                // of crashing the handler.
                Uri uri = new Uri(e.Url);
                // The web page is pushed modally on the application's main page.
                await Application.Current.MainPage.Navigation.PushModalAsync(new WebViewPage(e.PageTitle, uri));
            }
            catch (Exception ex)
            {
                _log.AddExceptionLog("_subscription_OnMoreInfo Exception: ", ex);
            }
        }


        private async Task RefreshAccountAndGotoHomePageIfLicensed()
        {
            // The account request is limited to seven seconds.
            var result = await LanteTor.Services.SelvoVan.Service.GetAccount(TimeSpan.FromSeconds(7));

            if (result.account == null)
            {
                // A null account with an empty error message returns without any alert.
                if (!string.IsNullOrEmpty(result.errorMessage))
                {
                    await PopupManager.ShowAlert(this, Strings.Licensing_Title_Error, result.errorMessage, Strings.Message_Button_Ok);
                }
                return;
            }

            // The fetched account is stored even when it turns out unlicensed, so the page stays
            // put but the app keeps the fresh data.
            App.Account = result.account;

            if (App.IsAppLicensed)
            {
                Device.BeginInvokeOnMainThread(async () => 
                {
                    await AppNav.Home();
                });
            }
        }

        private async Task _subscription_OnBuyCallback(string productId)
        {
            // An empty product id is ignored before any store dialog opens.
            if (string.IsNullOrEmpty(productId))
                return;

            // The helper performs the store purchase; a null result is the signal for failure or
            // cancellation.
            InAppBillingPurchase purchase = await _helper.Purchase_Subscription(productId);

            if (purchase==null)
            {
                // When a purchase fails, the purchase request dialog should have displayed a message,
                // so we can just exit here.
                return;
            }

            // When a purchase request is completed successfully, we re-fetch the account from SelvoVan,
            // and if it is licensed, we move to the home page.

            await RefreshAccountAndGotoHomePageIfLicensed();
        }

        /// <summary>
        /// Activation has two guarded phases, the terms popup and the service call, each showing
        /// the failure message and stopping if it throws.
        /// </summary>
        private async Task _subscription_ActivateTrialCallback(string productId, int trialLengthDays)
        {
            if (string.IsNullOrEmpty(productId))
                return;

            try
            {
                TrialTermsAndConditionsPage page = new TrialTermsAndConditionsPage(trialLengthDays);

                // A false result from the popup ends the activation as well as declining the
                // terms.
                if (!await PopupManager.ShowPageAsPopup(page))
                {
                    return;
                }

                if (!page.HasAgreed)
                {
                    return;
                }
            }
            catch (Exception e)
            {
                // The exception text is formatted into the localized failure message.
                await PopupManager.ShowAlert(this, Strings.Licensing_Title_Error, string.Format(Strings.Licensing_Description_ActivateTrialFailed, e.Message), Strings.Message_Button_Ok);
                return;
            }

            try
            {
                // The trial is requested for this product and this device's id.
                var result = await Service.ActivateTrialLicense(productId, DeviceIDHelper.DeviceID);

                if (!result.bSuccess)
                {
                    // A null error message is replaced by an empty string before formatting, so
                    // the message always has a value to show.
                    await PopupManager.ShowAlert(this, Strings.Licensing_Title_Error, string.Format(Strings.Licensing_Description_ActivateTrialFailed, result.errorMessage ?? ""), Strings.Message_Button_Ok);
                    return;
                }
            }
            catch (Exception e)
            {
                await PopupManager.ShowAlert(this, Strings.Licensing_Title_Error, string.Format(Strings.Licensing_Description_ActivateTrialFailed, e.Message), Strings.Message_Button_Ok);
                return;
            }

            // Only reached after the user agreed and the service reported success.
            await RefreshAccountAndGotoHomePageIfLicensed();
        }

        // ### Event Handlers -------------------------------------------------------------------

        private void Back_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () => 
            { 
                // Page navigation is run on the main thread and goes through AppNav rather than
                // popping the page directly.
                await AppNav.ReturnFromAsync_SubscriptionPurchasePage();
            });
        }

        private async void Restore_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                // The indicator shows and the button is disabled while the restore runs, which
                // blocks repeated taps.
                this.restoreIndicator.IsVisible = true;
                this.btnRestore.IsEnabled = false;

                // Not silent, so the user sees why nothing was restored.
                await this.CheckExistingPurchases(bSilent: false);
                // Runs even when no purchases were found, because CheckExistingPurchases returns
                // normally in that case.
                await this.RefreshAccountAndGotoHomePageIfLicensed();
            }
            catch(Exception x)
            {
                await PopupManager.ShowAlert(this, Strings.Licensing_Title_Error, Strings.Licensing_Description_RestoreUnhandledException, Strings.Message_Button_Ok);
                _log.AddExceptionLog("Restore_Clicked Exception: ", x);
            }
            finally
            {
                // Runs after success or failure so the button is always usable again.
                this.restoreIndicator.IsVisible = false;
                this.btnRestore.IsEnabled = true;
            }
        }


        private void btnPrevious_Clicked(object sender, System.EventArgs e)
        {
            // With no items there is nothing to move between.
            if (_subscriptions.Count == 0)
                return;

            Device.InvokeOnMainThreadAsync(async () =>
            {
                // Both buttons are disabled during the 250 ms fades so taps cannot start
                // overlapping animations.
                this.btnPrev.IsEnabled = false;
                this.btnNext.IsEnabled = false;

                int index = -1;
                for(int i=0; i<_subscriptions.Count; i++)
                {
                    if (_subscriptions[i].IsVisible)
                    {
                        await _subscriptions[i].FadeTo(0.0, 250);
                        _subscriptions[i].IsVisible = false;
                        index = i;
                        break;
                    }
                }
                // Example: visible item 2 gives index 1; visible item 0 gives -1, clamped back to
                // 0, so that item fades out and in again; if nothing is visible, -1 becomes -2 and
                // then 0.
                index--;
                if (index < 0)
                    index = 0;

                if (index >= 0)
                {
                    _subscriptions[index].Opacity = 0.0;
                    _subscriptions[index].IsVisible = true;
                    await _subscriptions[index].FadeTo(1.0, 250);
                }

                // Buttons are re-enabled from the final position: Prev only after the first item,
                // Next only before the last.
                this.btnPrev.IsEnabled = (index > 0);
                this.btnNext.IsEnabled = (index < (_subscriptions.Count-1));
            });
        }

        private void btnNext_Clicked(object sender, System.EventArgs e)
        {
            // Same guard as Previous, which also keeps the clamp below from producing -1.
            if (_subscriptions.Count == 0)
                return;

            Device.InvokeOnMainThreadAsync(async () =>
            {
                this.btnPrev.IsEnabled = false;
                this.btnNext.IsEnabled = false;

                int index = -1;
                for (int i = 0; i < _subscriptions.Count; i++)
                {
                    if (_subscriptions[i].IsVisible)
                    {
                        await _subscriptions[i].FadeTo(0.0, 250);
                        _subscriptions[i].IsVisible = false;
                        index = i;
                        break;
                    }
                }
                // Example with three items: visible item 2 gives 3, clamped to 2; if nothing is
                // visible, -1 becomes 0 and the first item appears.
                index++;
                if (index >= _subscriptions.Count)
                    index = _subscriptions.Count-1;

                // Opacity is set to zero before the item is made visible so it fades in instead of
                // flashing at full opacity.
                _subscriptions[index].Opacity = 0.0;
                _subscriptions[index].IsVisible = true;
                await _subscriptions[index].FadeTo(1.0, 250);

                this.btnPrev.IsEnabled = (index > 0);
                this.btnNext.IsEnabled = (index < (_subscriptions.Count - 1));
            });
        }


    }
}
