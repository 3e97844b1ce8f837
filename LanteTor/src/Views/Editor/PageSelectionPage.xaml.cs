/*
 * Lists the editor's page layouts and lets the user add, duplicate, delete and edit them. The
 * constructor gets the editor sync helper from the service factory and binds a
 * PageSelectionViewModel, whose SelectedPage every button handler reads. While the page is
 * visible, it subscribes to the helper's refresh-completed event and reloads the list each time
 * that event fires. Changes go through Save and Remove, which call the helper and show an alert on
 * failure. Editing passes the layout to EditPage, which blocks built-in pages and shrinks
 * oversized designs before navigating to the layout editor.
 */
using SelroLix.Shared.Logging;
using LanteTor.Services;
using LanteTor.Shared;
using LanteTor.ViewModels;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Linq;
using System.Threading.Tasks;
using TelemetryEngine;
using TelemetryRendering.Components;
using TelemetryRendering.Editor;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views.Editor
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PageSelectionPage : ContentPage
	{
		/// <summary>
		/// Every handler's catch block writes its exception to this logger under a fixed label,
		/// such as "Save Exception".
		/// </summary>
		private readonly ILog _log = LogFactory.CreateLogger(SyreBex.AppLogging.LogCategory.General, "DashboardPageSelectionPage");

		public string PageTitle { get; set; } = "Page Layouts";

		PageSelectionViewModel _viewModel;
		TelemetryRendering.Editor.EditorSyncHelper _editorHelper;


        public PageSelectionPage()
		{
            // This one helper instance serves every update and delete on this page, and EditPage
            // also passes it to the layout editor.
            _editorHelper = ServiceFactory.Factory.GetEditorSyncHelper();

			InitializeComponent();

            // Kept in a field as well as BindingContext so the handlers can read SelectedPage and
            // trigger reloads.
            BindingContext = _viewModel = new PageSelectionViewModel();
		}


		#region Lifecycle

		/// <summary>
		/// OnAppearing for Page
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Reloads the list each time the page shows, for example after returning from the
			// layout editor.
			_viewModel.OnAppearing();

			//Hook, so that we can respond to the refresh of the editor data
			_editorHelper.OnRefreshCompleted += EditorHelper_OnRefreshCompleted;
		}


		/// <summary>
		/// OnDisappearing for Page
		/// </summary>
		protected override void OnDisappearing()
		{
			//Remove hook
			_editorHelper.OnRefreshCompleted -= EditorHelper_OnRefreshCompleted;

			// Paired with the subscription in OnAppearing so repeated appearances never stack
			// duplicate handlers, and a hidden page stops reloading on refreshes.
			base.OnDisappearing();
		}


		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
			// Skipped until layout has measured both the page and the body, since NonBodyHeight
			// reads measured heights of the surrounding elements.
			if (Height > 0 && body.Height > 0)
			{
				// Uses the longer screen side, so the cap is the same in either orientation;
				// dividing by layout.Scale converts to unscaled units. E.g. 800x1280, scale 2,
				// NonBodyHeight 200 gives 1280/2 - 200 = 440.
				int maxBodyHeightWithMargins = (int)(Math.Max(Width, Height) / layout.Scale - NonBodyHeight);

				//Tablets have bigger screens, so allow more space for the scrollview
				if (DeviceInfo.Idiom != DeviceIdiom.Phone && DeviceInfo.Idiom != DeviceIdiom.Watch)
				{
					// On tablets and other non-phone, non-watch idioms, the cap drops to 70%, e.g.
					// 440 becomes 308.
					maxBodyHeightWithMargins = (int)(maxBodyHeightWithMargins * .7);
				}

				// Takes the smaller of the cap and the space actually available. E.g. a landscape
				// height of 800 at scale 2 with NonBodyHeight 200 gives 400 - 200 = 200, below a
				// cap of 440.
				body.HeightRequest = Math.Min(maxBodyHeightWithMargins, (int)(Height / layout.Scale) - NonBodyHeight);
			}
		}


		/// <summary>
		/// Vertical space used by everything except the body: header, footer, margins and padding
		/// of the stack layout and frame, plus a share of the background image height. The int cast
		/// binds before the division, so an image height of 100.7 adds 100 / 32 = 3.
		/// </summary>
		private double NonBodyHeight => header.Height + footer.Height +
				this.pageStackLayout.Margin.Top + this.pageStackLayout.Margin.Bottom + this.pageStackLayout.Padding.Top + this.pageStackLayout.Padding.Bottom +
				this.frame.Margin.Top + this.frame.Margin.Bottom + this.frame.Padding.Top + this.frame.Padding.Bottom + (int)imgBackground.Height / 32;



		/// <summary>
		/// Handle a back button event
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			//Simulate a back press
			Back_Clicked(this, EventArgs.Empty);

			// Returning true marks the hardware back press as handled, so the platform does not
			// pop the page itself and navigation goes through AppNav instead.
			return true;
		}


		/// <summary>
		/// User press the back button
		/// </summary>
		private async void Back_Clicked(object sender, EventArgs e)
		{
			//Return to the dashboard
			await AppNav.ReturnFromAsync_DashboardPageSelectionPage();
		}


		/// <summary>
		/// Editor's own data sync helper responded to say the data has finished refreshing
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void EditorHelper_OnRefreshCompleted(object sender, EventArgs e)
		{
			//Page data has changed, let the list refresh
			_viewModel.OnAppearing();
		}


		#endregion




		/// <summary>
		/// Forward to page editor
		/// </summary>
		/// <param name="editablePage"></param>
		/// <returns></returns>
		private async Task EditPage(TelemetryRendering.Layouts.Page editablePage, bool bIsUserPage = true)
		{
			try
			{
				if (bIsUserPage == false)
				{
					// Built-in pages stop here with an alert and never reach the editor.
					await PopupManager.ShowAlert(this, LanteTor.Shared.Strings.Editor_Pages_UpdatePageSettings, LanteTor.Shared.Strings.Editor_Page_NotAllowedToEditInbuiltPage, LanteTor.Shared.Strings.Message_Button_Ok);
					return;
				}


				//When messing with the dimensions, show an alert
				if (Math.Max(this.Width, this.Height) < Math.Max(editablePage.DesignWidth, editablePage.DesignHeight) || Math.Min(this.Width, this.Height) < Math.Min(editablePage.DesignWidth, editablePage.DesignHeight))
				{
					// Reached when the design is larger than the screen on its long side or its
					// short side; e.g. a 400x800 screen with a 1080x1920 design. A portrait page
					// gets the screen's short side as its width, so it becomes 400x800.
					if (editablePage.PageOrientation == TelemetryRendering.Layouts.PageOrientation.Portrait)
					{
						editablePage.Resize((int)(Math.Min(this.Width, this.Height)), (int)((Math.Max(this.Width, this.Height))));
					}
					else
					{
						// A landscape page gets the long side as its width, e.g. 800x400.
						editablePage.Resize((int)((Math.Max(this.Width, this.Height))), (int)(Math.Min(this.Width, this.Height)));
					}

					// Awaited, so the editor opens only after the user has dismissed the resize
					// warning.
					await PopupManager.ShowAlert(this, LanteTor.Shared.Strings.Editor_Pages_UpdatePageSettings, LanteTor.Shared.Strings.Editor_Page_DesignResolutionChangedWarning, LanteTor.Shared.Strings.Message_Button_Ok);
				}

				// Passes the helper and its InterfaceReader so the editor works with the same data
				// source as this list.
				await AppNav.GoToAsync_LayoutEditorPage(_editorHelper, editablePage, _editorHelper.InterfaceReader, bIsUserPage);
			}
			catch (Exception ex)
			{
				_log.AddExceptionLog("EditPage Exception", ex);

				// Any failure is logged and shown to the user with its message; nothing is
				// rethrown to the caller.
				await PopupManager.ShowAlert(this, LanteTor.Shared.Strings.Message_Title_UnexpectedError, string.Format(Strings.Message_Description_UnexpectedError, ex.Message), LanteTor.Shared.Strings.Message_Button_Ok);
			}
		}


		/// <summary>
		/// Save page
		/// </summary>
		/// <param name="pageData"></param>
		/// <returns></returns>
		private async Task<bool> Save(SelectablePage pageData)
		{
			try
			{
				// The first tuple item reports success and the second carries an optional error
				// message.
				var result = await _editorHelper.Update(pageData);
				
				if (!result.Item1)
				{
					// A null message falls back to a fixed English text.
					await PopupManager.ShowAlert(this, Strings.Message_Title_UnexpectedError, result.Item2 ?? "An unexpected error occured saving!", Strings.Message_Button_Close);
					return false;
				}

				return true;
			}
			catch (Exception ex)
			{
				_log.AddExceptionLog("Save Exception", ex);

				await PopupManager.ShowAlert(this, Strings.Message_Title_UnexpectedError, string.Format(Strings.Message_Description_UnexpectedError, ex.Message), Strings.Message_Button_Ok);
				return false;
			}
		}


		/// <summary>
		/// Delete page
		/// </summary>
		/// <param name="pageData"></param>
		/// <returns></returns>
		private async Task<bool> Remove(SelectablePage pageData)
		{
			try
			{
				// Built-in pages are refused before the confirmation prompt is shown.
				if (pageData.IsUserPage == false)
				{
					await PopupManager.ShowAlert(this, Strings.Editor_Pages_UpdatePageSettings, Strings.Editor_Page_NotAllowedToDeleteInbuiltPage, Strings.Message_Button_Ok);
					return false;
				}

				if (pageData?.Page == null)
					return false;

				// Deletion goes ahead only when the Yes/No prompt returns true.
				bool bConfirmed = await PopupManager.ShowAlert(this, TelemetryRendering.Strings.Editor_Prompt_Delete_Header, string.Format(TelemetryRendering.Strings.Editor_Prompt_Delete_PageDescription, pageData.Name), Shared.Strings.Message_Button_Yes, Shared.Strings.Message_Button_No);
				if (!bConfirmed)
				{
					return false;
				}

				var result = await _editorHelper.Delete(pageData);

				// Failure shows the helper's message, or a fixed text when it has none, and
				// returns false.
				if (!result.Item1)
				{
					await PopupManager.ShowAlert(this, Strings.Message_Title_UnexpectedError, result.Item2 ?? "An unexpected error occured removing the page!", Strings.Message_Button_Close);
					return false;
				}

				return true;
			}
			catch (Exception ex)
			{
				_log.AddExceptionLog("Remove Exception", ex);

				await PopupManager.ShowAlert(this, Strings.Message_Title_UnexpectedError, string.Format(Strings.Message_Description_UnexpectedError, ex.Message), Strings.Message_Button_Ok);
				return false;
			}
		}




		/// <summary>
		/// Duplicate an existing page
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private async void Duplicate_Clicked(object sender, EventArgs e)
		{
			try
			{
				if (_viewModel.SelectedPage == null)
				{
					await PopupManager.ShowAlert(this, TelemetryRendering.Strings.Editor_Prompt_DuplicatePage_Header, TelemetryRendering.Strings.Editor_Prompt_DuplicatePage_SelectAPage, Strings.Message_Button_Ok);
					return;
				}

				// SelectedPage.Page is the SelectablePage wrapper, and its Page is the layout that
				// gets copied.
				var template = _viewModel.SelectedPage.Page.Page;

				//Just in case it gets here somehow
				if (template == null)
					return;


				bool bConfirmed = await PopupManager.ShowAlert(this, TelemetryRendering.Strings.Editor_Prompt_DuplicatePage_Header, string.Format(TelemetryRendering.Strings.Editor_Prompt_DuplicatePage_Description, template.PageName), Shared.Strings.Message_Button_Yes, Shared.Strings.Message_Button_No);
				if (!bConfirmed)
				{
					return;
				}

				//Create a copy
				var copy = template.CreateCopy();
				// E.g. "Lap Times" becomes "Lap Times (Copy)".
				copy.PageName += " (Copy)";

				// The true flag marks the copy as a user page, so it can later be edited and
				// deleted.
				var editable = new SelectablePage(copy, true);

				//Save the copied page
				await this.Save(editable);

				//Refresh and scroll to the new page
				await _viewModel.SelectAndScrollToPage(copy.PageID, collectionViewPages, 512);
			}
			catch (Exception ex)
			{
				_log.AddExceptionLog("Duplicate Exception", ex);

				await PopupManager.ShowAlert(this, Strings.Message_Title_UnexpectedError, string.Format(Strings.Message_Description_UnexpectedError, ex.Message), Strings.Message_Button_Ok);
			}
		}


		/// <summary>
		/// Add new page
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private async void Add_Clicked(object sender, EventArgs ea)
		{
			try
			{
				// The defaults include a dark grey background, the carbon image if the registry
				// has one (otherwise null), and the platform screen size. The orientation follows
				// the page's current shape, and a square page counts as landscape.
				var defaultPage = new CreateOrUpdatePage(new EditablePageProperties()
				{
					PageName = "New Page",
					BackgroundColor = SkiaSharp.SKColor.Parse("#FF333333"),
					BackgroundImage = TelemetryRendering.BackgroundImageResourceRegistry.Images.Where(e => e.ResourcePath.EndsWith("bg_carbon_2.jpg", StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault()?.ResourcePath,
					DesignWidth = App.PlatformScreenWidth,
					DesignHeight = App.PlatformScreenHeight,
					PageOrientation = (this.Width >= this.Height) ? TelemetryRendering.Layouts.PageOrientation.Landscape : TelemetryRendering.Layouts.PageOrientation.Portrait,
					PageResizeMethod = TelemetryRendering.Layouts.PageResizeMethods.AspectScaleThenResize
				}, true);

				// A false result means the popup was not dismissed normally, so nothing is
				// created.
				bool dismissed = await PopupManager.ShowPageAsPopup(defaultPage);

				if (!dismissed)
					return;

				// Continues only when the dialog reports a positive result, completion and
				// non-null properties.
				if (!defaultPage.Result || !defaultPage.Completed || defaultPage.PageProperties == null)
					return;


				// Builds a fresh layout from the properties the user confirmed in the popup.
				TelemetryRendering.Layouts.Page pageLayout = new TelemetryRendering.Layouts.Page()
				{
					PageName = defaultPage.PageProperties.PageName,
					PageOrientation = defaultPage.PageProperties.PageOrientation,
					PageResizeMethod = defaultPage.PageProperties.PageResizeMethod,
					BackgroundColor = defaultPage.PageProperties.BackgroundColor,
					BackgroundImage = defaultPage.PageProperties.BackgroundImage,
					DesignWidth = defaultPage.PageProperties.DesignWidth,
					DesignHeight = defaultPage.PageProperties.DesignHeight,
					BackgroundShiftIndicatorParams = defaultPage.PageProperties.BackgroundShiftIndicatorParams,
				};

				var editable = new SelectablePage(pageLayout, true);

				//Save the new page before continuing
				if (!await this.Save(editable))
				{
					
					// Save has already shown its own alert, so the handler just stops without
					// opening the editor.
					return;
				}

				//Open the new page in the editor
				var pageToEdit = pageLayout.Clone();

				// The user flag is true, so EditPage skips the built-in check but may still resize
				// the page to fit the screen.
				await EditPage(pageToEdit, true);
			}
			catch (Exception ex)
			{
				_log.AddExceptionLog("Add Exception", ex);

				await PopupManager.ShowAlert(this, Strings.Message_Title_UnexpectedError, string.Format(Strings.Message_Description_UnexpectedError, ex.Message), Strings.Message_Button_Ok);
			}
		}


		/// <summary>
		/// Delete selected page
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private async void Delete_Clicked(object sender, EventArgs e)
		{
			try
			{
				if (_viewModel.SelectedPage == null)
				{
					// With nothing selected, the handler only shows an alert.
					await PopupManager.ShowAlert(this, TelemetryRendering.Strings.Editor_Prompt_Delete_Header, TelemetryRendering.Strings.Editor_Prompt_DuplicatePage_SelectAPage, Strings.Message_Button_Ok);
					return;
				}

				var page = _viewModel.SelectedPage.Page;

				//Just incase it somehow gets here while null
				if (page == null)
					return;

				// Remove handles the built-in check, the confirmation and any error alert itself,
				// so its result is not needed here.
				await Remove(page);
			}
			catch (Exception ex)
			{
				_log.AddExceptionLog("Delete Exception", ex);

				await PopupManager.ShowAlert(this, Strings.Message_Title_UnexpectedError, string.Format(Strings.Message_Description_UnexpectedError, ex.Message), Strings.Message_Button_Ok);
			}
		}


		/// <summary>
		/// Edit selected page
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private async void Edit_Clicked(object sender, EventArgs e)
		{
			try
			{
				if (_viewModel.SelectedPage == null)
				{
					await PopupManager.ShowAlert(this, TelemetryRendering.Strings.Editor_Prompt_Delete_Header, TelemetryRendering.Strings.Editor_Prompt_DuplicatePage_SelectAPage, Strings.Message_Button_Ok);
					return;
				}

				var page = _viewModel.SelectedPage.Page;

				//Just incase it somehow gets here while null
				if (page == null)
					return;

				// EditPage may resize the layout it receives, so it is given the result of Clone
				// rather than the page object held by the list.
				var editable = page.Page.Clone();

				// IsUserPage is passed through so that built-in pages get the not-allowed alert
				// inside EditPage.
				await EditPage(editable, page.IsUserPage);
			}
			catch (Exception ex)
			{
				_log.AddExceptionLog("Edit Exception", ex);

				await PopupManager.ShowAlert(this, Strings.Message_Title_UnexpectedError, string.Format(Strings.Message_Description_UnexpectedError, ex.Message), Strings.Message_Button_Ok);
			}
		}
	}
}
