/*
 * Code-behind for a content view, compiled from XAML at build time and exposed as an
 * IComponentParamsEditor, whose only logic is building its markup.
 */
using LanteTor.Localization;
using LanteTor.ViewModels.Editor.ValueIndicator;
using LanteTor.Views.Editor.Common;
using LanteTor.Views.Editor.Text;
using TelemetryRendering;
using TelemetryRendering.Editor;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views.Editor.ValueIndicator
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ValueBarParamsView : ContentView, IComponentParamsEditor
    {
        public ValueBarParamsView()
        {
            // Creates the elements declared in the paired XAML, so any code using named elements
            // must run after this call.
            InitializeComponent();
        }
    }
}
