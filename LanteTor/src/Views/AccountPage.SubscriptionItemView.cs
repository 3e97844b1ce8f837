/*
 * Builds one subscription row for the account page as a 320-wide stack holding a white grid with
 * two rows and two columns. Every label and the button take their text or visibility from bindings
 * by property name. The row therefore shows data only once a binding context with Name, CanCancel,
 * IsTrial, Purchased, Status and StatusColor is applied. Font sizes are chosen per platform,
 * smaller on iOS.
 */
using Xamarin.Forms;

namespace LanteTor.Views
{
    public partial class AccountPage : ContentPage
    {
        /// <summary>
        /// Returns a new, unbound layout on every call, and clicks on any instance reach the same
        /// CancelSubscription_Clicked handler.
        /// </summary>
        private View CreateSubscriptionItemView()
        {
            // Spacing 0 and a 4-unit top margin leave a small gap above each row, and the width
            // request asks for 320 units instead of the parent's width.
            StackLayout stackLayout = new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(0, 4, 0, 0),
                WidthRequest = 320
            };

            Grid grid = new Grid
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(8, 0, 8, 0),
                RowSpacing = 0
            };

            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Column 1 is sized to its widest child and column 0 takes what is left, so with 8
            // padding on each side column 0 gets 320 − 16 − the width of column 1.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            // Header
            var lblHeader = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.FromHex("#333"),
                FontSize = Device.RuntimePlatform == Device.iOS ? 11 : 14,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(lblHeader, 0);
            Grid.SetColumn(lblHeader, 0);
            // The header spans both columns, so it shares row 0's right-hand cell with the cancel
            // button and the TRIAL label.
            Grid.SetColumnSpan(lblHeader, 2);
            lblHeader.SetBinding(Label.TextProperty, "Name");
            grid.Children.Add(lblHeader);

            // Cancel Subscription
            var btnCancel = new Button
            {
                Text = "Cancel",
                HeightRequest = 16,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                BackgroundColor = Color.IndianRed,
                TextColor = Color.White
            };
            Grid.SetRow(btnCancel, 0);
            Grid.SetColumn(btnCancel, 1);
            btnCancel.FontSize = Device.RuntimePlatform == Device.iOS ? 8 : 10;
            // The button shows only while CanCancel is true, so the bound value must be a bool.
            btnCancel.SetBinding(Button.IsVisibleProperty, "CanCancel");
            btnCancel.Clicked += CancelSubscription_Clicked;
            grid.Children.Add(btnCancel);

            var lblTrial = new Label
            {
                Text = "TRIAL",
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.Green,
                FontSize = Device.RuntimePlatform == Device.iOS ? 11 : 14,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(lblTrial, 0);
            // This label sits in the same cell as the cancel button, and its visibility is bound
            // separately through IsTrial.
            Grid.SetColumn(lblTrial, 1);
            lblTrial.SetBinding(Label.IsVisibleProperty, "IsTrial");

            grid.Children.Add(lblTrial);


            var lblTxnDate = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.FromHex("#333"),
            };
            Grid.SetRow(lblTxnDate, 1);
            Grid.SetColumn(lblTxnDate, 0);
            Grid.SetColumnSpan(lblTxnDate, 1);
            // Purchased is shown through the binding's default string conversion, with no format
            // string.
            lblTxnDate.SetBinding(Label.TextProperty, "Purchased");
            lblTxnDate.FontSize = 10;
            lblTxnDate.FontAttributes = FontAttributes.None;
            lblTxnDate.VerticalOptions = LayoutOptions.Center;

            grid.Children.Add(lblTxnDate);


            var lblState = new Label
            {
                HorizontalTextAlignment = TextAlignment.End
            };
            Grid.SetRow(lblState, 1);
            Grid.SetColumn(lblState, 1);
            Grid.SetColumnSpan(lblState, 1);
            lblState.SetBinding(Label.TextProperty, "Status");
            // The source must supply a Color for StatusColor, because no fallback TextColor is set
            // here.
            lblState.SetBinding(Label.TextColorProperty, "StatusColor");
            lblState.FontSize = 10;
            lblState.FontAttributes = FontAttributes.None;
            lblState.VerticalOptions = LayoutOptions.Center;

            grid.Children.Add(lblState);

            stackLayout.Children.Add(grid);

            return stackLayout;
        }
    }
}
