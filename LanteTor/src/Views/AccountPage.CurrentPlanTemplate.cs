/*
 * Builds a DataTemplate in code that shows one bound item as a white grid inside a fixed-width
 * stack. The item's Name is in bold across both columns of the first row, and its Purchased value
 * sits in the auto-sized second column of that same row. Each created view gets its own name
 * scope, so its two labels can be found by name the way XAML-declared elements can.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using LanteTor.Shared.Models;

namespace LanteTor.Views
{
    public partial class AccountPage : ContentPage
    {
        private static DataTemplate CreateCurrentPlanTemplate()
        {
            // The factory lambda runs each time the template creates content. Every call builds
            // new controls, so no label or layout is shared between the rendered items.
            DataTemplate templateCurrentPlan = new DataTemplate(() =>
            {
                Grid tableRow = new Grid
                {
                    BackgroundColor = Color.FromRgba(1.0, 1.0, 1.0, 1.0),
                    Padding = new Thickness(8, 0, 8, 0),
                    RowSpacing = 0,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = GridLength.Auto },
                    },
                };

                // The header size works out to 11 on iOS and 12 on every other platform.
                Label lblHeader = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = Color.FromRgba(0.2, 0.2, 0.2, 1.0),
                    FontSize = Device.RuntimePlatform == Device.iOS ? 11 : 12,
                    FontAttributes = FontAttributes.Bold,
                    VerticalOptions = LayoutOptions.Center,
                };
                Grid.SetRow(lblHeader, 0);
                Grid.SetColumn(lblHeader, 0);
                Grid.SetColumnSpan(lblHeader, 2);
                // The binding sets no Source, so it resolves against whatever BindingContext the
                // hosting list gives the created view.
                lblHeader.SetBinding(Label.TextProperty, new Binding { Path = "Name" });

                Label lblTxnDate = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = Color.FromRgba(0.2, 0.2, 0.2, 1.0),
                    FontSize = 10,
                    FontAttributes = FontAttributes.None,
                    VerticalOptions = LayoutOptions.Center,
                };
                Grid.SetRow(lblTxnDate, 0);
                Grid.SetColumn(lblTxnDate, 1);
                Grid.SetColumnSpan(lblTxnDate, 1);
                // No StringFormat or converter is set, so Purchased appears as its default string
                // form.
                lblTxnDate.SetBinding(Label.TextProperty, new Binding { Path = "Purchased" });

                tableRow.Children.Add(lblHeader);
                tableRow.Children.Add(lblTxnDate);

                StackLayout frameData = new StackLayout
                {
                    Spacing = 0,
                    Margin = new Thickness(0, 4, 0, 0),
                    WidthRequest = 320,
                    Children =
                    {
                        tableRow
                    }
                };
                // The scope is attached to the root before the names are registered, so FindByName
                // on the returned view finds both labels. StyleId is only filled in when it is
                // still unset.
                NameScope.SetNameScope(frameData, new NameScope());
                ((INameScope)frameData.GetValue(NameScope.NameScopeProperty)).RegisterName("lblHeader", lblHeader);
                if (lblHeader.StyleId == null)
                    lblHeader.StyleId = "lblHeader";
                ((INameScope)frameData.GetValue(NameScope.NameScopeProperty)).RegisterName("lblTxnDate", lblTxnDate);
                if (lblTxnDate.StyleId == null)
                    lblTxnDate.StyleId = "lblTxnDate";
                return frameData;
            });
            // Callers get the template itself. Views are only built when the template is asked for
            // content.
            return templateCurrentPlan;
        }
    }
}
