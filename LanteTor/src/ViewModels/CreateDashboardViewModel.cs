/*
 * Edits a dashboard's name and which pages it shows, in what order, for landscape and portrait.
 * LoadParams copies the dashboard's current pages into two private per-orientation lists and
 * appends every other available page of that orientation after them. UpdateView projects those
 * lists into the bound DashboardPages collection according to Filter and LinkingEnabled.
 * MoveSelectedUp and MoveSelectedDown reorder the private lists, and SaveParams writes back only
 * the enabled entries, renumbered in list order.
 */
using LanteTor.Helpers;
using LanteTor.Models;
using LanteTor.Shared;
using LanteTor.Shared.Models;
using LanteTor.ViewModels.Editor.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TelemetryRendering.Editor;
using TelemetryRendering.Layouts;
using Xamarin.Forms;

namespace LanteTor.ViewModels
{
    public class CreateDashboardViewModel : ComponentBaseViewModel
    {
        /// <summary>
        /// The dashboard being edited; LoadParams reads it and SaveParams writes back into its
        /// Dashboard.
        /// </summary>
        private SelectableDashboard _dataSource;

        /// <summary>
        /// Supplies the available pages through GetPages.
        /// </summary>
        private EditorSyncHelper _editorSyncHelper;

        private string _dashboardName = "New Dashboard";

        public ObservableCollection<DashboardPageEntity> DashboardPages { get; set; } = new ObservableCollection<DashboardPageEntity>();
        /// <summary>
        /// Working copies of the landscape and portrait entries; their order, not the SortID
        /// values, decides the order SaveParams writes.
        /// </summary>
        private List<DashboardPageEntity> _sortableLandscapePages = new List<DashboardPageEntity>();
        private List<DashboardPageEntity> _sortablePortraitPages = new List<DashboardPageEntity>();

        public CreateDashboardViewModel(EditorSyncHelper editorSyncHelper, SelectableDashboard dashboardInfo)
        {
            _editorSyncHelper = editorSyncHelper;
            _dataSource = dashboardInfo;
        }

        public string DashboardName
        {
            get => _dashboardName;
            set => SetProperty(ref _dashboardName, value);
        }

        private DashboardPageEntity _selectedDashboardPage = null;
        public DashboardPageEntity SelectedDashboardPage
        {
            get => _selectedDashboardPage;
            set => SetProperty(ref _selectedDashboardPage, value);
        }

        /// <summary>
        /// When true UpdateView shows every entry; when false it shows only entries whose Enabled
        /// is true. The setter redraws right away.
        /// </summary>
        private bool _linkingEnabled = true;
        public bool LinkingEnabled
        {
            get => _linkingEnabled;
            set
            {
                SetProperty(ref _linkingEnabled, value);
                UpdateView();
            }
        }

        /// <summary>
        /// Null means show both orientations; the setter also raises change notifications for the
        /// three highlight colors so they follow the new filter.
        /// </summary>
        private PageOrientation? _filter = PageOrientation.Landscape;
        public PageOrientation? Filter
        {
            get => _filter;
            set
            {
                SetProperty(ref _filter, value);
                OnPropertyChanged(nameof(FilterAllColor));
                OnPropertyChanged(nameof(FilterLandscapeColor));
                OnPropertyChanged(nameof(FilterPortraitColor));
                UpdateView();
            }
        }

        /// <summary>
        /// Each of the three color properties returns LightSteelBlue only while Filter matches its
        /// choice (null for All) and Transparent otherwise.
        /// </summary>
        public Color FilterAllColor
        {
            get
            { 
                if (_filter == null) return Color.LightSteelBlue;
                return Color.Transparent;
            }
        }

        public Color FilterLandscapeColor
        {
            get
            {
                if (_filter == PageOrientation.Landscape) return Color.LightSteelBlue;
                return Color.Transparent;
            }
        }

        public Color FilterPortraitColor
        {
            get
            {
                if (_filter == PageOrientation.Portrait) return Color.LightSteelBlue;
                return Color.Transparent;
            }
        }

        /// <summary>
        /// Reloads from the data source each time the page appears, discarding any reordering not
        /// yet written by SaveParams.
        /// </summary>
        public void OnAppearing()
        {
            LoadParams();
        }

