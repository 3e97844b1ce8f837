/*
 * Builds the visual tree for one row of a layout list in code rather than XAML: a 320-wide stack
 * holding a single-row grid with a name label and two icon buttons. The label's text is bound by
 * path, so it shows whatever object the row is given as its binding context. Both buttons forward
 * clicks to handlers on the owning SessionTimingParamsView, reached through the root field, which
 * must be assigned before LoadDataTemplate runs. A visual state group on the grid changes the row
 * background when it is selected or focused.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using LanteTor.ViewModels.Editor.SessionTiming;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views.Editor.SessionTiming
{
    public partial class SessionTimingParamsView : ContentView, Common.IComponentParamsEditor
    {
        private sealed partial class LayoutItemTemplate
        {
            /// <summary>
            /// Owning view whose click handlers every generated row subscribes to; it is
            /// dereferenced inside LoadDataTemplate, so a null value there throws when the first
            /// button is wired.
            /// </summary>
            internal SessionTimingParamsView root;

            /// <summary>
            /// Each call creates a fresh set of controls, so rows never share instances, and the
            /// grid and label take their binding context from the returned container.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var container = new StackLayout
                {
                    Spacing = 0,
                    Margin = new Thickness(0, 4, 0, 0),
                    WidthRequest = 320,
                    BackgroundColor = Color.Transparent,
                };

                var grid = new Grid
                {
                    BackgroundColor = Color.Transparent,
                    Padding = new Thickness(4, 0, 0, 0),
                    RowSpacing = 0,
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = 32 });
                // The three columns sum to 220 + 40 + 40 = 300, which with the grid's 4-unit left
                // padding fits inside the container's 320 width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 220 });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 40 });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 40 });

                // The group and state names must match the ones Xamarin.Forms applies; Selected
                // and Focused share one color and Normal uses a different one.
                var commonStates = new VisualStateGroup { Name = "CommonStates" };
                commonStates.States.Add(new VisualState
                {
                    Name = "Normal",
                    Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#10000000") } },
                });
                commonStates.States.Add(new VisualState
                {
                    Name = "Selected",
                    Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#f47100") } },
                });
                commonStates.States.Add(new VisualState
                {
                    Name = "Focused",
                    Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#f47100") } },
                });
                // The group is attached to the grid, not the outer container, so its background
                // setters act on the grid.
                VisualStateManager.GetVisualStateGroups(grid).Add(commonStates);

                var nameLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Start,
                    BackgroundColor = Color.Transparent,
                    TextColor = Color.Black,
                    FontSize = 14,
                    FontAttributes = FontAttributes.None,
                    VerticalOptions = LayoutOptions.Center,
                };
                // Using nameof keeps the binding path checked at compile time if the view model
                // property is renamed.
                nameLabel.SetBinding(Label.TextProperty, nameof(SessionTimingLayoutViewModel.LayoutName));
                Grid.SetRow(nameLabel, 0);
                Grid.SetColumn(nameLabel, 0);
                grid.Children.Add(nameLabel);

                // Icon text is sized 10 on iOS and 11 on every other platform.
                double buttonFontSize = Device.RuntimePlatform == Device.iOS ? 10 : 11;

                var editButton = new Button
                {
                    Text = "\uF044",
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.End,
                    WidthRequest = 32,
                    HeightRequest = 40,
                    TextColor = Color.SteelBlue,
                    BackgroundColor = Color.Transparent,
                    FontFamily = "FontAwesomeSolid",
                    FontSize = buttonFontSize,
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    FontAttributes = FontAttributes.None,
                };
                // Every row built adds its own subscription to the same root handler.
                editButton.Clicked += root.EditLayout_Clicked;
                Grid.SetRow(editButton, 0);
                Grid.SetColumn(editButton, 1);
                grid.Children.Add(editButton);

                var deleteButton = new Button
                {
                    Text = "\uF2ED",
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.End,
                    WidthRequest = 32,
                    HeightRequest = 40,
                    TextColor = Color.Red,
                    BackgroundColor = Color.Transparent,
                    FontFamily = "FontAwesomeSolid",
                    FontSize = buttonFontSize,
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    FontAttributes = FontAttributes.None,
                };
                // Like the edit button, every row's delete button subscribes to one shared root
                // handler.
                deleteButton.Clicked += root.DeleteLayout_Clicked;
                Grid.SetRow(deleteButton, 0);
                Grid.SetColumn(deleteButton, 2);
                grid.Children.Add(deleteButton);

                // The grid is the container's only child, and the container is what the caller
                // receives as the row's root element.
                container.Children.Add(grid);
                return container;
            }
        }
    }
}
