using LanteTor.ViewModels.Editor.TyreTempsAndWear;
using LanteTor.Views.Editor.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views.Editor.TyreTempsAndWear
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TyreTempsAndWearParamsView : ContentView, IComponentParamsEditor
    {
    }
}
