using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using LanteTor.Shared.Helpers;
using LanteTor.Shared.Services;
using LanteTor.Models;
using LanteTor.Shared;
using LanteTor.Shared.Enums;
using LanteTor.Views;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace LanteTor.Services
{
	/// <summary>
	/// Helpers for handling popup pages.
	/// </summary>
	public static class PopupManager
	{
		/// <summary>
		/// Show a <see cref="RGPopupPage"/> as an alert dialog
		/// </summary>
		/// <param name="page">Original content page</param>
		/// <param name="alertTitle">Alert title</param>
		/// <param name="alertMessage">Alert message</param>
		/// <param name="closeButtonText">Close (OK) button text</param>
		/// <returns>Task boolean</returns>
		public static async Task<bool> ShowAlert(ContentPage page, string alertTitle, string alertMessage, string closeButtonText)
		{
			// Passing null as the OK text leaves only the close button, so the popup offers a
			// single choice.
			return await ShowAlert(page, alertTitle, alertMessage, null, closeButtonText);
		}

		/// <summary>
		/// Show a <see cref="RGPopupPage"/> as an alert dialog
		/// </summary>
		/// <param name="page">Original content page</param>
		/// <param name="alertTitle">Alert title</param>
		/// <param name="alertMessage">Alert message</param>
		/// <param name="okButtonText">Ok button text (optional)</param>
		/// <param name="cancelButtonText">Cancel button text (optional, defaults to "Close")</param>
		/// <returns>Task boolean</returns>
		public static async Task<bool> ShowAlert(ContentPage page, string alertTitle, string alertMessage, string okButtonText, string cancelButtonText)
		{
			// Only the page width is taken from the caller; the popup is sized from it and pushed
			// onto the global popup stack.
			return await ShowAlert_Internal(page.Width, alertTitle, alertMessage, okButtonText, cancelButtonText);
		}

		/// <summary>
		/// Show a <see cref="RGPopupPage"/> as an alert dialog
		/// </summary>
		/// <param name="view">Original content view</param>
		/// <param name="alertTitle">Alert title</param>
		/// <param name="alertMessage">Alert message</param>
		/// <param name="closeButtonText">Close (OK) button text</param>
		/// <returns>Task boolean</returns>
		public static async Task<bool> ShowAlert(ContentView view, string alertTitle, string alertMessage, string closeButtonText)
		{
			return await ShowAlert(view, alertTitle, alertMessage, null, closeButtonText);
		}

		/// <summary>
		/// Show a <see cref="RGPopupPage"/> as an alert dialog
		/// </summary>
		/// <param name="view">Original content view</param>
		/// <param name="alertTitle">Alert title</param>
		/// <param name="alertMessage">Alert message</param>
		/// <param name="okButtonText">Ok button text (optional)</param>
		/// <param name="cancelButtonText">Cancel button text (optional, defaults to "Close")</param>
		/// <returns>Task boolean</returns>
		public static async Task<bool> ShowAlert(ContentView view, string alertTitle, string alertMessage, string okButtonText, string cancelButtonText)
		{
			return await ShowAlert_Internal(view.Width, alertTitle, alertMessage, okButtonText, cancelButtonText);
		}

		/// <summary>
		/// Show a <see cref="RGPopupPage"/> as an alert dialog
		/// </summary>
		/// <param name="pageWidth">Width of the calling page or view</param>
		/// <param name="alertTitle">Alert title</param>
		/// <param name="alertMessage">Alert message</param>
		/// <param name="okButtonText">Ok button text (optional)</param>
		/// <param name="cancelButtonText">Cancel button text (optional, defaults to "Close")</param>
		/// <returns>Task boolean</returns>
		private static async Task<bool> ShowAlert_Internal(double pageWidth, string alertTitle, string alertMessage, string okButtonText, string cancelButtonText)
		{
			// Null title and message become empty strings so the popup never receives null text.
			var header = alertTitle ?? "";
			var body = alertMessage ?? "";

			var cancelText = cancelButtonText;
			// An empty message also forces the close text, although the next check returns before
			// the popup is built.
			if (string.IsNullOrEmpty(cancelText) || string.IsNullOrEmpty(body))
				cancelText = Strings.Popup_Button_Close;

			// With no message nothing is shown and the result is false, the same as a cancel.
			if (string.IsNullOrEmpty(body))
				return false;

			// Create on main thread (UI)
			return await Device.InvokeOnMainThreadAsync(async () =>
			{
				// The width is 60% of the caller in landscape and 80% in portrait, never below
				// 320. For example, a 1000 wide page gives 600 in landscape and 800 in portrait,
				// and a 300 wide page gives 320.
				int width;

				if (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape)
					width = Math.Max(320, (int)(pageWidth * 0.6));
				else
					width = Math.Max(320, (int)(pageWidth * 0.8));

				var popup = new RGPopupPage(header, body, okButtonText, cancelText, false, width, Color.SteelBlue);

				try
				{
					// Polling every 64 ms holds the caller until the user dismisses the popup,
					// because PushAsync returns once the popup is shown.
					await PopupNavigation.Instance.PushAsync(popup as PopupPage, false);

					while (!popup.Completed)
					{
						await Task.Delay(64);
					}
				}
				catch (Exception)
				{
				}

				// If the push throws, the exception is swallowed and the popup's current Result is
				// returned without waiting.
				return popup.Result;
			});
		}

		/// <summary>
		/// Show a <see cref="RGActionPage"/> as an action sheet
		/// </summary>
		/// <param name="view">Original content view</param>
		/// <param name="actionTitle">Action title</param>
		/// <param name="actionMessage">Action message</param>
		/// <param name="actions">Selectable buttons</param>
		/// <returns>Selected action</returns>
		public static async Task<SelectableAction> ShowActionSheet(ContentView view, string actionTitle, string actionMessage, List<SelectableAction> actions)
		{
			// Action sheets use a fixed width of 320, so the width passed in is not used for
			// sizing.
			return await ShowActionSheet_Internal(view.Width, actionTitle, actionMessage, actions);
		}

		/// <summary>
		/// Show a <see cref="RGActionPage"/> as an action sheet
		/// </summary>
		/// <param name="page">Original content page</param>
		/// <param name="actionTitle">Action title</param>
		/// <param name="actionMessage">Action message</param>
		/// <param name="actions">Selectable buttons</param>
		/// <returns>Selected action</returns>
		public static async Task<SelectableAction> ShowActionSheet(ContentPage page, string actionTitle, string actionMessage, List<SelectableAction> actions)
		{
			return await ShowActionSheet_Internal(page.Width, actionTitle, actionMessage, actions);
		}

		/// <summary>
		/// Show a <see cref="RGActionPage"/> as an action sheet
		/// </summary>
		/// <param name="page">Original content page</param>
		/// <param name="actionTitle">Action title</param>
		/// <param name="actionMessage">Action message</param>
		/// <param name="buttonTexts">Selectable buttons</param>
		/// <returns>Selected name or null</returns>
		public static async Task<string> ShowActionSheet(ContentPage page, string actionTitle, string actionMessage, List<string> buttonTexts)
		{
			// Each text is both the value and the name, so a duplicate text cannot be told apart
			// from its twin; the name is returned.
			var actions = buttonTexts.Select(e => new SelectableAction(e, e)).ToList();
			var result = await ShowActionSheet_Internal(page.Width, actionTitle, actionMessage, actions);
			// Null means the sheet returned no action.
			return result?.Name;
		}

		/// <summary>
		/// Show a <see cref="RGActionPage"/> as an action sheet
		/// </summary>
		/// <param name="pageWidth">Width of the calling page or view</param>
		/// <param name="actionTitle">Action title</param>
		/// <param name="actionMessage">Action message</param>
		/// <param name="actions">Selectable buttons</param>
		/// <returns>Selected action</returns>
		private static async Task<SelectableAction> ShowActionSheet_Internal(double pageWidth, string actionTitle, string actionMessage, List<SelectableAction> actions)
		{
			var header = actionTitle ?? "";
			var body = actionMessage ?? "";

			// Unlike the alert path, this popup is built and pushed on the calling thread and is
			// not marshalled to the UI thread.
			var popup = new RGActionPage(header, body, actions, 320);

			try
			{
				await PopupNavigation.Instance.PushAsync(popup as PopupPage, false);

				while (!popup.Completed)
				{
					await Task.Delay(64);
				}
			}
			catch (Exception)
			{
			}

			return popup.Result;
		}

		/// <summary>
		/// Show a popup page and wait for it to be completed
		/// </summary>
		/// <param name="page">Popup page</param>
		/// <returns>Task bool</returns>
		public static async Task<bool> ShowPageAsPopup(IPopupPage page)
		{
			// Only a PopupPage can be pushed onto PopupNavigation, so other IPopupPage
			// implementations are rejected before anything is shown.
			if (!(page is PopupPage))
				throw new ArgumentException("Pages must derive from Rg.Plugins.Popup.Pages.PopupPage");

			// Create on main thread (UI)
			return await Device.InvokeOnMainThreadAsync(async () =>
			{
				try
				{
					await PopupNavigation.Instance.PushAsync(page as PopupPage, false);

					// Completed and Result come from the IPopupPage contract; the loop ends only
					// when the page sets Completed.
					while (!page.Completed)
					{
						await Task.Delay(64);
					}
				}
				catch (Exception)
				{
				}

				return page.Result;
			});
		}

		/// <summary>
		/// Select a color
		/// </summary>
		/// <param name="color">Initial color</param>
		/// <param name="bAllowNone">Allow transparency switch</param>
		/// <param name="bAllowAlpha">Allow custom color transparency</param>
		/// <returns>Task color (returns null if canceled)</returns>
		public static async Task<Color?> SelectColor(Color color, bool bAllowNone, bool bAllowAlpha)
		{
			// Any failure while building or showing the picker is reported as a cancel, returning
			// null.
			try
			{
				var page = new LanteTor.Views.Editor.ColorPickerPage(color, bAllowNone, bAllowAlpha);

				// Returns true/false if finished normally or spurious exception
				if (!await ShowPageAsPopup(page))
					return null;

				// Result is true/false depending on which button was pressed
				if (!page.Result || !page.Completed)
					return null;

				// This is reached only when the page completed and its confirming result was true.
				return page.SelectedColor;
			}
			catch (Exception)
			{
			}

			return null;
		}

		/// <summary>
		/// Select a number
		/// </summary>
		/// <param name="title">Get Number title</param>
		/// <param name="minValue">Minimum allowable value</param>
		/// <param name="maxValue">Maximum allowable value</param>
		/// <returns>Task integer (returns null if canceled)</returns>
		public static async Task<int?> SelectNumber(string title, int minValue = 0, int maxValue = 0)
		{
			// With the defaults of 0 and 0 the meaning of the range is left to the GetNumber page.
			try
			{
				var page = new LanteTor.Views.Editor.GetNumber(title, minValue, maxValue);

				// Returns true/false if finished normally or spurious exception
				if (!await ShowPageAsPopup(page))
					return null;

				// Result is true/false depending on which button was pressed
				if (!page.Result || !page.Completed)
					return null;

				return page.Value;
			}
			catch (Exception)
			{
			}

			return null;
		}

		/// <summary>
		/// Prompt for an IP Address
		/// </summary>
		/// <param name="title">Custom title</param>
		/// <param name="initialValue">Initial value</param>
		/// <returns>IP address or null</returns>
		public static async Task<string> PromptIPAddress(string title, string initialValue)
		{
			// Both a cancel and any exception give null, so callers cannot tell them apart.
			try
			{
				var page = new LanteTor.Views.Editor.GetIPAddress(title, initialValue);

				// Returns true/false if finished normally or spurious exception
				if (!await ShowPageAsPopup(page))
					return null;

				// Result is true/false depending on which button was pressed
				if (!page.Result || !page.Completed)
					return null;

				return page.Value;
			}
			catch (Exception)
			{
			}

			return null;
		}

		/// <summary>
		/// Resolves the content, header, and button text for the popup dialog.
		/// </summary>
		/// <param name="page">Calling content page</param>
		/// <param name="popupType"><see cref="CustomPopup"/> definition for content</param>
		/// <returns>Task boolean specifying whether the dialog was, in fact, displayed</returns>
		public static async Task<bool> ShowPopup(ContentPage page, CustomPopup popupType)
		{
			// Verify the viewing criteria
			if (!App.SettingsSvc!.CanDisplayPopup((int)popupType))
				return false;

			// Resolve the display info
			var popupInfo = PopupHelper.Resolve(popupType);
			// Popups that cannot be resolved are treated as not displayed, and no settings are
			// changed.
			if (popupInfo == null || !popupInfo.IsResolved)
				return false;

			// Determine whether or not unlimited display
			var bAllowDontShowAgain = !popupInfo.bOnceOnly;

			// Post to main application thread (UI)
			return await Device.InvokeOnMainThreadAsync(async () =>
			{
				int width;

				// This uses the same 60%/80% width rule as the alerts, with a minimum of 320.
				if (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape)
					width = Math.Max(320, (int)(page.Width * 0.6));
				else
					width = Math.Max(320, (int)(page.Width * 0.8));

				// The "don't show again" option is offered only for popups that are not once-only.
				var popup = new RGPopupPage(popupInfo.Header, popupInfo.Text, popupInfo.ButtonText, bAllowDontShowAgain, width, 
					Color.SteelBlue);

				try
				{
					await PopupNavigation.Instance.PushAsync(popup as PopupPage, false);

					while (!popup.Completed)
					{
						await Task.Delay(64);
					}
				}
				catch (Exception)
				{
				}

				// Store persisted settings if allowed, after the popup is dismissed
				if (popupInfo.bOnceOnly || (popup.bDontShowAgain && popupType > default(CustomPopup)))
					App.SettingsSvc.DontShowPopupAgain((int)popupType);

				// True means the popup was displayed, whichever button was pressed.
				return true;
			});
		}

		/// <summary>
		/// Offset thread and show a popup
		/// </summary>
		/// <param name="page">Content page </param>
		/// <param name="popupType">Popup information</param>
		public static void BeginShowPopup(ContentPage page, CustomPopup popupType)
		{
			// The call returns at once; the popup appears later on a background task.
			BeginShowPopups(page, new List<CustomPopup>() { popupType });
		}

		/// <summary>
		/// Offset thread and show multiple popups
		/// </summary>
		/// <param name="page">Content page</param>
		/// <param name="popupTypes">Popup information</param>
		public static void BeginShowPopups(ContentPage page, List<CustomPopup> popupTypes)
		{
			// The call is fire-and-forget: exceptions inside the task are not observed by the
			// caller.
			Task.Run(async () =>
			{
				foreach (var popupType in popupTypes)
				{
					// The popups are shown one after another, each waiting for the previous one to
					// be dismissed, with a short 16 ms pause before each.
					await Task.Delay(16);
					await ShowPopup(page, popupType);
				}
			});
		}
	}
}
