/*
 * Builds this editor's whole view in code: a grid of labelled controls bound by property name to
 * the binding context, and an alerts list with move, add and per-row delete buttons wired to the
 * class's click handlers.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SkiaSharp;

using LanteTor.Views.Editor.Common;
using LanteTor.Views.Editor.Text;
using LanteTor.Helpers;
using LanteTor.ViewModels.Editor.ValueIndicator;
using LanteTor.ViewModels.Editor.Text;

using TelemetryRendering;
using TelemetryRendering.Editor;
using TelemetryInterfaces;
using TelemetryRendering.Components.ValueIndicator;


namespace LanteTor.Views.Editor.ValueIndicator
{
    public partial class ValueIndicatorParamsView : ContentView, IComponentParamsEditor
    {
        /// <summary>
        /// Created in InitializeComponent and bound to Alerts and SelectedAlert.
        /// </summary>
        private CollectionView listColorRanges;

        /// <summary>
        /// One alert row (the row template in ValueIndicatorParamsView.xaml).
        /// </summary>
        private object LoadAlertTemplate()
        {
            // Called once per realized item by the list's DataTemplate.
            return TextParamsView.CreateAlertRow(DeleteAlert_Clicked, 32);
        }

        /// <summary>
        /// The last grid row holds the alerts section, spanning both columns.
        /// </summary>
        private void InitializeComponent()
        {
            double PlatformSize(double iosSize, double defaultSize)
            {
                return Device.RuntimePlatform == Device.iOS ? iosSize : defaultSize;
            }

            Label CreateFieldLabel(string text)
            {
                return new Label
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
            }

            Button CreateValueSourceButton(string text, string colorPath, EventHandler clicked)
            {
                var button = new Button
                {
                    Text = text,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 75,
                    HeightRequest = 32,
                    TextColor = Color.Black,
                    BorderWidth = 1,
                    BorderColor = Color.Gray,
                    FontSize = PlatformSize(10, 11),
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    FontAttributes = FontAttributes.None
                };
                button.SetBinding(VisualElement.BackgroundColorProperty, colorPath);
                button.Clicked += clicked;
                return button;
            }

            Label CreateHeaderLabel(string text, TextAlignment alignment)
            {
                return new Label
                {
                    Text = text,
                    HorizontalTextAlignment = alignment,
                    BackgroundColor = Color.Transparent,
                    TextColor = Color.FromHex("#333333"),
                    FontSize = PlatformSize(10, 10),
                    FontAttributes = FontAttributes.None,
                    TextDecorations = TextDecorations.Underline,
                    VerticalOptions = LayoutOptions.Center
                };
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

            var fieldGrid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            fieldGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            fieldGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            fieldGrid.RowDefinitions.Add(new RowDefinition { Height = 32 });
            fieldGrid.RowDefinitions.Add(new RowDefinition { Height = 40 });
            fieldGrid.RowDefinitions.Add(new RowDefinition { Height = 40 });
            fieldGrid.RowDefinitions.Add(new RowDefinition { Height = 40 });
            fieldGrid.RowDefinitions.Add(new RowDefinition { Height = 40 });
            fieldGrid.RowDefinitions.Add(new RowDefinition { Height = 40 });
            fieldGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            fieldGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 80 });
            fieldGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 240 });

            // Field type
            fieldGrid.Children.Add(CreateFieldLabel("Field Type:"), 0, 0);

            var valueTypeButton = new ActionButtonView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                FontSize = (int)PlatformSize(15, 16)
            };
            valueTypeButton.SetBinding(ActionButtonView.TitleProperty, "ActionTitle_ValueTypes");
            valueTypeButton.SetBinding(ActionButtonView.ItemsSourceProperty, "ValueTypes");
            valueTypeButton.SetBinding(ActionButtonView.SelectedItemProperty, "SelectedValueType");
            valueTypeButton.SetValue(ActionButtonView.TextAlignmentProperty, TextAlignment.Start);
            fieldGrid.Children.Add(valueTypeButton, 1, 0);

            var sampleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HeightRequest = 24,
                TextColor = Color.DarkSlateGray,
                BackgroundColor = Color.Transparent,
                FontSize = PlatformSize(10, 11),
                Margin = new Thickness(4, 0, 0, 0),
                FontAttributes = FontAttributes.None
            };
            sampleLabel.SetBinding(Label.TextProperty, "SampleText");
            fieldGrid.Children.Add(sampleLabel, 1, 1);

            // Value source
            var valueSourceStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            valueSourceStack.Children.Add(CreateValueSourceButton("Current", "ValueSourceCurrentColor", ValueSourceCurrent_Clicked));
            valueSourceStack.Children.Add(CreateValueSourceButton("Minimum", "ValueSourceMinimumColor", ValueSourceMinimum_Clicked));
            valueSourceStack.Children.Add(CreateValueSourceButton("Maximum", "ValueSourceMaximumColor", ValueSourceMaximum_Clicked));
            fieldGrid.Children.Add(valueSourceStack, 1, 2);

            // Decorative ring
            fieldGrid.Children.Add(CreateFieldLabel("Decorative Ring:"), 0, 3);

            var ringTypeButton = new ActionButtonView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                FontSize = (int)PlatformSize(15, 16)
            };
            ringTypeButton.SetBinding(ActionButtonView.ItemsSourceProperty, "RingTypes");
            ringTypeButton.SetBinding(ActionButtonView.SelectedItemProperty, "SelectedRingType");
            ringTypeButton.SetValue(ActionButtonView.TextAlignmentProperty, TextAlignment.Start);
            fieldGrid.Children.Add(ringTypeButton, 1, 3);

            // Text color
            fieldGrid.Children.Add(CreateFieldLabel("Text Color:"), 0, 4);

            var textColorButton = new ColorButtonView();
            textColorButton.SetBinding(ColorButtonView.SelectedColorProperty, "TextColor");
            textColorButton.SetValue(ColorButtonView.AllowNoneProperty, false);
            textColorButton.SetValue(ColorButtonView.AllowOpacityProperty, false);
            fieldGrid.Children.Add(textColorButton, 1, 4);

            // Background
            fieldGrid.Children.Add(CreateFieldLabel("Background:"), 0, 5);

            var backgroundColorButton = new ColorButtonView();
            backgroundColorButton.SetBinding(ColorButtonView.SelectedColorProperty, "BackgroundColor");
            backgroundColorButton.SetValue(ColorButtonView.AllowNoneProperty, true);
            backgroundColorButton.SetValue(ColorButtonView.AllowOpacityProperty, true);
            fieldGrid.Children.Add(backgroundColorButton, 1, 5);

            // Percent ring
            fieldGrid.Children.Add(CreateFieldLabel("Percent Ring:"), 0, 6);

            var percentColorButton = new ColorButtonView();
            percentColorButton.SetBinding(ColorButtonView.SelectedColorProperty, "PercentIndicatorColor");
            percentColorButton.SetValue(ColorButtonView.AllowNoneProperty, true);
            percentColorButton.SetValue(ColorButtonView.AllowOpacityProperty, true);
            fieldGrid.Children.Add(percentColorButton, 1, 6);

            // Invert value
            fieldGrid.Children.Add(CreateFieldLabel("Invert Value:"), 0, 7);

            var invertStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 40
            };
            var invertSwitch = new Switch
            {
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(-8, 0, 0, 0)
            };
            invertSwitch.SetBinding(Switch.IsToggledProperty, "InvertValue");
            invertStack.Children.Add(invertSwitch);
            invertStack.Children.Add(new Label
            {
                Text = "(% values only)",
                TextColor = Color.Black,
                BackgroundColor = Color.Transparent,
                FontSize = PlatformSize(10, 11),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0),
                Padding = new Thickness(0, 0, 2, 0),
                InputTransparent = true
            });
            fieldGrid.Children.Add(invertStack, 1, 7);

            // Alerts
            var alertsStack = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            alertsStack.Children.Add(CreateFieldLabel("Alerts / Alarms"));
            alertsStack.Children.Add(new BoxView { BackgroundColor = Color.Gray, HeightRequest = 1 });

            var alertHeaderGrid = new Grid
            {
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(4, 0, 0, 0),
                Margin = new Thickness(0),
                RowSpacing = 0
            };
            alertHeaderGrid.RowDefinitions.Add(new RowDefinition { Height = 20 });
            alertHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 40 });
            alertHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 32 });
            alertHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });
            alertHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 60 });
            alertHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            alertHeaderGrid.Children.Add(CreateHeaderLabel("Rule", TextAlignment.Center), 1, 0);
            alertHeaderGrid.Children.Add(CreateHeaderLabel("Value", TextAlignment.Center), 2, 0);
            alertHeaderGrid.Children.Add(CreateHeaderLabel("Text Color", TextAlignment.Start), 3, 0);
            alertHeaderGrid.Children.Add(CreateHeaderLabel("Background Color", TextAlignment.Start), 4, 0);
            alertsStack.Children.Add(alertHeaderGrid);

            var emptyStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 320
            };
            emptyStack.Children.Add(new Label
            {
                Text = "No alerts are configured",
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#FFD0A0"),
                Margin = new Thickness(0),
                FontAttributes = FontAttributes.Bold,
                FontSize = PlatformSize(12, 14)
            });
            emptyStack.Children.Add(new Label
            {
                Text = "Click the (+) button below to add a new alert",
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Gray,
                FontAttributes = FontAttributes.Italic,
                FontSize = PlatformSize(8, 10)
            });

            listColorRanges = new CollectionView
            {
                SelectionMode = SelectionMode.Single,
                Margin = new Thickness(0, 0, 0, 4),
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 80,
                BackgroundColor = Color.Transparent,
                ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepItemsInView,
                EmptyView = new ContentView { Content = emptyStack },
                ItemTemplate = new DataTemplate(LoadAlertTemplate)
            };
            listColorRanges.SetBinding(ItemsView.ItemsSourceProperty, "Alerts");
            listColorRanges.SetBinding(SelectableItemsView.SelectedItemProperty, "SelectedAlert");
            alertsStack.Children.Add(listColorRanges);

            alertsStack.Children.Add(new BoxView { BackgroundColor = Color.Gray, HeightRequest = 1 });

            var alertButtonsStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            alertButtonsStack.Children.Add(CreateIconButton("\uF0AA", LayoutOptions.Start, MoveUp_Clicked));
            alertButtonsStack.Children.Add(CreateIconButton("\uF0AB", LayoutOptions.Start, MoveDown_Clicked));

            var alertNoteLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.DarkSlateGray,
                BackgroundColor = Color.Transparent,
                FontSize = PlatformSize(8, 8),
                Margin = new Thickness(0),
                FontAttributes = FontAttributes.None
            };
            alertNoteLabel.SetBinding(Label.TextProperty, "AlertNote");
            alertButtonsStack.Children.Add(alertNoteLabel);

            alertButtonsStack.Children.Add(CreateIconButton("\uF055", LayoutOptions.End, AddAlert_Clicked));
            alertsStack.Children.Add(alertButtonsStack);

            Grid.SetColumnSpan(alertsStack, 2);
            fieldGrid.Children.Add(alertsStack, 0, 8);

            var rowStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            rowStack.Children.Add(fieldGrid);

            var rootStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent
            };
            rootStack.Children.Add(rowStack);

            Content = rootStack;
        }
    }
}
