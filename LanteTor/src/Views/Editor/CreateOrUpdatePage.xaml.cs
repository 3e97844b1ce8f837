/*
 * Shows a modal popup, built entirely in code, where the user sets a page's name, orientation,
 * background, resize mode and design size, to create a page or update one. The constructor builds
 * the control tree, sets the header and main button captions from the create flag, and then makes
 * a CreatePageViewModel its BindingContext, so every bound control reads and writes that one view
 * model. Button events forward to parameterless tapped methods, which change the view model or
 * open further popups. Confirming checks the name, builds PageProperties from the view model and
 * sets Result to true before the popup is removed. Backing out sets Result to false, and
 * OnDisappearing then sets Completed, so a caller can read Result and PageProperties once
 * Completed is true.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using LanteTor.Services;
using LanteTor.ViewModels;
using LanteTor.Views.Editor.Common;
using System;
using TelemetryInterfaces;
using TelemetryRendering;
using TelemetryRendering.Editor;
using TelemetryRendering.Components;
using TelemetryRendering.Layouts;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views.Editor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateOrUpdatePage : PopUpBase, IPopupPage
    {
        #region Properties
        /// <summary>
        /// Created once in the constructor and shared by the bindings and by every tapped method,
        /// all of which read it without a null check.
        /// </summary>
        private CreatePageViewModel _viewModel;

        /// <summary>
        /// True if the user confirmed (Create / Save), false if cancelled
        /// </summary>
        public bool Result { get; set; }

        /// <summary>
        /// True once the popup has closed
        /// </summary>
        public bool Completed { get; private set; }

        /// <summary>
        /// The page settings as confirmed; null until the user confirms
        /// </summary>
        public EditablePageProperties PageProperties { get; private set; }
        #endregion

        #region Constructor

        /// <summary>
        /// The view model is created after InitializeComponent, yet the bindings resolve once it
        /// becomes the BindingContext.
        /// </summary>
        public CreateOrUpdatePage(EditablePageProperties pageInfo, bool bIsCreate)
        {
            // This must run first because it creates lblHeader and btnCreateOrSave, whose text the
            // next lines overwrite; without it those fields would be null.
            InitializeComponent();

            // InitializeComponent already sets the safe area; this repeats it.
            On<iOS>().SetUseSafeArea(true);

            // Only the header text and the main button caption differ between create and update;
            // the rest of the form is the same in both modes.
            lblHeader.Text = bIsCreate ? LanteTor.Shared.Strings.Editor_Pages_CreatePageSettings : LanteTor.Shared.Strings.Editor_Pages_UpdatePageSettings;
            btnCreateOrSave.Text = bIsCreate ? LanteTor.Shared.Strings.Editor_Button_Create : LanteTor.Shared.Strings.Editor_Button_Save;
            _viewModel = new CreatePageViewModel(pageInfo);
            
            // The bindings were created in InitializeComponent with path strings only, so
            // assigning the context last makes all of them resolve against this view model
            // together.
            BindingContext = _viewModel;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Completed is set however the popup is dismissed.
            Completed = true;
        }

        /// <summary>
        /// Returning true tells Xamarin.Forms that the hardware back press is handled, so the
        /// default back navigation does not run and the popup closes through Back_Tapped with
        /// Result false.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Back_Tapped();
            return true;
        }
        #endregion

        #region Layout

        /// <summary>
        /// InitializeComponent builds these; the constructor retitles lblHeader and
        /// btnCreateOrSave, and the others keep references to parts of the tree.
        /// </summary>
        private FlexLayout layout;
        private StackLayout pageStackLayout;
        private Button btnBack;
        private Xamarin.Forms.Label lblHeader;
        private StackLayout layoutError;
        private Button btnCreateOrSave;

        /// <summary>
        /// Builds the whole popup in code. The background cannot close it, so it is dismissed only
        /// through the back button or the view model.
        /// </summary>
        private void InitializeComponent()
        {
            On<iOS>().SetUseSafeArea(true);
            CloseWhenBackgroundIsClicked = false;
            BackgroundInputTransparent = false;

            // Header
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
                FontSize = Device.RuntimePlatform == Device.iOS ? 20 : Device.RuntimePlatform == Device.UWP ? 32 : 22,
                FontAttributes = FontAttributes.Bold
            };
            btnBack.Clicked += Back_Clicked;

            lblHeader = new Xamarin.Forms.Label
            {
                Text = "Create a new page",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.DarkSlateGray,
                FontSize = PlatformFontSize(13, 17),
                Margin = new Thickness(0, 0, 36, 0),
                FontAttributes = FontAttributes.Bold
            };

            var headerLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.Transparent,
                Spacing = 16,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                Children = { btnBack, lblHeader }
            };

            var topLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                Children =
                {
                    headerLayout,
                    new BoxView
                    {
                        Margin = new Thickness(0),
                        BackgroundColor = Color.Black,
                        HeightRequest = 1
                    }
                }
            };

            // Settings grid
            var settingsGrid = new Grid
            {
                RowSpacing = 4,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(40) },
                    new RowDefinition { Height = new GridLength(40) },
                    new RowDefinition { Height = new GridLength(40) },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(40) },
                    new RowDefinition { Height = new GridLength(40) },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(80) },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            // Name
            AddToGrid(settingsGrid, CreateFieldLabel("Name"), 0, 0);

            var nameEntry = new Xamarin.Forms.Entry
            {
                Placeholder = "Name",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.Black,
                BackgroundColor = Color.Transparent,
                FontSize = PlatformFontSize(15, 16),
                Margin = new Thickness(0),
                FontAttributes = FontAttributes.None
            };
            nameEntry.SetBinding(Xamarin.Forms.Entry.TextProperty, "PageName");
            AddToGrid(settingsGrid, nameEntry, 0, 1);

            // Orientation
            AddToGrid(settingsGrid, CreateFieldLabel("Orientation"), 1, 0);

            var orientationLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    CreateOrientationButton("Landscape", "ButtonLandscapeBGColor", Landscape_Clicked),
                    CreateOrientationButton("Portrait", "ButtonPortraitBGColor", Portrait_Clicked)
                }
            };
            AddToGrid(settingsGrid, orientationLayout, 1, 1);

            // Background
            AddToGrid(settingsGrid, CreateFieldLabel("Background"), 2, 0);

            var backgroundLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 4,
                Children =
                {
                    CreateSelector("PageBackgrounds", "SelectedPageBackground"),
                    CreateIconButton("\uF3FD", PageBackgroundShiftLights_Clicked)
                }
            };
            AddToGrid(settingsGrid, backgroundLayout, 2, 1);

            // Background colour
            var backgroundColorLabel = CreateFieldLabel("Background Color");
            backgroundColorLabel.SetBinding(IsVisibleProperty, "ShowBackgroundColor");
            AddToGrid(settingsGrid, backgroundColorLabel, 3, 0);

            var colorButton = new ColorButtonView();
            colorButton.SetBinding(ColorButtonView.SelectedColorProperty, "BackgroundColor");
            colorButton.SetValue(ColorButtonView.AllowNoneProperty, false);
            colorButton.SetValue(ColorButtonView.AllowOpacityProperty, false);

            var backgroundColorLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 4,
                Children = { colorButton }
            };
            backgroundColorLayout.SetBinding(IsVisibleProperty, "ShowBackgroundColor");
            AddToGrid(settingsGrid, backgroundColorLayout, 3, 1);

            // Resize mode
            AddToGrid(settingsGrid, CreateFieldLabel("Resize Mode"), 4, 0);

            var resizeModeLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 4,
                Children =
                {
                    CreateSelector("PageResizeMethods", "SelectedPageResizeMethod"),
                    CreateIconButton("\uF05A", ResizeModeInfo_Clicked)
                }
            };
            AddToGrid(settingsGrid, resizeModeLayout, 4, 1);

            // Design size
            AddToGrid(settingsGrid, CreateFieldLabel("Design Size"), 5, 0);
            AddToGrid(settingsGrid, CreateSelector("DesignSizes", "SelectedDesignSize"), 5, 1);

            // Custom size
            var widthLabel = CreateFieldLabel("Width");
            widthLabel.VerticalOptions = LayoutOptions.Center;
            widthLabel.SetBinding(IsVisibleProperty, "CustomSizeVisible");
            AddToGrid(settingsGrid, widthLabel, 6, 0);

            var heightLabel = new Xamarin.Forms.Label
            {
                Text = "Height",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.DarkSlateGray,
                BackgroundColor = Color.Transparent,
                FontSize = PlatformFontSize(10, 11),
                Margin = new Thickness(0),
                FontAttributes = FontAttributes.None
            };

            var customSizeLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    CreateSizeInput("Page Width", "CustomPageWidth"),
                    heightLabel,
                    CreateSizeInput("Page Height", "CustomPageHeight")
                }
            };
            customSizeLayout.SetBinding(IsVisibleProperty, "CustomSizeVisible");
            AddToGrid(settingsGrid, customSizeLayout, 6, 1);

            var settingsScroll = new Xamarin.Forms.ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                Content = settingsGrid
            };

            // Error
            var errorLabel = new Xamarin.Forms.Label
            {
                TextColor = Color.Red,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 14
            };
            errorLabel.SetBinding(Xamarin.Forms.Label.TextProperty, "ErrorMessage");

            layoutError = new StackLayout
            {
                Children = { errorLabel }
            };
            layoutError.SetBinding(IsVisibleProperty, "IsError");

            var bodyLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = { settingsScroll, layoutError }
            };

            // Footer
            btnCreateOrSave = new Button
            {
                Text = "Create / Save",
                BackgroundColor = Color.Orange,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HeightRequest = 40,
                WidthRequest = 96,
                Padding = new Thickness(0),
                FontSize = 16
            };
            btnCreateOrSave.Clicked += CreateOrSave_Clicked;

            var footerLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.End,
                Children =
                {
                    new BoxView
                    {
                        BackgroundColor = Color.Gray,
                        HeightRequest = 1,
                        Margin = new Thickness(0, 4, 0, 4)
                    },
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        BackgroundColor = Color.Transparent,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.End,
                        Margin = new Thickness(0, 0, 0, 8),
                        Children = { btnCreateOrSave }
                    }
                }
            };

            pageStackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["DefaultWindowColor"],
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 320,
                Padding = new Thickness(16, 16, 16, 0),
                MinimumHeightRequest = 200,
                Children = { topLayout, bodyLayout, footerLayout }
            };

            var frame = new Frame
            {
                CornerRadius = 16,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HasShadow = false,
                IsClippedToBounds = true,
                Padding = new Thickness(0),
                Margin = new Thickness(0, 8, 0, 8),
                Content = pageStackLayout
            };

            layout = new FlexLayout
            {
                AlignItems = FlexAlignItems.Center,
                JustifyContent = FlexJustify.Center,
                Scale = App.PlatformScreenScale,
                Children =
                {
                    new Grid
                    {
                        Children = { frame }
                    }
                }
            };

            Content = layout;
        }

        /// <summary>
        /// Returns the iOS size only on iOS; every other platform, Android and UWP included, gets
        /// the default size.
        /// </summary>
        private static double PlatformFontSize(double iOSSize, double defaultSize)
        {
            return Device.RuntimePlatform == Device.iOS ? iOSSize : defaultSize;
        }

        /// <summary>
        /// Sets row and column before adding, so the child is placed in its cell when it enters the
        /// grid.
        /// </summary>
        private static void AddToGrid(Grid grid, View view, int row, int column)
        {
            Grid.SetRow(view, row);
            Grid.SetColumn(view, column);
            grid.Children.Add(view);
        }

        private static Xamarin.Forms.Label CreateFieldLabel(string text)
        {
            // Labels for the fixed 80-unit left column of the settings grid; the font is 10 on iOS
            // and 11 elsewhere.
            return new Xamarin.Forms.Label
            {
                Text = text,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.DarkSlateGray,
                BackgroundColor = Color.Transparent,
                FontSize = PlatformFontSize(10, 11),
                Margin = new Thickness(0),
                FontAttributes = FontAttributes.None
            };
        }

        /// <summary>
        /// The background colour is bound by path, so the view model decides which orientation
        /// button looks selected.
        /// </summary>
        private static Button CreateOrientationButton(string text, string backgroundColorPath, EventHandler clicked)
        {
            var button = new Button
            {
                Text = text,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 80,
                HeightRequest = 32,
                TextColor = Color.Black,
                FontSize = PlatformFontSize(10, 11),
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                FontAttributes = FontAttributes.None
            };
            // The path names a view model property, so the view model must expose a colour under
            // each of ButtonLandscapeBGColor and ButtonPortraitBGColor, or the binding has no
            // effect.
            button.SetBinding(BackgroundColorProperty, backgroundColorPath);
            button.Clicked += clicked;
            return button;
        }

        private static Button CreateIconButton(string glyph, EventHandler clicked)
        {
            // The glyph is drawn with the FontAwesomeSolid family, so the text is an icon code
            // point rather than words.
            var button = new Button
            {
                Text = glyph,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 32,
                HeightRequest = 40,
                TextColor = Color.DarkSlateGray,
                BackgroundColor = Color.Transparent,
                FontFamily = "FontAwesomeSolid",
                FontSize = PlatformFontSize(15, 16),
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                FontAttributes = FontAttributes.None
            };
            button.Clicked += clicked;
            return button;
        }

        /// <summary>
        /// Binds both the item list and the selection, so the selector stays in step with the view
        /// model.
        /// </summary>
        private static ActionButtonView CreateSelector(string itemsSourcePath, string selectedItemPath)
        {
            // The int cast drops any fraction, and 10 and 11 are whole numbers, so the sizes pass
            // through unchanged.
            var selector = new ActionButtonView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                FontSize = (int)PlatformFontSize(10, 11)
            };
            selector.SetBinding(ActionButtonView.ItemsSourceProperty, itemsSourcePath);
            selector.SetBinding(ActionButtonView.SelectedItemProperty, selectedItemPath);
            // Alignment and font style are set as fixed values, not bindings, so the view model
            // cannot change them.
            selector.SetValue(ActionButtonView.TextAlignmentProperty, TextAlignment.Start);
            selector.SetValue(ActionButtonView.FontAttributesProperty, FontAttributes.None);
            return selector;
        }

        /// <summary>
        /// The prompt title is the caption shown when the number is edited; the value binds to the
        /// given view model path.
        /// </summary>
        private static NumberButtonView CreateSizeInput(string promptTitle, string valuePath)
        {
            // As in CreateSelector, the int cast leaves the whole-number sizes 15 and 16
            // unchanged.
            var input = new NumberButtonView
            {
                WidthRequest = 64,
                BackgroundColor = Color.Transparent,
                FontSize = (int)PlatformFontSize(15, 16)
            };
            input.SetValue(NumberButtonView.PromptTitleProperty, promptTitle);
            input.SetBinding(NumberButtonView.ValueProperty, valuePath);
            // Custom width and height are limited to 360..3840 by the input control, so values
            // outside that range are not meant to reach the view model through this control.
            input.SetValue(NumberButtonView.MinValueProperty, 360);
            input.SetValue(NumberButtonView.MaxValueProperty, 3840);
            input.SetValue(NumberButtonView.TextAlignmentProperty, TextAlignment.Center);
            input.SetValue(NumberButtonView.FontAttributesProperty, FontAttributes.None);
            return input;
        }

        #endregion

        #region Events
        /// <summary>
        /// Each event handler only forwards to a parameterless method, so code such as
        /// OnBackButtonPressed can start the same action without a sender or arguments.
        /// </summary>
        void PageBackgroundShiftLights_Clicked(System.Object sender, System.EventArgs e)
        {
            // This call has no arguments, so it binds to the parameterless overload below; it does
            // not call itself.
            PageBackgroundShiftLights_Clicked();
        }

        void CreateOrSave_Clicked(System.Object sender, System.EventArgs e)
        {
            CreateOrSaveTapped();
        }

        void Back_Clicked(System.Object sender, System.EventArgs e)
        {
            Back_Tapped();
        }

        void Landscape_Clicked(System.Object sender, System.EventArgs e)
        {
            Landscape_Tapped();
        }
        void Portrait_Clicked(System.Object sender, System.EventArgs e)
        {
            Portrait_Tapped();
        }

        /// <summary>
        /// No button in this layout hooks this handler.
        /// </summary>
        void ShowLightsPatternInfo_Clicked(System.Object sender, System.EventArgs e)
        {
            ShowLightsPatternInfo_Tapped();
        }

        void ResizeModeInfo_Clicked(System.Object sender, System.EventArgs e)
        {
            ResizeModeInfo_Tapped();
        }
        #endregion

        #region Event Methods


        /// <summary>
        /// The background selection change itself happens in the view model.
        /// </summary>
        private async void PageBackgroundShiftLights_Clicked()
        {
            // The page's background shift lights are edited like a component's parameters.
            var props = new TelemetryRendering.Components.EditableComponentProperties(Guid.Empty)
            {
                ComponentParams = _viewModel.PageBackgroundShiftIndicatorParams
            };
            // ComponentPropertiesPage takes its views as a list, so the single shift indicator
            // editor is wrapped in a one-item list.
            var page = new ComponentPropertiesPage(new System.Collections.Generic.List<ContentView> { new ShiftIndicator.PageBackgroundShiftIndicatorParamsView(props) });
            // Because this method is async void, the await pauses only this method; the click
            // handler that started it has already returned.
            await PopupManager.ShowPageAsPopup(page);
        }

        private void Back_Tapped()
        {
            // Result is set before removal begins, so it already holds false when OnDisappearing
            // later sets Completed.
            Result = false;
            // The removal task is not awaited, so the handler returns before the popup has closed.
            Navigation.RemovePopupPageAsync(this);
        }

        private void Landscape_Tapped()
        {
            // Only the view model's orientation changes here; the width and height are put in
            // order for it later, in CreateOrSaveTapped.
            _viewModel.Orientation = PageOrientation.Landscape;
        }

        private void Portrait_Tapped()
        {
            _viewModel.Orientation = PageOrientation.Portrait;
        }

        /// <summary>
        /// Collects the settings into PageProperties and closes with a confirmed result. Design
        /// sizes are listed long side first, so a portrait page swaps them.
        /// </summary>
        private async void CreateOrSaveTapped()
        {
            // A blank or whitespace-only name blocks saving. The popup stays open so the user can
            // correct it.
            if (string.IsNullOrWhiteSpace(_viewModel.PageName))
            {
                // The await keeps the method paused until the alert closes, and the return leaves
                // Result and PageProperties as they were.
                await PopupManager.ShowAlert(this, LanteTor.Shared.Strings.Editor_Pages_UpdatePageSettings, LanteTor.Shared.Strings.Editor_Validation_Common_MustSpecifyPageName, LanteTor.Shared.Strings.Popup_Button_Close);
                return;
            }
            // The custom values are used when the custom fields are visible; otherwise the
            // selected design size is used, falling back to the custom values if no size is
            // selected.
            int width = _viewModel.CustomSizeVisible ? _viewModel.CustomPageWidth : _viewModel.SelectedDesignSize?.Width ?? _viewModel.CustomPageWidth;
            int height = _viewModel.CustomSizeVisible ? _viewModel.CustomPageHeight : _viewModel.SelectedDesignSize?.Height ?? _viewModel.CustomPageHeight;
            // Example: a 1920x1080 size in Portrait gives longSide 1920 and shortSide 1080, so
            // DesignWidth is 1080 and DesignHeight 1920; a custom 800x1200 in Landscape becomes
            // 1200x800.
            int longSide = Math.Max(width, height);
            int shortSide = Math.Min(width, height);
            bool bPortrait = _viewModel.Orientation == PageOrientation.Portrait;

            // A new object is built, so the properties passed to the constructor are not written
            // here. With no resize selection the method defaults to AspectScaleThenResize. A null
            // or transparent colour is stored as null; any other colour is turned into a hex
            // string and parsed into an SKColor.
            PageProperties = new EditablePageProperties()
            {
                PageName = _viewModel.PageName,
                PageOrientation = _viewModel.Orientation,
                PageResizeMethod = _viewModel.SelectedPageResizeMethod?.EnumValue ?? PageResizeMethods.AspectScaleThenResize,
                DesignWidth = bPortrait ? shortSide : longSide,
                DesignHeight = bPortrait ? longSide : shortSide,
                BackgroundImage = _viewModel.SelectedPageBackground?.Value?.ResourcePath,
                BackgroundColor = (_viewModel.BackgroundColor == null || _viewModel.BackgroundColor == Color.Transparent) ? null
                    : new SKColorEx(SkiaSharp.SKColor.Parse(_viewModel.BackgroundColor.Value.ToHex())),
                BackgroundShiftIndicatorParams = _viewModel.PageBackgroundShiftIndicatorParams
            };

            // As in Back_Tapped, Result is final before removal, so it is already set when
            // OnDisappearing sets Completed.
            Result = true;
            Navigation.RemovePopupPageAsync(this);
        }

        private void ShowLightsPatternInfo_Tapped()
        {
            // The lights pattern is shown in its editor.
            PageBackgroundShiftLights_Clicked();
        }

        private async void ResizeModeInfo_Tapped()
        {
            // The alert body is whatever ResizeModeInfo on the view model holds when the button is
            // tapped.
            await PopupManager.ShowAlert(this, "Resize Mode", _viewModel.ResizeModeInfo, LanteTor.Shared.Strings.Message_Button_Close);
        }

        #endregion

    }
}
