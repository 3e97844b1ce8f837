/*
 * Edits a component's position, size and anchoring, copying X, Y, Width, Height and Anchor from
 * EditableComponentProperties on construction and back in SaveParams. Anchor is a flag set; eight
 * boolean properties each toggle one flag, while background colors, icons and summary text are
 * computed from the current flags on every read. Because those computed properties have no
 * setters, each boolean setter raises change notices for the derived values that depend on its
 * flag.
 */
using LanteTor.Models;

using TelemetryRendering;
using TelemetryRendering.Components;
using TelemetryRendering.Drawing;
using TelemetryRendering.Layouts;

using SkiaSharp;

using Xamarin.Forms;

namespace LanteTor.ViewModels.Editor.Common
{
    public class CommonPropertiesViewModel : ComponentBaseViewModel
    {
        #region Properties / Fields

        /// <summary>
        /// Edits stay in this view model's fields until SaveParams copies them back into this
        /// object.
        /// </summary>
        TelemetryRendering.Components.EditableComponentProperties _props;

        int _x;
        int _y;

        int _width;
        int _height;

        Anchor _anchor;

        /// <summary>
        /// ShowInProperties and ShowInFooter are neither loaded from nor saved to _props; they live
        /// only in this view model, with the footer flag starting true.
        /// </summary>
        private bool _bShowInProperties;
        private bool _bShowInFooter = true;

        #endregion

        #region Constructors

        /// <summary>
        /// LoadParams runs here, so the fields hold the values of _props as soon as the view model
        /// exists.
        /// </summary>
        public CommonPropertiesViewModel(TelemetryRendering.Components.EditableComponentProperties props)
        {
            _props = props;
            PageTitle = "Common";

            LoadParams();
        }

        #endregion

        #region Properties


        public int X
        {
            get => _x;
            set => SetProperty(ref _x, value);
        }
        public int Y
        {
            get => _y;
            set => SetProperty(ref _y, value);
        }

        public int Width
        {
            get => _width;
            set => SetProperty(ref _width, value);
        }
        public int Height
        {
            get => _height;
            set => SetProperty(ref _height, value);
        }

        public bool ShowInProperties
        {
            get => _bShowInProperties;
            set => SetProperty(ref _bShowInProperties, value);
        }
        public bool ShowInFooter
        {
            get => _bShowInFooter;
            set => SetProperty(ref _bShowInFooter, value);
        }

        /// <summary>
        /// Setting Anchor directly, as LoadParams does, raises no notice here for the boolean
        /// flags, colors, icons or AnchorText derived from it.
        /// </summary>
        public Anchor Anchor
        {
            get => _anchor;
            set => SetProperty(ref _anchor, value);
        }

        public bool AnchorLeft
        {
            get => this.Anchor.HasFlag(Anchor.Left);
            set
            {
                // Sets or clears only the Left bit and keeps the rest; for example Top with true
                // becomes Top|Left, and clearing it again leaves Top.
                SetProperty(ref _anchor, value ? _anchor | Anchor.Left : _anchor & ~Anchor.Left);

                OnPropertyChanged(nameof(AnchorLeftBGColor));
                OnPropertyChanged(nameof(AnchorText));
            }
        }
        public bool AnchorRight
        {
            get => this.Anchor.HasFlag(Anchor.Right);
            set
            {
                SetProperty(ref _anchor, value ? _anchor | Anchor.Right : _anchor & ~Anchor.Right);

                OnPropertyChanged(nameof(AnchorRightBGColor));
                OnPropertyChanged(nameof(AnchorText));
            }
        }
        public bool AnchorTop
        {
            get => this.Anchor.HasFlag(Anchor.Top);
            set
            {
                SetProperty(ref _anchor, value ? _anchor | Anchor.Top : _anchor & ~Anchor.Top);

                OnPropertyChanged(nameof(AnchorTopBGColor));
                OnPropertyChanged(nameof(AnchorText));
            }
        }
        public bool AnchorBottom
        {
            get => this.Anchor.HasFlag(Anchor.Bottom);
            set
            {
                SetProperty(ref _anchor, value ? _anchor | Anchor.Bottom : _anchor & ~Anchor.Bottom);

                OnPropertyChanged(nameof(AnchorBottomBGColor));
                OnPropertyChanged(nameof(AnchorText));
            }
        }

        /// <summary>
        /// Lock flags are bits separate from the plain ones, so a side can carry both; lock setters
        /// also refresh that side's icon, which depends only on the lock bit.
        /// </summary>
        public bool AnchorLockLeft
        {
            get => this.Anchor.HasFlag(Anchor.LockLeft);
            set
            {
                SetProperty(ref _anchor, value ? _anchor | Anchor.LockLeft : _anchor & ~Anchor.LockLeft);

                OnPropertyChanged(nameof(AnchorLeftBGColor));
                OnPropertyChanged(nameof(AnchorLeftIcon));
                OnPropertyChanged(nameof(AnchorText));
            }
        }
        public bool AnchorLockRight
        {
            get => this.Anchor.HasFlag(Anchor.LockRight);
            set
            {
                SetProperty(ref _anchor, value ? _anchor | Anchor.LockRight : _anchor & ~Anchor.LockRight);

                OnPropertyChanged(nameof(AnchorRightBGColor));
                OnPropertyChanged(nameof(AnchorRightIcon));
                OnPropertyChanged(nameof(AnchorText));
            }
        }
        public bool AnchorLockTop
        {
            get => this.Anchor.HasFlag(Anchor.LockTop);
            set
            {
                SetProperty(ref _anchor, value ? _anchor | Anchor.LockTop : _anchor & ~Anchor.LockTop);

                OnPropertyChanged(nameof(AnchorTopBGColor));
                OnPropertyChanged(nameof(AnchorTopIcon));
                OnPropertyChanged(nameof(AnchorText));
            }
        }
        public bool AnchorLockBottom
        {
            get => this.Anchor.HasFlag(Anchor.LockBottom);
            set
            {
                SetProperty(ref _anchor, value ? _anchor | Anchor.LockBottom : _anchor & ~Anchor.LockBottom);

                OnPropertyChanged(nameof(AnchorBottomBGColor));
                OnPropertyChanged(nameof(AnchorBottomIcon));
                OnPropertyChanged(nameof(AnchorText));
            }
        }

