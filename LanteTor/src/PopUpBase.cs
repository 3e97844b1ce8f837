using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace LanteTor
{
    // =========================================================================
    // PopUpBase
    // -------------------------------------------------------------------------
    // Shared base class for popups.
    //
    // Any Grid row that should resize with the popup can be registered via
    // RegisterGrid(...).  Whenever the popup's orientation changes, the
    // registered rows are re-sized from the popup's allocated height using a
    // per-row height multiplier, a minimum-height floor and an optional
    // preferred height.
    // =========================================================================
    public class PopUpBase : PopupPage
    {
        // ---------------------------------------------------------------------
        // RegisteredGrid
        // -------------
        // One row inside a popup's Grid that PopUpBase should auto-size.
        // Captures the target Grid, the row index, the multiplier used to
        // compute the row height from the popup's current height, the
        // minimum height floor and, optionally, a preferred height that is
        // used whenever it is smaller than the computed height.
        // ---------------------------------------------------------------------
        private class RegisteredGrid
        {
            public Grid Grid { get; set; }
            public int RowIndex { get; set; }
            public double HeightMultiplier { get; set; }
            public int MinimumHeight { get; set; }
            public int PreferredHeight { get; set; } = 0;

            // The multiplier-computed row height is divided by this value.
            public double LayoutScale { get; set; } = 1.0;
        }

        // =====================================================================
        // Fields
        // =====================================================================
        private List<RegisteredGrid> _gridsToAutoSize = new List<RegisteredGrid>();

        // Cached current size so AutoSizeRegisteredGrids() can also be called
        // from RegisterGrid().
        private int _lastWidth;
        private int _lastHeight;

        // Last orientation we sized for.
        private TelemetryRendering.Layouts.PageOrientation? _lastOrientation;

        // =====================================================================
        // AutoSizeRegisteredGrids
        // -----------------------
        // Walks every registered grid row and applies the row height based
        // on the popup's current allocated size.  Rows are only re-sized when
        // the orientation differs from the one last sized for.
        // =====================================================================
        private void AutoSizeRegisteredGrids(int width, int height)
        {
            try
            {
                // Zero height means nothing has been allocated yet, so skip without recording an
                // orientation; the next real allocation will still size the rows.
                if (height <= 0 || _gridsToAutoSize.Count == 0)
                {
                    return;
                }

                // A square size counts as landscape.
                TelemetryRendering.Layouts.PageOrientation orientationNow = width >= height
                    ? TelemetryRendering.Layouts.PageOrientation.Landscape
                    : TelemetryRendering.Layouts.PageOrientation.Portrait;
                // Size changes that keep the orientation leave the row heights alone, so a
                // registration made in an orientation already sized for is not applied until the
                // orientation flips.
                if (_lastOrientation.HasValue && _lastOrientation.Value == orientationNow)
                {
                    return;
                }
                // The orientation is recorded before the loop, so rows skipped below are not
                // retried until the next orientation change.
                _lastOrientation = orientationNow;

                foreach (RegisteredGrid entry in _gridsToAutoSize)
                {
                    // Rows whose index is beyond the grid's current row definitions are skipped
                    // rather than throwing.
                    if (entry.Grid.RowDefinitions.Count <= entry.RowIndex)
                    {
                        continue;
                    }

                    // For example, height 800, multiplier 0.25 and scale 2 give 100; with a
                    // minimum of 120 the row gets 120.
                    int calculatedHeight = Math.Max(
                        entry.MinimumHeight,
                        (int)(height * entry.HeightMultiplier / entry.LayoutScale));

                    // A non-positive result is only possible when the minimum is zero or negative,
                    // and such rows keep their current height.
                    if (calculatedHeight <= 0)
                    {
                        continue;
                    }

                    // The preferred height wins whenever it fits inside the
                    // computed height.
                    if (entry.PreferredHeight > 0 && entry.PreferredHeight < calculatedHeight)
                    {
                        entry.Grid.RowDefinitions[entry.RowIndex].Height =
                            new GridLength(entry.PreferredHeight);
                    }
                    else
                    {
                        entry.Grid.RowDefinitions[entry.RowIndex].Height =
                            new GridLength(calculatedHeight);
                    }
                }
            }
            catch (Exception)
            {
                // Never crash a popup over row sizing.
            }
        }

        // =====================================================================
        // OnSizeAllocated override
        // ------------------------
        // Caches the allocated size and re-sizes the registered rows.
        // =====================================================================
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // The size is truncated to whole units before being cached.
            _lastWidth = (int)width;
            _lastHeight = (int)height;
            // The cached size is what RegisterGrid sizes with later.
            AutoSizeRegisteredGrids(_lastWidth, _lastHeight);
        }

        // =====================================================================
        // RegisterGrid
        // ------------
        // Add a row to the auto-size registry and run a sizing pass with the
        // last allocated size.
        //
        // Calling it multiple times for the same grid replaces the previous
        // registration.
        // =====================================================================
        protected void RegisterGrid(
            Grid grid,
            int rowIndex,
            double heightMultiplier,
            int minHeight,
            double layoutScale)
        {
            RegisterGrid(grid, rowIndex, heightMultiplier, minHeight, 0, layoutScale);
        }

        protected void RegisterGrid(
            Grid grid,
            int rowIndex,
            double heightMultiplier,
            int minHeight,
            int preferredHeight,
            double layoutScale)
        {
            try
            {
                // Remove any previous registration for this Grid so the new
                // multiplier / minimum height wins.
                RegisteredGrid existing = _gridsToAutoSize
                    .Where(e => e.Grid == grid)
                    .FirstOrDefault();
                if (existing != null)
                {
                    _gridsToAutoSize.Remove(existing);
                }

                _gridsToAutoSize.Add(new RegisteredGrid
                {
                    Grid = grid,
                    RowIndex = rowIndex,
                    HeightMultiplier = heightMultiplier,
                    MinimumHeight = minHeight,
                    PreferredHeight = preferredHeight,
                    LayoutScale = layoutScale
                });
            }
            catch (Exception)
            {
            }

            // Before the first size allocation the cached size is 0 and this pass returns without
            // sizing.
            AutoSizeRegisteredGrids(_lastWidth, _lastHeight);
        }

        // =====================================================================
        // UnregisterGrid
        // --------------
        // Drop a Grid from the auto-size registry.
        // =====================================================================
        protected void UnregisterGrid(Grid grid)
        {
            try
            {
                RegisteredGrid rGrid = _gridsToAutoSize
                    .Where(e => e.Grid == grid)
                    .FirstOrDefault();

                if (rGrid == null)
                {
                    return;
                }

                _gridsToAutoSize.Remove(rGrid);
            }
            catch (Exception)
            {
            }
        }
    }
}
