/*
 * A Xamarin.Forms editor for session timing layout parameters. It builds a new view model from the
 * one passed in and binds the XAML to it. The button handlers add a column picked from an action
 * sheet of all SessionTimingColumnType values, delete a column after confirmation, and move the
 * selected column up or down. ValidateParams and SaveParams pass straight through to that edit
 * model.
 */
#nullable disable
using LanteTor.Models;
using LanteTor.Services;
using LanteTor.Shared;
using LanteTor.ViewModels.Editor.SessionTiming;
using System;
using System.Collections.Generic;
using System.Linq;
using TelemetryRendering.Components.SessionTiming;
using TelemetryRendering.Editor;
using TelemetryRendering.Layouts.ComponentParams;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views.Editor.SessionTiming
{
	[XamlCompilation( XamlCompilationOptions.Compile )]
	public partial class SessionTimingLayoutParamsView : ContentView, Common.IComponentParamsEditor
	{
		/// <summary>
		/// Holds one selectable entry for each enum value, filled in the constructor and offered as
		/// the choices when adding a column.
		/// </summary>
		private List<SelectableEnum<SessionTimingColumnType>> _columnTypes { get; set; } = new List<SelectableEnum<SessionTimingColumnType>>();
		private SessionTimingLayoutViewModel _editModel;
	
		public SessionTimingLayoutParamsView( SessionTimingLayoutViewModel viewModel )
		{
			// Pull init data from passed in for editing
			_editModel = new SessionTimingLayoutViewModel( viewModel );
			foreach ( SessionTimingColumnType type in Enum.GetValues( typeof( SessionTimingColumnType ) ) )
			{
				_columnTypes.Add( new SelectableEnum<SessionTimingColumnType>( type ) );
			}

			InitializeComponent();

			// Bindings in the XAML resolve against the edit model rather than the view model
			// passed in.
			BindingContext = _editModel;
		}

		#region Implementation of IComponentParamsEditor interface
		
		public ValidationResult ValidateParams()
		{
			return _editModel.ValidateParams();
		}

		public void SaveParams()
		{
			_editModel.SaveParams();
		}
		#endregion Implementation of IComponentParamsEditor interface

		private async void AddColumn_Clicked( object sender, EventArgs ea )
		{
			// Each action carries its SelectableEnum as the value and shows its Name as the label.
			var selectableColTypes = _columnTypes.Select( e => new SelectableAction( e, e.Name ) ).ToList();

			SelectableAction result = await PopupManager.ShowActionSheet( this, Strings.Editor_Title_SelectColumnType, Strings.Editor_Description_SelectColumnType, selectableColTypes );
			if ( result == null )
			{
				return;
			}

			// Finds the chosen value again in _columnTypes; if nothing matches, no column is
			// added.
			var foundEnum = _columnTypes.Where( e => e == result.Value ).FirstOrDefault();
			if ( foundEnum == null )
			{
				return;
			}

			// Keeps the newly appended last item in view while adding; the default mode is
			// restored after the column is added and selected.
			listColumns.ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepLastItemInView;
			// Puts the new column after every existing one: SortIDs 3 and 7 give 8, and an empty
			// list gives 1.
			int newSortId = ( _editModel.Columns.Count == 0 ? 0 : _editModel.Columns.Max( e => e.SortID ) ) + 1;
			var newItem = new SessionTimingColumnViewModel( new SessionTimingColumnParams() { ColumnType = foundEnum.EnumValue, SortID = newSortId} );
			_editModel.AddColumn( newItem );
			_editModel.SelectedColumn = newItem;
			listColumns.ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepItemsInView;
		}

		private async void DeleteColumn_Clicked( object sender, EventArgs e )
		{
			Xamarin.Forms.Button button = ( Xamarin.Forms.Button )sender;
			// Each row's delete button inherits the column it belongs to as its binding context.
			SessionTimingColumnViewModel removingItem = ( SessionTimingColumnViewModel )button.BindingContext;
			if ( removingItem == null )
			{
				return;
			}

			bool result = await PopupManager.ShowAlert( this, TelemetryRendering.Strings.Editor_Prompt_Delete_Header, Strings.Editor_Description_DeleteColumn,
				Strings.Message_Button_Ok, Strings.Message_Button_Cancel );
			if ( !result )
			{
				return;
			}

			_editModel.RemoveColumn( removingItem );

		}

		private async void MoveUp_Clicked( object sender, EventArgs e )
		{
			// Moving needs a selected column; without one, the user gets an alert and nothing
			// moves.
			if ( _editModel.SelectedColumn == null )
			{
				await PopupManager.ShowAlert( this, TelemetryRendering.Strings.Editor_Prompt_SortColumn_Header, TelemetryRendering.Strings.Editor_Prompt_SortColumns_SelectAColumn,
					Strings.Message_Button_Ok );
				return;
			}

			_editModel.MoveSelectedUp();
		}
		
		private async void MoveDown_Clicked( object sender, EventArgs e )
		{
			if ( _editModel.SelectedColumn == null )
			{
				await PopupManager.ShowAlert( this, TelemetryRendering.Strings.Editor_Prompt_SortColumn_Header, TelemetryRendering.Strings.Editor_Prompt_SortColumns_SelectAColumn,
					Strings.Message_Button_Ok );
				return;
			}

			_editModel.MoveSelectedDown();
		}

	}
}
