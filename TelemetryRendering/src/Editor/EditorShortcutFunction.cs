/*
 * None is zero and the default; the shortcuts follow as 1 to 10.
 */
namespace TelemetryRendering.Editor
{
    public enum EditorShortcutFunction
    {
        None,
        Undo,
        Redo,
        MoveUp,
        MoveDown,
        MoveLeft,
        MoveRight,
        Copy,
        Paste,
        SelectNext,
        SelectPrevious
    }
}
