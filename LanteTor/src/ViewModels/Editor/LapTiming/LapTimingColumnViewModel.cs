/*
 * Edits one lap timing column by copying its column type and sort ID from a LapTimingColumnParams
 * into bindable properties at construction. The values go back into that same params object only
 * when SaveParams is called. LapTimingLayoutViewModel creates one of these per column params and
 * calls SaveParams on each when the layout is saved.
 */
using Newtonsoft.Json;
using LanteTor.Models;
using LanteTor.ViewModels.Editor.Common;
using TelemetryRendering.Editor;
using TelemetryRendering.Layouts.ComponentParams;

namespace LanteTor.ViewModels.Editor.LapTiming
{
    public class LapTimingColumnViewModel : ComponentBaseViewModel
    {
        #region properties

        /// <summary>
        /// Held by reference rather than copied, so SaveParams changes the very object the caller
        /// passed in and any list that contains it.
        /// </summary>
        private readonly LapTimingColumnParams _componentParams;
        public LapTimingColumnParams ComponentParams { get { return _componentParams; } }

        private int _sortID;

        private SelectableEnum<TelemetryRendering.Components.LapTiming.LapTimingColumnType> _columnType;

        public SelectableEnum<TelemetryRendering.Components.LapTiming.LapTimingColumnType> ColumnType
        {
            get { return _columnType; }
            set { SetProperty(ref _columnType, value); }
        }

        public int SortID
        {
            get { return _sortID; }
            set { SetProperty(ref _sortID, value); }
        }

        #endregion properties

        #region constructor

        /// <summary>
        /// LoadParams runs here, so the properties match the params as soon as the object exists.
        /// </summary>
        public LapTimingColumnViewModel(LapTimingColumnParams componentParams)
        {
            _componentParams = componentParams;

            PageTitle = "LapTiming Layout Properties";

            LoadParams();            
        }

        #endregion constructor

        #region methods

        public override void LoadParams()
        {
            // A new SelectableEnum is built on each load, so ColumnType gets a new reference even
            // when the enum value is unchanged.
            ColumnType = new SelectableEnum<TelemetryRendering.Components.LapTiming.LapTimingColumnType>(_componentParams.ColumnType);

            SortID = _componentParams.SortID;
        }

        /// <summary>
        /// There are no column-specific checks; the result is whatever the base class returns.
        /// </summary>
        public override ValidationResult ValidateParams()
        {

            return base.ValidateParams();
        }

        public override void SaveParams()
        {
            // Unwraps the selected enum value from its SelectableEnum.
            _componentParams.ColumnType = ColumnType.EnumValue;

            _componentParams.SortID = SortID;
        }

        #endregion methods
    }
}
