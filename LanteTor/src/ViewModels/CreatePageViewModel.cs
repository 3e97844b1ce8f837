/*
 * Backs the page-creation dialog. The constructor first fills three option lists (background
 * images, resize methods and design sizes), then selects the entries that match the incoming
 * EditablePageProperties, so the lists must exist before any selection is made. Property setters
 * keep dependent state in step: changing Orientation recolours both orientation buttons, changing
 * SelectedDesignSize toggles CustomSizeVisible, and changing SelectedPageBackground raises a
 * change for the computed ShowBackgroundColor. ResizeModeInfo is rebuilt from resource strings
 * each time it is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using SelroLix;
using LanteTor.Shared.ViewModels;
using System.Collections.ObjectModel;
using TelemetryRendering;
using static TelemetryRendering.BackgroundImageResourceRegistry;
using LanteTor.Shared;
using TelemetryRendering.Layouts;
using TelemetryRendering.Components;
using TelemetryRendering.Editor;
using TelemetryRendering.Layouts.ComponentParams;
using Strings = LanteTor.Shared.Strings;

namespace LanteTor.ViewModels
{
    public class CreatePageViewModel : BaseViewModel
    {
        #region private fields

        private PageOrientation _orientation;
        private bool _bCustomSizeVisible;

        /// <summary>
        /// Only a starting value; the constructor always overwrites it, using Transparent when the
        /// page has no colour.
        /// </summary>
        private Color? _backgroundColor = Color.FromHex("FF333333");
        /// <summary>
        /// These starting colours are replaced as soon as the constructor assigns Orientation,
        /// because that setter always writes both button colours.
        /// </summary>
        private Color _btnLandscapeBGColor = Color.SteelBlue;
        private Color _btnPortraitBGColor = Color.LightGray;
        private SelectableObject<BackgroundImageResourceRegistry.ImageRegistration> _selectedPageBackground;
        private SelectableEnum<PageResizeMethods> _selectedPageResizeMethod;
        private SelectableDesignSize _selectedDesignSize;
        private int _customPageWidth;
        private int _customPageHeight;
        private string _pageName = "New Page";
        #endregion

        #region initial setting properties
        public PageBackgroundShiftIndicatorParams PageBackgroundShiftIndicatorParams { get; set; }
        public ObservableCollection<SelectableObject<BackgroundImageResourceRegistry.ImageRegistration>> PageBackgrounds { get; set; } = new ObservableCollection<SelectableObject<BackgroundImageResourceRegistry.ImageRegistration>>();
        public ObservableCollection<SelectableEnum<PageResizeMethods>> PageResizeMethods { get; set; } = new ObservableCollection<SelectableEnum<PageResizeMethods>>();
        public ObservableCollection<SelectableDesignSize> DesignSizes { get; set; } = new ObservableCollection<SelectableDesignSize>();
        #endregion

        #region constructor
        public CreatePageViewModel(EditablePageProperties pageInfo)
        {
            // set up background image collection
            var bgImages = new List<SelectableObject<BackgroundImageResourceRegistry.ImageRegistration>>();
            foreach (var image in BackgroundImageResourceRegistry.Images)
                bgImages.Add(new SelectableObject<ImageRegistration>(image, image.Name));
            // The list is sorted by display name before the none entry is inserted, so that entry,
            // whose Value is null, stays at index 0 instead of being sorted in.
            bgImages = bgImages.OrderBy(e => e.Name).ToList();
            bgImages.Insert(0, new SelectableObject<ImageRegistration>(null, LanteTor.Shared.Strings.Editor_PageBackgroundImage_None));

            foreach (var image in bgImages)
            {
                PageBackgrounds.Add(image);
            }

            // set up page resize modes
            var pageresizeModes = new List<SelectableEnum<PageResizeMethods>>();
            foreach (PageResizeMethods value in Enum.GetValues(typeof(PageResizeMethods)))
                pageresizeModes.Add(new SelectableEnum<PageResizeMethods>(value));
            // OrderBy is stable, so AspectScaleThenResize moves to the front with key 0 while the
            // other values keep their enum order with key 1.
            pageresizeModes = pageresizeModes.OrderBy(e => e.EnumValue == TelemetryRendering.Layouts.PageResizeMethods.AspectScaleThenResize ? 0 : 1).ToList();
            foreach (var resizeMode in pageresizeModes)
            {
                PageResizeMethods.Add(resizeMode);
            }

            // set up design size collection
            DesignSizes.Add(new SelectableDesignSize(960, 640, Strings.Editor_DesignSize_BasicDevice));
            DesignSizes.Add(new SelectableDesignSize(1136, 640, Strings.Editor_DesignSize_Phone));
            DesignSizes.Add(new SelectableDesignSize(1560, 720, Strings.Editor_DesignSize_PhoneUltraLong));
            DesignSizes.Add(new SelectableDesignSize(1024, 768, Strings.Editor_DesignSize_Tablet));
            DesignSizes.Add(new SelectableDesignSize(1440, 900, Strings.Editor_DesignSize_Tablet));
            DesignSizes.Add(new SelectableDesignSize(1920, 1080, Strings.Editor_DesignSize_Tablet));
            DesignSizes.Add(new SelectableDesignSize(1920, 1200, Strings.Editor_DesignSize_Tablet));
            DesignSizes.Add(new SelectableDesignSize(1920, 1080, Strings.Editor_DesignSize_PC_FullHD));
            DesignSizes.Add(new SelectableDesignSize(2560, 1440, Strings.Editor_DesignSize_PC_1440p));
            DesignSizes.Add(new SelectableDesignSize(3840, 2160, Strings.Editor_DesignSize_PC_4K));
            DesignSizes.Add(new SelectableDesignSize(0, 0, Strings.Editor_DesignSize_Custom));

            // A preset equal to the screen size, with the long side as width, is dropped in favour
            // of the This Device entry at index 0. Only the first match is removed, so on a
            // 1920×1080 screen the Tablet entry goes and the PC Full HD one stays.
            var currDevice = DesignSizes.Where(e => e.Width == Math.Max(App.PlatformScreenWidth, App.PlatformScreenHeight) && 
                    e.Height == Math.Min(App.PlatformScreenWidth, App.PlatformScreenHeight)).FirstOrDefault();
            if (currDevice != null)
                DesignSizes.Remove(currDevice);
            // Added with the screen's width and height as reported, without the max/min reordering
            // used for the presets.
            DesignSizes.Insert(0, new SelectableDesignSize(App.PlatformScreenWidth, App.PlatformScreenHeight, Strings.Editor_DesignSize_ThisDevice));

            // initialize the settings
            PageName = pageInfo.PageName;
            Orientation = pageInfo.PageOrientation;
            // A missing colour becomes Transparent; otherwise a Xamarin.Forms Color is rebuilt
            // from the value's hex string.
            BackgroundColor = pageInfo.BackgroundColor == null ? Color.Transparent : Color.FromHex(pageInfo.BackgroundColor.ToHex());

            // The lookup ignores orientation, so a 640×1136 portrait design matches the 1136×640
            // preset. Among duplicate sizes the earlier entry wins, and a size with no match falls
            // back to the 0×0 Custom entry, which makes CustomSizeVisible true.
            var designSize = DesignSizes.Where(e => e.Width == Math.Max(pageInfo.DesignWidth, pageInfo.DesignHeight) &&
            e.Height == Math.Min(pageInfo.DesignWidth, pageInfo.DesignHeight)).FirstOrDefault();
            if (designSize == null)
            {
                designSize = DesignSizes.Where(e => e.Width == 0 &&
                e.Height == 0).FirstOrDefault();
            }
            SelectedDesignSize = designSize;


            // The null-valued entry matches a page with no image; otherwise the registration's
            // ResourcePath must equal the stored path. With no match the selection is null, and
            // ShowBackgroundColor then reads true.
            SelectedPageBackground = PageBackgrounds.Where(e => (e.Value == null && pageInfo.BackgroundImage == null) ||
                (e.Value != null && e.Value.ResourcePath == pageInfo.BackgroundImage)).FirstOrDefault();
            // Null when the page's resize method is not in the list.
            SelectedPageResizeMethod = PageResizeMethods.Where(e => e.EnumValue == pageInfo.PageResizeMethod).FirstOrDefault();

            // Prefilled in landscape form whatever the stored order, so a 720×1560 design gives
            // width 1560 and height 720.
            CustomPageWidth = Math.Max(pageInfo.DesignWidth, pageInfo.DesignHeight);
            CustomPageHeight = Math.Min(pageInfo.DesignWidth, pageInfo.DesignHeight);

            // A page without shift indicator settings gets a new default instance.
            PageBackgroundShiftIndicatorParams = pageInfo.BackgroundShiftIndicatorParams ?? new PageBackgroundShiftIndicatorParams();
        }
        #endregion

        #region public properties
        public string PageName
        {
            get { return _pageName; }
            set
            {
                SetProperty(ref _pageName, value);
            }
        }
        public PageOrientation Orientation
        {
            get { return _orientation; }
            set
            {
                SetProperty(ref _orientation, value);
                // The button for the active orientation gets LightSteelBlue and the other gets
                // LightGray. Both are written on every set, even when SetProperty found no change.
                ButtonLandscapeBGColor = (value == PageOrientation.Landscape ? Color.LightSteelBlue : Color.LightGray);
                ButtonPortraitBGColor = (value == PageOrientation.Portrait ? Color.LightSteelBlue : Color.LightGray);
            }
        }

        public Color? BackgroundColor { get { return _backgroundColor; } set { SetProperty(ref _backgroundColor, value); } }
        public Color ButtonLandscapeBGColor { get { return _btnLandscapeBGColor; } set { SetProperty(ref _btnLandscapeBGColor, value); } }
        public Color ButtonPortraitBGColor { get { return _btnPortraitBGColor; } set { SetProperty(ref _btnPortraitBGColor, value); } }
        public SelectableObject<BackgroundImageResourceRegistry.ImageRegistration> SelectedPageBackground
        {
            get { return _selectedPageBackground; }
            set
            {
                SetProperty(ref _selectedPageBackground, value);
                // ShowBackgroundColor has no backing field, so its change must be raised here for
                // bindings to read it again.
                OnPropertyChanged("ShowBackgroundColor");
            }
        }
        public SelectableEnum<PageResizeMethods> SelectedPageResizeMethod { get { return _selectedPageResizeMethod; } set { SetProperty(ref _selectedPageResizeMethod, value); } }
        public SelectableDesignSize SelectedDesignSize
        {
            get { return _selectedDesignSize; }
            set
            {
                SetProperty(ref _selectedDesignSize, value);
                // Only the 0×0 Custom sentinel shows the custom width and height inputs; a null
                // selection hides them.
                CustomSizeVisible = value == null ? false : value.Width == 0 && value.Height == 0;
            }
        }
        public bool CustomSizeVisible { get { return _bCustomSizeVisible; } set { SetProperty(ref _bCustomSizeVisible, value); } }

        public int CustomPageWidth { get { return _customPageWidth; } set { SetProperty(ref _customPageWidth, value); } }
        public int CustomPageHeight { get { return _customPageHeight; } set { SetProperty(ref _customPageHeight, value); } }

        /// <summary>
        /// True for the none entry and also when nothing is selected.
        /// </summary>
        public bool ShowBackgroundColor { get { return SelectedPageBackground?.Value == null; } }

        public string ResizeModeInfo
        {
            get
            {
                var info = "";
                foreach (var pageResizeMode in PageResizeMethods)
                {
                    try
                    {
                        // Builds keys such as PageResizeMethods_AspectScaleThenResize_InfoDetail
                        // and looks them up in the rendering library's resources, following the
                        // list's display order.
                        var descr = TelemetryRendering.Strings.ResourceManager.GetString($"{pageResizeMode.EnumValue.GetType().Name}_{pageResizeMode.EnumValue}_InfoDetail");
                        if (string.IsNullOrEmpty(descr))
                            continue;
                        // Entries after the first are preceded by a blank line; each entry is the
                        // mode's name on one line followed by its description.
                        info += (info.Length == 0 ? "" : "\r\n\r\n") + pageResizeMode.Name + "\r\n" + descr;
                    }
                    catch( Exception )
                    {
                        // This is what happens when descr is not found - we'll just skip over it
                    }
                }
                return info;
            }
        }
        #endregion

        #region lifecycle events

        public void OnAppearing()
        {
        }
        #endregion
    }
}