        /// <summary>
        /// This rebuilds the sortable lists from the data source, so calling it again replaces
        /// their contents.
        /// </summary>
        public override void LoadParams()
        {
            DashboardName = _dataSource.Name;
            _sortableLandscapePages.Clear();
            _sortablePortraitPages.Clear();

            // Entries are only created for dashboard pages whose PageID appears among these
            // available pages; any others are dropped from the working lists.
            var availablePages = _editorSyncHelper.GetPages();

            // Tracks the highest SortID kept per orientation so pages added below are numbered
            // after them. For example, kept landscape SortIDs 2 and 5 give 5, and the next two new
            // landscape pages get 6 and 7.
            int maxSortIDLandscape = 0;
            int maxSortIDPortrait = 0;
            foreach (var dp in _dataSource.Dashboard.DashboardPages_Landscape)
            {
                var page = availablePages.Where(e => e.Page.PageID == dp.PageID).FirstOrDefault();
                if (page != null)
                {
                    _sortableLandscapePages.Add(
                        new DashboardPageEntity(dp, page.Page, page.IsUserPage, true));
                    if (dp.SortID > maxSortIDLandscape)
                        maxSortIDLandscape = dp.SortID;
                }
            }

            foreach (var dp in _dataSource.Dashboard.DashboardPages_Portrait)
            {
                var page = availablePages.Where(e => e.Page.PageID == dp.PageID).FirstOrDefault();
                if (page != null)
                {
                    _sortablePortraitPages.Add(
                        new DashboardPageEntity(dp, page.Page, page.IsUserPage, true));
                    if (dp.SortID > maxSortIDPortrait)
                        maxSortIDPortrait = dp.SortID;
                }
            }

            // Name order decides the relative order of the appended pages, since their SortIDs
            // increase as the loop goes.
            foreach (var page in availablePages.OrderBy(e => e.Name))
            {
                if (page.Page != null)
                {
                    // Any orientation other than Portrait is treated as landscape.
                    var pages = page.Page.PageOrientation == PageOrientation.Portrait
                                ? _sortablePortraitPages
                                : _sortableLandscapePages;

                    // Skips pages already present from the dashboard, so only missing pages are
                    // appended.
                    if (!pages.Any(e => e.DashboardPage.PageID == page.Page.PageID))
                    {
                        // New entries get a fresh ID and no symbol, and are wrapped with false as
                        // the last constructor argument while the dashboard's own pages above use
                        // true.
                        var dp = new DashboardPage
                        {
                            DashboardPageID = Guid.NewGuid(),
                            Page = null,
                            PageID = page.Page.PageID,
                            PageSymbol = "",
                            PageSymbolType = DashboardPage.SymbolType.DefaultFont,
                            SortID = (page.Page.PageOrientation == PageOrientation.Portrait) ? ++maxSortIDPortrait : ++maxSortIDLandscape
                        };

                        pages.Add(new DashboardPageEntity(dp, page.Page, page.IsUserPage, false));
                    }
                }
            }

            // Sorting by SortID puts the dashboard's pages first in their saved order, followed by
            // the appended pages.
            _sortableLandscapePages = _sortableLandscapePages.OrderBy(e => e.DashboardPage.SortID).ToList();
            _sortablePortraitPages = _sortablePortraitPages.OrderBy(e => e.DashboardPage.SortID).ToList();

            UpdateView();
        }

        public override ValidationResult ValidateParams()
        {
            return base.ValidateParams();
        }

        public override void SaveParams()
        {
            _dataSource.Dashboard.DashboardName = DashboardName;
            // Only entries whose Enabled is true are saved, in the current list order.
            _dataSource.Dashboard.DashboardPages_Landscape = _sortableLandscapePages
                                                .Where(e => e.Enabled == true)
                                                .Select(e => e.DashboardPage).ToList();
            _dataSource.Dashboard.DashboardPages_Portrait = _sortablePortraitPages
                                                .Where(e => e.Enabled == true)
                                                .Select(e => e.DashboardPage).ToList();

            // Renumbers each orientation from 1 with no gaps; for example three enabled landscape
            // pages that had SortIDs 2, 6 and 9 are saved as 1, 2 and 3.
            int sortID = 0;
            _dataSource.Dashboard.DashboardPages_Landscape.ForEach(dp => dp.SortID = ++sortID);
            sortID = 0;
            _dataSource.Dashboard.DashboardPages_Portrait.ForEach(dp => dp.SortID = ++sortID);
        }

        private void UpdateView()
        {
            // Rebuilds the shown collection from scratch; with no filter, landscape entries come
            // before portrait ones.
            DashboardPages.Clear();

            if (!Filter.HasValue || Filter == PageOrientation.Landscape)
            {
                foreach (var e in _sortableLandscapePages)
                {
                    if (LinkingEnabled || e.Enabled)
                        DashboardPages.Add(e);
                }
            }

            if (!Filter.HasValue || Filter == PageOrientation.Portrait)
            {
                foreach (var e in _sortablePortraitPages)
                {
                    if (LinkingEnabled || e.Enabled)
                        DashboardPages.Add(e);
                }
            }

            OnPropertyChanged(nameof(UpdateView));
        }

        public void MoveSelectedUp()
        {
            if ( SelectedDashboardPage == null)
                return;

            // Moves only within the list of the selected entry's orientation, then refreshes the
            // shown collection; a null selection does nothing.
            var pages = SelectedDashboardPage.PageOrientation == PageOrientation.Portrait
                            ? _sortablePortraitPages
                            : _sortableLandscapePages;

            var sorter = new SortHelper<DashboardPageEntity>();
            sorter.MoveUp(pages, SelectedDashboardPage);
            UpdateView();
        }

        public void MoveSelectedDown()
        {
            if (SelectedDashboardPage == null)
                return;

            // Mirrors MoveSelectedUp but moves the entry the other way within its orientation's
            // list.
            var pages = SelectedDashboardPage.PageOrientation == PageOrientation.Portrait
                            ? _sortablePortraitPages
                            : _sortableLandscapePages;

            var sorter = new SortHelper<DashboardPageEntity>();
            sorter.MoveDown(pages, SelectedDashboardPage);
            UpdateView();
        }
    }
}
