/*
 * Builds the text component's parameter editor in code. The layout is a two-column grid of
 * captions and controls, and each control is bound by property name to the view's binding context.
 * Below the grid sits an alerts section whose list draws each alert with CreateAlertRow. Values
 * move through bindings, while button clicks go to handlers in this partial class. CreateAlertRow
 * is static and takes its delete handler and row height as arguments, so it uses no instance
 * state.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using LanteTor.ViewModels.Editor.Text;
using LanteTor.Views.Editor.Common;
using SelroLix.Shared.Logging;
using TelemetryRendering;
using TelemetryRendering.Editor;
using TelemetryRendering.Components;

namespace LanteTor.Views.Editor.Text
{
    public partial class TextParamsView : ContentView, IComponentParamsEditor 
    {
        /// <summary>
        /// Alert list; null until InitializeComponent runs, after which it is the CollectionView
        /// bound to Alerts and SelectedAlert.
        /// </summary>
        private CollectionView listColorRanges;

        /// <summary>
        /// PlatformSize returns its first argument on iOS and its second elsewhere, so a caption
        /// font is 10 on iOS and 11 otherwise. Row 1 holds both the custom-text entry and the
        /// sample label in the same cell, and bindings to IsCustomText and IsValueType decide which
        /// one is visible. Toggle buttons show their on/off state only through background colours
        /// bound to view-model properties.
        /// </summary>
        private void InitializeComponent()
        {
            double PlatformSize(double iOS, double other) => Device.RuntimePlatform == Device.iOS ? iOS : other;

            Label CreateCaption(string text, int row)
            {
                var caption = new Label
                {
                    Text = text,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    TextColor = Color.DarkSlateGray,
                    BackgroundColor = Color.Transparent,
                    FontSize = PlatformSize(10, 11),
                    Margin = new Thickness(0),
                    FontAttributes = FontAttributes.None
                };
                Grid.SetRow(caption, row);
                Grid.SetColumn(caption, 0);
                return caption;
            }

            ActionButtonView CreateActionButton(string titlePath, string itemsPath, string selectedPath, int row)
            {
                var actionButton = new ActionButtonView();
                Grid.SetRow(actionButton, row);
                Grid.SetColumn(actionButton, 1);
                actionButton.SetBinding(ActionButtonView.TitleProperty, titlePath);
                actionButton.SetBinding(ActionButtonView.ItemsSourceProperty, itemsPath);
                actionButton.SetBinding(ActionButtonView.SelectedItemProperty, selectedPath);
                actionButton.HorizontalOptions = LayoutOptions.FillAndExpand;
                actionButton.SetValue(ActionButtonView.TextAlignmentProperty, TextAlignment.Start);
                actionButton.BackgroundColor = Color.Transparent;
                actionButton.FontSize = (int)PlatformSize(15, 16);
                return actionButton;
            }

            Button CreateToggleButton(string text, double width, string colorPath, FontAttributes attributes, EventHandler clicked)
            {
                var button = new Button
                {
                    Text = text,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = width,
                    HeightRequest = 32,
                    TextColor = Color.Black,
                    BorderWidth = 1,
                    BorderColor = Color.Gray
                };
                button.SetBinding(VisualElement.BackgroundColorProperty, colorPath);
                button.FontSize = PlatformSize(10, 11);
                button.Margin = new Thickness(0);
                button.Padding = new Thickness(0);
                button.FontAttributes = attributes;
                button.Clicked += clicked;
                return button;
            }

            Label CreateHeader(string text, int column, TextAlignment alignment)
            {
                var header = new Label
                {
                    Text = text,
                    HorizontalTextAlignment = alignment,
                    BackgroundColor = Color.Transparent,
                    TextColor = new Color(0.2, 0.2, 0.2, 1),
                    FontSize = 10,
                    FontAttributes = FontAttributes.None,
                    TextDecorations = TextDecorations.Underline,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(header, 0);
                Grid.SetColumn(header, column);
                return header;
            }

            Button CreateIconButton(string glyph, LayoutOptions horizontalOptions, EventHandler clicked)
            {
                var button = new Button
                {
                    Text = glyph,
                    HorizontalOptions = horizontalOptions,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 40,
                    HeightRequest = 40,
                    TextColor = Color.Black,
                    BackgroundColor = Color.Transparent,
                    FontFamily = "FontAwesomeSolid",
                    FontSize = PlatformSize(30, 32),
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    FontAttributes = FontAttributes.None
                };
                button.Clicked += clicked;
                return button;
            }

            var grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            for (int i = 0; i < 7; i++)
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(240) });

            // Field type
            grid.Children.Add(CreateCaption("Field Type:", 0));
            grid.Children.Add(CreateActionButton("ActionTitle_ValueTypes", "ValueTypes", "SelectedValueType", 0));

            var customTextEntry = new Entry();
            Grid.SetRow(customTextEntry, 1);
            Grid.SetColumn(customTextEntry, 1);
            customTextEntry.SetBinding(Entry.TextProperty, "CustomText");
            customTextEntry.Placeholder = "Enter Custom Text Here";
            customTextEntry.SetBinding(VisualElement.IsVisibleProperty, "IsCustomText");
            customTextEntry.Keyboard = Keyboard.Default;
            customTextEntry.HorizontalOptions = LayoutOptions.FillAndExpand;
            customTextEntry.HorizontalTextAlignment = TextAlignment.Start;
            customTextEntry.VerticalOptions = LayoutOptions.Center;
            customTextEntry.TextColor = Color.Black;
            customTextEntry.BackgroundColor = Color.Transparent;
            customTextEntry.FontSize = PlatformSize(15, 16);
            customTextEntry.Margin = new Thickness(0);
            customTextEntry.FontAttributes = FontAttributes.None;
            grid.Children.Add(customTextEntry);

            var sampleTextLabel = new Label();
            Grid.SetRow(sampleTextLabel, 1);
            Grid.SetColumn(sampleTextLabel, 1);
            sampleTextLabel.SetBinding(Label.TextProperty, "SampleText");
            sampleTextLabel.SetBinding(VisualElement.IsVisibleProperty, "IsValueType");
            sampleTextLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
            sampleTextLabel.VerticalOptions = LayoutOptions.StartAndExpand;
            sampleTextLabel.HeightRequest = 24;
            sampleTextLabel.TextColor = Color.DarkSlateGray;
            sampleTextLabel.BackgroundColor = Color.Transparent;
            sampleTextLabel.FontSize = PlatformSize(10, 11);
            sampleTextLabel.Margin = new Thickness(4, 0, 0, 0);
            sampleTextLabel.FontAttributes = FontAttributes.None;
            grid.Children.Add(sampleTextLabel);

            var valueSourcePanel = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 0, 0, 4)
            };
            Grid.SetRow(valueSourcePanel, 2);
            Grid.SetColumn(valueSourcePanel, 1);
            valueSourcePanel.SetBinding(VisualElement.IsVisibleProperty, "IsValueType");
            valueSourcePanel.Children.Add(CreateToggleButton("Current", 75, "ValueSourceCurrentColor", FontAttributes.None, ValueSourceCurrent_Clicked));
            valueSourcePanel.Children.Add(CreateToggleButton("Minimum", 75, "ValueSourceMinimumColor", FontAttributes.None, ValueSourceMinimum_Clicked));
            valueSourcePanel.Children.Add(CreateToggleButton("Maximum", 75, "ValueSourceMaximumColor", FontAttributes.None, ValueSourceMaximum_Clicked));
            grid.Children.Add(valueSourcePanel);

            // Background
            grid.Children.Add(CreateCaption("Background:", 3));

            var backgroundColorButton = new ColorButtonView();
            Grid.SetRow(backgroundColorButton, 3);
            Grid.SetColumn(backgroundColorButton, 1);
            backgroundColorButton.SetBinding(ColorButtonView.SelectedColorProperty, "BackgroundColor");
            backgroundColorButton.SetValue(ColorButtonView.AllowNoneProperty, true);
            backgroundColorButton.SetValue(ColorButtonView.AllowOpacityProperty, true);
            grid.Children.Add(backgroundColorButton);

            // Font
            grid.Children.Add(CreateCaption("Font:", 4));
            grid.Children.Add(CreateActionButton("ActionTitle_Fonts", "Fonts", "SelectedFont", 4));

            // Font style
            grid.Children.Add(CreateCaption("Font Style:", 5));

            var fontStylePanel = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.Transparent
            };
            Grid.SetRow(fontStylePanel, 5);
            Grid.SetColumn(fontStylePanel, 1);

            var textColorButton = new ColorButtonView();
            textColorButton.SetBinding(ColorButtonView.SelectedColorProperty, "TextColor");
            textColorButton.SetValue(ColorButtonView.AllowNoneProperty, false);
            textColorButton.SetValue(ColorButtonView.AllowOpacityProperty, false);
            fontStylePanel.Children.Add(textColorButton);

            var fontSizeButton = new NumberButtonView();
            fontSizeButton.SetValue(NumberButtonView.PromptTitleProperty, "Font Size");
            fontSizeButton.SetBinding(NumberButtonView.ValueProperty, "FontSize");
            fontSizeButton.SetValue(NumberButtonView.MinValueProperty, 6);
            fontSizeButton.SetValue(NumberButtonView.MaxValueProperty, 2000);
            fontSizeButton.WidthRequest = 64;
            fontSizeButton.BackgroundColor = Color.Transparent;
            fontSizeButton.FontSize = (int)PlatformSize(15, 16);
            fontStylePanel.Children.Add(fontSizeButton);

            fontStylePanel.Children.Add(CreateToggleButton("B", 32, "BoldColor", FontAttributes.Bold, Bold_Clicked));
            fontStylePanel.Children.Add(CreateToggleButton("I", 32, "ItalicColor", FontAttributes.Italic, Italic_Clicked));

            var shrinkToFitButton = CreateToggleButton("\uF066", 32, "ShrinkToFitColor", FontAttributes.None, ShrinkToFit_Clicked);
            shrinkToFitButton.FontFamily = "FontAwesomeSolid";
            fontStylePanel.Children.Add(shrinkToFitButton);
            grid.Children.Add(fontStylePanel);

            // Alignment
            grid.Children.Add(CreateCaption("Alignment:", 6));
            grid.Children.Add(CreateActionButton("ActionTitle_Alignment", "AlignmentMethods", "SelectedAlignmentMethod", 6));

            // Alerts
            var alertsPanel = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            Grid.SetRow(alertsPanel, 7);
            Grid.SetColumn(alertsPanel, 0);
            Grid.SetColumnSpan(alertsPanel, 2);

            alertsPanel.Children.Add(new Label
            {
                Text = "Alerts / Alarms",
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.DarkSlateGray,
                BackgroundColor = Color.Transparent,
                FontSize = PlatformSize(10, 11),
                Margin = new Thickness(0),
                FontAttributes = FontAttributes.None
            });
            alertsPanel.Children.Add(new BoxView { BackgroundColor = Color.Gray, HeightRequest = 1 });

            var headerGrid = new Grid
            {
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(4, 0, 0, 0),
                Margin = new Thickness(0),
                RowSpacing = 0
            };
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(32) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(54) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            headerGrid.Children.Add(CreateHeader("Rule", 1, TextAlignment.Center));
            headerGrid.Children.Add(CreateHeader("Value", 2, TextAlignment.Center));
            headerGrid.Children.Add(CreateHeader("Text Color", 3, TextAlignment.Start));
            headerGrid.Children.Add(CreateHeader("Background Color", 4, TextAlignment.Start));
            alertsPanel.Children.Add(headerGrid);

            listColorRanges = new CollectionView { StyleId = "listColorRanges" };
            listColorRanges.SetBinding(ItemsView.ItemsSourceProperty, "Alerts");
            listColorRanges.SelectionMode = SelectionMode.Single;
            listColorRanges.SetBinding(SelectableItemsView.SelectedItemProperty, "SelectedAlert");
            listColorRanges.Margin = new Thickness(0, 0, 0, 4);
            listColorRanges.VerticalOptions = LayoutOptions.Start;
            listColorRanges.HeightRequest = 90;
            listColorRanges.BackgroundColor = Color.Transparent;
            listColorRanges.ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepItemsInView;

            var emptyPanel = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 320
            };
            emptyPanel.Children.Add(new Label
            {
                Text = "No alerts are configured",
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromRgb(255, 208, 160),
                Margin = new Thickness(0),
                FontAttributes = FontAttributes.Bold,
                FontSize = PlatformSize(12, 14)
            });
            emptyPanel.Children.Add(new Label
            {
                Text = "Click the (+) button below to add a new alert",
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Gray,
                FontAttributes = FontAttributes.Italic,
                FontSize = PlatformSize(8, 10)
            });
            listColorRanges.EmptyView = new ContentView { Content = emptyPanel };
            listColorRanges.ItemTemplate = new DataTemplate(CreateAlertTemplate);
            alertsPanel.Children.Add(listColorRanges);

            alertsPanel.Children.Add(new BoxView { BackgroundColor = Color.Gray, HeightRequest = 1 });

            var alertButtonsPanel = new StackLayout { Orientation = StackOrientation.Horizontal };
            alertButtonsPanel.Children.Add(CreateIconButton("\uF0AA", LayoutOptions.Start, MoveUp_Clicked));
            alertButtonsPanel.Children.Add(CreateIconButton("\uF0AB", LayoutOptions.Start, MoveDown_Clicked));

            var alertNoteLabel = new Label();
            alertNoteLabel.SetBinding(Label.TextProperty, "AlertNote");
            alertNoteLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
            alertNoteLabel.HorizontalTextAlignment = TextAlignment.Center;
            alertNoteLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
            alertNoteLabel.TextColor = Color.DarkSlateGray;
            alertNoteLabel.BackgroundColor = Color.Transparent;
            alertNoteLabel.FontSize = 8;
            alertNoteLabel.Margin = new Thickness(0);
            alertNoteLabel.FontAttributes = FontAttributes.None;
            alertButtonsPanel.Children.Add(alertNoteLabel);

            alertButtonsPanel.Children.Add(CreateIconButton("\uF055", LayoutOptions.End, AddAlert_Clicked));
            alertsPanel.Children.Add(alertButtonsPanel);

            grid.Children.Add(alertsPanel);

            var innerPanel = new StackLayout { Orientation = StackOrientation.Horizontal };
            innerPanel.Children.Add(grid);

            var outerPanel = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent
            };
            outerPanel.Children.Add(innerPanel);

            Content = outerPanel;
        }

        /// <summary>
        /// One alert row for the alert list.
        /// </summary>
        private object CreateAlertTemplate()
        {
            // The DataTemplate calls this factory for each item it realizes, so every row gets its
            // own controls, a height of 36 and the same DeleteAlert_Clicked handler.
            return CreateAlertRow(DeleteAlert_Clicked, 36);
        }

        /// <summary>
        /// One alert row (from the row template in TextParamsView.xaml, which ValueIndicator's and
        /// ValueBar's alert lists share): comparer, value, text and background colours, and a
        /// delete button; bound to a TextValueAlertViewModel.
        /// </summary>
        internal static View CreateAlertRow(EventHandler deleteClicked, double rowHeight)
        {
            // Same rule as the local helper in InitializeComponent, repeated here because this
            // static method can't reach that local function.
            double PlatformSize(double iOS, double other) => Device.RuntimePlatform == Device.iOS ? iOS : other;

            var grid = new Grid
            {
                Padding = new Thickness(4, 0, 0, 0),
                RowSpacing = 0,
                BackgroundColor = Color.Transparent
            };
            // A single fixed-height row with six columns: caption, comparer, value, text colour,
            // background colour and delete button.
            grid.RowDefinitions.Add(new RowDefinition { Height = rowHeight });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 40 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 32 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 60 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 60 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            // These states switch the row grid's background by state name. Selected and Focused
            // share one colour, and Normal uses a faint translucent tint.
            var commonStates = new VisualStateGroup { Name = "CommonStates" };
            commonStates.States.Add(new VisualState { Name = "Normal", Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#10000000") } } });
            commonStates.States.Add(new VisualState { Name = "Selected", Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#f47100") } } });
            commonStates.States.Add(new VisualState { Name = "Focused", Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#f47100") } } });
            VisualStateManager.GetVisualStateGroups(grid).Add(commonStates);

            grid.Children.Add(new Label
            {
                Text = "Value",
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 10,
                FontAttributes = FontAttributes.None,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                TextColor = Color.FromHex("#333333")
            }, 0, 0);

            var comparerButton = new ActionButtonView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                FontSize = PlatformSize(15, 16)
            };
            // The comparer binds to the alert's own AlertComparers and SelectedAlertComparer, so
            // each alert keeps its own choice.
            comparerButton.SetBinding(ActionButtonView.ItemsSourceProperty, "AlertComparers");
            comparerButton.SetBinding(ActionButtonView.SelectedItemProperty, "SelectedAlertComparer");
            comparerButton.SetValue(ActionButtonView.TextAlignmentProperty, TextAlignment.Start);
            grid.Children.Add(comparerButton, 1, 0);

            var valueButton = new NumberButtonView
            {
                WidthRequest = 48,
                BackgroundColor = Color.Transparent,
                FontSize = PlatformSize(15, 16)
            };
            valueButton.SetValue(NumberButtonView.PromptTitleProperty, "Enter Value");
            valueButton.SetBinding(NumberButtonView.ValueProperty, "Value");
            valueButton.SetValue(NumberButtonView.TextAlignmentProperty, TextAlignment.End);
            // The value prompt is limited to the range -999999 to 999999.
            valueButton.SetValue(NumberButtonView.MinValueProperty, -999999);
            valueButton.SetValue(NumberButtonView.MaxValueProperty, 999999);
            grid.Children.Add(valueButton, 2, 0);

            var textColorButton = new ColorButtonView { WidthRequest = 60 };
            textColorButton.SetBinding(ColorButtonView.SelectedColorProperty, "TextColor");
            // The component's main text colour disallows none and opacity, but an alert's colours
            // allow both.
            textColorButton.SetValue(ColorButtonView.AllowNoneProperty, true);
            textColorButton.SetValue(ColorButtonView.AllowOpacityProperty, true);
            grid.Children.Add(textColorButton, 3, 0);

            var backgroundColorButton = new ColorButtonView { WidthRequest = 60 };
            backgroundColorButton.SetBinding(ColorButtonView.SelectedColorProperty, "BackgroundColor");
            backgroundColorButton.SetValue(ColorButtonView.AllowNoneProperty, true);
            backgroundColorButton.SetValue(ColorButtonView.AllowOpacityProperty, true);
            grid.Children.Add(backgroundColorButton, 4, 0);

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
                FontSize = PlatformSize(10, 11),
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                FontAttributes = FontAttributes.None
            };
            // The caller supplies this handler, so any list that owns the delete action can reuse
            // this static row builder.
            deleteButton.Clicked += deleteClicked;
            grid.Children.Add(deleteButton, 5, 0);

            // The outer 320-wide stack adds 4 units of top margin above each alert row.
            var row = new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(0, 4, 0, 0),
                WidthRequest = 320,
                BackgroundColor = Color.Transparent
            };
            row.Children.Add(grid);
            return row;
        }
    }
}
