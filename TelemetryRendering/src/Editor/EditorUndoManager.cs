/*
 * Keeps a page's edit history as JSON snapshots so the editor can step back and forward through
 * it, restoring both the page and its selected component. The current snapshot is held apart from
 * two bounded lists used as stacks. PushChange moves the current snapshot onto the undo list and
 * empties the redo list. Undo and Redo each push the current snapshot onto the opposite list, then
 * pop the newest entry from their own list. A single lock guards all three, and OnUpdated reports
 * whether each list is non-empty.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using TelemetryRendering.Layouts;
using Newtonsoft.Json;

namespace TelemetryRendering.Editor
{
	public class EditorUndoManager
	{
		/// <summary>
		/// A serialized page (null when the page is null) together with the component that was
		/// selected, so a later Undo or Redo can restore both.
		/// </summary>
		private class PageStateEntity
		{
			public Guid? SelectedComponentID { get; set; }
			public string? PageDataJSON { get; set; }

			public PageStateEntity(Page? page, Guid? selectedComponentID)
			{
				SelectedComponentID = selectedComponentID;
				PageDataJSON = page == null ? null : JsonConvert.SerializeObject(page);
			}
		}
		public class EditorUndoManagerEventArgs:EventArgs
		{
			public bool CanUndo { get; set; }
			public bool CanRedo { get; set; }

			public EditorUndoManagerEventArgs() { }
		}
		public event EventHandler<EditorUndoManagerEventArgs>? OnUpdated;

		private object _lock = new object();
		/// <summary>
		/// Each list keeps at most this many entries; when a list grows past it, the oldest entries
		/// at index 0 are dropped.
		/// </summary>
		private int _maxUndoSize = 128;
		private List<PageStateEntity> _undoStack = new List<PageStateEntity>();
		private List<PageStateEntity> _redoStack = new List<PageStateEntity>();
		/// <summary>
		/// The state now on screen, held on neither list, so CanUndo only becomes true after a
		/// second distinct state has been pushed.
		/// </summary>
		private PageStateEntity? _currentState;

		public EditorUndoManager()
		{
		}

		/// <summary>
		/// Both counts are read under the lock so the pair is consistent; the handlers are invoked
		/// after that lock block.
		/// </summary>
		private void NotifyUpdated()
		{
			EditorUndoManagerEventArgs? e;
			lock (_lock)
				e = new EditorUndoManagerEventArgs()
				{
					CanRedo = _redoStack.Count > 0,
					CanUndo = _undoStack.Count > 0
				};
			OnUpdated?.Invoke(this, e);
		}
		public void Clear()
		{
			lock( _lock)
			{
				_undoStack.Clear();
				_redoStack.Clear();
				_currentState = null;
				DebugOutput("Undo and Redo stack cleared.");
			}
			NotifyUpdated();
		}

		/// <summary>
		/// Monitor locks are reentrant, so the nested Clear and PushChange calls re-enter the same
		/// lock; the seed state carries no selection.
		/// </summary>
		public void Reset(Page page)
		{
			lock(_lock)
			{
				Clear();
				PushChange(page, null);
			}
		}

		public void PushChange(Page page, Guid? selectedComponentID)
		{
			lock ( _lock)
			{
				PageStateEntity newState = new PageStateEntity(page, selectedComponentID);

				// If the page is the same as the current, don't update
				if (_currentState != null && _currentState.PageDataJSON == newState.PageDataJSON)
					return;

				// This is a new change so can't redo anything.
				_redoStack.Clear();

				if (_currentState != null)
				{
					_undoStack.Add(_currentState);

					DebugOutput("PushChange: Pushed existing state to Undo stack.");

					if (_undoStack.Count > _maxUndoSize)
					{
						// We are over limit so remove some off the bottom.
						_undoStack.RemoveRange(0, _undoStack.Count - _maxUndoSize);
					}
				}

				_currentState = new PageStateEntity(page, selectedComponentID);

				DebugOutput("PushChange : Updated existing state, redo stack has been cleared.");
			}
			NotifyUpdated();
		}

		public bool CanUndo
		{
			get
			{
				lock( _lock)
					return _undoStack.Count > 0;
			}
		}

		public (Page Page, Guid? SelectedComponentID) Undo()
		{
			Guid? ret_selectedComponentID;
			Page? ret_page;

			lock ( _lock)
			{
				if (_undoStack.Count == 0)
					return (null, null);

				if (_currentState != null)
				{
					_redoStack.Add(_currentState);

					if (_redoStack.Count > _maxUndoSize)
					{
						// We are over limit so remove some off the bottom.
						_redoStack.RemoveRange(0, _redoStack.Count - _maxUndoSize);
					}
				}

				// The last element is the top of the stack; it becomes current and is then
				// removed.
				_currentState = _undoStack.Last();
				_undoStack.RemoveAt(_undoStack.Count - 1);

				DebugOutput("Undo: page state popped from Undo stack, previous state pushed to redo stack");

				// The page is rebuilt from the stored JSON, so each call returns a new Page
				// object.
				ret_page = JsonConvert.DeserializeObject<Page>(_currentState.PageDataJSON);
				ret_selectedComponentID = _currentState.SelectedComponentID;
			}
			NotifyUpdated();
			return (ret_page, ret_selectedComponentID);
		}

		public bool CanRedo
		{
			get
			{
				lock( _lock)
					return _redoStack.Count > 0;
			}
		}
		public (Page Page, Guid? SelectedComponentID) Redo()
		{
			Guid? ret_selectedComponentID;
			Page? ret_page;

			lock ( _lock)
			{
				if (_redoStack.Count == 0)
					return (null, null);
				if (_currentState != null)
				{
					_undoStack.Add(_currentState);
					if (_undoStack.Count > _maxUndoSize)
					{
						// We are over limit so remove some off the bottom.
						_undoStack.RemoveRange(0, _undoStack.Count - _maxUndoSize);
					}
				}

				_currentState = _redoStack.Last();
				_redoStack.RemoveAt(_redoStack.Count - 1);

				DebugOutput("Undo: page state popped from Redo stack, previous state pushed to undo stack");

				ret_page = JsonConvert.DeserializeObject<Page>(_currentState.PageDataJSON);
				ret_selectedComponentID = _currentState.SelectedComponentID;
			}
			NotifyUpdated();
			return (ret_page, ret_selectedComponentID);
		}

		private void DebugOutput(string message)
		{
		}
	}
}
