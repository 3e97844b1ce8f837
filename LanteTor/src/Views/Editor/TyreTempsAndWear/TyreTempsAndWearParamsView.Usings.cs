using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;
using LanteTor.ViewModels.Editor.Common;
using LanteTor.Views.Editor.Common;
using LanteTor.ViewModels.Editor.TyreTempsAndWear;
using SelroLix.Shared.Settings;
using TelemEngine.Display;
using SkiaSharp;

namespace LanteTor.Views.Editor.TyreTempsAndWear
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TyreTempsAndWearParamsView : ContentView, IComponentParamsEditor
    {
    }
}
