/*
 * Editor bar actions, numbered from 0 (AddComponent) to 11 (ToggleAudio) in declaration order.
 */
namespace TelemetryRendering.Editor
{
    public enum EditorBarFunction
    {
        AddComponent,
        RemoveComponent,
        ChangeSnapTo,
        SelectExistingComponent,
        EditComponent,
        EditPage,
        SavePage,
        Close,
        Undo,
        Redo,
        ToggleFullscreen,
        ToggleAudio
        
    }

}
