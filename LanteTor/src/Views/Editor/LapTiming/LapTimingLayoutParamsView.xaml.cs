/*
 * Editor panel for a lap timing layout's column list. It works on its own
 * LapTimingLayoutViewModel, built from the one passed in and bound as the XAML binding context.
 * Button handlers add, delete and reorder columns through that model, using popups to pick a
 * column type, confirm a deletion or ask for a selection first. The host validates and saves by
 * calling ValidateParams and SaveParams, which forward to the same model.
 */
using LanteTor.Models;
using LanteTor.Services;
using LanteTor.Shared;
using LanteTor.ViewModels.Editor.LapTiming;
using LanteTor.Views.Editor.Common;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using TelemetryRendering.Components.LapTiming;
using TelemetryRendering.Editor;
using TelemetryRendering.Layouts.ComponentParams;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views.Editor.LapTiming
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LapTimingLayoutParamsView : ContentView, IComponentParamsEditor
    {
        private LapTimingLayoutViewModel _editModel = null;

        /// <summary>
        /// One entry per LapTimingColumnType value, offered as the choices when a column is added.
        /// </summary>
        private List<SelectableEnum<LapTimingColumnType>> _columnTypes { get; set; } = new List<SelectableEnum<LapTimingColumnType>>();

        public LapTimingLayoutParamsView(LapTimingLayoutViewModel viewModel)
        {
            // All edits go to this new model rather than to the caller's instance.
            _editModel = new LapTimingLayoutViewModel(viewModel);

            // Filled before InitializeComponent so the list is complete before any handler can
            // run.
            foreach (var e in Enum.GetValues(typeof(LapTimingColumnType)))
            {
                _columnTypes.Add(new SelectableEnum<LapTimingColumnType>((LapTimingColumnType)e));
            }

            InitializeComponent();

            BindingContext = _editModel;
        }

        public ValidationResult ValidateParams()
        {
            return _editModel.ValidateParams();
        }

        public void SaveParams()
        {
            _editModel.SaveParams();
        }

        private async void AddColumn_Clicked(object sender, EventArgs ea)
        {
            var items = _columnTypes
                .Select((e) => 
                {
                    return new SelectableAction(e, e.Name);
                })
                .ToList();
            
            // Each action carries its SelectableEnum instance as its value, so the choice can be
            // matched back by reference below; a null result means the sheet was dismissed.
            SelectableAction result = await PopupManager.ShowActionSheet(this, Strings.Editor_Title_SelectColumnType, Strings.Editor_Description_SelectColumnType, items);
            if (result == null)
            {
                return;
            }

            var newColumnType = _columnTypes
                .Where((e) => (object)e == result.Value)
                .FirstOrDefault();
            if (newColumnType == null)
            {
                return;
            }

            // Scrolls the list to the appended item while it is added, and is set back to
            // KeepItemsInView afterwards.
            listColumns.ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepLastItemInView;
            
            // The new column sorts after all others: with SortIDs 1, 3 and 4 it gets 5, and with
            // no columns it gets 1.
            var sortID = (_editModel.Columns.Count == 0 ?
                0 :
                _editModel.Columns.Max((e) => e.SortID)) + 1;

            LapTimingColumnViewModel newColumn = new LapTimingColumnViewModel(new LapTimingColumnParams()
            {
                ColumnType = newColumnType.EnumValue,
                SortID = sortID
            });
            
            _editModel.AddColumn(newColumn);
            // Selecting the new column lets MoveUp and MoveDown act on it straight away.
            _editModel.SelectedColumn = newColumn;

            listColumns.ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepItemsInView;
        }

        private async void DeleteColumn_Clicked(object sender, EventArgs e)
        {
            Button button = (Button)sender;
            // The button sits in a list row, so its binding context is that row's column.
            LapTimingColumnViewModel column = (LapTimingColumnViewModel)button.BindingContext;
            if (column == null)
            {
                return;
            }

            // Nothing is removed unless the user confirms.
            bool result = await PopupManager.ShowAlert(this, TelemetryRendering.Strings.Editor_Prompt_Delete_Header, Strings.Editor_Description_DeleteColumn, Strings.Message_Button_Ok, Strings.Message_Button_Cancel);
            if (!result)
            {
                return;
            }

            _editModel.RemoveColumn(column);
        }

        private async void MoveUp_Clicked(object sender, EventArgs e)
        {
            // Moving needs a selected column; without one, an alert is shown and nothing changes.
            if (_editModel.SelectedColumn == null)
            {
                await PopupManager.ShowAlert(this, global::TelemetryRendering.Strings.Editor_Prompt_SortColumn_Header, global::TelemetryRendering.Strings.Editor_Prompt_SortColumns_SelectAColumn, LanteTor.Shared.Strings.Message_Button_Ok);
                return;
            }

            _editModel.MoveSelectedUp();
        }

        private async void MoveDown_Clicked(object sender, EventArgs e)
        {
            // Same selection check as MoveUp_Clicked.
            if (_editModel.SelectedColumn == null)
            {
                await PopupManager.ShowAlert(this, global::TelemetryRendering.Strings.Editor_Prompt_SortColumn_Header, global::TelemetryRendering.Strings.Editor_Prompt_SortColumns_SelectAColumn, LanteTor.Shared.Strings.Message_Button_Ok);
                return;
            }

            _editModel.MoveSelectedDown();
        }
    }
}
