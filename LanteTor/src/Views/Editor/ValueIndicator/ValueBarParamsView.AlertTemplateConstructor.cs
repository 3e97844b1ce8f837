/*
 * Constructs the value bar parameters editor view, whose XAML markup is compiled at build time
 * because of the XamlCompilation attribute.
 */
using System.ComponentModel;
using TelemetryInterfaces.Editor.ParamsEditor;
using LanteTor.Views.Editor.Common;
using LanteTor.ViewModels.Editor.ValueIndicator;
using LanteTor.ViewModels.Editor.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TelemetryRendering;
using TelemetryRendering.Editor;
using TelemetryRendering.Components;
using static TelemetryInterfaces.Editor.ParamsEditor.ComponentParamsEditorActionsModel;

namespace LanteTor.Views.Editor.ValueIndicator
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ValueBarParamsView : ContentView, IComponentParamsEditor
    {
        #region Constructor

        public ValueBarParamsView()
        {
            // Builds the controls declared in the XAML and assigns the named element fields, so
            // any code reading those fields must run after this call or it finds them null.
            InitializeComponent();
        }

        #endregion Constructor
    }
}