        /// <summary>
        /// A side is highlighted when either its plain or its lock flag is set, which is why both
        /// kinds of setter refresh these colors.
        /// </summary>
        public Color AnchorTopBGColor => this.Anchor.HasFlag(Anchor.Top) || this.Anchor.HasFlag(Anchor.LockTop) ? Color.LightSteelBlue : Color.LightGray;
        public Color AnchorBottomBGColor => this.Anchor.HasFlag(Anchor.Bottom) || this.Anchor.HasFlag(Anchor.LockBottom) ? Color.LightSteelBlue : Color.LightGray;
        public Color AnchorLeftBGColor => this.Anchor.HasFlag(Anchor.Left) || this.Anchor.HasFlag(Anchor.LockLeft) ? Color.LightSteelBlue : Color.LightGray;
        public Color AnchorRightBGColor => this.Anchor.HasFlag(Anchor.Right) || this.Anchor.HasFlag(Anchor.LockRight) ? Color.LightSteelBlue : Color.LightGray;

        /// <summary>
        /// Each side shows a padlock glyph when its lock flag is set, otherwise an arrow pointing
        /// toward that side.
        /// </summary>
        public string AnchorTopIcon => this.Anchor.HasFlag(Anchor.LockTop) ? FontAwesomeGlyphs.padlock : FontAwesomeGlyphs.arrow_up;
        public string AnchorBottomIcon => this.Anchor.HasFlag(Anchor.LockBottom) ? FontAwesomeGlyphs.padlock : FontAwesomeGlyphs.arrow_down;
        public string AnchorLeftIcon => this.Anchor.HasFlag(Anchor.LockLeft) ? FontAwesomeGlyphs.padlock : FontAwesomeGlyphs.arrow_left;
        public string AnchorRightIcon => this.Anchor.HasFlag(Anchor.LockRight) ? FontAwesomeGlyphs.padlock : FontAwesomeGlyphs.arrow_right;


        //and some read-only helpers
        public string LocationText => $"X: {X}, Y: {Y}";
        /// <summary>
        /// These texts are computed on each read; the X, Y, Width and Height setters raise no
        /// notice for them.
        /// </summary>
        public string SizeText => $"W: {Width}, H: {Height}";
        public string LocationAndSizeText => $"{this.LocationText}, {this.SizeText}";


        public string AnchorText
        {
            get
            {
                string anchorString = "";

                // The plain flag wins over the lock flag for each side, so a side with both shows
                // without "(Locked)". Sides join in Top, Bottom, Left, Right order with " + ":
                // Top|LockLeft gives "Anchor: Top + Left (Locked)", and no flags give "Anchor:
                // None".
                if (this.Anchor.HasFlag(Anchor.Top))
                    anchorString += (string.IsNullOrEmpty(anchorString) ? "" : " + ") + $"Top";
                else if (this.Anchor.HasFlag(Anchor.LockTop))
                    anchorString += (string.IsNullOrEmpty(anchorString) ? "" : " + ") + $"Top (Locked)";

                if (this.Anchor.HasFlag(Anchor.Bottom))
                    anchorString += (string.IsNullOrEmpty(anchorString) ? "" : " + ") + $"Bottom";
                else if (this.Anchor.HasFlag(Anchor.LockBottom))
                    anchorString += (string.IsNullOrEmpty(anchorString) ? "" : " + ") + $"Bottom (Locked)";

                if (this.Anchor.HasFlag(Anchor.Left))
                    anchorString += (string.IsNullOrEmpty(anchorString) ? "" : " + ") + $"Left";
                else if (this.Anchor.HasFlag(Anchor.LockLeft))
                    anchorString += (string.IsNullOrEmpty(anchorString) ? "" : " + ") + $"Left (Locked)";

                if (this.Anchor.HasFlag(Anchor.Right))
                    anchorString += (string.IsNullOrEmpty(anchorString) ? "" : " + ") + $"Right";
                else if (this.Anchor.HasFlag(Anchor.LockRight))
                    anchorString += (string.IsNullOrEmpty(anchorString) ? "" : " + ") + $"Right (Locked)";

                return $"Anchor: {(string.IsNullOrEmpty(anchorString) ? "None" : anchorString)}";
            }
        }

        #endregion

        public override void LoadParams()
        {
            X = _props.X;
            Y = _props.Y;
            Width = _props.Width;
            Height = _props.Height;
            Anchor = _props.Anchor;
        }
        public override ValidationResult ValidateParams()
        {
            //no validation here
            return base.ValidateParams();
        }
        public override void SaveParams()
        {
            // Writes all five values back unconditionally; ValidateParams adds no checks on
            // position or size before this runs.
            _props.X = X;
            _props.Y = Y;
            _props.Width = Width;
            _props.Height = Height;
            _props.Anchor = Anchor;
        }
    }
}
