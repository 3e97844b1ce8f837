/*
 * Edits one session timing column. The constructor copies ColumnType and SortID from the given
 * params object into bindable properties, and SaveParams writes them back into that same object.
 * Nothing reaches the params until SaveParams is called, so edits are lost if the view model is
 * discarded before then. ColumnType is wrapped in a SelectableEnum so a picker can bind to it, and
 * SaveParams unwraps it through EnumValue.
 */
using LanteTor.Models;
using LanteTor.ViewModels.Editor.Common;
using TelemetryRendering.Components.SessionTiming;
using TelemetryRendering.Editor;
using TelemetryRendering.Layouts.ComponentParams;
using Xamarin.Forms;

namespace LanteTor.ViewModels.Editor.SessionTiming
{
    public class SessionTimingColumnViewModel : ComponentBaseViewModel
    {
        /// <summary>
        /// Holds the params object passed to the constructor. It is never replaced, so
        /// ComponentParams hands back the very object that SaveParams updates.
        /// </summary>
        private SessionTimingColumnParams _componentParams;

        private int _sortID;
        public SessionTimingColumnParams ComponentParams { get { return _componentParams; } }

        public SessionTimingColumnViewModel(SessionTimingColumnParams componentParams)
        {
            _componentParams = componentParams;
            PageTitle = "SessionTiming Layout Properties";
            LoadParams();
        }

        private SelectableEnum<SessionTimingColumnType> _columnType;
        public SelectableEnum<SessionTimingColumnType> ColumnType
        {
            get
            {
                return _columnType;
            }
            set
            {
                SetProperty(ref _columnType, value);
            }
        }
        
        public int SortID
        {
            get
            {
                return _sortID;
            }
            set
            {
                SetProperty(ref _sortID, value);
            }
        }

        public override void LoadParams()
        {
            ColumnType = new SelectableEnum<SessionTimingColumnType>(_componentParams.ColumnType);
            SortID = _componentParams.SortID;
        }
        public override ValidationResult ValidateParams()
        {
            return base.ValidateParams();
        }
        public override void SaveParams()
        {
            _componentParams.ColumnType = ColumnType.EnumValue;
            _componentParams.SortID = SortID;
        }
    }
}
