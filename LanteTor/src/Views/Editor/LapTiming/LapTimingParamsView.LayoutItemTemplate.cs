/*
 * Builds the row template for a list of lap timing layouts. Each row shows the layout's name,
 * bound to LapTimingLayoutViewModel.LayoutName, next to two icon buttons whose clicks go to
 * EditLayout_Clicked and DeleteLayout_Clicked on this view. The factory lambda runs once for each
 * row the list creates, so every row gets its own grid, label, buttons and visual state groups.
 * The click handlers are shared by all rows and receive the tapped row's button as sender.
 */
using LanteTor.ViewModels.Editor.LapTiming;
using LanteTor.Views.Editor.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views.Editor.LapTiming
{
    /// <summary>
    /// Provides the content panel for editing the params and layout for the lap timing display.
    /// </summary>
    public partial class LapTimingParamsView : ContentView, IComponentParamsEditor
    {
        /// <summary>
        /// Each call returns a new DataTemplate. Nothing built inside the lambda is shared between
        /// rows except the two handler methods of this view.
        /// </summary>
        private DataTemplate CreateLayoutItemTemplate()
        {
            return new DataTemplate(() =>
            {
                // The three fixed columns add up to 220 + 40 + 40 = 300, plus the 4 left padding,
                // giving 304. That fits inside the root's 320 width request and leaves 16 to
                // spare.
                var grid = new Grid
                {
                    BackgroundColor = Color.Transparent,
                    Padding = new Thickness(4d, 0d, 0d, 0d),
                    RowSpacing = 0d,
                    RowDefinitions =
                    {
                        new RowDefinition
                        {
                            // The row height is fixed at 32, so a long layout name does not make
                            // the row taller.
                            Height = new GridLength(32)
                        }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition
                        {
                            Width = new GridLength(220)
                        },
                        new ColumnDefinition
                        {
                            Width = new GridLength(40)
                        },
                        new ColumnDefinition
                        {
                            Width = new GridLength(40)
                        },
                    }
                };

                // The visual states go on the outer StackLayout, the template root, because that is
                // the element the list moves between states on selection or focus.
                var stateGroups = new VisualStateGroupList
                {
                    new VisualStateGroup
                    {
                        // The group and state names must match the names the VisualStateManager
                        // looks for. With any other spelling, these states are never applied.
                        Name = "CommonStates",
                        States =
                        {
                            new VisualState
                            {
                                // Normal sets the background explicitly so that leaving Selected
                                // or Focused restores the row's resting color. Without it, the
                                // highlight would stay after the selection is cleared.
                                Name = "Normal",
                                Setters =
                                {
                                    new Setter
                                    {
                                        Property = VisualElement.BackgroundColorProperty,
                                        Value = Color.FromHex("#10000000")
                                    }
                                }
                            },
                            new VisualState
                            {
                                Name = "Selected",
                                Setters =
                                {
                                    new Setter
                                    {
                                        // Selected and Focused use the same color, so a selected
                                        // row and a focused row look alike.
                                        Property = VisualElement.BackgroundColorProperty,
                                        Value = Color.FromHex("#f47100")
                                    }
                                }
                            },
                            new VisualState
                            {
                                Name = "Focused",
                                Setters =
                                {
                                    new Setter
                                    {
                                        Property = VisualElement.BackgroundColorProperty,
                                        Value = Color.FromHex("#f47100")
                                    }
                                }
                            }
                        }
                    }
                };

                var label = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Start,
                    BackgroundColor = Color.Transparent,
                    TextColor = Color.Black,
                    FontSize = 14d,
                    FontAttributes = FontAttributes.None,
                    VerticalOptions = LayoutOptions.Center
                };
                // The path is looked up at runtime on the row's BindingContext, the list item.
                // Using nameof keeps the path in step if the property is renamed.
                label.SetBinding(Label.TextProperty, nameof(LapTimingLayoutViewModel.LayoutName));
                Grid.SetRow(label, 0);
                Grid.SetColumn(label, 0);
                grid.Children.Add(label);

                // The text is a code point in the FontAwesomeSolid font family, so the glyph only
                // draws if that font is available to the app. The font size is one point smaller
                // on iOS than on other platforms.
                var editButton = new Button
                {
                    Text = "\uf044",
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.End,
                    WidthRequest = 32,
                    HeightRequest = 40,
                    TextColor = Color.SteelBlue,
                    BackgroundColor = Color.Transparent,
                    FontFamily = "FontAwesomeSolid",
                    FontSize = Device.RuntimePlatform == Device.iOS ? 10d : 11d,
                    Margin = new Thickness(0d),
                    Padding = new Thickness(0d),
                    FontAttributes = FontAttributes.None,
                };
                // Each row's button adds its own subscription to this view's handler. The handler
                // can tell rows apart only through the sender button and its context.
                editButton.Clicked += this.EditLayout_Clicked;
                Grid.SetRow(editButton, 0);
                Grid.SetColumn(editButton, 1);
                grid.Children.Add(editButton);

                var deleteButton = new Button
                {
                    Text = "\uf2ed",
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.End,
                    WidthRequest = 32,
                    HeightRequest = 40,
                    TextColor = Color.Red,
                    BackgroundColor = Color.Transparent,
                    FontFamily = "FontAwesomeSolid",
                    FontSize = Device.RuntimePlatform == Device.iOS ? 10d : 11d,
                    Margin = new Thickness(0d),
                    Padding = new Thickness(0d),
                    FontAttributes = FontAttributes.None,
                };
                // This works like the edit button's subscription: all delete buttons share one
                // handler and differ only in the sender.
                deleteButton.Clicked += this.DeleteLayout_Clicked;
                Grid.SetRow(deleteButton, 0);
                Grid.SetColumn(deleteButton, 2);
                grid.Children.Add(deleteButton);

                // The wrapper's 4 top margin separates consecutive rows. Its background is set by
                // the visual states, and the transparent grid lets that color show.
                var root = new StackLayout
                {
                    Spacing = 0d,
                    Margin = new Thickness(0d, 4d, 0d, 0d),
                    WidthRequest = 320d,
                    BackgroundColor = Color.Transparent,
                    Children =
                    {
                        grid
                    }
                };
                // Visual states are attached last, after the grid has been placed inside the
                // wrapper they color.
                VisualStateManager.SetVisualStateGroups(root, stateGroups);
                // The list sets the returned root's BindingContext to the item, and it flows down
                // to the grid, the label binding and both buttons.
                return root;
            });
        }
    }
}
