/*
 * Unit tests with no host run. Each builds a component view model directly from a parameters
 * object and calls ValidateParams, checking Valid and, where given, the exact error list. The
 * timing layout case runs both layout view models against one table of name and column-count rows.
 * The other two cases change a view model's own properties between calls, to show which state
 * turns the result from valid to invalid and back.
 */
using System;
using System.Collections.Generic;
using LanteTor.ViewModels.Editor.Driver;
using LanteTor.ViewModels.Editor.LapTiming;
using LanteTor.ViewModels.Editor.SessionTiming;
using LanteTor.ViewModels.Editor.Text;
using LanteTor.ViewModels.Editor.ValueIndicator;
using TelemetryRendering.Components.Driver;
using TelemetryRendering.Components.LapTiming;
using TelemetryRendering.Components.SessionTiming;
using TelemetryRendering.Layouts.ComponentParams;
using Xunit;

namespace LanteTor.Tests.Designer
{
    /// <summary>
    /// The checks the component properties page runs before it saves: each view model's
    /// ValidateParams, branch by branch.
    /// </summary>
    public class ValidationRuleTests
    {
        /// <summary>
        /// Each row gives a name, a column count of 0 or 1, and the single expected error, or null
        /// when the layout should pass.
        /// </summary>
        [Theory]
        [InlineData("Sectors", 1, null)]
        [InlineData(" ", 1, "Enter a name for the layout.")]
        [InlineData("Sectors", 0, "Add at least one column.")]
        [InlineData("", 0, "Enter a name for the layout.")]
        public void TimingLayouts_NeedANameAndAColumn(string strName, int iColumns, string strError)
        {
            // GetRange(0, iColumns) on a one-element list gives either no columns or the one
            // LapTime column.
            var lapLayout = new LapTimingLayoutViewModel(new LapTimingLayoutParams
            {
                LayoutName = strName,
                Columns = new List<LapTimingColumnParams>(new[] { new LapTimingColumnParams { ColumnType = LapTimingColumnType.LapTime } })
                    .GetRange(0, iColumns),
            });
            var sessionLayout = new SessionTimingLayoutViewModel(new SessionTimingLayoutParams
            {
                LayoutName = strName,
                Columns = new List<SessionTimingColumnParams>(new[] { new SessionTimingColumnParams { ColumnType = SessionTimingColumnType.DriverName } })
                    .GetRange(0, iColumns),
            });

            // Both layout view models must give the same answer for the same row.
            foreach (var result in new[] { lapLayout.ValidateParams(), sessionLayout.ValidateParams() })
            {
                Assert.Equal(strError == null, result.Valid);
                // Errors is compared as a whole sequence, so exactly one message is allowed.
                if (strError != null)
                    Assert.Equal(new[] { strError }, result.Errors);
            }
        }

        [Fact]
        public void DriverAids_NeedOneShown()
        {
            // A default DriverAidsParams does not pass validation.
            Assert.False(new DriverAidsViewModel(new DriverAidsParams()).ValidateParams().Valid);

            // The collection initializer adds two aids to the DriverAids list the params object
            // already holds.
            var aids = new DriverAidsViewModel(new DriverAidsParams { DriverAids = { new DriverAidParams(DriverAidType.ABS), new DriverAidParams(DriverAidType.TC) } });
            Assert.True(aids.ValidateParams().Valid);

            foreach (var aid in aids.DriverAids)
                aid.Visible = false;
            Assert.Equal(new[] { "At least one driver aid must be visible." }, aids.ValidateParams().Errors);

            // Making just one aid visible again is enough to pass.
            aids.DriverAids[aids.DriverAids.Count - 1].Visible = true;
            Assert.True(aids.ValidateParams().Valid);
        }

        [Fact]
        public void ValueFields_NeedAValueType()
        {
            // Each default value view model passes before its value type is cleared.
            var text = new TextViewModel(new TextParams());
            var indicator = new ValueIndicatorViewModel(new ValueIndicatorParams());
            var bar = new ValueBarViewModel(new ValueBarParams());
            Assert.True(text.ValidateParams().Valid);
            Assert.True(indicator.ValidateParams().Valid);
            Assert.True(bar.ValidateParams().Valid);

            text.SelectedValueType = null;
            indicator.SelectedValueType = null;
            bar.SelectedValueType = null;
            // Only Valid is checked here; the error text is not compared.
            foreach (var result in new[] { text.ValidateParams(), indicator.ValidateParams(), bar.ValidateParams() })
                Assert.False(result.Valid);
        }
    }
}
