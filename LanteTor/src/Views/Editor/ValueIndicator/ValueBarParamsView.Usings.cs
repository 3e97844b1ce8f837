using System.ComponentModel;
using TelemetryRendering.Components;
using TelemetryRendering.Editor;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LanteTor.Converters;
using LanteTor.Views.Editor.Common;
using LanteTor.ViewModels.Editor.Text;

namespace LanteTor.Views.Editor.ValueIndicator
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ValueBarParamsView : ContentView, IComponentParamsEditor
    {
    }
}
