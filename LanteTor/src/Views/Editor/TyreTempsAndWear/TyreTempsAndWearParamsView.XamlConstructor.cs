/*
 * Code-behind for a compiled-XAML content view that acts as a component params editor; it adds no
 * members beyond loading its markup.
 */
using LanteTor.Models.Gauges.TyreTempsAndWear;
using LanteTor.ViewModels.Editor;
using LanteTor.ViewModels.Editor.TyreTempsAndWear;
using LanteTor.Views.Editor.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views.Editor.TyreTempsAndWear
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TyreTempsAndWearParamsView : ContentView, LanteTor.Views.Editor.Common.IComponentParamsEditor
    {
		public TyreTempsAndWearParamsView ()
		{
			// Builds the child elements declared in the XAML, so named elements are usable only
			// after this call.
			InitializeComponent ();
		}
    }
}
