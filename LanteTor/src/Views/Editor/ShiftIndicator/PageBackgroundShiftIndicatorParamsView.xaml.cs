/*
 * Edits a page-background shift indicator's settings through a view model that the XAML binds to,
 * which also validates and saves them. Adding a light places its RPM offset below the last listed
 * light's offset, and deleting one waits for the user's confirmation.
 */
using LanteTor.Views.Editor.Common;
using LanteTor.Services;
using TelemetryRendering;
using TelemetryRendering.Components;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using LanteTor.Models;
using LanteTor.ViewModels.Editor.ShiftIndicator;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SkiaSharp;
using LanteTor.Shared;

using Color = Xamarin.Forms.Color;

namespace LanteTor.Views.Editor.ShiftIndicator
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PageBackgroundShiftIndicatorParamsView : ContentView, IComponentParamsEditor
	{
		PageBackgroundShiftIndicatorViewModel _viewModel;
		public PageBackgroundShiftIndicatorParamsView(EditableComponentProperties props)
		{
			// The as cast gives null when the params are of another type.
			_viewModel = new PageBackgroundShiftIndicatorViewModel(props.ComponentParams as PageBackgroundShiftIndicatorParams);

			InitializeComponent();

			BindingContext = _viewModel;
		}

		public ValidationResult ValidateParams()
		{
			return _viewModel.ValidateParams();
		}

		public void SaveParams()
		{
			_viewModel.SaveParams();
		}
		void AddLight_Clicked(object sender, System.EventArgs e)
		{
			var lowestRPM = 0;
			SKColorEx lowestColor = (SKColorEx)SKColors.Red.WithAlpha(200);
			// The loop leaves the last light's offset and color, or the defaults when the list is
			// empty.
			foreach (var light in _viewModel.Lights)
			{
				lowestRPM = light.RPMOffset;
				lowestColor = light.AsLightSkColorEx;
			}
			// An offset of 0 starts at -400; any other offset steps 200 lower, e.g. -400 becomes
			// -600.
			if (lowestRPM == 0)
			{
				lowestRPM = -400;
			}
			else
			{
				lowestRPM -= 200;
			}
			// Keeping the last item in view scrolls to the new light; the mode is restored
			// afterwards.
			listColorRanges.ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepLastItemInView;
			var newLight = new ShiftIndicatorLightViewModel(new ShiftIndicatorLightParams(){ RPMOffset = lowestRPM, Color = lowestColor });
			_viewModel.AddLight(newLight);
			_viewModel.SelectedLight = newLight;
			listColorRanges.ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepItemsInView;
		}

		async void DeleteLight_Clicked(object sender, System.EventArgs e)
		{
			var remBtn = (Button)sender;
			var remLight = (ShiftIndicatorLightViewModel)remBtn.BindingContext;

			var selection = await	PopupManager.ShowAlert(this, TelemetryRendering.Strings.Editor_Prompt_Delete_Header, LanteTor.Shared.Strings.Editor_Description_DeleteEntry, LanteTor.Shared.Strings.Message_Button_Ok, LanteTor.Shared.Strings.Message_Button_Cancel);

			// Cancelling keeps the light.
			if (!selection)
			{
				return;
			}
			_viewModel.RemoveLight(remLight);
		}

	}
}
