/*
 * Builds the tyre temperature and wear editor panel entirely in code: pickers for background and
 * border colour, four switches choosing which values are shown, and two lists of temperature
 * colour ranges (carcass and surface). Every control binds by property path to the view's
 * BindingContext. Each list's DataTemplate gets its LoadTemplate delegate from a small loader
 * object that keeps a reference to this view, so rows can wire their buttons to handlers here. The
 * loader's root must be set before the list realizes any row.
 */
using LanteTor.Views.Editor.Common;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views.Editor.TyreTempsAndWear
{
    public partial class TyreTempsAndWearParamsView : ContentView, IComponentParamsEditor
    {
        /// <summary>
        /// Created in InitializeComponent; CreateRangesSection binds its items to
        /// TyreTempColorRanges and its single selection to SelectedTyreTempColorRange.
        /// </summary>
        private CollectionView listTyreTemps;
        /// <summary>
        /// Same setup as listTyreTemps, but bound to SurfaceTempColorRanges and
        /// SelectedTyreSurfaceTempColorRange, with an 80 high list instead of 120.
        /// </summary>
        private CollectionView listSurfaceTemps;

        /// <summary>
        /// Builds the panel in code; section list templates load via per-list loaders given parent
        /// views.
        /// </summary>
        private void InitializeComponent()
        {
            bool isIOS = Device.RuntimePlatform == Device.iOS;
            double captionFontSize = isIOS ? 10 : 11;
            double emptyTitleFontSize = isIOS ? 12 : 14;
            double hintFontSize = isIOS ? 8 : 10;
            double addButtonFontSize = isIOS ? 30 : 32;

            var rootLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent
            };
            var mainLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };

            // Background and border colours
            var colorsGrid = new Grid();
            colorsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            colorsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70) });
            colorsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(220) });

            var backgroundLabel = CreateCaption("Background:");
            Grid.SetRow(backgroundLabel, 0);
            Grid.SetColumn(backgroundLabel, 0);
            colorsGrid.Children.Add(backgroundLabel);

            var backgroundColorButton = new ColorButtonView();
            Grid.SetRow(backgroundColorButton, 0);
            Grid.SetColumn(backgroundColorButton, 1);
            backgroundColorButton.SetBinding(ColorButtonView.SelectedColorProperty, new Binding("BackgroundColor"));
            backgroundColorButton.SetValue(ColorButtonView.AllowNoneProperty, true);
            backgroundColorButton.SetValue(ColorButtonView.AllowOpacityProperty, true);
            colorsGrid.Children.Add(backgroundColorButton);

            var borderLabel = CreateCaption("Border:");
            Grid.SetRow(borderLabel, 1);
            Grid.SetColumn(borderLabel, 0);
            colorsGrid.Children.Add(borderLabel);

            var borderProperty = new BorderPropertyView();
            Grid.SetRow(borderProperty, 1);
            Grid.SetColumn(borderProperty, 1);
            borderProperty.SetBinding(BorderPropertyView.SelectedColorProperty, new Binding("BorderColor"));
            borderProperty.SetBinding(BorderPropertyView.BorderWidthProperty, new Binding("BorderWidth"));
            colorsGrid.Children.Add(borderProperty);

            mainLayout.Children.Add(colorsGrid);

            // Visible values
            var labelsGrid = new Grid { ColumnSpacing = 0 };
            labelsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            labelsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
            labelsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(120) });
            labelsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(140) });

            var labelsLabel = CreateCaption("Labels:");
            Grid.SetRow(labelsLabel, 0);
            Grid.SetColumn(labelsLabel, 0);
            labelsGrid.Children.Add(labelsLabel);

            labelsGrid.Children.Add(CreateToggle("ShowTyreTemp", "Show Temp", 0, 1));
            labelsGrid.Children.Add(CreateToggle("ShowTyreSurfaceTemp", "Show Surface", 0, 2));
            labelsGrid.Children.Add(CreateToggle("ShowTyreWear", "Show Wear", 1, 1));
            labelsGrid.Children.Add(CreateToggle("ShowTyrePressure", "Show Pressure", 1, 2));

            mainLayout.Children.Add(labelsGrid);

            // Carcass temperature ranges
            listTyreTemps = new CollectionView { StyleId = "listTyreTemps" };
            var tyreTempsTemplate = new DataTemplate();
            var tyreTempsGrid = CreateRangesSection(
                "Tyre Carcass Temperature Color Ranges:",
                listTyreTemps,
                "TyreTempColorRanges",
                "SelectedTyreTempColorRange",
                120,
                "No carcass temp ranges configured",
                tyreTempsTemplate,
                AddTempColorRange_Clicked,
                out StackLayout tyreTempsLayout);
            var tyreTempsLoader = new TyreTempColorRangeTemplate();
            tyreTempsLoader.parentValues = new object[] { tyreTempsTemplate, listTyreTemps, tyreTempsLayout, tyreTempsGrid, mainLayout, rootLayout, this };
            tyreTempsLoader.root = this;
            ((Xamarin.Forms.Internals.IDataTemplate)tyreTempsTemplate).LoadTemplate = tyreTempsLoader.LoadDataTemplate;
            mainLayout.Children.Add(tyreTempsGrid);

            // Surface temperature ranges
            listSurfaceTemps = new CollectionView { StyleId = "listSurfaceTemps" };
            var surfaceTempsTemplate = new DataTemplate();
            var surfaceTempsGrid = CreateRangesSection(
                "Tyre Surface Temperature Color Ranges:",
                listSurfaceTemps,
                "SurfaceTempColorRanges",
                "SelectedTyreSurfaceTempColorRange",
                80,
                "No surface temp ranges configured",
                surfaceTempsTemplate,
                AddSurfaceTempColorRange_Clicked,
                out StackLayout surfaceTempsLayout);
            var surfaceTempsLoader = new SurfaceTempColorRangeTemplate();
            surfaceTempsLoader.parentValues = new object[] { surfaceTempsTemplate, listSurfaceTemps, surfaceTempsLayout, surfaceTempsGrid, mainLayout, rootLayout, this };
            surfaceTempsLoader.root = this;
            ((Xamarin.Forms.Internals.IDataTemplate)surfaceTempsTemplate).LoadTemplate = surfaceTempsLoader.LoadDataTemplate;
            mainLayout.Children.Add(surfaceTempsGrid);

            rootLayout.Children.Add(mainLayout);
            Content = rootLayout;

            Label CreateCaption(string text)
            {
                return new Label
                {
                    Text = text,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    TextColor = Color.DarkSlateGray,
                    BackgroundColor = Color.Transparent,
                    FontSize = captionFontSize,
                    Margin = new Thickness(0),
                    FontAttributes = FontAttributes.None
                };
            }

            StackLayout CreateToggle(string path, string text, int row, int column)
            {
                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(0),
                    Padding = new Thickness(0)
                };
                Grid.SetRow(layout, row);
                Grid.SetColumn(layout, column);

                var toggle = new Switch
                {
                    BackgroundColor = Color.Transparent,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0)
                };
                toggle.SetBinding(Switch.IsToggledProperty, new Binding(path));
                layout.Children.Add(toggle);

                layout.Children.Add(new Label
                {
                    Text = text,
                    TextColor = Color.Black,
                    BackgroundColor = Color.Transparent,
                    FontSize = captionFontSize,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(0),
                    Padding = new Thickness(0, 0, 2, 0),
                    InputTransparent = true
                });
                return layout;
            }

            Label CreateHint(string text)
            {
                return new Label
                {
                    Text = text,
                    HorizontalOptions = LayoutOptions.Fill,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.Gray,
                    FontAttributes = FontAttributes.Italic,
                    FontSize = hintFontSize
                };
            }

            Grid CreateRangesSection(string caption, CollectionView list, string itemsPath, string selectedPath,
                double listHeight, string emptyTitle, DataTemplate itemTemplate, EventHandler addClicked, out StackLayout sectionLayout)
            {
                var grid = new Grid { ColumnSpacing = 0 };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(320) });

                sectionLayout = new StackLayout
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0)
                };

                sectionLayout.Children.Add(CreateCaption(caption));
                sectionLayout.Children.Add(new BoxView { BackgroundColor = Color.Gray, HeightRequest = 1 });

                list.SetBinding(ItemsView.ItemsSourceProperty, new Binding(itemsPath));
                list.SelectionMode = SelectionMode.Single;
                list.SetBinding(SelectableItemsView.SelectedItemProperty, new Binding(selectedPath));
                list.Margin = new Thickness(0);
                list.VerticalOptions = LayoutOptions.Start;
                list.HeightRequest = listHeight;
                list.BackgroundColor = Color.Transparent;
                list.ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepItemsInView;

                var emptyLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    WidthRequest = 320
                };
                emptyLayout.Children.Add(new Label
                {
                    Text = emptyTitle,
                    HorizontalOptions = LayoutOptions.Fill,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.FromRgb(255, 208, 160),
                    Margin = new Thickness(0),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = emptyTitleFontSize
                });
                emptyLayout.Children.Add(CreateHint("Click the (+) button below to add a new temperature range"));
                emptyLayout.Children.Add(CreateHint("If no carcass or surface temperature ranges are configured, default values will be used."));
                list.EmptyView = new ContentView { Content = emptyLayout };

                list.ItemTemplate = itemTemplate;
                sectionLayout.Children.Add(list);

                sectionLayout.Children.Add(new BoxView { BackgroundColor = Color.Gray, HeightRequest = 1 });

                var buttonLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
                var addButton = new Button
                {
                    Text = "\uF055",
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 40,
                    HeightRequest = 40,
                    TextColor = Color.Black,
                    BackgroundColor = Color.Transparent,
                    FontFamily = "FontAwesomeSolid",
                    FontSize = addButtonFontSize,
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    FontAttributes = FontAttributes.None
                };
                addButton.Clicked += addClicked;
                buttonLayout.Children.Add(addButton);
                sectionLayout.Children.Add(buttonLayout);

                grid.Children.Add(sectionLayout);
                return grid;
            }
        }

        /// <summary>
        /// Loads the carcass temperature row (the row template in TyreTempsAndWearParamsView.xaml)
        /// for the list it was given; parentValues holds the views around the list.
        /// </summary>
        private sealed class TyreTempColorRangeTemplate
        {
            /// <summary>
            /// Filled in this order: template, list, section layout, section grid, main layout,
            /// root layout, owning view.
            /// </summary>
            internal object[] parentValues;
            /// <summary>
            /// Must be set before rows load, because LoadDataTemplate hooks each delete button to a
            /// handler on this instance; a null root throws when the first row is built.
            /// </summary>
            internal TyreTempsAndWearParamsView root;

            /// <summary>
            /// Called through the DataTemplate each time the list needs a row, so it builds a new
            /// view tree on every call. The bindings below resolve against that row's range item.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // iOS gets fonts one point smaller, matching the panel's other platform sizes.
                bool isIOS = Device.RuntimePlatform == Device.iOS;
                var selectedColor = Color.FromHex("#f47100");

                var grid = new Grid
                {
                    BackgroundColor = Color.Transparent,
                    Padding = new Thickness(4, 0, 0, 0),
                    RowSpacing = 0
                };
                // Five fixed columns total 120+50+24+50+40 = 284, plus 4 left padding gives 288,
                // which fits inside the 320 wide container.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(32) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(120) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(24) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });

                // Gives the grid a faint translucent background normally and the orange
                // selectedColor when the row is selected or focused.
                VisualStateManager.GetVisualStateGroups(grid).Add(new VisualStateGroup
                {
                    Name = "CommonStates",
                    States =
                    {
                        new VisualState { Name = "Normal", Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#10000000") } } },
                        new VisualState { Name = "Selected", Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = selectedColor } } },
                        new VisualState { Name = "Focused", Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = selectedColor } } }
                    }
                });

                grid.Children.Add(new Label
                {
                    Text = "When Temperature >=",
                    HorizontalTextAlignment = TextAlignment.Start,
                    BackgroundColor = Color.Transparent,
                    TextColor = Color.FromHex("#333333"),
                    FontSize = 10,
                    FontAttributes = FontAttributes.None,
                    VerticalOptions = LayoutOptions.Center
                }, 0, 0);

                var tempButton = new NumberButtonView
                {
                    WidthRequest = 48,
                    BackgroundColor = Color.Transparent,
                    FontSize = isIOS ? 15 : 16
                };
                tempButton.SetValue(NumberButtonView.PromptTitleProperty, "Enter Value");
                tempButton.SetBinding(NumberButtonView.ValueProperty, "TyreTemp");
                tempButton.SetValue(NumberButtonView.TextAlignmentProperty, TextAlignment.End);
                // Keeps the threshold between 0 and 999 inclusive.
                tempButton.SetValue(NumberButtonView.MinValueProperty, 0);
                tempButton.SetValue(NumberButtonView.MaxValueProperty, 999);
                grid.Children.Add(tempButton, 1, 0);

                var unitLabel = new Label
                {
                    TextColor = Color.Black,
                    BackgroundColor = Color.Transparent,
                    FontSize = isIOS ? 11 : 12,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(0),
                    Padding = new Thickness(0, 0, 2, 0),
                    LineBreakMode = LineBreakMode.NoWrap,
                    InputTransparent = true
                };
                // The unit text comes from the item's TempUOM and never wraps, so it stays in the
                // narrow 24 wide column.
                unitLabel.SetBinding(Label.TextProperty, "TempUOM");
                grid.Children.Add(unitLabel, 2, 0);

                var colorButton = new ColorButtonView { WidthRequest = 50 };
                colorButton.SetBinding(ColorButtonView.SelectedColorProperty, "TyreColor");
                // Unlike the panel background picker, a range colour cannot be "none" or
                // translucent.
                colorButton.SetValue(ColorButtonView.AllowNoneProperty, false);
                colorButton.SetValue(ColorButtonView.AllowOpacityProperty, false);
                grid.Children.Add(colorButton, 3, 0);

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
                    FontSize = isIOS ? 10 : 11,
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    FontAttributes = FontAttributes.None
                };
                // Each row's button subscribes to the same handler on root; the sender is that
                // row's button, which inherits the row item as its BindingContext.
                deleteButton.Clicked += root.DeleteTempColorRange_Clicked;
                grid.Children.Add(deleteButton, 4, 0);

                // Width 320 matches the section grid column and the empty-view width, so rows and
                // the placeholder line up.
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

        /// <summary>
        /// Loads the surface temperature row (CreateSurfaceTempColorRangeItem) for the list it was
        /// given; parentValues holds the views around the list.
        /// </summary>
        private sealed class SurfaceTempColorRangeTemplate
        {
            internal object[] parentValues;
            internal TyreTempsAndWearParamsView root;

            /// <summary>
            /// Surface rows are built by the owning view's CreateSurfaceTempColorRangeItem, so this
            /// loader relies on root for the whole row, not just for event handlers.
            /// </summary>
            internal object LoadDataTemplate()
            {
                return root.CreateSurfaceTempColorRangeItem();
            }
        }
    }
}
