/*
 * Shows one subscription offer as a Xamarin.Forms view: a header, feature rows with tick or cross
 * icons, monthly and yearly prices, and an optional trial button. The constructor takes product
 * ids, which it lower-cases, and trial settings from a license view model. The host then registers
 * purchase and trial callbacks, fills the feature grid, and calls Update with store products to
 * show prices and enable buttons, and Update with purchases to swap buy buttons for purchased
 * markers. Clicks pass the matching product id to the registered callbacks, hiding the buttons and
 * showing a spinner while the returned task is awaited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.InAppBilling;
using SyreBex.Enums;
using SyreBex.ViewModels;
using LanteTor.Helpers;
using LanteTor.Shared;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuySubscriptionItemView : ContentView
    {
        /// <summary>
        /// Set only by RegisterBuyCallback and called with a lower-cased product id; while it is
        /// null, both buy click handlers return without doing anything.
        /// </summary>
        private Func<string, Task> _funcBuyCallback;
        /// <summary>
        /// Called with the trial product id and TrialLengthDays; while it is null, trial clicks are
        /// ignored.
        /// </summary>
        private Func<string, int, Task> _funcActivateTrialCallback;
        /// <summary>
        /// Raised by BtnMoreInfo_Clicked, which passes the header text as the page title along with
        /// MoreInfoUrl.
        /// </summary>
        public event EventHandler<MoreInfoEventArgs> OnMoreInfo;
        public string MoreInfoUrl { get; private set; }
        /// <summary>
        /// Stored lower-cased, or null when the license has no id, so that Update can match store
        /// ids by lower-casing them too: "Pro.Monthly" and "pro.monthly" match.
        /// </summary>
        public string MonthlyProductId { get; private set; }
        public string YearlyProductId { get; private set; }
        public string TrialProductId { get; private set; }
        public int TrialLengthDays { get; private set; }
        /// <summary>
        /// Set in the constructor. Update and the finally blocks of every click handler read it to
        /// decide whether the trial button is shown.
        /// </summary>
        public bool CanActivateTrial { get; private set; }

        /// <summary>
        /// Overwritten in the constructor with the XAML colours of btnBuyMonthly.
        /// </summary>
        private Color buyNowBackColor = Color.Green;
        private Color buyNowTextColor = Color.White;

        #region Constructors
        public BuySubscriptionItemView(Licensing_AppLicenseInfoViewModel lic)
        {
            this.MoreInfoUrl = lic.LicenseInfoUrl;
            // The null-conditional leaves a missing id as null rather than throwing; a null id
            // makes the matching click handler return early.
            this.MonthlyProductId = lic.PurchaseProductId_Monthly?.ToLower();
            this.YearlyProductId = lic.PurchaseProductId_Yearly?.ToLower();
            this.TrialProductId = lic.PurchaseProductId_Trial?.ToLower();
            this.TrialLengthDays = lic.TrialLengthDays;

            // Named XAML elements exist only after InitializeComponent, so every label and button
            // write comes after this call.
            InitializeComponent();

            // Set the data for the static stuff
            lblHeader.Text = (lic.LicenseInfo.Header ?? "");
            lblSubheader.Text = (lic.LicenseInfo.Subheader ?? "");
            // Only the yearly discount label gets text later, in Update.
            lblDiscountMonthly.Text = "";
            lblDiscountYearly.Text = "";

            // For resetting the button
            this.buyNowBackColor = btnBuyMonthly.BackgroundColor;
            this.buyNowTextColor = btnBuyMonthly.TextColor;

            // Hide/show the »more info« button
            this.gridMoreInfo.IsVisible = !string.IsNullOrEmpty(this.MoreInfoUrl);

            // Hide the stuff that's only for the trial
            this.btnActivateTrial.IsVisible = false;

            // Trial button stuff
            CanActivateTrial = (lic.TrialGroupCode == LicenseTrialGroupCode.SelroLix && lic.TrialLengthDays > 0);
            // The CanActivateTrial flag set above needs the SelroLix trial group code and a
            // positive length, so a 0-day trial never shows the button. The button text is filled
            // in either way.
            this.btnActivateTrial.Text = string.Format(Strings.Licensing_StartXDayTrial, lic.TrialLengthDays);

        }
        #endregion

        #region Public methods
        /// <summary>
        /// Must run before clicks have any effect; a second call replaces both callbacks.
        /// </summary>
        public void RegisterBuyCallback(Func<string, Task> funcBuyCallback, Func<string, int, Task> funcActivateTrialCallback)
        {
            _funcBuyCallback = funcBuyCallback;
            _funcActivateTrialCallback = funcActivateTrialCallback;
        }

        /// <summary>
        /// Line i goes in grid row i, with the label in column 0 and the icon in column 1. The grid
        /// needs at least one row definition from XAML, because new rows copy row 0's height. A
        /// second call adds children starting again at row 0.
        /// </summary>
        public void AddFeatures(List<FeatureLine> lines)
        {
            // Add items to the grid
            for(int iLine = 0; iLine < lines.Count; iLine++)
            {
                // Adds rows only past those already defined: with 2 XAML rows and 5 lines, 3 rows
                // are added.
                if(iLine >= this.gridFeatures.RowDefinitions.Count)
                {
                    this.gridFeatures.RowDefinitions.Add(new RowDefinition() { Height = this.gridFeatures.RowDefinitions[0].Height });
                }

                // Copies alignment, colours, spacing and font from the featureTextTemplate label,
                // so styling is changed in XAML.
                var lblFeature = new Label()
                {
                    Text = lines[iLine].Name,
                    HorizontalTextAlignment = this.featureTextTemplate.HorizontalTextAlignment,
                    HorizontalOptions = this.featureTextTemplate.HorizontalOptions,
                    VerticalOptions = this.featureTextTemplate.VerticalOptions,
                    BackgroundColor = this.featureTextTemplate.BackgroundColor,
                    Margin = this.featureTextTemplate.Margin,
                    Padding = this.featureTextTemplate.Padding,
                    TextColor = this.featureTextTemplate.TextColor,
                    FontSize = this.featureTextTemplate.FontSize,
                    FontAttributes = this.featureTextTemplate.FontAttributes,
                };

                // Takes size and source from the tick template when bIncluded is true, and from
                // the cross template otherwise; the margin comes from the tick template in both
                // cases.
                var imgFeature = new FFImageLoading.Svg.Forms.SvgCachedImage()
                {
                    WidthRequest = lines[iLine].bIncluded ? this.featureTickIconTemplate.WidthRequest : this.featureCrossIconTemplate.WidthRequest,
                    HeightRequest = lines[iLine].bIncluded ? this.featureTickIconTemplate.HeightRequest : this.featureCrossIconTemplate.HeightRequest,
                    Source = lines[iLine].bIncluded ? this.featureTickIconTemplate.Source : this.featureCrossIconTemplate.Source,
                    Margin = this.featureTickIconTemplate.Margin,
                };

                this.gridFeatures.Children.Add(lblFeature, 0, iLine);
                this.gridFeatures.Children.Add(imgFeature, 1, iLine);
            }
        }

        /// <summary>
        /// A null or non-matching product list shows "--" and a visible but disabled buy button for
        /// that period. The price spinners are hidden in every case.
        /// </summary>
        public void Update(IEnumerable<InAppBillingProduct> products)
        {
            // Both sides are lower-cased to match the stored ids; the first match wins.
            var monthlyProduct = products == null ? null : products.Where(e => e.ProductId.ToLower() == MonthlyProductId).FirstOrDefault();
            var yearlyProduct = products == null ? null : products.Where(e => e.ProductId.ToLower() == YearlyProductId).FirstOrDefault();

            this.activityIndicatorPriceMonthly.IsVisible = false;
            this.activityIndicatorPriceYearly.IsVisible = false;

            this.btnBuyMonthly.FontAttributes = FontAttributes.Bold;
            this.btnBuyYearly.FontAttributes = FontAttributes.Bold;
            this.btnBuyMonthly.Text = Strings.Licensing_Buy;
            this.btnBuyYearly.Text = Strings.Licensing_Buy;

            this.lblPriceMonthly.IsVisible = true;
            this.lblPriceYearly.IsVisible = true;

            if (monthlyProduct != null)
            {
                // Price text
                this.lblPriceMonthly.Text = monthlyProduct.LocalizedPrice ?? "";
                this.lblPerMonth.IsVisible = true;
                this.lblDiscountMonthly.IsVisible = false;

                // Buy button
                this.btnBuyMonthly.IsVisible = true;
                this.btnBuyMonthly.IsEnabled = true;
            }
            else
            {
                this.lblPriceMonthly.Text = "--";
                this.lblPerMonth.IsVisible = true;
                this.btnBuyMonthly.IsVisible = true;
                this.btnBuyMonthly.IsEnabled = false;
            }

            if (yearlyProduct != null)
            {
                // MicrosPrice is the price times one million. For example, 59,990,000 micros gives
                // 59.99 / 12 = 4.999…, which rounds to 5.00, and the "#.##" format prints it as
                // "5".
                decimal yearlyPricePerMonth = Math.Round(((decimal)yearlyProduct.MicrosPrice) / 1000000 / 12, 2);

                // Price text
                this.lblPriceYearly.Text = yearlyProduct.LocalizedPrice ?? "";
                this.lblPerYear.Text = string.Format(Strings.Licensing_Description_12MonthsAtXPerMonth, yearlyPricePerMonth.ToString("#.##"));
                this.lblPerYear.IsVisible = true;

                // monthlyProduct may be null here; GetDiscountPct then returns 0, which hides the
                // discount label.
                int discountPct = GetDiscountPct(monthlyProduct, yearlyProduct);

                this.lblDiscountYearly.IsVisible = discountPct > 0;
                // The text is set even when the label is hidden.
                this.lblDiscountYearly.Text = string.Format(Strings.Licensing_SavePct, discountPct);

                // Buy button
                this.btnBuyYearly.IsVisible = true;
                this.btnBuyYearly.IsEnabled = true;
            }
            else
            {
                this.lblPriceYearly.Text = "--";
                this.lblPerYear.IsVisible = true;
                this.btnBuyYearly.IsVisible = true;
                this.btnBuyYearly.IsEnabled = false;
            }

            // The trial button first becomes visible here, once products have been supplied.
            this.btnActivateTrial.IsVisible = CanActivateTrial;
            this.btnActivateTrial.IsEnabled = CanActivateTrial;
        }

        /// <summary>
        /// Uses the most recent transaction for each product, ordered by TransactionDateUtc. If a
        /// product has no purchase, its buttons are left as they were.
        /// </summary>
        public void Update(LicensingHelper helper, IEnumerable<InAppBillingPurchase> purchases)
        {
            var monthly = purchases.Where(e => e.ProductId.ToLower() == this.MonthlyProductId).OrderByDescending(e => e.TransactionDateUtc).FirstOrDefault();
            var yearly = purchases.Where(e => e.ProductId.ToLower() == this.YearlyProductId).OrderByDescending(e => e.TransactionDateUtc).FirstOrDefault();

            // Buy buttons
            if (monthly != null)
            {
                bool subscriptionActive = helper.IsActiveSubscription(monthly);
                this.btnBuyMonthly.IsVisible = !subscriptionActive;
                this.btnPurchasedMonthly.IsVisible = subscriptionActive;
            }

            if (yearly != null)
            {
                bool subscriptionActive = helper.IsActiveSubscription(yearly);
                this.btnBuyYearly.IsVisible = !subscriptionActive;
                this.btnPurchasedYearly.IsVisible = subscriptionActive;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Compares the yearly price with twelve monthly payments and truncates the result to a
        /// whole number. Monthly 4.99 makes 59.88 a year; yearly 39.99 / 59.88 × 100 = 66.78, and
        /// 100 − 66.78 = 33.22, which becomes 33. A yearly price above twelve months gives a
        /// negative value, which Update treats as no discount.
        /// </summary>
        private int GetDiscountPct(InAppBillingProduct monthly, InAppBillingProduct yearly)
        {
            decimal monthlyPrice = ToPrice(monthly?.MicrosPrice ?? 0);
            decimal yearlyPrice = ToPrice(yearly?.MicrosPrice ?? 0);

            // A missing or zero price returns 0 rather than dividing by zero.
            if (monthlyPrice == 0 || yearlyPrice == 0)
                return 0;

            return (int)(100 - ((yearlyPrice / (monthlyPrice * 12)) * 100));
        }

        /// <summary>
        /// Converts micros to currency units: 4,990,000 becomes 4.99.
        /// </summary>
        private decimal ToPrice(long microPrice)
        {
            return ((decimal)microPrice) / 1000000;
        }
        #endregion

        #region UI Events

        /// <summary>
        /// The constructor already hides the button when the URL is empty; this check also stops
        /// the event in that case.
        /// </summary>
        private void BtnMoreInfo_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(this.MoreInfoUrl))
                return;

            OnMoreInfo?.Invoke(sender, new MoreInfoEventArgs(this.lblHeader.Text, this.MoreInfoUrl));
        }

        /// <summary>
        /// The early returns come before the try, so the buttons stay untouched when there is no id
        /// or no callback. The finally block restores the buttons even if the callback throws.
        /// </summary>
        private async void BtnBuyYearly_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(this.YearlyProductId))
                return;

            if (_funcBuyCallback == null)
                return;

            try
            {
                // Only the yearly spinner shows, and all three buttons are hidden so no second
                // purchase or trial can start while the callback is awaited.
                this.activityIndicatorBuyMonthly.IsVisible = false;
                this.activityIndicatorBuyYearly.IsVisible = true;
                this.activityIndicatorActivateTrial.IsVisible = false;

                this.btnBuyMonthly.IsVisible = false;
                this.btnBuyYearly.IsVisible = false;
                this.btnActivateTrial.IsVisible = false;

                await _funcBuyCallback(this.YearlyProductId);
            }
            finally
            {
                // Shows both buy buttons again whatever their state before the click, and shows
                // the trial button only when CanActivateTrial is true.
                this.activityIndicatorBuyMonthly.IsVisible = false;
                this.activityIndicatorBuyYearly.IsVisible = false;
                this.activityIndicatorActivateTrial.IsVisible = false;

                this.btnBuyMonthly.IsVisible = true;
                this.btnBuyYearly.IsVisible = true;
                this.btnActivateTrial.IsVisible = CanActivateTrial;
            }
        }

        /// <summary>
        /// Same flow as the yearly handler, with the monthly spinner and the monthly product id.
        /// </summary>
        private async void BtnBuyMonthly_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(this.MonthlyProductId))
                return;

            if (_funcBuyCallback == null)
                return;

            try
            {
                this.activityIndicatorBuyMonthly.IsVisible = true;
                this.activityIndicatorBuyYearly.IsVisible = false;
                this.activityIndicatorActivateTrial.IsVisible = false;

                this.btnBuyMonthly.IsVisible = false;
                this.btnBuyYearly.IsVisible = false;
                this.btnActivateTrial.IsVisible = false;

                await _funcBuyCallback(this.MonthlyProductId);
            }
            finally
            {
                this.activityIndicatorBuyMonthly.IsVisible = false;
                this.activityIndicatorBuyYearly.IsVisible = false;
                this.activityIndicatorActivateTrial.IsVisible = false;

                this.btnBuyMonthly.IsVisible = true;
                this.btnBuyYearly.IsVisible = true;
                this.btnActivateTrial.IsVisible = CanActivateTrial;
            }
        }

        /// <summary>
        /// Same hide, await and restore pattern as the buy handlers, but calls the trial callback
        /// with TrialProductId and TrialLengthDays.
        /// </summary>
        private async void BtnActivateTrial_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(this.TrialProductId))
                return;

            if (_funcActivateTrialCallback == null)
                return;

            try
            {
                this.activityIndicatorBuyMonthly.IsVisible = false;
                this.activityIndicatorBuyYearly.IsVisible = false;
                this.activityIndicatorActivateTrial.IsVisible = true;

                this.btnBuyMonthly.IsVisible = false;
                this.btnBuyYearly.IsVisible = false;
                this.btnActivateTrial.IsVisible = false;

                await _funcActivateTrialCallback(this.TrialProductId, TrialLengthDays);
            }
            finally
            {
                this.activityIndicatorBuyMonthly.IsVisible = false;
                this.activityIndicatorBuyYearly.IsVisible = false;
                this.activityIndicatorActivateTrial.IsVisible = false;

                this.btnBuyMonthly.IsVisible = true;
                this.btnBuyYearly.IsVisible = true;
                // The trial button comes back only when the trial is allowed, matching Update.
                this.btnActivateTrial.IsVisible = CanActivateTrial;
            }
        }

        #endregion

        #region Inner classes

        /// <summary>
        /// Carries the header text and URL given to OnMoreInfo subscribers.
        /// </summary>
        public class MoreInfoEventArgs : EventArgs
        {
            public string PageTitle { get;  set; }
            public string Url { get; set; }

            public MoreInfoEventArgs(string pageTitle, string url)
            {
                PageTitle = pageTitle;
                Url = url;
            }
        }

        /// <summary>
        /// One row for AddFeatures: Name fills the label, and bIncluded chooses the tick icon over
        /// the cross icon.
        /// </summary>
        public class FeatureLine
        {
            public string Name { get; set; }

            public bool bIncluded { get; set; }
        }

        #endregion
    }



}
