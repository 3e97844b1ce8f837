/*
 * Shows a CommonPropertiesViewModel's location-and-size and anchor texts with an edit button, all
 * bound to that view model, which is also the BindingContext. The whole view is visible only while
 * ShowInFooter is true. The edit button flips ShowInProperties and opens nothing itself, so what
 * the flip shows or hides depends on whatever binds to that property.
 */
using System;
using LanteTor.ViewModels.Editor.Common;
using Xamarin.Forms;

namespace LanteTor.Views.Editor.Common
{
    /// <summary>
    /// The common properties (location, size, anchor) in short, for the footer of the component
    /// properties page while a type-specific editor fills the page; its edit button shows or hides
    /// the full common properties editor.
    /// </summary>
    public class CommonParamsWidgetView : ContentView
    {
        private readonly CommonPropertiesViewModel _viewModel;

        public CommonParamsWidgetView(CommonPropertiesViewModel viewModel)
        {
            _viewModel = viewModel;
            BindingContext = _viewModel;
            // The binding has no explicit source, so it reads ShowInFooter from the BindingContext
            // set just above.
            this.SetBinding(IsVisibleProperty, nameof(CommonPropertiesViewModel.ShowInFooter));

            // Tail truncation keeps each text on one line, cut at the end, so a long text does not
            // widen the footer.
            var locationLabel = new Label
            {
                TextColor = Color.Black,
                FontSize = Device.RuntimePlatform == Device.iOS ? 9 : 10,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            locationLabel.SetBinding(Label.TextProperty, nameof(CommonPropertiesViewModel.LocationAndSizeText));

            var anchorLabel = new Label
            {
                TextColor = Color.Black,
                FontSize = Device.RuntimePlatform == Device.iOS ? 9 : 10,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            anchorLabel.SetBinding(Label.TextProperty, nameof(CommonPropertiesViewModel.AnchorText));

            // The text is a glyph in the icon font exported under the alias FontAwesomeSolid, and
            // it only draws as an icon in that font.
            var editButton = new Button
            {
                Text = "\uF044",
                TextColor = Color.SteelBlue,
                BackgroundColor = Color.Transparent,
                FontFamily = "FontAwesomeSolid",
                FontSize = 16,
                WidthRequest = 32,
                HeightRequest = 32,
                Padding = 0,
                VerticalOptions = LayoutOptions.Center
            };
            editButton.Clicked += EditButton_Clicked;

            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 4,
                Children =
                {
                    new StackLayout { Spacing = 0, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center, Children = { locationLabel, anchorLabel } },
                    editButton
                }
            };
        }

        private void EditButton_Clicked(object sender, EventArgs e)
        {
            // Each tap inverts the current value, so a second tap restores it.
            _viewModel.ShowInProperties = !_viewModel.ShowInProperties;
        }
    }
}
