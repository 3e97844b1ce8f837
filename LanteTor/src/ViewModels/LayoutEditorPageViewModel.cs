/*
 * Decides whether the layout editor should warn that the device is held in the wrong orientation.
 * The view reports measured sizes through UpdateEditorDimensions, which raises changes for the
 * warning flag and text, and HideOrientationWarning dismisses the warning until
 * RequiredOrientation is set again.
 */
using LanteTor.Shared.ViewModels;
using TelemetryRendering.Layouts;
using LanteTor.Shared;

namespace LanteTor.ViewModels
{
    public class LayoutEditorPageViewModel : BaseViewModel
    {
        PageOrientation _requiredOrientation;
        bool _hideOrientationWarning = false;
        int _actualWidth;
        int _actualHeight;

        public LayoutEditorPageViewModel(PageOrientation requiredOrientation)
        {
            _requiredOrientation = requiredOrientation;
        }

        public PageOrientation RequiredOrientation
        {
            get { return _requiredOrientation; }
            set
            {
                // The dismissal is cleared, then the stored size is reported again so bindings
                // re-evaluate the warning against the new orientation.
                _hideOrientationWarning = false;
                SetProperty(ref _requiredOrientation, value);
                UpdateEditorDimensions(_actualWidth, _actualHeight);
            }
        }

        public void UpdateEditorDimensions(int width, int height)
        {
            _actualWidth = width;
            _actualHeight = height;

            OnPropertyChanged("ShowOrientationWarning");
            OnPropertyChanged("OrientationWarningText");
        }

        public bool ShowOrientationWarning
        {
            get
            {
                if (_hideOrientationWarning)
                    return false;
                // A zero dimension means no size has been reported yet, so no warning appears.
                if (_actualWidth == 0 || _actualHeight == 0)
                    return false;
                // For example, 1136×640 with Portrait required gives true, while a square 800×800
                // never warns in either orientation.
                if (_requiredOrientation == PageOrientation.Portrait && _actualWidth > _actualHeight)
                    return true;
                if (_requiredOrientation == PageOrientation.Landscape && _actualWidth < _actualHeight)
                    return true;
                return false;
            }
        }

        public void HideOrientationWarning()
        {
            _hideOrientationWarning = true;
            OnPropertyChanged("ShowOrientationWarning");
        }

        public string OrientationWarningText
        {
            get 
            {
                return string.Format(_requiredOrientation == PageOrientation.Portrait ? Strings.Editor_RotateToPortrait : Strings.Editor_RotateToLandscape);
            }
        }
    }
}
