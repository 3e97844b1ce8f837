/*
 * Shows a live telemetry dashboard drawn on a Skia view and fed by the launch profile's interface
 * reader. OnAppearing subscribes to reader, connectivity and view events, starts the reader and a
 * one-second housekeeping timer, loads the dashboard and builds one button per usable page;
 * OnDisappearing detaches those handlers and stops the timer and reader. Each telemetry update
 * marks the feed active, may turn the telemetry into a page-navigation input, pushes the data into
 * _helper and asks the view to redraw. Page changes from buttons, taps and mapped inputs all end
 * in PageButton_Clicked, which tracks the current page through _lastSelectedPageButton and the
 * ordered button list. The timer hides stale alerts and turns off the active and keep-screen-on
 * state once telemetry stops arriving.
 */
using FFImageLoading.Forms;
using SyreBex.Enums;
using SelroLix.Shared.Logging;
using LanteTor.Helpers;
using LanteTor.Helpers.Platforms;
using LanteTor.Resources;
using LanteTor.Shared.Helpers;
using LanteTor.Shared.Profiles;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces;
using TelemetryInterfaces.ButtonMappings;
using TelemetryInterfaces.CustomEventArgs;
using TelemetryRendering;
using TelemetryRendering.Layouts;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class DashLayoutForm : RenderCompatiblePageBase
  {
    private ILog _log = null;
    private LaunchProfile _launchProfile = null;
    private Dashboard _dashboard;
    private ICustomSkiaView _view;
    /// <summary>
    /// Written on each update and reset but not read anywhere in this class.
    /// </summary>
    private int _lastLap = 0;
    /// <summary>
    /// Becomes true on the first update and false again once no update has arrived for
    /// _timeout_Telemetry; it decides whether the IP info panel is shown.
    /// </summary>
    private bool _bTelemetryReceived = false;
    /// <summary>
    /// Starts at construction time, so the keep-screen-on timeout also counts from page creation
    /// when no telemetry ever arrives.
    /// </summary>
    private DateTime _lastTelemetryEventDateTimeUTC = DateTime.UtcNow;
    private Telemetry _lastTelemetry = null;
    private System.Timers.Timer _activityTimer;
    private DateTime _lastDisplayUpdateDateTime = DateTime.MinValue;
    private TimeSpan _timeout_Telemetry = TimeSpan.FromMinutes(15);
    private TimeSpan _timeout_KeepScreenOn = TimeSpan.FromMinutes(15);
    /// <summary>
    /// Set when the alert is shown and cleared when it is hidden; the housekeeping timer reads it
    /// to hide the alert after five seconds.
    /// </summary>
    private DateTime? _layoutAlertDisplayedDateTimeUTC = null;
    private Button _lastSelectedPageButton = null;
    /// <summary>
    /// Maps each page button to its dashboard page, so a click can find the page to load.
    /// </summary>
    private Dictionary<Button, DashboardPage> _pageButtons = new Dictionary<Button, DashboardPage>();
    /// <summary>
    /// Same buttons in creation order; next, previous and numbered navigation index into this list.
    /// </summary>
    private List<Button> _pageButtonsOrdered = new List<Button>();
    public bool IsConsoleIPKnown { get; set; } = false;
    public Func<string, string, string, Task> ShowAlertHook { get; set; }
    public Action CloseFormHook { get; set; }
    public bool Busy;
    public string PageTitle { get; set; } = "Dashboard Renderer";
    private bool _backingStore_KeepScreenOn = false;
    /// <summary>
    /// Only a real change is applied, and the device setting is written on the main thread because
    /// the setter is also reached from the timer's thread-pool callback.
    /// </summary>
    public bool KeepScreenOn
    {
      get => _backingStore_KeepScreenOn;
      set
      {
        if (value != _backingStore_KeepScreenOn)
        {
          _backingStore_KeepScreenOn = value;
          Device.BeginInvokeOnMainThread(() =>
          {
            DeviceDisplay.KeepScreenOn = _backingStore_KeepScreenOn;
          });
        }
      }
    }

    public DashLayoutForm(LaunchProfile launchProfile, Color? bgColor = null, Color? fgColor = null)
    {
      _launchProfile = launchProfile;
      // The logger name carries the game name, or "[null]" when the launch profile has no
      // interface reader.
      _log = LogFactory.CreateLogger(SyreBex.AppLogging.LogCategory.Interface, $"XF.DashLayoutForm[{launchProfile.InterfaceReader?.GameName ?? "[null]"}]");
      // Falls back to the default dashboard when the profile has none, so later code can expect a
      // dashboard.
      _dashboard = launchProfile.Dashboard ?? RenderLayoutHelper.GetDefaultDashboard();

      InitializeComponent();

      if (DeviceInfo.Platform == DevicePlatform.iOS)
      {
        // Unable to get CustomSKGLView to get red of black bars on landscape alignment on iOS.   To be revisited later.
        _view = new CustomSKCanvasView();
      }
      else
      {
        _view = new CustomSKGLView();
      }

      // The chosen Skia view is hosted in the container grid from the markup.
      gridSkiaContainer.Children.Add(_view as View);
      layoutClickInfo.HeightRequest = MenuClickAreaHeight;

      // Custom color overrides
      if (bgColor != null)
      {
        layoutClickInfo.BackgroundColor = bgColor.Value;
        layoutMenu.BackgroundColor = bgColor.Value;
      }

      // Custom color overrides
      if (fgColor != null)
      {
        lineMenuTop.BackgroundColor = fgColor.Value;
        btnClose.TextColor = fgColor.Value;
        btnHideMenu.TextColor = fgColor.Value;

        lineClickInfoTop.BackgroundColor = fgColor.Value;
        lblClickHere.TextColor = fgColor.Value;
      }

      // The console address is shown only when the reader already knows it, and IsConsoleIPKnown
      // records that for the bindings.
      if (!string.IsNullOrEmpty(_launchProfile.InterfaceReader.GameIPAddress))
      {
        lblConsoleIPAddress.Text = _launchProfile.InterfaceReader.GameIPAddress;
        IsConsoleIPKnown = true;
      }

      // Bindings in the markup resolve against this page's own properties, such as
      // IsConsoleIPKnown and PageTitle.
      BindingContext = this;

      // With AutoReset off, each tick fires once and the handler restarts it in its finally block,
      // so ticks never overlap even if a tick runs long.
      _activityTimer = new System.Timers.Timer(1000);
      _activityTimer.AutoReset = false;
      _activityTimer.Elapsed += _activityTimer_Elapsed;
    }

    #region Overrides

    protected override void OnAppearing()
    {
      OnShowMenuToggle += DashLayoutForm_OnShowMenuToggle;
      OnPageClicked += DashLayoutForm_OnPageClicked;

      // Initialise receives the container and view before the dashboard is loaded into _helper
      // further down.
      Initialise(gridSkiaContainer, _view, _launchProfile.ShiftAlertOption);

      Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
      UpdateWifiConnectivityState();

      _view.SizeChanged += OnView_SizeChanged;

      _activityTimer?.Start();

      // Assign Images
      ResourceHelper resourceHelper = new ResourceHelper();
      imgInterfaceLogo.Source = resourceHelper.GetInterfaceLogo(_launchProfile.InterfaceReader.InterfaceCode);
      imgAlert.Source = resourceHelper.GetResource(ResourceHelper.ResourceLocation.TelemetryRendering, "warning64x64.png");

      // Handlers are attached before Start so that events raised as soon as the reader starts are
      // not lost.
      _launchProfile.InterfaceReader.OnInterfaceStatusUpdate += _if_OnInterfaceStatusUpdate;
      _launchProfile.InterfaceReader.OnReset += _if_OnReset;
      _launchProfile.InterfaceReader.OnUpdateUI += _if_OnUpdate;
      _launchProfile.InterfaceReader.OnTelemetryFormatInvalid += _if_OnTelemetryFormatInvalid;

      try
      {
        _launchProfile.InterfaceReader.Start();
        // Busy is set only when Start did not throw.
        Busy = true;
      }
      catch (Exception ex)
      {
        _log.AddExceptionLog("OnAppearing Exception", ex);
        // The alert goes through the host's hook if one is set, otherwise the page's own
        // DisplayAlert; neither task is awaited.
        if (ShowAlertHook != null)
        {
          ShowAlertHook(LanteTor.Resources.Strings.Message_Description_InitNetworkError, ex.Message, LanteTor.Resources.Strings.Message_Button_Ok);
        }
        else
        {
          DisplayAlert(LanteTor.Resources.Strings.Message_Description_InitNetworkError, ex.Message, LanteTor.Resources.Strings.Message_Button_Ok);
        }
      }

      // Configure initial dashboard
      _helper.LoadDashboard(_dashboard, _launchProfile.UOM_Fuel, _launchProfile.UOM_Pressure, _launchProfile.UOM_Speed, _launchProfile.UOM_Temperature);
      // Buttons are built after the dashboard is loaded, and the first one is marked selected.
      CreatePageButtons();

      // iOS Roaming network trigger
      NetworkHelper.iOS14NetworkPermissionsTrigger();

      base.OnAppearing();

      // Sets the menu clickable area to be a little bit more obvious to the caller, initially.
      // Otherwise fade it away after a period of time.
      layoutClickInfo.Opacity = 1;
      // After five seconds the tap hint fades to transparent over one second, but only if it is
      // still visible, because opening the menu hides it.
      Task.Run(async () =>
      {
        await Task.Delay(TimeSpan.FromSeconds(5));
        Device.BeginInvokeOnMainThread(() =>
        {
          if (layoutClickInfo?.IsVisible == true)
          {
            layoutClickInfo?.FadeTo(0, 1000, Easing.CubicIn);
          }
        });
      });
    }

    /// <summary>
    /// Detaches everything attached in OnAppearing, so the page can appear again without handlers
    /// being added twice.
    /// </summary>
    protected override void OnDisappearing()
    {
      OnShowMenuToggle -= DashLayoutForm_OnShowMenuToggle;
      OnPageClicked -= DashLayoutForm_OnPageClicked;

      _activityTimer?.Stop();

      Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
      _view.SizeChanged -= OnView_SizeChanged;

      // Lets the device sleep again once the dashboard is gone.
      KeepScreenOn = false;

      try
      {
        // A failure to stop is only logged, so the reader's handlers below are still removed.
        _launchProfile.InterfaceReader.Stop();
      }
      catch (Exception ex)
      {
        _log.AddExceptionLog("OnDisappearing[Stop Interface] Exception", ex);
      }
      _launchProfile.InterfaceReader.OnInterfaceStatusUpdate -= _if_OnInterfaceStatusUpdate;
      _launchProfile.InterfaceReader.OnTelemetryFormatInvalid -= _if_OnTelemetryFormatInvalid;
      _launchProfile.InterfaceReader.OnReset -= _if_OnReset;
      _launchProfile.InterfaceReader.OnUpdateUI -= _if_OnUpdate;

      base.OnDisappearing();
    }

    /// <summary>
    /// Portrait and landscape can have different usable pages, so the buttons are rebuilt;
    /// selection goes back to the first new button.
    /// </summary>
    protected override void OnOrientationChanged(object sender, EventArgs e)
    {
      if (_dashboard == null)
      {
        return;
      }

      // Rotate everything based on orientation changes
      CreatePageButtons();

      base.OnOrientationChanged(sender, e);
    }

    /// <summary>
    /// Removes and unhooks any old buttons, then creates one button per page that GetUsablePages
    /// returns for the current canvas orientation, styled from btnPageTemplate.
    /// </summary>
    private void CreatePageButtons()
    {
      // Clean up
      if (_pageButtons.Count > 0)
      {
        foreach (Button button in _pageButtons.Keys)
        {
          button.Clicked -= PageButton_Clicked;
          layoutPages.Children.Remove(button);
        }

        _pageButtons.Clear();
        _pageButtonsOrdered.Clear();
      }

      if (_dashboard == null)
      {
        return;
      }

      // Create buttons
      foreach (var page in _dashboard.GetUsablePages(_helper.IsCanvasLandscape ? PageOrientation.Landscape : PageOrientation.Portrait, true))
      {
        // Create button
        var button = new Button
        {
          Text = string.IsNullOrEmpty(page.PageSymbol) ? $"{page.SortID + 1}" : page.PageSymbol,   // Numeric default if no symbol assigned
          TextColor = btnPageTemplate.TextColor,
          BorderColor = btnPageTemplate.BorderColor,
          BorderWidth = btnPageTemplate.BorderWidth,
          BackgroundColor = btnPageTemplate.BackgroundColor,
          HorizontalOptions = btnPageTemplate.HorizontalOptions,
          VerticalOptions = btnPageTemplate.VerticalOptions,
          Margin = btnPageTemplate.Margin,
          Padding = btnPageTemplate.Padding,
          WidthRequest = btnPageTemplate.WidthRequest,
          FontFamily = page.PageSymbolType == DashboardPage.SymbolType.FontAwesome ? "FontAwesomeSolid" : btnPageTemplate.FontFamily,
          FontSize = btnPageTemplate.FontSize,
          FontAttributes = btnPageTemplate.FontAttributes,

        };

        // Set select button color, if it's the current
        SetPageButtonSelected(button, _pageButtons.Count == 0);

        // Hook up events
        button.Clicked += PageButton_Clicked;

        // Add to collection
        _pageButtons.Add(button, page);
        _pageButtonsOrdered.Add(button);

        // Add to layout
        layoutPages.Children.Add(button);
      }
    }

    /// <summary>
    /// Copies the four colour and border properties from the selected or plain template; selecting
    /// first unstyles the previous selection through a non-selecting call, which cannot recurse
    /// further.
    /// </summary>
    private void SetPageButtonSelected(Button button, bool bSelected)
    {
      // Strip off selection from other page buttons
      if (bSelected)
      {
        if (_lastSelectedPageButton != null)
        {
          SetPageButtonSelected(_lastSelectedPageButton, false);
        }
      }

      Button source = bSelected ? btnPageSelectedTemplate : btnPageTemplate;

      button.TextColor = source.TextColor;
      button.BorderColor = source.BorderColor;
      button.BorderWidth = source.BorderWidth;
      button.BackgroundColor = source.BackgroundColor;

      // Store reference so it can be un-selected later
      if (bSelected)
      {
        _lastSelectedPageButton = button;
      }
    }

    #endregion

    #region Misc Event Handling

    /// <summary>
    /// Keeps the tap area at MenuClickAreaHeight whenever the view's size changes.
    /// </summary>
    private void OnView_SizeChanged(object sender, EventArgs e)
    {
      Device.BeginInvokeOnMainThread(() =>
      {
        layoutClickInfo.HeightRequest = MenuClickAreaHeight;
      });
    }

    /// <summary>
    /// Any toggle also hides the tap hint for good; the menu itself follows e.ShowMenu.
    /// </summary>
    private void DashLayoutForm_OnShowMenuToggle(object sender, ShowMenuToggleEventArgs e)
    {
      Device.BeginInvokeOnMainThread(() =>
      {
        layoutClickInfo.IsVisible = false;
        layoutMenu.IsVisible = e.ShowMenu;
      });
    }

    /// <summary>
    /// A tap on the page moves to the next page, wrapping at the end.
    /// </summary>
    private void DashLayoutForm_OnPageClicked(object sender, EventArgs e)
    {
      InputHelper_OnButtonFunction(this, ButtonMapFunctionTypes.NextPage);
    }

    /// <summary>
    /// Defines behaviour when the back button is pressed on this page.
    /// Returns 'True' to cancel the 'back button' press, otherwise 'False' to be handled by Xamarin Forms.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
      // Returning true stops Xamarin Forms from handling the press, since CloseForm_Clicked
      // already closes the page.
      CloseForm_Clicked(this, EventArgs.Empty);
      return true;
    }
    #endregion

    #region Core Event Handling

    /// <summary>
    /// Timer handler for non-critical, "general house-keeping" activities
    /// </summary>
    private void _activityTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
      try
      {
        // Hide unusual telemetry timer?
        if (_layoutAlertDisplayedDateTimeUTC != null)
        {
          // Since the timer ticks about once a second, an alert stays up for between five and six
          // seconds.
          if ((DateTime.UtcNow - _layoutAlertDisplayedDateTimeUTC.Value).TotalSeconds > 5)
          {
            SetAlert(false);
          }
        }

        // Telemetry not being supplied?
        TimeSpan timespan = DateTime.UtcNow - _lastTelemetryEventDateTimeUTC;

        // Before any telemetry, only the screen timeout applies: if the listening port turned
        // KeepScreenOn on and nothing arrives for 15 minutes, it is turned off.
        if (!_bTelemetryReceived)
        {
          if (timespan > _timeout_KeepScreenOn)
          {
            if (KeepScreenOn == true)
            {
              KeepScreenOn = false;
            }
          }

          // Nothing else to do here when telemetry hasnt been received
          return;
        }

        // With telemetry active, 15 minutes without an update marks it inactive, which shows the
        // IP info again; on the next tick the screen branch above turns KeepScreenOn off, since
        // both timeouts are 15 minutes.
        if (timespan > _timeout_Telemetry)
        {
          UpdateTelemetryActivity(false);
        }
      }
      catch (Exception ex)
      {
        _log.AddExceptionLog("_activityTimer_Elapsed Exception", ex);
      }
      finally
      {
        // Restarted even after an exception, so housekeeping keeps running until OnDisappearing
        // stops it.
        _activityTimer?.Start();
      }
    }

    private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
    {
      UpdateWifiConnectivityState();
    }

    private void UpdateWifiConnectivityState()
    {
      // The profiles are read on the calling thread; only the label updates run on the main
      // thread.
      var current = Connectivity.ConnectionProfiles;
      Device.BeginInvokeOnMainThread(() =>
      {
        // WiFi or Ethernet counts as connected and shows the local address in the header colour;
        // anything else shows the offline text in red.
        if (current.Contains(ConnectionProfile.WiFi) || current.Contains(ConnectionProfile.Ethernet))
        {
          lblIPAddress.Text = new NetworkInformationHelper().DefaultIPAddress;
          lblIPAddress.TextColor = lblIPHeader.TextColor;
        }
        else
        {
          lblIPAddress.Text = LanteTor.Resources.Strings.Message_Description_WifiOffline;
          lblIPAddress.TextColor = Color.Red;
        }
      });
    }

    /// <summary>
    /// The IP panel is toggled only when the state changes; becoming active also keeps the screen
    /// on, while becoming inactive leaves the screen to the timer.
    /// </summary>
    private void UpdateTelemetryActivity(bool bActive)
    {
      if (_bTelemetryReceived != bActive)
      {
        Device.BeginInvokeOnMainThread(() =>
        {
          layoutIPInfo.IsVisible = !bActive;
        });
      }

      _bTelemetryReceived = bActive;

      if (bActive)
      {
        if (KeepScreenOn == false)
        {
          KeepScreenOn = true;
        }
      }
    }

    private void _if_OnUpdate(object sender, TelemetryUpdatedEventArgs e)
    {
      try
      {
        if (_bTelemetryReceived == false)
        {
          UpdateTelemetryActivity(true);

          // Starting the timer again here makes sure housekeeping runs once telemetry is flowing.
          _activityTimer?.Start();
        }

        // Provide a watchdog for telemetry coming through - i.e records the last time new data was received
        _lastTelemetryEventDateTimeUTC = DateTime.UtcNow;

        // Use telemetry as an input for page navigation
        ButtonMapFunctionTypes telemetryInput = _launchProfile.GetTelemetryInput(e.Telemetry);
        if (telemetryInput != ButtonMapFunctionTypes.None)
        {
          InputHelper_OnButtonFunction(this, telemetryInput);
        }

        // Update the renderers datasources
        _helper.UpdateDatasource(e.Telemetry);

        // Tell the views to invalidate
        Device.BeginInvokeOnMainThread(new Action(() =>
        {
          _view.InvalidateSurface();
        }));

        // Kept so that a page change can redraw at once with the latest data.
        _lastTelemetry = e.Telemetry;
        _lastLap = e.Telemetry.Player?.CurrentLapNum ?? 0;
      }
      catch (Exception ex)
      {
        _log.AddExceptionLog("_if_OnUpdate Exception", ex);
      }
    }

    private void _if_OnReset(object sender, EventArgs e)
    {
      try
      {
        // Called when the player returns to the shell, logs out of a league, or the game resets itself

        _lastTelemetry = null;
        _lastLap = 0;

        _launchProfile.ResetTelemetryInput();

        // Update the renderers datasources
        _helper.HandleInterfaceOnReset();
      }
      catch (Exception ex)
      {
        _log.AddExceptionLog("_if_OnReset Exception", ex);
      }
    }

    private void _if_OnInterfaceStatusUpdate(object sender, InterfaceStatusEventArgs e)
    {
      // An open listening port keeps the screen on; a closed one lets it sleep.
      Device.BeginInvokeOnMainThread(() =>
      {
        if (!e.IsListeningPortOpen)
        {
          KeepScreenOn = false;
          return;
        }

        KeepScreenOn = true;
      });
    }

    private void _if_OnTelemetryFormatInvalid(object sender, TelemetryFormatInvalidEventArgs e)
    {
      // Messages that are null or empty raise no alert.
      if (!string.IsNullOrEmpty(e.UserMessage))
      {
        SetAlert(true, e.UserMessage);
      }
    }

    /// <summary>
    /// A null or empty message keeps the previous text; the display time is recorded together with
    /// the visibility so the timer hides the alert five seconds after it was shown.
    /// </summary>
    private void SetAlert(bool bVisible, string message = null)
    {
      Device.BeginInvokeOnMainThread(() =>
      {
        if (!string.IsNullOrEmpty(message))
        {
          lblAlert.Text = message;
        }

        layoutAlert.IsVisible = bVisible;
        _layoutAlertDisplayedDateTimeUTC = bVisible ? DateTime.UtcNow : (DateTime?)null;
      });
    }

    /// <summary>
    /// Close the current view
    /// </summary>
    private void CloseForm_Clicked(object sender, EventArgs e)
    {
      // A host that supplied CloseFormHook decides how to close; otherwise the page pops itself
      // from the modal stack.
      if (CloseFormHook != null)
      {
        CloseFormHook();
      }
      else
      {
        Navigation.PopModalAsync();
      }
    }

    /// <summary>
    /// Switches the main menu on or off
    /// </summary>
    private void HideMenu_Clicked(object sender, EventArgs e)
    {
      // Reuses the toggle handler, which also keeps the tap hint hidden.
      DashLayoutForm_OnShowMenuToggle(sender, new ShowMenuToggleEventArgs(false));
    }
    #endregion

    private void PageButton_Clicked(object sender, EventArgs e)
    {
      // Ignores senders that are not buttons, buttons not in the current set (such as ones from
      // before a rebuild) and entries without a page.
      if (!(sender is Button))
      {
        return;
      }

      var button = sender as Button;

      if (!_pageButtons.ContainsKey(button))
      {
        return;
      }

      var page = _pageButtons[button];
      if (page == null)
      {
        return;
      }

      // Mark as selected as long as we can load that page
      SetPageButtonSelected(button, true);

      // Change page on dashboard
      _helper.LoadDashboardPage(page);

      // Redraw screen with last known state
      _helper.UpdateDatasource(_lastTelemetry);
    }

    private void InputHelper_GotoPage(int pageNumber)
    {
      // Nothing to do before the buttons are built.
      if (_pageButtonsOrdered == null || _pageButtonsOrdered.Count == 0)
      {
        return;
      }

      // Due to 1-based (UI) and 0-based indexing (internal), we need to normalise the pageNumber, here
      var index = pageNumber - 1;
      if (index < 0)
      {
        return;
      }

      if (index >= _pageButtonsOrdered.Count)
      {
        return;
      }

      Device.BeginInvokeOnMainThread(() =>
      {
        // The click runs on the main thread because this is also reached from the reader's update
        // handler.
        PageButton_Clicked(_pageButtonsOrdered[index], EventArgs.Empty);
      });
    }

    /// <summary>
    /// Selects a new page based on the given input type
    /// </summary>
    private void InputHelper_OnButtonFunction(object sender, ButtonMapFunctionTypes e)
    {
      // No function or hooks assigned?
      if (e == ButtonMapFunctionTypes.None)
      {
        // None means no function is mapped, so the input is dropped.
        return;
      }

      // Nothing to do here?
      if (_pageButtonsOrdered == null || _pageButtonsOrdered.Count == 0)
      {
        return;
      }

      switch (e)
      {
        case ButtonMapFunctionTypes.NextPage:
          // IndexOf returns -1 when no current button is in the list, which gives index 0; from
          // the last of three buttons, index 3 wraps to 0.
          var index = _pageButtonsOrdered.IndexOf(_lastSelectedPageButton) + 1;
          if (index >= _pageButtonsOrdered.Count)
          {
            index = 0;
          }

          Device.BeginInvokeOnMainThread(() =>
          {
            PageButton_Clicked(_pageButtonsOrdered[index], EventArgs.Empty);
          });

          break;
        case ButtonMapFunctionTypes.PreviousPage:
          // From the first button, or when none is found (-1 - 1 = -2), the index wraps to the
          // last button.
          index = _pageButtonsOrdered.IndexOf(_lastSelectedPageButton) - 1;
          if (index < 0)
          {
            index = _pageButtonsOrdered.Count - 1;
          }

          Device.BeginInvokeOnMainThread(() =>
          {
            PageButton_Clicked(_pageButtonsOrdered[index], EventArgs.Empty);
          });

          break;
        // Named pages count by position in button order, 1 to 10, not by the page's SortID.
        case ButtonMapFunctionTypes.NamedPage1:
          InputHelper_GotoPage(1);
          break;
        case ButtonMapFunctionTypes.NamedPage2:
          InputHelper_GotoPage(2);
          break;
        case ButtonMapFunctionTypes.NamedPage3:
          InputHelper_GotoPage(3);
          break;
        case ButtonMapFunctionTypes.NamedPage4:
          InputHelper_GotoPage(4);
          break;
        case ButtonMapFunctionTypes.NamedPage5:
          InputHelper_GotoPage(5);
          break;
        case ButtonMapFunctionTypes.NamedPage6:
          InputHelper_GotoPage(6);
          break;
        case ButtonMapFunctionTypes.NamedPage7:
          InputHelper_GotoPage(7);
          break;
        case ButtonMapFunctionTypes.NamedPage8:
          InputHelper_GotoPage(8);
          break;
        case ButtonMapFunctionTypes.NamedPage9:
          InputHelper_GotoPage(9);
          break;
        case ButtonMapFunctionTypes.NamedPage10:
          InputHelper_GotoPage(10);
          break;
      }
    }
  }
}
