/*
 * Builds the account page's view tree in code. A pull-to-refresh wrapper holds a layout that
 * stacks three parts: a full-screen background image, a centered rounded card with an account
 * section and a license section, and a navigation bar. Most displayed values and visibility flags
 * come from bindings to property names on the page's BindingContext, which this code does not set.
 * The view model supplied for the page must therefore expose those names exactly as spelled here.
 * Buttons are wired to click handlers on this page, and the two collection views get their item
 * templates from CreateSubscriptionItemView and CreateCurrentPlanTemplate.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views
{
	public partial class AccountPage : ContentPage
	{
		private CachedImage imgBackground;
		private Button btnBack;
		private Label lblHeader;
		private Grid gridAccount;
		private Label lblUserName;
		private Label lblStorageLabel;
		private Label lblStoragePct;
		private ProgressBar progressStorage;
		private CollectionView collectionViewSubscriptions;
		private CollectionView collectionViewPermanent;

		/// <summary>
		/// Picks a font size by platform: for example, PlatformFontSize (16, 17) returns 16 on iOS
		/// and 17 on Android, UWP or any other platform.
		/// </summary>
		private static double PlatformFontSize (double iOSSize, double defaultSize)
		{
			return Device.RuntimePlatform == Device.iOS ? iOSSize : defaultSize;
		}

		/// <summary>
		/// Reads the shared DefaultWindowColor from the application's resource dictionary. This
		/// needs Application.Current to exist and the key to hold a Color; otherwise the indexer or
		/// the cast throws while the page is being built.
		/// </summary>
		private static Color DefaultWindowColor ()
		{
			return (Color)Application.Current.Resources["DefaultWindowColor"];
		}

		private void InitializeComponent ()
		{
			// Keeps the page inside the iOS safe area so notches and the home indicator do not
			// cover the content; other platforms ignore this setting.
			SetValue (Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
			BackgroundColor = Color.Black;

			var refreshView = new RefreshView ();
			// Pulling down runs LoadItemsCommand. Because IsRefreshing is two-way bound to IsBusy,
			// the pull sets IsBusy to true, and the spinner stays up until the view model sets
			// IsBusy back to false.
			refreshView.SetBinding (RefreshView.CommandProperty, "LoadItemsCommand");
			refreshView.SetBinding (RefreshView.IsRefreshingProperty, "IsBusy", BindingMode.TwoWay);

			var relativeLayout = new RelativeLayout { Padding = new Thickness (0) };

			// Added first to the RelativeLayout, so it is drawn beneath everything else and
			// stretched to the parent's full size. Fades are turned off so the image shows at
			// once, including when it comes from cache.
			imgBackground = new CachedImage {
				Source = App.BackgroundImage,
				Aspect = Aspect.AspectFill,
				FadeAnimationEnabled = false,
				FadeAnimationDuration = 0,
				FadeAnimationForCachedImages = false
			};
			relativeLayout.Children.Add (imgBackground,
				widthConstraint: Constraint.RelativeToParent (parent => parent.Width),
				heightConstraint: Constraint.RelativeToParent (parent => parent.Height));

			// Centers the card on the page. The bottom margin of 56 keeps the card off the bottom
			// strip, and Scale applies App.PlatformScreenScale to the whole card as one transform
			// instead of changing each size below.
			var flexLayout = new FlexLayout {
				AlignItems = FlexAlignItems.Center,
				JustifyContent = FlexJustify.Center,
				Margin = new Thickness (0, 0, 0, 56),
				Scale = App.PlatformScreenScale
			};
			var outerGrid = new Grid { Margin = new Thickness (0, 0, 0, 0) };
			var scrollView = new ScrollView ();
			// Rounded outer card; IsClippedToBounds trims the two section backgrounds to its
			// 16-unit corners.
			var outerFrame = new Frame {
				CornerRadius = 16f,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				HasShadow = false,
				IsClippedToBounds = true,
				Padding = new Thickness (0)
			};
			var contentStack = new StackLayout { Spacing = 0 };

			// Account section
			var accountStack = new StackLayout {
				BackgroundColor = DefaultWindowColor (),
				WidthRequest = 320,
				Padding = new Thickness (16, 16, 16, 8),
				Margin = new Thickness (0)
			};

			var headerStack = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				BackgroundColor = Color.Transparent,
				Spacing = 16,
				Padding = new Thickness (0),
				Margin = new Thickness (0)
			};

			// Icon button drawn with a FontAwesomeSolid glyph. The negative left margin pulls it
			// 12 units toward the card edge, and its font size is 20 on iOS, 32 on UWP and 22
			// elsewhere.
			btnBack = new Button {
				Text = "\uF359",
				TextColor = Color.SteelBlue,
				BackgroundColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.Start,
				Margin = new Thickness (-12, 0, 0, 0),
				Padding = new Thickness (0),
				FontFamily = "FontAwesomeSolid",
				HeightRequest = 24,
				WidthRequest = 48,
				FontSize = Device.RuntimePlatform == Device.iOS ? 20 : Device.RuntimePlatform == Device.UWP ? 32 : 22,
				FontAttributes = FontAttributes.Bold
			};
			btnBack.Clicked += btnBack_Clicked;
			headerStack.Children.Add (btnBack);

			lblHeader = new Label {
				Text = "User Account",
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.Center,
				TextColor = Color.DarkSlateGray,
				FontSize = PlatformFontSize (16, 17),
				Margin = new Thickness (0, 0, 0, 0),
				FontAttributes = FontAttributes.Bold
			};
			headerStack.Children.Add (lblHeader);

			var userIcon = new Label {
				Text = "\uF007",
				TextColor = Color.Gray,
				BackgroundColor = Color.Transparent,
				HorizontalTextAlignment = TextAlignment.End,
				HeightRequest = 24,
				WidthRequest = 48,
				VerticalOptions = LayoutOptions.Center,
				VerticalTextAlignment = TextAlignment.Center,
				Margin = new Thickness (0),
				Padding = new Thickness (0),
				FontFamily = "FontAwesomeSolid",
				FontSize = PlatformFontSize (22, 24),
				FontAttributes = FontAttributes.Bold,
				InputTransparent = true
			};
			Grid.SetRow (userIcon, 0);
			Grid.SetColumn (userIcon, 0);
			headerStack.Children.Add (userIcon);

			accountStack.Children.Add (headerStack);
			accountStack.Children.Add (new BoxView {
				Margin = new Thickness (0, 0, 0, 0),
				BackgroundColor = Color.Black,
				HeightRequest = 1
			});

			var accountFrame = new Frame {
				BorderColor = Color.Black,
				BackgroundColor = Color.FromHex ("#D0FFD0"),
				CornerRadius = 6f,
				Margin = new Thickness (0),
				HasShadow = false
			};
			Grid.SetRowSpan (accountFrame, 2);
			Grid.SetColumnSpan (accountFrame, 3);

			// Three auto-height rows over columns of 56, the remaining width, and 40. Row 0 holds
			// the email across all columns, row 1 holds the storage label, bar and percentage, and
			// row 2 holds the sync status.
			gridAccount = new Grid {
				BackgroundColor = Color.Transparent,
				WidthRequest = 320,
				Margin = new Thickness (16, 12, 16, 12),
				RowSpacing = 0,
				IsVisible = true
			};
			Grid.SetRow (gridAccount, 2);
			gridAccount.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			gridAccount.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			gridAccount.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			gridAccount.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (56) });
			gridAccount.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
			gridAccount.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (40) });

			lblUserName = new Label {
				TextColor = Color.Black,
				BackgroundColor = Color.Transparent,
				FontSize = PlatformFontSize (14, 16),
				FontAttributes = FontAttributes.Bold,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				LineBreakMode = LineBreakMode.TailTruncation
			};
			Grid.SetRow (lblUserName, 0);
			Grid.SetColumn (lblUserName, 0);
			Grid.SetColumnSpan (lblUserName, 3);
			// The email text comes from UserEmail; tail truncation cuts a long address with an
			// ellipsis instead of wrapping it onto a second line.
			lblUserName.SetBinding (Label.TextProperty, "UserEmail");
			gridAccount.Children.Add (lblUserName);

			lblStorageLabel = new Label {
				Text = "Storage:",
				TextColor = Color.FromHex ("#333333"),
				FontSize = PlatformFontSize (12, 14),
				Margin = new Thickness (0, 8, 0, 0),
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetRow (lblStorageLabel, 1);
			Grid.SetColumn (lblStorageLabel, 0);
			// The label, the bar and the percentage text each bind IsVisible on their own. They
			// appear or disappear together only because all three use this one HasStorage
			// property.
			lblStorageLabel.SetBinding (VisualElement.IsVisibleProperty, "HasStorage");
			gridAccount.Children.Add (lblStorageLabel);

			progressStorage = new ProgressBar {
				ProgressColor = Color.Green,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness (0, 10, 0, 0)
			};
			Grid.SetRow (progressStorage, 1);
			Grid.SetColumn (progressStorage, 1);
			// ProgressBar coerces Progress into the range 0 to 1, so AnalysisUsage must be a
			// fraction: 0.35 fills 35 percent of the bar, while 35 is clamped to a full bar. The
			// percentage text beside it comes from AnalysisUsagePct on its own binding, so the
			// view model keeps the two in step.
			progressStorage.SetBinding (ProgressBar.ProgressProperty, "AnalysisUsage");
			progressStorage.SetBinding (VisualElement.IsVisibleProperty, "HasStorage");
			gridAccount.Children.Add (progressStorage);

			lblStoragePct = new Label {
				TextColor = Color.FromHex ("#333333"),
				FontSize = PlatformFontSize (12, 14),
				Margin = new Thickness (0, 8, 0, 0),
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetRow (lblStoragePct, 1);
			Grid.SetColumn (lblStoragePct, 2);
			lblStoragePct.SetBinding (Label.TextProperty, "AnalysisUsagePct");
			lblStoragePct.SetBinding (VisualElement.IsVisibleProperty, "HasStorage");
			gridAccount.Children.Add (lblStoragePct);

			var syncStack = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				Margin = new Thickness (0)
			};
			Grid.SetRow (syncStack, 2);
			Grid.SetColumn (syncStack, 0);
			Grid.SetColumnSpan (syncStack, 3);
			// The whole sync row, including its always-running activity indicator, is shown only
			// while IsSyncing is true.
			syncStack.SetBinding (VisualElement.IsVisibleProperty, "IsSyncing");

			var syncIcon = new Label {
				Text = "\uF093",
				BackgroundColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center,
				VerticalTextAlignment = TextAlignment.Center,
				Margin = new Thickness (0),
				Padding = new Thickness (0),
				FontFamily = "FontAwesomeSolid",
				FontSize = PlatformFontSize (14, 16)
			};
			// The icon's color follows SyncStatusColor, so the view model can signal the sync
			// state without changing the glyph.
			syncIcon.SetBinding (Label.TextColorProperty, "SyncStatusColor");
			syncStack.Children.Add (syncIcon);

			var syncMessage = new Label {
				TextColor = Color.FromHex ("#333333"),
				BackgroundColor = Color.Transparent,
				FontSize = PlatformFontSize (12, 14),
				Margin = new Thickness (8, 0, 0, 0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center
			};
			// Binding paths are matched by name at runtime, so the view model property must be
			// spelled SyncStausMessage exactly. A mismatch leaves the label empty without
			// throwing.
			syncMessage.SetBinding (Label.TextProperty, "SyncStausMessage");
			syncStack.Children.Add (syncMessage);

			syncStack.Children.Add (new ActivityIndicator {
				BackgroundColor = Color.Transparent,
				Color = Color.Teal,
				IsRunning = true,
				WidthRequest = 18,
				HeightRequest = 18,
				HorizontalOptions = LayoutOptions.End
			});
			gridAccount.Children.Add (syncStack);

			accountFrame.Content = gridAccount;
			accountStack.Children.Add (accountFrame);
			contentStack.Children.Add (accountStack);

			// License section
			var licenseStack = new StackLayout {
				BackgroundColor = DefaultWindowColor (),
				WidthRequest = 320,
				Padding = new Thickness (16, 8, 16, 16),
				Margin = new Thickness (0)
			};

			licenseStack.Children.Add (new Label {
				Text = "Primary License",
				TextColor = Color.DarkSlateGray,
				BackgroundColor = Color.Transparent,
				FontSize = PlatformFontSize (14, 16),
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center,
				LineBreakMode = LineBreakMode.TailTruncation
			});
			licenseStack.Children.Add (new BoxView {
				Margin = new Thickness (0, 0, 0, 0),
				BackgroundColor = Color.Black,
				HeightRequest = 1
			});

			// Vertical grid layout with MandatorySingle snapping, so scrolling comes to rest with
			// one item aligned to the end edge of the 50-unit view.
			var subscriptionsLayout = new GridItemsLayout (ItemsLayoutOrientation.Vertical) {
				HorizontalItemSpacing = 10,
				SnapPointsType = SnapPointsType.MandatorySingle,
				SnapPointsAlignment = SnapPointsAlignment.End
			};
			// The DataTemplate wraps CreateSubscriptionItemView, so a fresh item view is created
			// for each entry of LanteTorLicenses, with that entry as its BindingContext. Selection
			// is off, so tapping an item does not select it.
			collectionViewSubscriptions = new CollectionView {
				SelectionMode = SelectionMode.None,
				Margin = new Thickness (0, 4, 0, 4),
				VerticalOptions = LayoutOptions.Start,
				HeightRequest = 50,
				ItemsLayout = subscriptionsLayout,
				ItemTemplate = new DataTemplate (CreateSubscriptionItemView)
			};
			collectionViewSubscriptions.SetBinding (ItemsView.ItemsSourceProperty, "LanteTorLicenses");
			licenseStack.Children.Add (collectionViewSubscriptions);

			var btnExploreOptions = new Button {
				Text = "Explore License Options",
				BackgroundColor = Color.SteelBlue,
				CornerRadius = 6,
				HeightRequest = 32,
				Padding = new Thickness (0),
				Margin = new Thickness (0),
				FontSize = PlatformFontSize (12, 14)
			};
			btnExploreOptions.Clicked += ViewSubscriptionOptions_Clicked;
			licenseStack.Children.Add (btnExploreOptions);

			var otherLicensesStack = new StackLayout ();
			// Hides the Other Licenses heading, its divider and its list together whenever
			// HasOtherLicenses is false.
			otherLicensesStack.SetBinding (VisualElement.IsVisibleProperty, "HasOtherLicenses");
			otherLicensesStack.Children.Add (new Label {
				Text = "Other Licenses",
				TextColor = Color.DarkSlateGray,
				BackgroundColor = Color.Transparent,
				FontSize = PlatformFontSize (14, 16),
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center,
				LineBreakMode = LineBreakMode.TailTruncation
			});
			otherLicensesStack.Children.Add (new BoxView {
				Margin = new Thickness (0, 0, 0, 0),
				BackgroundColor = Color.Black,
				HeightRequest = 1
			});

			// CreateCurrentPlanTemplate is called once here, and the template it returns is reused
			// for every item in SelroLixClassicLicenses shown in this 100-unit-high list.
			collectionViewPermanent = new CollectionView {
				SelectionMode = SelectionMode.None,
				Margin = new Thickness (0, 4, 0, 4),
				VerticalOptions = LayoutOptions.Start,
				HeightRequest = 100,
				ItemTemplate = CreateCurrentPlanTemplate ()
			};
			collectionViewPermanent.SetBinding (ItemsView.ItemsSourceProperty, "SelroLixClassicLicenses");
			otherLicensesStack.Children.Add (collectionViewPermanent);
			licenseStack.Children.Add (otherLicensesStack);

			var btnPurchaseHistory = new Button {
				Text = "View Purchase History",
				BackgroundColor = Color.SteelBlue,
				CornerRadius = 6,
				HeightRequest = 32,
				Padding = new Thickness (0),
				Margin = new Thickness (0),
				FontSize = PlatformFontSize (12, 14)
			};
			btnPurchaseHistory.Clicked += ViewLicenseHistory_Clicked;
			licenseStack.Children.Add (btnPurchaseHistory);

			var btnLogout = new Button {
				Text = "LOGOUT",
				BackgroundColor = Color.FromHex ("#8BC34A"),
				TextColor = Color.White,
				CornerRadius = 6,
				HeightRequest = 32,
				Padding = new Thickness (0),
				Margin = new Thickness (0),
				FontSize = PlatformFontSize (12, 14)
			};
			btnLogout.Clicked += Logout_Clicked;
			licenseStack.Children.Add (btnLogout);

			// A single-cell Grid, so the activity indicator overlaps the right end of the delete
			// button instead of sitting beside it.
			var deleteGrid = new Grid ();
			var btnDeleteAccount = new Button {
				Text = "DELETE ACCOUNT",
				BackgroundColor = Color.DarkRed,
				TextColor = Color.White,
				CornerRadius = 6,
				HeightRequest = 32,
				Padding = new Thickness (0),
				Margin = new Thickness (0),
				FontSize = PlatformFontSize (12, 14)
			};
			btnDeleteAccount.Clicked += DeleteAccount_Clicked;
			// No Command is set on this button, so the CanDelete binding alone decides whether it
			// can be tapped.
			btnDeleteAccount.SetBinding (VisualElement.IsEnabledProperty, "CanDelete");
			deleteGrid.Children.Add (btnDeleteAccount);

			var deletingIndicator = new ActivityIndicator {
				BackgroundColor = Color.Transparent,
				Color = Color.White,
				IsRunning = true,
				WidthRequest = 18,
				HeightRequest = 18,
				HorizontalOptions = LayoutOptions.End,
				Margin = new Thickness (0, 0, 16, 0)
			};
			// Shown only while IsDeleting is true; the 16-unit right margin keeps the spinner
			// inside the button's rounded edge.
			deletingIndicator.SetBinding (VisualElement.IsVisibleProperty, "IsDeleting");
			deleteGrid.Children.Add (deletingIndicator);
			licenseStack.Children.Add (deleteGrid);

			contentStack.Children.Add (licenseStack);

			outerFrame.Content = contentStack;
			scrollView.Content = outerFrame;
			outerGrid.Children.Add (scrollView);
			flexLayout.Children.Add (outerGrid);
			// Added after the background so it is drawn above it, and sized to the whole parent so
			// the FlexLayout has the full page to center the card in.
			relativeLayout.Children.Add (flexLayout, Constraint.Constant (0), Constraint.Constant (0),
				Constraint.RelativeToParent (parent => parent.Width), Constraint.RelativeToParent (parent => parent.Height));

			// Navigation bar
			var navStack = new StackLayout {
				VerticalOptions = LayoutOptions.End,
				BackgroundColor = Color.Transparent
			};
			var navBar = new NavBarView ();
			navBar.SetValue (NavBarView.AccountColorProperty, Color.LightSalmon);
			navStack.Children.Add (navBar);
			// Added last so it is drawn on top. The stack spans the whole page, and
			// VerticalOptions.End pushes the NavBarView to the bottom of it; AccountColorProperty
			// is given LightSalmon for this page.
			relativeLayout.Children.Add (navStack,
				yConstraint: Constraint.RelativeToParent (parent => parent.Height * 0),
				widthConstraint: Constraint.RelativeToParent (parent => parent.Width * 1),
				heightConstraint: Constraint.RelativeToParent (parent => parent.Height * 1));

			// The RefreshView set up at the start becomes the page content, wrapping the
			// background, the card and the nav bar.
			refreshView.Content = relativeLayout;
			Content = refreshView;
		}
	}
}
