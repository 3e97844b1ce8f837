/*
 * Builds one row of a list of surface-temperature colour ranges in code: a single-row grid holding
 * a caption, a numeric temperature entry, a unit label, a colour picker and a delete button,
 * wrapped in a fixed-width stack layout. The temperature, unit and colour controls bind by path to
 * TyreSurfaceTemp, TempUOM and TyreColor. The method sets no BindingContext, so those paths
 * resolve against whatever context the returned view inherits from its host. Visual states
 * recolour the grid when it is selected or focused, and the delete button's clicks go to
 * DeleteSurfaceTempColorRange_Clicked.
 */
using LanteTor.Views.Editor.Common;
using LanteTor.ViewModels.Editor.TyreTempsAndWear;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views.Editor.TyreTempsAndWear
{
    public partial class TyreTempsAndWearParamsView : ContentView, IComponentParamsEditor
    {
        /// <summary>
        /// Each call creates a fresh, independent view tree, so every range row gets its own
        /// controls; only the click handler is shared between rows.
        /// </summary>
        private View CreateSurfaceTempColorRangeItem()
        {
            // Both Selected and Focused use this one colour, so the two states look the same.
            var selectedColor = Color.FromHex("#f47100");

            var grid = new Grid
            {
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(4, 0, 0, 0),
                RowSpacing = 0
            };
            // Column 0 is fixed at 120 for the caption. Columns 1 to 4 are Auto, so they size to
            // their children: the entry requests 48, the picker 50 and the delete button 32, while
            // the unit label takes its text width.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(32) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(120) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            // These setters are applied only when VisualStateManager.GoToState is called on this
            // grid with one of these exact state names.
            VisualStateManager.GetVisualStateGroups(grid).Add(new VisualStateGroup
            {
                Name = "CommonStates",
                States =
                {
                    new VisualState
                    {
                        Name = "Normal",
                        Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#10000000") } }
                    },
                    new VisualState
                    {
                        Name = "Selected",
                        Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = selectedColor } }
                    },
                    new VisualState
                    {
                        Name = "Focused",
                        Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = selectedColor } }
                    }
                }
            });

            var titleLabel = new Label
            {
                Text = "When Temperature >=",
                HorizontalTextAlignment = TextAlignment.Start,
                BackgroundColor = Color.Transparent,
                TextColor = Color.FromHex("#333333"),
                FontSize = 10,
                FontAttributes = FontAttributes.None,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(titleLabel, 0);
            Grid.SetColumn(titleLabel, 0);
            grid.Children.Add(titleLabel);

            // The grid position is set before the control is added to the grid's children, the
            // same pattern every child below follows.
            var tempButton = new NumberButtonView();
            Grid.SetRow(tempButton, 0);
            Grid.SetColumn(tempButton, 1);
            tempButton.SetValue(NumberButtonView.PromptTitleProperty, "Enter Value");
            tempButton.SetBinding(NumberButtonView.ValueProperty, "TyreSurfaceTemp");
            tempButton.SetValue(NumberButtonView.TextAlignmentProperty, TextAlignment.End);
            // The 0 and 999 bounds are handed to NumberButtonView, and that control decides how
            // they constrain the bound TyreSurfaceTemp value.
            tempButton.SetValue(NumberButtonView.MinValueProperty, 0);
            tempButton.SetValue(NumberButtonView.MaxValueProperty, 999);
            tempButton.WidthRequest = 48;
            tempButton.BackgroundColor = Color.Transparent;
            // iOS gets a font one point smaller than other platforms; the unit label and delete
            // button follow the same rule.
            tempButton.FontSize = Device.RuntimePlatform == Device.iOS ? 15 : 16;
            grid.Children.Add(tempButton);

            var unitLabel = new Label
            {
                TextColor = Color.Black,
                BackgroundColor = Color.Transparent,
                FontSize = Device.RuntimePlatform == Device.iOS ? 11 : 12,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0),
                Padding = new Thickness(0, 0, 2, 0),
                LineBreakMode = LineBreakMode.NoWrap,
                InputTransparent = true
            };
            // Because InputTransparent is set, taps on the unit label go through to the elements
            // beneath it instead of stopping at the label.
            Grid.SetRow(unitLabel, 0);
            Grid.SetColumn(unitLabel, 2);
            unitLabel.SetBinding(Label.TextProperty, "TempUOM");
            grid.Children.Add(unitLabel);

            var colorButton = new ColorButtonView();
            Grid.SetRow(colorButton, 0);
            Grid.SetColumn(colorButton, 3);
            colorButton.SetBinding(ColorButtonView.SelectedColorProperty, "TyreColor");
            // Both the AllowNone and AllowOpacity flags are turned off for this colour picker.
            colorButton.SetValue(ColorButtonView.AllowNoneProperty, false);
            colorButton.SetValue(ColorButtonView.AllowOpacityProperty, false);
            colorButton.WidthRequest = 50;
            grid.Children.Add(colorButton);

            var deleteButton = new Button
            {
                Text = "\uF2ED",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 32,
                HeightRequest = 40,
                TextColor = Color.Red,
                BackgroundColor = Color.Transparent,
                FontFamily = "FontAwesomeSolid",
                FontSize = Device.RuntimePlatform == Device.iOS ? 10 : 11,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                FontAttributes = FontAttributes.None
            };
            Grid.SetRow(deleteButton, 0);
            Grid.SetColumn(deleteButton, 4);
            // The handler is subscribed once per created row, and its sender is this button. The
            // row's item can be reached through the button's inherited BindingContext.
            deleteButton.Clicked += DeleteSurfaceTempColorRange_Clicked;
            grid.Children.Add(deleteButton);

            // The fixed width of 320 keeps every row the same size, and the 4-unit top margin
            // separates each row from the one above it.
            var container = new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(0, 4, 0, 0),
                WidthRequest = 320,
                BackgroundColor = Color.Transparent
            };
            container.Children.Add(grid);
            return container;
        }
    }
}
