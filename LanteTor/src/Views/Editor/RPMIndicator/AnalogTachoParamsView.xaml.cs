/*
 * Edits analog tachometer parameters. The constructor wraps the component's params in a view model
 * whose change callback repaints the preview, and validation and saving go to that view model. The
 * paint handler draws a dial with the start angle and sweep as a red arc and as text.
 */
using System;
using LanteTor.ViewModels.Editor.RPMIndicator;
using LanteTor.Views.Editor.Common;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using TelemetryRendering.Components;
using TelemetryRendering.Editor;
using TelemetryRendering.Layouts.ComponentParams;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views.Editor.RPMIndicator;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class AnalogTachoParamsView : ContentView, IComponentParamsEditor {

  private AnalogTachoViewModel _viewModel;

  public
  AnalogTachoParamsView(EditableComponentProperties props) {
    InitializeComponent();

    // The cast uses `as`, so params of another type reach the view model as null.
    _viewModel = new(
        props.ComponentParams as AnalogTachoParams,
        () => {
          previewCanvas.InvalidateSurface();
        });

    BindingContext = _viewModel;
  }

  public
  Models.ValidationResult ValidateParams() { return _viewModel.ValidateParams(); }
  public
  void SaveParams() { _viewModel.SaveParams(); }

  private
  void OnPaintPreview(object sender, SKPaintSurfaceEventArgs e) {
    // Skips painting until the view has been laid out with a positive width.
    if (previewCanvas.Width <= 0D) {
      return;
    }

    SKCanvas canvas = e.Surface.Canvas;
    canvas.Clear();

    // The dial takes 95% of the shorter side and is centred: an 800x600 surface gives BaseSize 570
    // at offset (115, 15).
    int BaseSize = (int)(Math.Min(e.Info.Width, e.Info.Height) * 0.95);
    SKRect rect = SKRect.Create((e.Info.Width - BaseSize) / 2,
                                (e.Info.Height - BaseSize) / 2, BaseSize,
                                BaseSize);

    // Drawing sizes are given on a 70-unit face; BaseSize 140 gives scale 2 and font size 40.
    double scale = BaseSize / 70.0;
    int fontSize = (int)(20 * scale);
    using SKFont font =
        new(SKTypeface.Default, fontSize, /*scaleX*/ 1, /*skewX*/ 0);
    using SKPaint paint = new(font);

    paint.IsAntialias = true;

    paint.Color = SKColors.LightYellow;
    paint.IsStroke = false;
    canvas.DrawCircle(rect.MidX, rect.MidY, BaseSize / 2, paint);

    rect.Inflate((int)(-3 * scale), (int)(-3 * scale));

    paint.Color = SKColors.Black;
    paint.IsStroke = true;
    paint.StrokeCap = SKStrokeCap.Round;

    paint.StrokeWidth = (int)(4 * scale);
    canvas.DrawCircle(rect.MidX, rect.MidY, BaseSize / 2, paint);

    // The circles use only the rect's centre, so the two insets, 7 units per side, affect only the
    // arc.
    rect.Inflate((int)(-4 * scale), (int)(-4 * scale));

    paint.StrokeWidth = (int)(6 * scale);
    paint.Color = SKColors.Red;
    // Skia angles start at 3 o'clock, so adding 90 measures the start from the bottom. StartAngle
    // 45 draws from 135 degrees.
    canvas.DrawArc(rect, (float)(_viewModel.StartAngle + 90) % 360, _viewModel.SweepLength, false, paint);

    paint.Color = SKColors.Black;
    paint.IsStroke = false;
    DrawText(_viewModel.StartAngle.ToString(), (int)rect.MidX, (int)rect.MidY - (int)(fontSize * 0.4));
    DrawText(_viewModel.SweepLength.ToString(), (int)rect.MidX, (int)rect.MidY + (int)(fontSize * 0.8));

    void DrawText(string text, int x, int y) {
      // Centres the text roughly by assuming half a font size per character: "270" at size 40
      // shifts left 30 pixels.
      x -= (int)(fontSize * 0.25m * text.Length);
      canvas.DrawText(text, x, y, paint);
    }
  }
}
