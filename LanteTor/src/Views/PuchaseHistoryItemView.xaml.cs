/*
 * Builds one purchase-history row from a license view model: the constructor keeps the license,
 * loads the XAML layout, then fills the header, the local purchase date and a status label whose
 * text and colour follow the same order of license states.
 */
using SyreBex.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PuchaseHistoryItemView : ContentView
    {
        public Licensing_UserLicenseViewModel License { get; private set; }

        public PuchaseHistoryItemView(Licensing_UserLicenseViewModel license)
        {
            License = license;
            // Must run before the label assignments below, because it creates the named labels
            // they use.
            InitializeComponent();

            lblHeader.Text = license.LicenseName;
            // The UTC purchase time is converted to device local time before being formatted as a
            // short date.
            lblTxnDate.Text = string.Format(Shared.Strings.Licensing_PurchaseDate, license.PurchaseDateTimeUTC.ToLocalTime().ToShortDateString());
            // The first true check wins, so a license that is both expired and cancelled shows as
            // expired; if no check holds, the raw LicenseStatus text is shown.
            lblState.Text = license.IsExpired 
                                ? string.Format(Shared.Strings.Licensing_Expired, license.LicenseExpiryString)                                 
                                : license.WillExpire
                                ? string.Format(Shared.Strings.Licensing_Expires, license.LicenseExpiryString)                                
                                : license.IsCancelled
                                ? string.Format(Shared.Strings.Licensing_Cancelled, license.LicenseExpiryString)
                                : license.IsActiveSubscription
                                ? Shared.Strings.Licensing_Active
                                : license.LicenseStatus;
            // The colours follow the same order as the text above, so keep both chains aligned
            // when adding a state.
            lblState.TextColor = license.IsExpired ? Color.Red : license.WillExpire ? Color.Orange : license.IsCancelled ? Color.Orange : license.IsActiveSubscription ? Color.Green : Color.Black;
        }
    }
}
