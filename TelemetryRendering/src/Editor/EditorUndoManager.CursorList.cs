using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TelemetryRendering.Layouts;

namespace TelemetryRendering.Editor
{
    /// <summary>
    /// Keeps track of page state changes and allows the global editor to rollback changes
    /// to a limited number of state changes
    /// </summary>
    /// <remarks>
    /// Stored as serialised states in memory, roughly equating to 100bytes per page state
    /// </remarks>
    public class EditorUndoManager
    {
        /// <summary>
        /// Snapshot of undo and redo availability, raised after each push, undo or redo.
        /// </summary>
        public class EditorUndoManagerEventArgs : EventArgs
        {
            public bool CanUndo { get; }
            public bool CanRedo { get; }

            public EditorUndoManagerEventArgs(bool canUndo, bool canRedo)
            {
                CanUndo = canUndo;
                CanRedo = canRedo;
            }
        }

        public event EventHandler<EditorUndoManagerEventArgs> OnUpdated;

        /// <summary>
        /// Returns true if the undo stack has changes
        /// </summary>
        public bool CanUndo { get { return _cursorPosition > 0; } }
        /// <summary>
        /// Returns true if the redo stack has changes
        /// </summary>
        public bool CanRedo { get { return Items.Count > 0  && _cursorPosition < Items.Count - 1; } }

        private int _cursorPosition = 0;

        /// <summary>
        /// At most 48 states are kept, including the current one. The oldest state is dropped
        /// first.
        /// </summary>
        private const int MAX_CHANGES = 48;
        private List<string> Items { get; } = new List<string>();

        /// <summary>
        /// Resets the cursor position and starts a new stack
        /// </summary>
        public void Reset(Page newPage)
        {
            Items.Clear();
            _cursorPosition = 0;
            // The initial state records no selection, so undoing back to it leaves nothing
            // selected.
            PushChange(newPage, null); // Do NOT forward selected component as we want it to deselect
        }

        /// <summary>
        /// Push page changes for undo/redo
        /// </summary>
        public void PushChange(Page newPage, Guid? selectedComponentID)
        {
            // Each state is a page serialised to a string, wrapped together with the selection ID,
            // and serialised again.
            var change = new EditorUndoManagerState()
            {
                Page = newPage.Serialise(),
                SelectedComponentID = selectedComponentID,
            };

            // Discard any redo states after the cursor
            if (Items.Count > 0 && _cursorPosition < Items.Count - 1)
            {
                var safeCount = Items.Count - (_cursorPosition + 1);
                Items.RemoveRange(_cursorPosition + 1, safeCount);
            }

            // This runs after the truncation, so the cursor still ends on the newest state once
            // the oldest is dropped.
            if (Items.Count == MAX_CHANGES)
            {
                //FIFO - discard first item
                Items.RemoveAt(0);
            }

            Items.Add(
                JsonConvert.SerializeObject(change)
           );
            _cursorPosition = Items.Count - 1;

            OnUpdated?.Invoke(this, new EditorUndoManagerEventArgs(CanUndo, CanRedo));
        }

        /// <summary>
        /// Traverses one undo state backwards into the undo stack
        /// </summary>
        public (Page Page, Guid? SelectedComponentID) Undo()
        {
            if (CanUndo == false)
            {
                return (null, null);
            }
            // The cursor moves before the state is read, so Undo returns the state before the
            // current one.
            _cursorPosition--;
            var page = GetCurrentPage();

            OnUpdated?.Invoke(this, new EditorUndoManagerEventArgs(CanUndo, CanRedo));

            return (page.Page, page.SelectedComponentID);
        }
        /// <summary>
        /// Traverses one redo state forwards into the redo stack
        /// </summary>
        public (Page Page, Guid? SelectedComponentID) Redo()
        {
            if (CanRedo == false)
            {
                return (null, null);
            }
            _cursorPosition++;
            var page = GetCurrentPage();

            OnUpdated?.Invoke(this, new EditorUndoManagerEventArgs(CanUndo, CanRedo));

            return (page.Page, page.SelectedComponentID);
        }

        /// <summary>
        /// Returns the current state as a page with selected componentID
        /// </summary>
        private (Page Page, Guid? SelectedComponentID) GetCurrentPage()
        {

            EditorUndoManagerState state = JsonConvert.DeserializeObject<EditorUndoManagerState>(Items[_cursorPosition]);

            // Each call returns a new Page instance, never one shared with the stack.
            return (state.Page.Deserialise<Page>(), state.SelectedComponentID);
        }
    }
}
