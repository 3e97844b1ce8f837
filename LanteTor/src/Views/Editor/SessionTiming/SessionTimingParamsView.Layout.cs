/*
 * Builds the session timing editor's visual tree in code rather than XAML. The top grid has a
 * header row and five session rows: a name in column 0, then "running" and "finished" layout
 * buttons in columns 1 and 2. Each button's caption is bound to a property path, and each button
 * has its own click handler. Below the grid, a single-selection list is bound to CustomLayouts and
 * SelectedLayout. It shows a placeholder when the list is empty, and a (+) button beside it raises
 * AddLayout_Clicked.
 */
using LanteTor.Helpers;
using LanteTor.Views.Editor.Common;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views.Editor.SessionTiming
{
    public partial class SessionTimingParamsView : ContentView, IComponentParamsEditor
    {
        /// <summary>
        /// This is kept as a field because it is the only control built here that is not a local
        /// variable.
        /// </summary>
        private CollectionView listLayouts;

        /// <summary>
        /// The whole tree is built first, and Content is assigned last. Its six 32-unit rows hold
        /// row 0 for headers and rows 1–5 for sessions.
        /// </summary>
        private void InitializeComponent()
        {
            var assignmentsGrid = new Grid
            {
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(4, 0, 0, 0),
                RowSpacing = 0,
                ColumnSpacing = 4
            };
            for (int row = 0; row < 6; row++)
            {
                assignmentsGrid.RowDefinitions.Add(new RowDefinition { Height = 32 });
            }
            assignmentsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 60 });
            assignmentsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 124 });
            assignmentsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 124 });

            assignmentsGrid.Children.Add(CreateColumnHeader("Session Running", 1));
            assignmentsGrid.Children.Add(CreateColumnHeader("Session Finished", 2));

            assignmentsGrid.Children.Add(CreateSessionLabel("Default:", 1));
            assignmentsGrid.Children.Add(CreateLayoutButton(1, 1, "SelectedSessionRunningDefault.LayoutName", SessionRunningDefault_Clicked));
            assignmentsGrid.Children.Add(CreateLayoutButton(1, 2, "SelectedSessionFinishedDefault.LayoutName", SessionFinishedDefault_Clicked));

            assignmentsGrid.Children.Add(CreateSessionLabel("Practice:", 2));
            assignmentsGrid.Children.Add(CreateLayoutButton(2, 1, "SelectedSessionRunningPractice.LayoutName", SessionRunningPractice_Clicked));
            assignmentsGrid.Children.Add(CreateLayoutButton(2, 2, "SelectedSessionFinishedPractice.LayoutName", SessionFinishedPractice_Clicked));

            assignmentsGrid.Children.Add(CreateSessionLabel("Qualifying:", 3));
            assignmentsGrid.Children.Add(CreateLayoutButton(3, 1, "SelectedSessionRunningQualifying.LayoutName", SessionRunningQualifying_Clicked));
            assignmentsGrid.Children.Add(CreateLayoutButton(3, 2, "SelectedSessionFinishedQualifying.LayoutName", SessionFinishedQualifying_Clicked));

            assignmentsGrid.Children.Add(CreateSessionLabel("Race:", 4));
            assignmentsGrid.Children.Add(CreateLayoutButton(4, 1, "SelectedSessionRunningRace.LayoutName", SessionRunningRace_Clicked));
            assignmentsGrid.Children.Add(CreateLayoutButton(4, 2, "SelectedSessionFinishedRace.LayoutName", SessionFinishedRace_Clicked));

            assignmentsGrid.Children.Add(CreateSessionLabel("Time Trial:", 5));
            assignmentsGrid.Children.Add(CreateLayoutButton(5, 1, "SelectedSessionRunningTimeTrial.LayoutName", SessionRunningTimeTrial_Clicked));
            assignmentsGrid.Children.Add(CreateLayoutButton(5, 2, "SelectedSessionFinishedTimeTrial.LayoutName", SessionFinishedTimeTrial_Clicked));

            var assignmentsStack = new StackLayout();
            assignmentsStack.Children.Add(CreateTitleLabel("Layout Assignments"));
            assignmentsStack.Children.Add(CreateSeparator());
            assignmentsStack.Children.Add(assignmentsGrid);

            var emptyStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 320
            };
            emptyStack.Children.Add(new Label
            {
                Text = "No custom layouts found",
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromRgb(255, 208, 160),
                Margin = new Thickness(0),
                FontAttributes = FontAttributes.Bold,
                FontSize = PlatformFontSize(12, 14)
            });
            emptyStack.Children.Add(new Label
            {
                Text = "Click the (+) button to create a new custom layout",
                FontAttributes = FontAttributes.Italic,
                FontSize = PlatformFontSize(8, 10),
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Center
            });

            listLayouts = new CollectionView
            {
                SelectionMode = SelectionMode.Single,
                Margin = new Thickness(0, 4, 0, 4),
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 80,
                BackgroundColor = Color.Transparent,
                ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepItemsInView,
                EmptyView = new ContentView { Content = emptyStack }
            };
            listLayouts.SetBinding(ItemsView.ItemsSourceProperty, "CustomLayouts");
            listLayouts.SetBinding(SelectableItemsView.SelectedItemProperty, "SelectedLayout");
            var layoutItemTemplate = new LayoutItemTemplate { root = this };
            listLayouts.ItemTemplate = new DataTemplate(layoutItemTemplate.LoadDataTemplate);

            var addLayoutButton = new Button
            {
                Text = "\uF055",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 40,
                HeightRequest = 40,
                TextColor = Color.Black,
                BackgroundColor = Color.Transparent,
                FontFamily = "FontAwesomeSolid",
                FontSize = PlatformFontSize(30, 32),
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                FontAttributes = FontAttributes.None
            };
            addLayoutButton.Clicked += AddLayout_Clicked;

            var addLayoutStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            addLayoutStack.Children.Add(addLayoutButton);

            var customLayoutStack = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                WidthRequest = 300
            };
            customLayoutStack.Children.Add(CreateTitleLabel("Custom Layout:"));
            customLayoutStack.Children.Add(CreateSeparator());
            customLayoutStack.Children.Add(listLayouts);
            customLayoutStack.Children.Add(CreateSeparator());
            customLayoutStack.Children.Add(addLayoutStack);

            var customLayoutGrid = new Grid { ColumnSpacing = 0 };
            customLayoutGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            customLayoutGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 320 });
            customLayoutGrid.Children.Add(customLayoutStack);

            var bodyStack = new StackLayout { Orientation = StackOrientation.Vertical };
            bodyStack.Children.Add(assignmentsStack);
            bodyStack.Children.Add(customLayoutGrid);

            var rootStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent
            };
            rootStack.Children.Add(bodyStack);

            Content = rootStack;
        }

        private static double PlatformFontSize(double iosSize, double defaultSize)
        {
            // For example, PlatformFontSize(10, 11) gives 10 on iOS and 11 on every other
            // platform.
            return Device.RuntimePlatform == Device.iOS ? iosSize : defaultSize;
        }

        private static Label CreateTitleLabel(string text)
        {
            return new Label
            {
                Text = text,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.DarkSlateGray,
                BackgroundColor = Color.Transparent,
                FontSize = PlatformFontSize(10, 11),
                Margin = new Thickness(0),
                FontAttributes = FontAttributes.None,
                TextDecorations = TextDecorations.Underline
            };
        }

        private static BoxView CreateSeparator()
        {
            var separator = new BoxView
            {
                BackgroundColor = Color.Gray,
                HeightRequest = 1
            };
            Grid.SetRow(separator, 0);
            return separator;
        }

        private static Label CreateColumnHeader(string text, int column)
        {
            var label = new Label
            {
                Text = text,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.DarkSlateGray,
                BackgroundColor = Color.Transparent,
                FontSize = PlatformFontSize(10, 11),
                Margin = new Thickness(0),
                FontAttributes = FontAttributes.None
            };
            Grid.SetRow(label, 0);
            // Headers sit only in columns 1 and 2, which leaves row 0 of column 0 empty above the
            // session names.
            Grid.SetColumn(label, column);
            return label;
        }

        private static Label CreateSessionLabel(string text, int row)
        {
            var label = new Label
            {
                Text = text,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.DarkSlateGray,
                BackgroundColor = Color.Transparent,
                FontSize = PlatformFontSize(10, 11),
                Margin = new Thickness(0),
                FontAttributes = FontAttributes.None
            };
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 0);
            return label;
        }

        private static Button CreateLayoutButton(int row, int column, string layoutNamePath, EventHandler clicked)
        {
            var button = new Button
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.Black,
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Gray,
                BorderWidth = 1,
                FontSize = PlatformFontSize(10, 11),
                Padding = new Thickness(-4),
                Margin = new Thickness(2),
                FontAttributes = FontAttributes.None,
                CornerRadius = 2
            };
            Grid.SetRow(button, row);
            Grid.SetColumn(button, column);
            // The binding path is relative, so it resolves against the BindingContext the button
            // inherits.
            button.SetBinding(Button.TextProperty, layoutNamePath);
            button.Clicked += clicked;
            return button;
        }
    }
}
