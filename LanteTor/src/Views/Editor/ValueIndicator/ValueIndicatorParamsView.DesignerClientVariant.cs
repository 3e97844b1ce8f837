/*
 * Partial view that edits a value indicator. SetIndicator stores the client, indicator and owner,
 * subscribes to the indicator's property changes, refreshes the file source, binds the main
 * content to the indicator, applies its settings and then awaits DisplayIndicator.
 */
using LanteTor.Shared.Logging;
using LanteTor.Shared.ViewModels;
using LanteTor.Views.Editor.Common;
using LanteTor.Views.Editor.IndicatorDesign;
using Telemetry;
using Telemetry.Rendering.Editor;
using Telemetry.Rendering.Editor.EditorProperties;
using Telemetry.Rendering.Processing;
using Telemetry.Rendering.Components.Scales;
using Telemetry.Rendering.Components.ValueIndicators;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views.Editor.ValueIndicator;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ValueIndicatorParamsView : ContentView, IComponentParamsEditor
{
    #region constructor
    public ValueIndicatorParamsView()
    {
        InitializeComponent();
    }
    #endregion

    #region public methods

    /// <summary>
    /// Sets the indicator to be edited.
    /// </summary>
    public async Task SetIndicator(SyreBex.DesignerRSClient? client, EditableTelemetryValueIndicator telemetryValueIndicator, IComponentDefinitionEditorParent? owner)
    {
        _client = client;
        TelemetryValueIndicator = telemetryValueIndicator;
        _owner = owner;
        _track = false;
        if (TelemetryValueIndicator != null)
        {
            // Removing the handler before adding it keeps repeated calls with the same indicator
            // from subscribing OnPropChanged twice.
            TelemetryValueIndicator.PropertyChanged -= this.OnPropChanged;
            TelemetryValueIndicator.PropertyChanged += this.OnPropChanged;
        }

        UpdateFileSource();

        MainContent.BindingContext = TelemetryValueIndicator;
        // Settings are applied in two passes, null first and then the indicator's own, both
        // through the same _setFromValue reference.
        EditorHelper.SetSettings(null, ref _setFromValue);
        // Settings is read without a null check, so the indicator passed in must not be null.
        EditorHelper.SetSettings(TelemetryValueIndicator!.Settings, ref _setFromValue);

        // Display runs last, after the binding context and settings are in place.
        await DisplayIndicator();
    }

    #endregion
}
