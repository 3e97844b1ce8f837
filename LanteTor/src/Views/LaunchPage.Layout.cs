/*
 * Builds the launch options page in code. A full-screen background image sits behind a centered,
 * rounded, scrollable window of stacked sections, with a nav bar laid over the bottom.
 * InitializeComponent assembles the tree and calls one Create*Section method per section, in
 * display order. Those methods share small static factories for rows, labels, links and selectors,
 * and keep some controls in fields. Data reaches the page only through binding paths given as
 * strings, resolved against the page's inherited BindingContext, so selections, warnings, the
 * console IP section and the loading spinner all follow view-model properties. Taps go to the
 * page's *_Clicked handler methods.
 */
using FFImageLoading;
using FFImageLoading.Forms;
using LanteTor.Helpers;
using LanteTor.ViewModels;
using LanteTor.Views.Editor;
using LanteTor.Views.Editor.Common;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views
{
    public partial class LaunchPage : ContentPage
    {
        /// <summary>
        /// These control fields stay null until InitializeComponent has run the matching Create*
        /// method.
        /// </summary>
        private CachedImage imgBackground;
        private StackLayout layoutWindow;
        private Button btnBack;
        private Label lblHeader;
        private Label lblGameInterface;
        private Label lblConsoleIP;
        private Label lblDashboard;
        private Button btnEditDashboard;
        private Label lblRecordingOptions;
        private Button btnLaunch;

        /// <summary>
        /// AccentColor colors the info and edit icons and the link buttons; CaptionColor colors the
        /// section captions and the console IP value.
        /// </summary>
        private static readonly Color AccentColor = Color.FromHex("#3897F0");
        private static readonly Color CaptionColor = Color.FromHex("#333333");

        /// <summary>
        /// Picks a value by platform: for example PlatformValue(20d, 22d) gives 20 on iOS and 22 on
        /// Android or any other platform.
        /// </summary>
        private static T PlatformValue<T>(T iOSValue, T defaultValue)
        {
            return Device.RuntimePlatform == Device.iOS ? iOSValue : defaultValue;
        }

        /// <summary>
        /// Children of the RelativeLayout are added as background image, then the centered content,
        /// then the nav bar stack. Later children draw on top, so the nav bar overlays the window
        /// area. The flex layout's 56-unit bottom margin keeps the centered window clear of that
        /// bar, and App.PlatformScreenScale scales the whole window. The window color is read from
        /// the application resources under "DefaultWindowColor" and cast to Color, so that key must
        /// exist and hold a Color before this runs.
        /// </summary>
        private void InitializeComponent()
        {
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            BackgroundColor = Color.Black;

            var relativeLayout = new RelativeLayout { Padding = new Thickness(0) };

            imgBackground = new CachedImage
            {
                Source = App.BackgroundImage,
                Aspect = Aspect.AspectFill,
                FadeAnimationEnabled = false,
                FadeAnimationDuration = 0,
                FadeAnimationForCachedImages = false
            };
            relativeLayout.Children.Add(imgBackground,
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                heightConstraint: Constraint.RelativeToParent(parent => parent.Height));

            var flexLayout = new FlexLayout
            {
                AlignItems = FlexAlignItems.Center,
                JustifyContent = FlexJustify.Center,
                Margin = new Thickness(0, 0, 0, 56),
                Scale = App.PlatformScreenScale
            };

            var grid = new Grid();
            var scrollView = new Xamarin.Forms.ScrollView();
            var frame = new Frame
            {
                CornerRadius = 16f,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HasShadow = false,
                IsClippedToBounds = true,
                Padding = new Thickness(0)
            };

            layoutWindow = new StackLayout
            {
                BackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["DefaultWindowColor"],
                WidthRequest = 320,
                Padding = new Thickness(16, 16, 16, 16)
            };

            layoutWindow.Children.Add(CreateHeader());
            layoutWindow.Children.Add(CreateGameInterfaceSection());
            layoutWindow.Children.Add(CreateConsoleIPSection());
            layoutWindow.Children.Add(CreateDashboardSection());
            layoutWindow.Children.Add(CreateRecordingSection());
            layoutWindow.Children.Add(CreateLaunchSection());

            frame.Content = layoutWindow;
            scrollView.Content = frame;
            grid.Children.Add(scrollView);
            flexLayout.Children.Add(grid);
            relativeLayout.Children.Add(flexLayout, Constraint.Constant(0), Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Width), Constraint.RelativeToParent(parent => parent.Height));

            var navStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.End,
                BackgroundColor = Color.Transparent
            };
            var navBar = new NavBarView
            {
                VerticalOptions = LayoutOptions.End,
                InputTransparent = false
            };
            navBar.SetValue(NavBarView.LaunchColorProperty, Color.LightSalmon);
            navStack.Children.Add(navBar);
            relativeLayout.Children.Add(navStack,
                yConstraint: Constraint.Constant(0),
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                heightConstraint: Constraint.RelativeToParent(parent => parent.Height));

            Content = relativeLayout;
        }

        /// <summary>
        /// Returns the title row (back button plus title) followed by a one-unit black separator
        /// line.
        /// </summary>
        private View CreateHeader()
        {
            var header = new StackLayout();
            Grid.SetRow(header, 0);

            var titleRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.Transparent,
                Spacing = 16,
                Padding = new Thickness(0),
                Margin = new Thickness(0)
            };

            // The -12 left margin pulls the back glyph toward the window's left edge. Tapping it
            // runs btnCancel_Clicked.
            btnBack = new Button
            {
                Text = "\uF359",
                TextColor = Color.SteelBlue,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(-12, 0, 0, 0),
                Padding = new Thickness(0),
                FontFamily = "FontAwesomeSolid",
                HeightRequest = 24,
                WidthRequest = 48,
                FontSize = PlatformValue(20d, 22d),
                FontAttributes = FontAttributes.Bold
            };
            btnBack.Clicked += btnCancel_Clicked;
            titleRow.Children.Add(btnBack);

            // The title is centered in the space left after the back button. That button is 48
            // wide with a -12 margin, so it takes 36 units, and the 36-unit right margin offsets
            // it to keep the title near the window's middle.
            lblHeader = new Label
            {
                Text = "Launch Options",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.DarkSlateGray,
                FontSize = PlatformValue(16d, 17d),
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 0, 36, 0)
            };
            titleRow.Children.Add(lblHeader);
            header.Children.Add(titleRow);

            var separator = new BoxView
            {
                BackgroundColor = Color.Black,
                HeightRequest = 1
            };
            Grid.SetRow(separator, 0);
            header.Children.Add(separator);

            return header;
        }

        /// <summary>
        /// Game picker section. The selector lists GameInterfaces and two-way tracks
        /// SelectedGameInterface. Below it, a license warning and a setup-guide link each show or
        /// hide from their own boolean property.
        /// </summary>
        private View CreateGameInterfaceSection()
        {
            var section = CreateSection();

            lblGameInterface = CreateCaptionLabel("Sim Racing Game");
            section.Children.Add(lblGameInterface);
            section.Children.Add(CreateSelector("GameInterfaces", "SelectedGameInterface"));

            var licenseWarning = CreateWarningRow();
            // The whole warning row, icon and text together, is visible only while
            // SelectedGameInterfaceNotLicensed is true.
            licenseWarning.SetBinding(IsVisibleProperty, "SelectedGameInterfaceNotLicensed");
            licenseWarning.Children.Add(CreateIconLabel("\uF071", Color.Orange, LayoutOptions.Start));
            licenseWarning.Children.Add(new Label
            {
                Text = "You do not have a license for this game interface!",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Orange,
                FontSize = 10,
                FontAttributes = FontAttributes.None,
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(0, 0, 0, 0)
            });
            section.Children.Add(licenseWarning);

            var setupGuide = CreateLinkRow();
            // The setup-guide link shows only when SelectedGameInterfaceHasSetupUrl is true;
            // tapping it runs ViewSetupGuide_Clicked.
            setupGuide.SetBinding(IsVisibleProperty, "SelectedGameInterfaceHasSetupUrl");
            setupGuide.Children.Add(CreateIconLabel("\uF05A", AccentColor, LayoutOptions.Center));
            var btnSetupGuide = CreateLinkButton("View Telemetry Setup Guide");
            btnSetupGuide.Clicked += ViewSetupGuide_Clicked;
            setupGuide.Children.Add(btnSetupGuide);
            section.Children.Add(setupGuide);

            return section;
        }

        /// <summary>
        /// The entire section, caption included, is hidden unless
        /// SelectedGameRequiresConsoleIPAddress is true.
        /// </summary>
        private View CreateConsoleIPSection()
        {
            var section = CreateSection();
            section.SetBinding(IsVisibleProperty, "SelectedGameRequiresConsoleIPAddress");

            lblConsoleIP = CreateCaptionLabel("Console IP Address");
            section.Children.Add(lblConsoleIP);

            // The button and the value label share the grid's single cell. The label is added
            // second, so it draws over the button.
            var inputGrid = new Grid();

            // The button has empty text, so it only supplies the bordered box and the tap target
            // that runs btnConsoleIP_Clicked.
            var btnConsoleIP = new Button
            {
                Text = "",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 32,
                BackgroundColor = Color.Transparent,
                TextColor = Color.Black,
                BorderWidth = 1,
                BorderColor = Color.LightGray,
                CornerRadius = 4,
                FontSize = PlatformValue(10d, 11d),
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                FontAttributes = FontAttributes.None
            };
            btnConsoleIP.Clicked += btnConsoleIP_Clicked;
            inputGrid.Children.Add(btnConsoleIP);

            // InputTransparent lets taps on the address text pass through to the button
            // underneath.
            var lblConsoleIPValue = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                TextColor = CaptionColor,
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(4, 0, 0, 0),
                InputTransparent = true
            };
            // Shows whatever ConsoleIPAddress holds; the label cannot edit it.
            lblConsoleIPValue.SetBinding(Label.TextProperty, "ConsoleIPAddress");
            inputGrid.Children.Add(lblConsoleIPValue);

            section.Children.Add(inputGrid);
            return section;
        }

        /// <summary>
        /// Dashboard section: a selector with a loading spinner beside it, then an always-visible
        /// "Edit Dashboard" link that runs btnEditDashboard_Clicked.
        /// </summary>
        private View CreateDashboardSection()
        {
            var section = CreateSection();

            lblDashboard = CreateCaptionLabel("Dashboard Layout");
            section.Children.Add(lblDashboard);

            var selectorRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            selectorRow.Children.Add(CreateSelector("Dashboards", "SelectedDashboard"));

            // IsRunning is fixed at true, so IsLoadingDashboards alone decides whether the spinner
            // is seen.
            var loadingIndicator = new ActivityIndicator
            {
                Color = Color.Teal,
                IsRunning = true,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.End
            };
            loadingIndicator.SetBinding(IsVisibleProperty, "IsLoadingDashboards");
            selectorRow.Children.Add(loadingIndicator);
            section.Children.Add(selectorRow);

            var editRow = CreateLinkRow();
            editRow.Children.Add(CreateIconLabel("\uF044", AccentColor, LayoutOptions.Center));
            btnEditDashboard = CreateLinkButton("Edit Dashboard");
            btnEditDashboard.Clicked += btnEditDashboard_Clicked;
            editRow.Children.Add(btnEditDashboard);
            section.Children.Add(editRow);

            return section;
        }

        /// <summary>
        /// Recording section: a selector over RecordingOptions and SelectedRecordingOption, plus a
        /// warning row. Both the warning's visibility and its text come from the view model.
        /// </summary>
        private View CreateRecordingSection()
        {
            var section = CreateSection();

            lblRecordingOptions = CreateCaptionLabel("Recording Options");
            section.Children.Add(lblRecordingOptions);
            section.Children.Add(CreateSelector("RecordingOptions", "SelectedRecordingOption"));

            var recordingWarning = CreateWarningRow();
            recordingWarning.SetBinding(IsVisibleProperty, "ShowRecordingOptionWarning");
            recordingWarning.Children.Add(CreateIconLabel("\uF071", Color.Orange, LayoutOptions.Start));
            var lblWarningText = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Orange,
                FontSize = 10,
                FontAttributes = FontAttributes.None,
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(0, 0, 0, 0)
            };
            // Unlike the fixed license warning, this text is bound, so one row can show different
            // messages.
            lblWarningText.SetBinding(Label.TextProperty, "RecordingOptionWarningText");
            recordingWarning.Children.Add(lblWarningText);
            section.Children.Add(recordingWarning);

            return section;
        }

        private View CreateLaunchSection()
        {
            var section = CreateSection();

            // The 4-unit top padding nudges the label down inside the 40-unit-high button.
            btnLaunch = new Button
            {
                Text = "Launch",
                TextColor = Color.White,
                BackgroundColor = Color.DarkOrange,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(0, 4, 0, 0),
                FontFamily = "FontAwesomeSolid",
                WidthRequest = 150,
                HeightRequest = 40,
                CornerRadius = 4,
                FontSize = PlatformValue(20d, 22d),
                FontAttributes = FontAttributes.Bold
            };
            btnLaunch.Clicked += btnLaunch_Clicked;
            section.Children.Add(btnLaunch);

            return section;
        }

        /// <summary>
        /// Each section stacks its children with no gap and adds 4 units above and below. Between
        /// two sections that gives 8 units plus the window StackLayout's own spacing.
        /// </summary>
        private static StackLayout CreateSection()
        {
            return new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(0, 4, 0, 4)
            };
        }

        /// <summary>
        /// The 16-unit height request keeps warning rows compact under the 10-point warning text.
        /// </summary>
        private static StackLayout CreateWarningRow()
        {
            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HeightRequest = 16
            };
        }

        /// <summary>
        /// Link rows center their icon and button horizontally inside the window.
        /// </summary>
        private static StackLayout CreateLinkRow()
        {
            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
        }

        /// <summary>
        /// Caption placed above each control group, in CaptionColor at size 12.
        /// </summary>
        private static Label CreateCaptionLabel(string text)
        {
            return new Label
            {
                Text = text,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                TextColor = CaptionColor,
                FontSize = 12,
                FontAttributes = FontAttributes.None,
                Margin = new Thickness(0, 0, 0, 0)
            };
        }

        /// <summary>
        /// Draws a single glyph in the FontAwesomeSolid font at size 10. The caller picks the color
        /// and horizontal alignment, Start for warnings and Center for links.
        /// </summary>
        private static Label CreateIconLabel(string glyph, Color color, LayoutOptions horizontalOptions)
        {
            return new Label
            {
                Text = glyph,
                TextColor = color,
                HorizontalOptions = horizontalOptions,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                FontFamily = "FontAwesomeSolid",
                FontSize = 10,
                FontAttributes = FontAttributes.Bold
            };
        }

        /// <summary>
        /// Text-only button styled as a link: transparent background, AccentColor text, size 10.
        /// </summary>
        private static Button CreateLinkButton(string text)
        {
            return new Button
            {
                Text = text,
                BackgroundColor = Color.Transparent,
                TextColor = AccentColor,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 32,
                Margin = new Thickness(0, 0),
                Padding = new Thickness(0, 0, 0, 0),
                FontSize = 10
            };
        }

        /// <summary>
        /// Returns a selector bound to a list path and a selected-item path, so each section passes
        /// only its two property names. PlatformValue(13, 14) infers int and gives 13 on iOS or 14
        /// elsewhere before it is assigned to FontSize.
        /// </summary>
        private static ActionButtonView CreateSelector(string itemsSourcePath, string selectedItemPath)
        {
            var selector = new ActionButtonView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                FontSize = PlatformValue(13, 14)
            };
            selector.SetBinding(ActionButtonView.ItemsSourceProperty, itemsSourcePath);
            selector.SetBinding(ActionButtonView.SelectedItemProperty, selectedItemPath);
            selector.SetValue(ActionButtonView.TextAlignmentProperty, TextAlignment.Start);
            return selector;
        }
    }
}
