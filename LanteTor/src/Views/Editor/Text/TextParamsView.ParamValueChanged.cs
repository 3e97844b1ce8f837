namespace LanteTor.Views.Editor.Text
{
	using System.ComponentModel;
	using System.Runtime.CompilerServices;

	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	using Shared.Logging;

	using TelemetryRendering.Editor;
	using TelemetryRendering.Layouts.ComponentParams;

	using LanteTor.ViewModels.Editor;
	using LanteTor.ViewModels.Editor.Text;
	using LanteTor.Views.Editor.Common;

	/// <summary>The text component parameters editor view.</summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TextParamsView : ContentView, IComponentParamsEditor
	{
		/// <summary>
		/// Two-way by default so a binding from the editor host sees the value written back; every
		/// change, including to null, reroutes the view's bindings in HandleParamValueChanged.
		/// </summary>
		public static BindableProperty ParamValueProperty = 
			BindableProperty.Create(
				nameof(ParamValue), typeof(ITelemetryEditorParamValue), typeof(TextParamsView),
				defaultValue: null, defaultBindingMode: BindingMode.TwoWay,
				propertyChanged: HandleParamValueChanged);

		/// <summary>Gets or sets the current text parameters to edit.</summary>
		public ITelemetryEditorParamValue ParamValue
		{
			get => (ITelemetryEditorParamValue)this.GetValue(ParamValueProperty);
			set => this.SetValue(ParamValueProperty, value);
		}

		/// <summary>Handles a change in the param value property.</summary>
		/// <param name="bindable">Bindable object.</param>
		/// <param name="old">Old value.</param>
		/// <param name="new">New value.</param>
		private static void HandleParamValueChanged(
			BindableObject bindable, object old, object @new)
		{
			// Only registered on this class, so the cast holds.
			var root = (TextParamsView)bindable;

			// The view binds to a text view model over the new value, as the constructor does; the
			// alert rows take the same context.
			root._viewModel = new TextViewModel(@new as TextParams);
			root.BindingContext = root._viewModel;
			root.alertsStackLayout.BindingContext = root._viewModel;
		}
	}
}
