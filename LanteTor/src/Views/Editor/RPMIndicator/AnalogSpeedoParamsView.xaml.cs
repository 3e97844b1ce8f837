/*
 * Lets the user edit an analog speedometer component's parameters and shows a live preview dial.
 * The constructor wraps the component's parameters in a view model, binds to it, and gives it a
 * callback that invalidates the preview canvas so the dial repaints. Validation and saving are
 * passed straight to the view model. The paint handler draws a yellow face, a black rim, a red arc
 * for the start angle and sweep, and both values printed at the centre.
 */
using LanteTor.Models;
using LanteTor.ViewModels.Editor.RPMIndicator;
using LanteTor.Views.Editor.Common;
using System;
using System.Linq;
using TelemetryRendering.Components;
using TelemetryRendering.Components.RPMIndicator;
using TelemetryRendering.Layouts.ComponentParams;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SkiaSharp.Views.Forms;
using SkiaSharp;

namespace LanteTor.Views.Editor.RPMIndicator
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AnalogSpeedoParamsView : ContentView, IComponentParamsEditor
    {
        private AnalogSpeedoViewModel _viewModel;
        public AnalogSpeedoParamsView(EditableComponentProperties props)
        {
            InitializeComponent();

            // The callback is how the view model asks for the preview to be repainted.
            _viewModel = new AnalogSpeedoViewModel(props.ComponentParams as AnalogSpeedoParams, 
                                                    () => { previewCanvas.InvalidateSurface(); });

            this.BindingContext = _viewModel;
        }

        public ValidationResult ValidateParams() =>
            _viewModel.ValidateParams();

        public void SaveParams() =>
            _viewModel.SaveParams();

        private void OnPaintPreview(object sender, SKPaintSurfaceEventArgs e)
        {
            // Skips painting until layout has given the canvas a width.
            if (previewCanvas.Width <= 0)
                return;

            var canvas = e.Surface.Canvas;

            canvas.Clear();

            // The dial is a centred square at 95% of the shorter side, so 400x300 pixels gives
            // area 285 at (57, 7).
            int area = (int)(Math.Min(e.Info.Width, e.Info.Height) * 0.95);
            SKRect rect = SKRect.Create((e.Info.Width - area) / 2, (e.Info.Height - area) / 2, area, area);

            // Sizes are in units of a 70-unit dial: area 285 gives scale of about 4.07 and font
            // size 81.
            var scale = area / 70d;
            int fontSize = (int)(20 * scale);

            using (SKFont font = new SKFont(SKTypeface.Default, fontSize))
            using (SKPaint paint = new SKPaint(font))
            {
                paint.IsAntialias = true;
                paint.Color = SKColors.LightYellow;
                paint.IsStroke = false;

                canvas.DrawCircle(rect.MidX, rect.MidY, area / 2, paint);

                rect.Inflate((int)(-3 * scale), (int)(-3 * scale));
                paint.Color = SKColors.Black;
                paint.IsStroke = true;
                paint.StrokeCap = SKStrokeCap.Round;
                paint.StrokeWidth = (int)(4 * scale);
                canvas.DrawCircle(rect.MidX, rect.MidY, area / 2, paint);

                rect.Inflate((int)(-4 * scale), (int)(-4 * scale));
                paint.StrokeWidth = (int)(6 * scale);
                paint.Color = SKColors.Red;
                // Skia measures angles clockwise from three o'clock, so adding 90 puts start angle
                // 0 at six o'clock.
                canvas.DrawArc(rect, (_viewModel.StartAngle + 90) % 360, _viewModel.SweepLength, false, paint);

                //Draw the values for the speedo face
                paint.Color = SKColors.Black;
                paint.IsStroke = false;
                DrawTextWithCenter(_viewModel.StartAngle.ToString(), (int)rect.MidX, (int)rect.MidY - (int)(fontSize * 0.4), canvas, fontSize, paint);
                DrawTextWithCenter(_viewModel.SweepLength.ToString(), (int)rect.MidX, (int)rect.MidY + (int)(fontSize * 0.8), canvas, fontSize, paint);
            }
        }

        private void DrawTextWithCenter(string text, int x, int y, SKCanvas canvas, int fontSize, SKPaint paint)
        {
            // Text width is estimated at half the font size per character, so this shifts by half
            // of that: "270" at size 80 moves 60 pixels left.
            var centerFactor = (decimal)fontSize * 0.25m * text.Length;
            x -= (int)centerFactor;
            canvas.DrawText(text, x, y, paint);
        }
    }
}
