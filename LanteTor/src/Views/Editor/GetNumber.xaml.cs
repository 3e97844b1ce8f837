/*
 * Shows a numeric keypad popup that collects an integer from the user and checks it against a
 * minimum and maximum. The digit, backspace and sign buttons edit the view model's text, and OK
 * parses and range-checks that text before closing. A caller reads Result and Value once Completed
 * turns true. Completed is set after either button closes the popup, and also whenever the page
 * disappears. Keypad button height follows the page height.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

using LanteTor.ViewModels.Editor.Common;
using LanteTor.Services;
using LanteTor.Shared;

namespace LanteTor.Views.Editor
{
	public partial class GetNumber : PopUpBase, IPopupPage
	{
		#region -- Private members --

		/// <summary>
		/// Holds the typed text, the range and the title, and is shared by every handler below.
		/// </summary>
		GetNumberViewModel _viewModel;

		#endregion

		#region -- Public Properties --

		public bool Result { get; set; }

		public bool Completed { get; private set; }

		public int Value { get; set; }

		#endregion

		#region -- Public Methods --

		/// <summary>
		/// Constructor
		/// </summary>
		public GetNumber(string title, int minValue, int maxValue)
		{
			_viewModel = new GetNumberViewModel(title, minValue, maxValue);

			InitializeComponent();

			BindingContext = _viewModel;
		}

		/// <summary>
		/// Appearing
		/// </summary>
		protected override void OnAppearing()
		{
			// Let the base-class do its stuff
			base.OnAppearing();
		}

		/// <summary>
		/// Disappearing
		/// </summary>
		protected override void OnDisappearing()
		{
			// Let the base-class do its stuff
			base.OnDisappearing();

			// Marks completion however the popup was closed, so a caller waiting on Completed is
			// released.
			Completed = true;
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			// Let the base-class do its stuff
			base.OnSizeAllocated(width, height);

			int numberButtonHeight;

			// Height tiers: 399 gives 40, 450 gives 50, and 500 or more gives 64.
			if (height < 400)
				numberButtonHeight = 40;
			else if (height < 500)
				numberButtonHeight = 50;
			else
				numberButtonHeight = 64;

			// Writes only when the tier changes, since size allocation can run many times.
			if (_viewModel.NumberButtonHeight != numberButtonHeight)
			{
				_viewModel.NumberButtonHeight = numberButtonHeight;
			}
		}

		protected override bool OnBackButtonPressed()
		{
			// The back button acts as Cancel, and returning true stops the default back
			// navigation.
			Cancel_Clicked(this, EventArgs.Empty);

			// Travel no further
			return true;
		}

		async void Cancel_Clicked(object sender, EventArgs e)
		{
	 		// Result is set before the pop, so it is already final when Completed flips.
	 		Result = false;

			await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(false);

			Completed = true;
		}

		async void Ok_Clicked(object sender, EventArgs e)
		{
			// Empty input is ignored and the popup stays open.
			if (String.IsNullOrEmpty(_viewModel.ValueString))
				return;

			if (!int.TryParse(_viewModel.ValueString, out int newValue))
			{
				await PopupManager.ShowAlert(this, _viewModel.PageTitle, Strings.Editor_Prompt_GetNumber_InvalidNumber, Strings.Message_Button_Ok);
				return;
			}

			// The upper bound applies only when Max differs from Min; with min 0 and max 0, 25 is
			// accepted and -1 is rejected.
			if (newValue < _viewModel.MinValue || (_viewModel.MaxValue != _viewModel.MinValue && newValue > _viewModel.MaxValue))
			{
				string msg = String.Format(Strings.Editor_Prompt_GetNumber_ValueNotInRange, _viewModel.MinValue, _viewModel.MaxValue);
				await PopupManager.ShowAlert(this, _viewModel.PageTitle, msg, Strings.Message_Button_Ok);

				return;
			}

			// Value and Result are set before the pop so the caller sees them once Completed is
			// true.
			Value = newValue;
			Result = true;

			await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(false);

			Completed = true;
		}

		/// <summary>
		/// 0 to 9 buttons clicked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Number_Clicked(object sender, EventArgs e)
		{
			if (!(sender is Button))
				return;

			Button button = sender as Button;
			_viewModel.ValueString += button.Text;
		}

		/// <summary>
		/// Backspace button clicked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Backspace_Clicked(object sender, EventArgs e)
		{
			// There is nothing to remove from empty text.
			if (_viewModel.ValueString.Length <= 0)
				return;

			_viewModel.ValueString = _viewModel.ValueString.Substring(0, _viewModel.ValueString.Length-1);
		}

		/// <summary>
		/// Negative button clicked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Negative_Clicked(object sender, EventArgs e)
		{
			// Toggles the sign: "" gives "-", "-12" gives "12", and "12" gives "-12". A lone "-"
			// fails parsing on OK and shows the invalid-number alert.
			if (_viewModel.ValueString.Length == 0)
			{
				_viewModel.ValueString = "-";
			}
			else if (_viewModel.ValueString.StartsWith("-"))
			{
				_viewModel.ValueString = _viewModel.ValueString.Remove(0, 1);
			}
			else
			{
				_viewModel.ValueString = "-" + _viewModel.ValueString;
			}
		}

		#endregion
	}
}
