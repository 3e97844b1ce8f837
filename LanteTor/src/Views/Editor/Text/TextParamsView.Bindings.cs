/*
 * Supplies one Xamarin.Forms Binding for each TextViewModel property the text parameters editor
 * shows, grouped into value type, font, alignment and alert sections. Each path is built with
 * nameof, so renaming a view-model property updates the path when the code compiles, and removing
 * one breaks the build instead of leaving a binding that silently matches nothing.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TelemetryRendering.Editor;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using LanteTor.ViewModels.Editor.Text;

namespace LanteTor.Views.Editor.Text
{
    public partial class TextParamsView : ContentView, LanteTor.Views.Editor.Common.IComponentParamsEditor
    {
        // Value type section
        private static BindingBase ValueTypesTitleBinding => new Binding(nameof(TextViewModel.ActionTitle_ValueTypes));
        /// <summary>
        /// Each of these getters is expression-bodied, so every read creates a new Binding
        /// instance. No Mode is set, so each binding uses the default binding mode of whichever
        /// target property it is applied to.
        /// </summary>
        private static BindingBase ValueTypesBinding => new Binding(nameof(TextViewModel.ValueTypes));
        private static BindingBase SelectedValueTypeBinding => new Binding(nameof(TextViewModel.SelectedValueType));
        private static BindingBase CustomTextBinding => new Binding(nameof(TextViewModel.CustomText));
        private static BindingBase IsCustomTextBinding => new Binding(nameof(TextViewModel.IsCustomText));
        private static BindingBase SampleTextBinding => new Binding(nameof(TextViewModel.SampleText));
        private static BindingBase IsValueTypeBinding => new Binding(nameof(TextViewModel.IsValueType));
        /// <summary>
        /// None of these bindings has a converter. The view-model property's value is handed
        /// straight to the target property, so the two types must already match; here, presumably,
        /// a Color.
        /// </summary>
        private static BindingBase ValueSourceCurrentColorBinding => new Binding(nameof(TextViewModel.ValueSourceCurrentColor));
        private static BindingBase ValueSourceMinimumColorBinding => new Binding(nameof(TextViewModel.ValueSourceMinimumColor));
        private static BindingBase ValueSourceMaximumColorBinding => new Binding(nameof(TextViewModel.ValueSourceMaximumColor));
        private static BindingBase BackgroundColorBinding => new Binding(nameof(TextViewModel.BackgroundColor));

        // Font section
        private static BindingBase FontsTitleBinding => new Binding(nameof(TextViewModel.ActionTitle_Fonts));
        private static BindingBase FontsBinding => new Binding(nameof(TextViewModel.Fonts));
        private static BindingBase SelectedFontBinding => new Binding(nameof(TextViewModel.SelectedFont));
        private static BindingBase TextColorBinding => new Binding(nameof(TextViewModel.TextColor));
        /// <summary>
        /// FontSize has no StringFormat or converter either, so the value reaches the target
        /// exactly as the view model exposes it.
        /// </summary>
        private static BindingBase FontSizeBinding => new Binding(nameof(TextViewModel.FontSize));
        private static BindingBase BoldColorBinding => new Binding(nameof(TextViewModel.BoldColor));
        private static BindingBase ItalicColorBinding => new Binding(nameof(TextViewModel.ItalicColor));
        private static BindingBase ShrinkToFitColorBinding => new Binding(nameof(TextViewModel.ShrinkToFitColor));

        // Alignment section
        private static BindingBase AlignmentTitleBinding => new Binding(nameof(TextViewModel.ActionTitle_Alignment));
        private static BindingBase AlignmentMethodsBinding => new Binding(nameof(TextViewModel.AlignmentMethods));
        private static BindingBase SelectedAlignmentMethodBinding => new Binding(nameof(TextViewModel.SelectedAlignmentMethod));

        // Alerts section
        private static BindingBase AlertsBinding => new Binding(nameof(TextViewModel.Alerts));
        /// <summary>
        /// No Source is given, so SelectedAlert and every other path in this class is resolved
        /// against the BindingContext the target element has when the binding is applied.
        /// </summary>
        private static BindingBase SelectedAlertBinding => new Binding(nameof(TextViewModel.SelectedAlert));
        private static BindingBase AlertNoteBinding => new Binding(nameof(TextViewModel.AlertNote));
    }
}
