/*
 * Lets the user choose a colour in a popup, either from a grid of preset swatches in simple mode
 * or from a vertical hue strip beside a saturation/luminance square in advanced mode. The touch
 * handlers only store a point, set _bUpdatePickerColorFromTouchPoint and invalidate their canvas.
 * The paint that follows reads back the rendered pixel under that point and writes it to the view
 * model's PickerColor. The hex, channel and slider handlers write PickerColor directly and clear
 * the three initialised flags, so the next paint of each canvas searches its own pixels for that
 * colour to place its marker again. In advanced mode the hue canvas paints first, sets
 * PaletteColor and requests the main canvas redraw through _mainColorRefreshPending; callers read
 * Result, Completed and SelectedColor once the popup closes.
 */
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LanteTor.Services;
using LanteTor.ViewModels.Editor.Common;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using TelemetryRendering.Layouts;

namespace LanteTor.Views.Editor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ColorPickerPage : PopUpBase, IPopupPage
    {
        /// <summary>
        /// Holds the colour state every handler shares: PickerColor is the current choice and
        /// PaletteColor the hue the main square is built from.
        /// </summary>
        private ColorPickerViewModel _viewModel;
        /// <summary>
        /// Set by a touch and consumed by the next paint of a canvas, which turns the pixel under
        /// the stored point into PickerColor and then clears it; the slider handlers ignore changes
        /// while it is set.
        /// </summary>
        private bool _bUpdatePickerColorFromTouchPoint;
        /// <summary>
        /// Centre of the marked area on the simple grid; null when no pixel matched PickerColor, in
        /// which case no marker is drawn and no colour is read back.
        /// </summary>
        private SKPoint? _lastSimpleCanvasTouchPoint;
        /// <summary>
        /// False until the simple canvas has searched its pixels for PickerColor; every typed or
        /// slid colour change clears it again.
        /// </summary>
        private bool _simpleColorInitialised;
        /// <summary>
        /// Marker position on the main square in pixels; null hides the marker and skips the colour
        /// read-back.
        /// </summary>
        private SKPoint? _lastMainCanvasTouchPoint;
        /// <summary>
        /// Marker on the hue strip; only its Y matters, because the strip is sampled at its
        /// horizontal centre and the marker bar spans the full width.
        /// </summary>
        private SKPoint _lastColorCanvasTouchPoint;

        /// <summary>
        /// Gate between the two advanced canvases: the main square draws nothing until the hue
        /// strip has located PickerColor's hue and set PaletteColor.
        /// </summary>
        private bool _paletteInitialised = false;
        private bool _mainColorInitialised = false;
        /// <summary>
        /// Asks the end of a hue-strip paint to redraw the main square once, after the initial hue
        /// search or a hue change.
        /// </summary>
        private bool _mainColorRefreshPending = false;

        /// <summary>
        /// True after OK or None, false after Cancel or the back button.
        /// </summary>
        public bool Result { get; set; }
        /// <summary>
        /// Set after the popup has been popped or has disappeared, so a caller can poll for the end
        /// of the dialog.
        /// </summary>
        public bool Completed { get; private set; }
        /// <summary>
        /// Falls back to black when the view model's conversion of PickerColor yields null.
        /// </summary>
        public Color SelectedColor => _viewModel.ToColor(_viewModel.PickerColor)??Color.Black;

        /// <summary>
        /// Side of one simple-grid swatch in pixels; each simple paint recomputes it as width / 12,
        /// so a 312-pixel canvas gives 26.
        /// </summary>
        private int _squareSize = 26;
        /// <summary>
        /// Gap under the top swatch row, recomputed as half a swatch; 26-pixel squares give 13.
        /// </summary>
        private int _topRowDividerHeight = 12;

        public ColorPickerPage(Color color, bool bAllowNone, bool bAllowAlpha)
        {
            // The view model keeps the starting colour together with the none and alpha options
            // that the handlers consult through AllowAlpha and the mode flags.
            _viewModel = new ColorPickerViewModel(color, bAllowNone, bAllowAlpha);

            InitializeComponent();

            BindingContext = _viewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Marks completion even when the popup goes away without any of the three buttons.
            Completed = true;
        }

        protected override bool OnBackButtonPressed()
        {
            // Treats the hardware back button as Cancel and returns true so the platform takes no
            // action of its own.
            Cancel_Clicked(this, EventArgs.Empty);
            return true;
        }

        private async void Cancel_Clicked(object sender, EventArgs e)
        {
            Result = false;
            // Completed is set only after the pop has finished, so a poller that sees it also sees
            // the final Result.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(false);
            Completed = true;
        }

        private async void Ok_Clicked(object sender, EventArgs e)
        {
            Result = true;
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(false);
            Completed = true;
        }

        private async void None_Clicked(object sender, EventArgs e)
        {
            // Transparent is written as the chosen colour and accepted with Result true.
            _viewModel.PickerColor = SKColors.Transparent;
            Result = true;
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(false);
            Completed = true;
        }

        // paint the surface of the main color canvas
        private void PickerCanvas_OnPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            // Paints only in advanced mode.
            if (!_viewModel.IsAdvancedMode) return;

            // The square is built from PaletteColor, so it waits for the hue strip's first search;
            // that pass sets _mainColorRefreshPending, which later invalidates this canvas.
            if (!_paletteInitialised) return;

            SKImageInfo info = e.Info;
            SKSurface surface = e.Surface;
            SKCanvas canvas = surface.Canvas;
            var w = info.Width;
            var h = info.Height;

            // Target for the marker search below; replaced afterwards by the pixel actually under
            // the marker.
            var color = _viewModel.PickerColor;

            // canvas background color
            canvas.Clear(SKColors.White);

            // render the horizontal hue map
            using (SKPaint paint = new SKPaint {IsAntialias = false})
            using (SKShader shader = SKShader.CreateLinearGradient(new SKPoint(0, 0), new SKPoint(w, 0), new[]
            {
                _viewModel.PaletteColor
            }, null, SKShaderTileMode.Clamp))
            {
                paint.Shader = shader;
                // The first layer fills the whole canvas from PaletteColor, before the white and
                // black overlays are drawn on top.
                canvas.DrawPaint(paint);
            }

            // render the horizontal saturation map
            using (SKPaint paint = new SKPaint {IsAntialias = false})
            using (SKShader shader = SKShader.CreateLinearGradient(new SKPoint(0, 0), new SKPoint(w, 0),
                new[] {new SKColor(255, 255, 255, 255), new SKColor(255, 255, 255, 0) }, null, SKShaderTileMode.Clamp))
            {
                paint.Shader = shader;
                // White fading to transparent from left to right leaves white at x = 0 and the
                // unmixed palette hue at x = w.
                canvas.DrawPaint(paint);
            }

            // render the vertical luminance map
            using (SKPaint paint = new SKPaint {IsAntialias = false})
            using (SKShader shader = SKShader.CreateLinearGradient(new SKPoint(0, 0), new SKPoint(0, h),
                new[] {new SKColor(0, 0, 0, 0), new SKColor(0, 0, 0, 255)}, null, SKShaderTileMode.Clamp))
            {
                paint.Shader = shader;
                // Transparent at the top and opaque black at the bottom, this darkens every column
                // equally, so the bottom row is black in every column.
                canvas.DrawPaint(paint);
            }

            // update the touch point
            if (!_mainColorInitialised)
            {
                // Set before the search so the full-pixel scan runs once per reinitialisation, not
                // on every touch-driven redraw.
                _mainColorInitialised = true;

                // Scans the composited pixels for an exact RGBA match with the target, otherwise
                // for the smallest summed RGB difference; target (200,100,50) against pixel
                // (190,110,50) scores 10 + 10 + 0 = 20.
                using (SKPixmap pixels = surface.PeekPixels())
                {
                    SKPoint? closestPixel = null;
                    int? smallestDistance = null;
                    for (int y = 0; y < h; y++)
                    {
                        for (int x = 0; x < w; x++)
                        {
                            var pixelColor = pixels.GetPixelColor(x, y);
                            if (pixelColor == color)
                            {
                                closestPixel = new SKPoint(x, y);
                                break;
                            }

                            int distance = Math.Abs(color.Red - pixelColor.Red)
                                      + Math.Abs(color.Green - pixelColor.Green)
                                      + Math.Abs(color.Blue - pixelColor.Blue);

                            // Strict less-than keeps the earlier pixel, in scan order, when two
                            // pixels tie on distance.
                            if (!smallestDistance.HasValue || distance < smallestDistance.Value)
                            {
                                smallestDistance = distance;
                                closestPixel = new SKPoint(x, y);
                                if (distance == 0)
                                    break;
                            }
                        }
                    }

                    // A zero-sized canvas visits no pixel, so the marker becomes null.
                    if (closestPixel.HasValue)
                        _lastMainCanvasTouchPoint = closestPixel;
                    else
                        _lastMainCanvasTouchPoint = null;
                }
            }

            // render the selected color
            if (!_lastMainCanvasTouchPoint.HasValue)
            {
                // With no marker a pending touch is dropped and PickerColor stays unchanged.
                _bUpdatePickerColorFromTouchPoint = false;
                return;
            }

            // determine the color at the touch point
            using (SKBitmap bitmap = new SKBitmap(info))
            {
                var ptr = bitmap.GetPixels();
                // Copies the surface starting at the marker into the bitmap, so bitmap pixel (0,0)
                // is the composited colour under the marker, read back rather than computed from
                // the three layers.
                surface.ReadPixels(info, ptr, info.RowBytes, (int)_lastMainCanvasTouchPoint.Value.X,
                    (int)_lastMainCanvasTouchPoint.Value.Y);
                color = bitmap.GetPixel(0, 0);
            }

            using (SKPaint paint = new SKPaint())
            {
                paint.IsAntialias = true;

                paint.Style = SKPaintStyle.Fill;
                paint.Color = SKColors.White;
                // A white disc of radius 24 under an 18-radius disc of the sampled colour leaves a
                // 6-pixel white ring around the marker.
                canvas.DrawCircle(_lastMainCanvasTouchPoint.Value.X, _lastMainCanvasTouchPoint.Value.Y, 24, paint);

                paint.Color = color;
                canvas.DrawCircle(_lastMainCanvasTouchPoint.Value.X, _lastMainCanvasTouchPoint.Value.Y, 18, paint);
            }

            // update the picker color
            if (_bUpdatePickerColorFromTouchPoint)
            {
                // A fully transparent current colour becomes opaque; otherwise the existing alpha
                // is kept only when AllowAlpha is set, and the colour is made opaque when it is
                // not.
                if (_viewModel.PickerColor.Alpha == 0) // no alpha, default to no alpha
                    _viewModel.PickerColor = color.WithAlpha(255);
                else
                    _viewModel.PickerColor =
                        _viewModel.AllowAlpha
                            ? color.WithAlpha(_viewModel.PickerColor.Alpha)
                            : color.WithAlpha(255);
            }

            // reset the flag
            _bUpdatePickerColorFromTouchPoint = false;
        }

        // paint the surface of the hue canvas
        private void PaletteCanvas_OnPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            // Hue strip: a vertical red, magenta, blue, aqua, lime, yellow, red gradient clipped
            // to the middle half of the canvas, with a 3-pixel black bar across the full width at
            // the marker row.
            if (!_viewModel.IsAdvancedMode) return;

            SKColor color = _viewModel.PaletteColor;
            SKImageInfo info = e.Info;
            SKSurface surface = e.Surface;
            SKCanvas canvas = surface.Canvas;
            var width = info.Width;
            var height = info.Height;

            // The middle half of the width: a 200-pixel canvas gives x from 50 to 150.
            var area = SKRect.Create(width * 0.25f, 0, width * 0.5f, height);

            // canvas background color
            canvas.Clear(SKColors.White);

            // render the touch point
            using (SKPaint paint = new SKPaint {IsAntialias = true, Style = SKPaintStyle.Fill, Color = SKColors.Black})
                canvas.DrawRect(SKRect.Create(0, _lastColorCanvasTouchPoint.Y - 1, width, 3), paint);

            // render the colors
            using (SKPaint paint = new SKPaint {IsAntialias = false})
            using (SKShader shader = SKShader.CreateLinearGradient(new SKPoint(0, 0), new SKPoint(0, height),
                new[]
                {
                    SKColors.Red, SKColors.Magenta, SKColors.Blue, SKColors.Aqua, SKColors.Lime, SKColors.Yellow,
                    SKColors.Red
                }, null, SKShaderTileMode.Clamp))
            {
                paint.Shader = shader;
                // The clip keeps the gradient inside area, so the marker bar, drawn first across
                // the full width, stays visible in the white margins on both sides.
                canvas.ClipRect(area, SKClipOperation.Intersect);
                canvas.DrawPaint(paint);
            }

            // update the touch point
            if (!_paletteInitialised)
            {
                // First paint after a reinitialisation: walk the strip's centre column for the row
                // whose hue is closest to PickerColor's.
                _paletteInitialised = true;

                using (SKPixmap pixels = surface.PeekPixels())
                {
                    SKPoint? closestPixel = null;
                    float? smallestDiff = null;
                    for (int y = (int)area.Top; y < (int)area.Bottom; y++)
                    {
                        var x = (int)area.MidX;
                        var pixelColor = pixels.GetPixelColor(x, y);
                        // The difference is taken without wrap-around, so hues 350 and 10 count as
                        // 340 apart.
                        float diff = Math.Abs(_viewModel.PickerColor.Hue - pixelColor.Hue);

                        if (!smallestDiff.HasValue || diff < smallestDiff.Value)
                        {
                            smallestDiff = diff;
                            closestPixel = new SKPoint(x, y);
                            color = pixelColor;
                            if (diff == 0)
                                break;
                        }
                    }

                    // The best row's colour becomes PaletteColor and the marker moves there; if
                    // the strip has no rows both stay as they were.
                    if (closestPixel.HasValue)
                    {
                        _viewModel.PaletteColor = color;
                        _lastColorCanvasTouchPoint = closestPixel.Value;
                    }
                }

                // Requests a second paint and returns; that pass reads back the marker pixel and,
                // because _mainColorRefreshPending is set, redraws the main square.
                paletteCanvas.InvalidateSurface();

                _mainColorRefreshPending = true;

                return;
            }

            using (SKBitmap bitmap = new SKBitmap(info))
            {
                var ptr = bitmap.GetPixels();
                // Samples the centre column at the marker row, which is the column the hue search
                // walked.
                surface.ReadPixels(info, ptr, info.RowBytes, width / 2, (int)_lastColorCanvasTouchPoint.Y);
                color = bitmap.GetPixel(0, 0);
            }

            // Only a changed hue forces the main square to rebuild, so repainting the strip with
            // the marker in place costs no main-canvas redraw.
            if (_viewModel.PaletteColor != color)
            {
                _viewModel.PaletteColor = color;

                // force the refresh of the main color canvas
                _mainColorRefreshPending = true;
            }

            // Consumes a request from either the initialisation pass or a hue change.
            if (_mainColorRefreshPending)
            {
                _mainColorRefreshPending = false;
                pickerCanvas.InvalidateSurface();
            }
        }

        private void PickerCanvas_OnTouch(object sender, SKTouchEventArgs e)
        {
            if (!_viewModel.IsAdvancedMode) return;

            // Touches outside the canvas are ignored, so the stored point stays inside the canvas
            // size.
            if (e.Location.X < 0 || e.Location.Y < 0 || e.Location.X >= pickerCanvas.CanvasSize.Width ||
                e.Location.Y >= pickerCanvas.CanvasSize.Height)
                return;

            // Records the point only; the colour is taken from the rendered pixel during the paint
            // requested below.
            _lastMainCanvasTouchPoint = e.Location;
            _bUpdatePickerColorFromTouchPoint = true;

            // Handled is set so the view keeps delivering the later moves of this touch.
            e.Handled = true;
            pickerCanvas.InvalidateSurface();
        }

        private void PaletteCanvas_OnTouch(object sender, SKTouchEventArgs e)
        {
            if (!_viewModel.IsAdvancedMode) return;

            if (e.Location.X < 0 || e.Location.Y < 0 || e.Location.X >= paletteCanvas.CanvasSize.Width ||
                e.Location.Y >= paletteCanvas.CanvasSize.Height)
                return;

            // Only the row of this point is used; the repaint samples the centre column there and
            // may change PaletteColor.
            _lastColorCanvasTouchPoint = e.Location;
            // When the hue changes, the main-square paint that follows samples its existing marker
            // under the new hue and, with this flag set, writes that colour to PickerColor.
            _bUpdatePickerColorFromTouchPoint = true;

            e.Handled = true;
            paletteCanvas.InvalidateSurface();
        }

        private void ColorHex_Completed(object sender, EventArgs e)
        {
            // Any exception while reading or applying the text is swallowed, leaving the previous
            // colour in place.
            try
            {
                if (!(sender is Entry entry)) return;

                var text = entry.Text;

                // Text that does not parse is replaced by the current colour's string form.
                if (!SKColor.TryParse(text, out var color))
                {
                    entry.Text = _viewModel.PickerColor.ToString();
                    return;
                }

                // An equal colour skips the full-pixel searches that resetting the flags would
                // cause.
                if (_viewModel.PickerColor == color) return;

                // Without alpha permission any typed alpha is replaced by full opacity.
                if (!_viewModel.AllowAlpha)
                    _viewModel.PickerColor = color.WithAlpha(255);
                else
                    _viewModel.PickerColor = color;

                // reinitialise the color palette
                _paletteInitialised = false;
                _mainColorInitialised = false;
                _simpleColorInitialised = false;

                // force a redraw
                paletteCanvas.InvalidateSurface();
                // Both advanced canvases are invalidated, but the square draws nothing until the
                // strip has rerun its hue search and set PaletteColor.
                pickerCanvas.InvalidateSurface();
            }
            catch (Exception)
            {
            }
        }

        private void Red_Completed(object sender, int red)
        {
            // Values outside 0 to 255 are dropped silently, so the byte cast below cannot wrap.
            if (red < 0 || red > 255)
                return;

            // An equal value leaves the markers and canvases untouched.
            if (_viewModel.PickerColor.Red == red) return;

            // Only the red channel changes; green, blue and alpha are kept from the current
            // colour.
            _viewModel.PickerColor = _viewModel.PickerColor.WithRed((byte) red);

            // reinitialise the color palette
            _paletteInitialised = false;
            _mainColorInitialised = false;
            _simpleColorInitialised = false;

            // force a redraw
            paletteCanvas.InvalidateSurface();
            pickerCanvas.InvalidateSurface();
        }

        private void Green_Completed(object sender, int green)
        {
            if (green < 0 || green > 255)
                return;

            // Same flow as Red_Completed, applied to the green channel.
            if (_viewModel.PickerColor.Green == green) return;

            _viewModel.PickerColor = _viewModel.PickerColor.WithGreen((byte) green);

            // reinitialise the color palette
            _paletteInitialised = false;
            _mainColorInitialised = false;
            _simpleColorInitialised = false;

            // force a redraw
            paletteCanvas.InvalidateSurface();
            pickerCanvas.InvalidateSurface();
        }

        private void Blue_Completed(object sender, int blue)
        {
            if (blue < 0 || blue > 255)
                return;

            // Same flow as Red_Completed, applied to the blue channel.
            if (_viewModel.PickerColor.Blue == blue) return;

            _viewModel.PickerColor = _viewModel.PickerColor.WithBlue((byte) blue);

            // reinitialise the color palette
            _paletteInitialised = false;
            _mainColorInitialised = false;
            _simpleColorInitialised = false;

            // force a redraw
            paletteCanvas.InvalidateSurface();
            pickerCanvas.InvalidateSurface();
        }

        private void Alpha_Completed(object sender, int alpha)
        {
            if (alpha < 0 || alpha > 255)
                return;

            // Same flow as Red_Completed, applied to alpha; unlike the hex entry this path does
            // not check AllowAlpha.
            if (_viewModel.PickerColor.Alpha == alpha) return;

            _viewModel.PickerColor = _viewModel.PickerColor.WithAlpha((byte) alpha);

            // reinitialise the color palette
            _paletteInitialised = false;
            _mainColorInitialised = false;
            _simpleColorInitialised = false;

            // force a redraw
            paletteCanvas.InvalidateSurface();
            pickerCanvas.InvalidateSurface();
        }

        private void RedSlider_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // Ignored while a touch is waiting to be applied by a paint.
            if (_bUpdatePickerColorFromTouchPoint) return;

            // The cast truncates the slider value, so 127.9 becomes 127.
            _viewModel.PickerColor = _viewModel.PickerColor.WithRed((byte) e.NewValue);

            // reinitialise the color palette
            _paletteInitialised = false;
            _mainColorInitialised = false;
            _simpleColorInitialised = false;

            // force a redraw
            paletteCanvas.InvalidateSurface();
            pickerCanvas.InvalidateSurface();
        }

        private void GreenSlider_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // Same as RedSlider_ValueChanged, for the green channel.
            if (_bUpdatePickerColorFromTouchPoint) return;

            _viewModel.PickerColor = _viewModel.PickerColor.WithGreen((byte) e.NewValue);

            // reinitialise the color palette
            _paletteInitialised = false;
            _mainColorInitialised = false;
            _simpleColorInitialised = false;

            // force a redraw
            paletteCanvas.InvalidateSurface();
            pickerCanvas.InvalidateSurface();
        }

        private void BlueSlider_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // Same as RedSlider_ValueChanged, for the blue channel.
            if (_bUpdatePickerColorFromTouchPoint) return;

            _viewModel.PickerColor = _viewModel.PickerColor.WithBlue((byte) e.NewValue);

            // reinitialise the color palette
            _paletteInitialised = false;
            _mainColorInitialised = false;
            _simpleColorInitialised = false;

            // force a redraw
            paletteCanvas.InvalidateSurface();
            pickerCanvas.InvalidateSurface();
        }

        private void AlphaSlider_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // Same as RedSlider_ValueChanged, for alpha.
            if (_bUpdatePickerColorFromTouchPoint) return;

            _viewModel.PickerColor = _viewModel.PickerColor.WithAlpha((byte) e.NewValue);

            // reinitialise the color palette
            _paletteInitialised = false;
            _mainColorInitialised = false;
            _simpleColorInitialised = false;

            // force a redraw
            paletteCanvas.InvalidateSurface();
            pickerCanvas.InvalidateSurface();
        }

        // paint the surface of the simple color canvas
        private void SimpleCanvas_OnPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            // Simple grid: 12 colour columns by 9 rows, the top row set apart by a gap, with a
            // marker centred on the swatch under _lastSimpleCanvasTouchPoint.
            if (!_viewModel.IsSimpleMode) return;

            // get the color
            var color = _viewModel.PickerColor;

            SKImageInfo info = e.Info;
            SKSurface surface = e.Surface;
            SKCanvas canvas = surface.Canvas;
            var width = info.Width;
            var height = info.Height;

            // Swatches fill the width in 12 columns; a 310-pixel canvas gives 25-pixel squares, a
            // 12-pixel gap and a 10-pixel white strip on the right.
            _squareSize = width / 12;
            _topRowDividerHeight = _squareSize / 2;

            // canvas background color
            canvas.Clear(SKColors.White);

            // the different color strips
            SKColor[] colors =
            {
                SKColors.Gray,
                SKColors.Red,
                SKColors.Orange,
                SKColors.Yellow,
                SKColors.GreenYellow,
                SKColors.Green,
                SKColors.Aqua,
                SKColors.SteelBlue,
                SKColors.Blue,
                SKColors.Indigo,
                SKColors.Violet,
                SKColor.Parse("FFCC417F")
            };

            // render each color strip
            using (SKPaint paint = new SKPaint {IsAntialias = false})
            {
                paint.IsStroke = false;

                for (int i = 0; i < colors.Length; i++)
                {
                    // Each column keeps the hue and saturation of its base colour; only the
                    // lightness changes from row to row.
                    var hueColor = colors[i];

                    for (int j = 0; j <= 8; j++)
                    {
                        hueColor.ToHsl(out var h, out var s, out var l);

                        // fix the luminance to match the picture
                        if (i == 0 && j == 0) // black
                            l = 0;
                        else if (i == 0 && j == 1) // white
                            l = 100;
                        else if (j == 0)
                            l = 50;
                        else
                        {
                            // Rows 1 to 8 step down by ten and skip 50, giving 90, 80, 70, 60, 40,
                            // 30, 20 and 10; row 0 holds lightness 50, except in the grey column,
                            // where rows 0 and 1 are black and white.
                            l = 100 - j * 10;
                            if (l <= 50) l -= 10;
                        }

                        paint.Color = SKColor.FromHsl(h, s, l, 255);

                        // Rows after the first move down by the gap; with 25-pixel squares and a
                        // 12-pixel gap, row 2 starts at y = 62.
                        var square = SKRect.Create(i * _squareSize, j * _squareSize + (j > 0 ? _topRowDividerHeight : 0),
                            _squareSize, _squareSize);
                        canvas.DrawRect(square, paint);
                    }
                }
            }

            // update the touch point
            if (!_simpleColorInitialised)
            {
                // Looks for pixels that equal PickerColor exactly, alpha included; with no
                // nearest-match fallback, a colour not drawn on the grid leaves no marker.
                _simpleColorInitialised = true;
                
                using (SKPixmap pixels = surface.PeekPixels())
                {
                    SKPoint? closestPixel = null;
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            var pixelColor = pixels.GetPixelColor(x, y);
                            if (pixelColor == color)
                            {
                                closestPixel = new SKPoint(x, y);
                                // The break ends only the current row, so the point kept is the
                                // leftmost match in the lowest row that has one.
                                break;
                            }
                        }
                    }

                    if (closestPixel.HasValue)
                        _lastSimpleCanvasTouchPoint = closestPixel;
                    else
                        _lastSimpleCanvasTouchPoint = null;
                }
            }

            // render the selected color
            if (!_lastSimpleCanvasTouchPoint.HasValue)
            {
                // With no matching swatch nothing is marked and a pending touch is dropped.
                _bUpdatePickerColorFromTouchPoint = false;
                return;
            }

            // determine the color at the touch point
            using (SKBitmap bitmap = new SKBitmap(info))
            {
                var ptr = bitmap.GetPixels();
                // The same read-back as on the main square: the pixel under the stored point
                // becomes the marker colour.
                surface.ReadPixels(info, ptr, info.RowBytes, (int)_lastSimpleCanvasTouchPoint.Value.X,
                    (int)_lastSimpleCanvasTouchPoint.Value.Y);
                color = bitmap.GetPixel(0, 0);
            }

            using (SKPaint paint = new SKPaint())
            {
                paint.IsAntialias = true;
                paint.Style = SKPaintStyle.Fill;

                // Rows below the first are shifted by the gap, which is subtracted before Y is
                // snapped to a square.
                var dividerOffset = (int)(_lastSimpleCanvasTouchPoint.Value.Y / _squareSize) > 0 ? _topRowDividerHeight : 0;

                paint.Color = SKColors.White;
                // Snaps the marker to the middle of the touched swatch: with 25-pixel squares and
                // a 12-pixel gap, a touch at (60, 70) gives x = 60 - 10 + 12 = 62 and y = 70 - (58
                // % 25) + 12 = 74, the centre of row 2.
                canvas.DrawCircle(
                    _lastSimpleCanvasTouchPoint.Value.X - _lastSimpleCanvasTouchPoint.Value.X % _squareSize + _squareSize / 2,
                    _lastSimpleCanvasTouchPoint.Value.Y - (_lastSimpleCanvasTouchPoint.Value.Y - dividerOffset) % _squareSize + _squareSize / 2,
                    24, paint);
                paint.Color = color;
                canvas.DrawCircle(
                    _lastSimpleCanvasTouchPoint.Value.X - _lastSimpleCanvasTouchPoint.Value.X % _squareSize + _squareSize / 2,
                    _lastSimpleCanvasTouchPoint.Value.Y - (_lastSimpleCanvasTouchPoint.Value.Y - dividerOffset) % _squareSize + _squareSize / 2,
                    18, paint);
                // A one-pixel black ring at radius 21 is drawn between the white disc and the
                // coloured one.
                paint.Color = SKColors.Black;
                paint.Style = SKPaintStyle.Stroke;
                paint.StrokeWidth = 1;
                canvas.DrawCircle(
                    _lastSimpleCanvasTouchPoint.Value.X - _lastSimpleCanvasTouchPoint.Value.X % _squareSize + _squareSize / 2,
                    _lastSimpleCanvasTouchPoint.Value.Y - (_lastSimpleCanvasTouchPoint.Value.Y - dividerOffset) % _squareSize + _squareSize / 2,
                    21, paint);
            }

            // update the picker color
            if (_bUpdatePickerColorFromTouchPoint)
            {
                // Same alpha handling as the main square: a transparent current colour becomes
                // opaque, otherwise alpha is kept only when AllowAlpha is set.
                if (_viewModel.PickerColor.Alpha == 0) // no alpha, default to no alpha
                    _viewModel.PickerColor = color.WithAlpha(255);
                else
                _viewModel.PickerColor =
                    _viewModel.AllowAlpha
                        ? color.WithAlpha(_viewModel.PickerColor.Alpha)
                        : color.WithAlpha(255);
            }

            // reset the flag
            _bUpdatePickerColorFromTouchPoint = false;
        }

        private void SimpleCanvas_OnTouch(object sender, SKTouchEventArgs e)
        {
            if (!_viewModel.IsSimpleMode) return;

            // Touches outside the canvas are ignored.
            if (e.Location.X < 0 || e.Location.Y < 0 || e.Location.X >= simpleCanvas.CanvasSize.Width ||
                e.Location.Y >= simpleCanvas.CanvasSize.Height)
                return;

            // Hack! the dividing on the top row
            if(e.Location.Y >= _squareSize && e.Location.Y <= _squareSize + _topRowDividerHeight)
                return;

            // Touches in the band from y = _squareSize to _squareSize plus the gap were dropped
            // above, so the white divider never supplies a colour.
            _lastSimpleCanvasTouchPoint = e.Location;
            _bUpdatePickerColorFromTouchPoint = true;

            e.Handled = true;
            simpleCanvas.InvalidateSurface();
        }

        private void More_Clicked(object sender, EventArgs e)
        {
            // Switches to the advanced canvases, whose paint and touch handlers return early
            // unless IsAdvancedMode is set.
            _viewModel.IsAdvancedMode = true;
        }

        private void Less_Clicked(object sender, EventArgs e)
        {
            // Clears IsAdvancedMode; the simple canvas handlers check IsSimpleMode, which is read
            // separately from the view model.
            _viewModel.IsAdvancedMode = false;
        }
    }
}
