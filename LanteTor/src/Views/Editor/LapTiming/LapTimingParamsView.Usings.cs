using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Services;

using LanteTor.Shared;
using LanteTor.ViewModels.Editor.LapTiming;
using LanteTor.Views.Dialogs.Editor.LapTiming;
using LanteTor.Views.Editor.Common;

namespace LanteTor.Views.Editor.LapTiming
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LapTimingParamsView : ContentView, IComponentParamsEditor
    {
    }
}
