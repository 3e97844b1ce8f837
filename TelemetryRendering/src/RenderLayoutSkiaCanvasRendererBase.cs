using SkiaSharp;
using System;
using TelemetryRendering.Components;
using TelemetryRendering.Drawing;
using TelemetryRendering.LayoutEntities;
using TelemetryRendering.Layouts;

namespace TelemetryRendering
{
    /// <summary>
    /// The canvas a layout is drawn on. The platform page subclasses it, wraps each paint in
    /// BeginPaint/EndPaint and calls MeasureStrings then DrawLayout; components and entities draw
    /// through the public members here, each of which hands on to the matching skia* primitive.
    /// </summary>
    public class RenderLayoutSkiaCanvasRendererBase : SkiaSharpBase, IDisposable
    {
        private const string FontAwesomeResource = "resource://TelemetryRendering.Resources.Fonts.fa-solid-900.ttf";

        private IRenderLayoutHelper _helper;

        /// <summary>
        /// The background colour is given as 0xRRGGBB and is always drawn opaque.
        /// </summary>
        public RenderLayoutSkiaCanvasRendererBase(IRenderLayoutHelper helper, int canvasWidth, int canvasHeight, uint bgColorRGB = 0x333333)
        {
            _helper = helper;
            // Alpha is forced to FF whatever the top byte holds: the default 0x333333 becomes
            // 0xFF333333, and 0x80112233 also comes out as 0xFF112233.
            skiaCreateCanvas(canvasWidth, canvasHeight, new SKColor(0xFF000000 | bgColorRGB));

            // The default text family and the icon font ship in this assembly; the other families
            // fall back to the system's.
            PreloadCustomFontFromResources(TextEntity.Font_Default, "resource://TelemetryRendering.Resources.Fonts.LiberationSans-Regular.ttf", null, null, null);
            // The same resource is passed for every further slot, so any style asked of the icon
            // family loads the one file.
            PreloadCustomFontFromResources(ComponentBase<object>.FontAwesomeFamilyName, FontAwesomeResource, FontAwesomeResource, FontAwesomeResource, FontAwesomeResource);
        }

        /// <summary>
        /// The canvas takes the scaled (design unit) size; the layout is told both sizes and the scale.
        /// </summary>
        public void Resize(int baseCanvasWidth, int baseCanvasHeight, int scaledCanvasWidth, int scaledCanvasHeight, float canvasScale)
        {
            // The canvas is resized before the helper hears of it, so layout code reacting to
            // Resize already finds the new canvas size.
            ResizeCanvas(scaledCanvasWidth, scaledCanvasHeight);
            // _helper is null once Dispose has run; then only the canvas is resized.
            _helper?.Resize(baseCanvasWidth, baseCanvasHeight, scaledCanvasWidth, scaledCanvasHeight, canvasScale);
        }

        public void Dispose()
        {
            DestroyCanvas();
            // Clearing the helper makes later Resize and DrawLayout calls leave the layout alone.
            _helper = null;
        }

        /// <summary>
        /// Runs before DrawLayout on every paint; text is measured as each entity draws, so there is
        /// nothing to prepare up front.
        /// </summary>
        protected void MeasureStrings()
        {
        }

        /// <summary>
        /// Draws the layout's current page onto this canvas.
        /// </summary>
        protected void DrawLayout()
        {
            _helper?.Render(this);
        }

        #region Components and regions

        public void BeginDrawComponent(RenderParams renderParams) => skiaBeginDrawComponent(renderParams);

        public void EndDrawComponent() => skiaEndDrawComponent();

        public void BeginClippedRegion(SKRect clipRect) => skiaBeginClippedRegion(clipRect);

        public void EndClippedRegion() => skiaEndClippedRegion();

        /// <summary>
        /// Dispose the returned SKAutoCanvasRestore, as in a using block, to restore the canvas;
        /// until then the batch's origin, scale, translation and rotation apply to everything
        /// drawn.
        /// </summary>
        public SKAutoCanvasRestore CreateRenderBatch(SKPoint origin, float scale, SKPoint translate, float angle) => skiaCreateRenderBatch(origin, scale, translate, angle);

        #endregion

        #region Images

        /// <summary>
        /// Rect and image swap places on the way to skiaDrawBitmap.
        /// </summary>
        public void DrawBitmap(SKRect rect, SKBitmap image, SKPaint paint) => skiaDrawBitmap(image, rect, paint);

        public void DrawBitmap(SKRect rect, SKBitmap image, float angle = 0f, SKColor? blendColor = null) => skiaDrawBitmap(image, rect, angle, blendColor);

        public void DrawBitmap(SKCanvas canvas, SKRect rect, SKBitmap image, float angle = 0f, SKColor? blendColor = null) => skiaDrawBitmap(canvas, image, rect, angle, blendColor);

        /// <summary>
        /// Loads by path through a skiaDrawBitmap overload; vector files go through DrawSVG
        /// instead.
        /// </summary>
        public void DrawImage(SKRect rect, string imagePath, float angle = 0f, SKColor? tint = null, bool flipX = false, bool flipY = false) => skiaDrawBitmap(rect, imagePath, angle, tint, flipX, flipY);

        public void DrawImage(SKSize srcSize, SKRect srcRect, SKRect dstRect, string imagePath, float angle = 0f, SKColor? tint = null, bool flipX = false, bool flipY = false) => skiaDrawBitmap(srcSize, srcRect, dstRect, imagePath, angle, tint, flipX, flipY);

        public void DrawSVG(SKRect rect, string svgPath, float angle = 0f, SKColor? tint = null) => skiaDrawSVG(rect, svgPath, angle, tint);

        #endregion

        #region Shapes

        /// <summary>
        /// An ellipse inscribed in rect with no rotation; it is a circle only when rect is square.
        /// </summary>
        public void DrawCircle(SKRect rect, SKColor color, int width = 1) => skiaDrawEllipse(rect, color, 0f, width);

        /// <summary>
        /// This signature takes fill before border, the primitive border before fill; swapping them
        /// paints the border colour inside.
        /// </summary>
        public void FillCircle(SKRect rect, SKColor fillColor, SKColor borderColor, int borderWidth = 1) => skiaFillEllipse(rect, borderColor, fillColor, 0f, borderWidth);

        public void FillEllipse(SKRect rect, SKColor fillColor, SKColor borderColor, int borderWidth, float angle) => skiaFillEllipse(rect, borderColor, fillColor, angle, borderWidth);

        /// <summary>
        /// angle and bIlluminated are passed in the primitive's order, which differs from this
        /// signature's.
        /// </summary>
        public void IlluminateEllipse(SKRect rect, SKColor baseColor, SKColor brightColor, SKColor highlightColor, bool bIlluminated, float angle = 0f, int borderWidth = 1) => skiaIlluminateEllipse(rect, baseColor, brightColor, highlightColor, angle, bIlluminated, borderWidth);

        public void IlluminateRectangle(SKRect rect, SKColor baseColor, SKColor brightColor, SKColor highlightColor, bool bIlluminated, float angle = 0f, int borderWidth = 1) => skiaIlluminateRectangle(rect, baseColor, brightColor, highlightColor, angle, bIlluminated, borderWidth);

        /// <summary>
        /// Outline only, with no chamfer or rotation; DrawFilledRectangle is the filled, chamfered
        /// and rotatable form.
        /// </summary>
        public void DrawRectangle(SKRect rect, SKColor borderColor, int borderWidth = 1) => skiaDrawRectangle(rect, borderColor, borderWidth, 0, 0f);

        public void DrawFilledRectangle(SKRect rect, SKColor borderColor, SKColor fillColor, int borderLineWidth = 1, int chamfer = 0, float angle = 0f) => skiaDrawRectangle(rect, borderColor, fillColor, borderLineWidth, chamfer, angle);

        public void FillRectangle(SKRect rect, SKColor fillColor, int chamfer = 0) => skiaFillRectangle(rect, fillColor, chamfer);

        public void FillRectangle(SKRect rect, SKShader shader, int chamfer = 0) => skiaFillRectangle(rect, shader, chamfer);

        public void DrawPath(SKPath path, SKRect rect, SKColor borderColor, SKColor fillColor, int borderWidth, float angle) => skiaDrawPath(path, rect, borderColor, fillColor, borderWidth, angle);

        public void DrawPath(SKPath path, SKColor lineColor, int lineWidth, SKPoint rotationCenter, float rotationAngle, PathEffect pathEffect = null) => skiaDrawPath(path, lineColor, lineWidth, rotationCenter, rotationAngle, pathEffect);

        public void DrawLine(float x1, float y1, float x2, float y2, SKColor color, int lineWidth, PathEffect pathEffect = null) => skiaDrawLine(x1, y1, x2, y2, color, lineWidth, pathEffect);

        /// <summary>
        /// Here angle comes before lineWidth; the primitive takes it after.
        /// </summary>
        public void DrawLine(float x1, float y1, float x2, float y2, SKColor color, float angle, int lineWidth, PathEffect pathEffect = null) => skiaDrawLine(x1, y1, x2, y2, color, lineWidth, angle, pathEffect);

        public void DrawLine(SKCanvas canvas, float x1, float y1, float x2, float y2, SKColor color, int lineWidth, PathEffect pathEffect = null) => skiaDrawLine(canvas, x1, y1, x2, y2, color, lineWidth, pathEffect);

        public void DrawTrackMap(SKPath mapPath, SKPath jokerPath, float sfRotation, SKPoint sfCenter, SKPath sfLinePath) => skiaDrawTrackMap(mapPath, jokerPath, sfRotation, sfCenter, sfLinePath);

        #endregion

        #region Text

        public SKPaint GetStringPainter(string text, string fontName, float fontSize, SKColor fontColor, bool isBold = false, bool isItalic = false) => GetTextPainter(text, fontName, fontSize, fontColor, isBold, isItalic);

        public SKRect MeasureSimpleText(string text, SKPaint paint) => skiaMeasureSimpleText(text, paint);

        /// <summary>
        /// Takes a prepared paint, for example from GetStringPainter; DrawText builds its paint
        /// from font name, size and colour.
        /// </summary>
        public void DrawSimpleText(SKRect rect, string text, AlignmentMethods alignment, SKPaint paint, float angle = 0f, bool bUnderlined = false) => skiaDrawSimpleText(rect, text, alignment, paint, angle, bUnderlined);

        public void DrawSimpleText(SKCanvas canvas, SKRect rect, string text, AlignmentMethods alignment, SKPaint paint, float angle = 0f, bool bUnderlined = false) => skiaDrawSimpleText(canvas, rect, text, alignment, paint, angle, bUnderlined);

        public void DrawText(SKRect rect, string text, SKColor fontColor, string fontName, float fontSize, AlignmentMethods alignment = AlignmentMethods.Center, bool isBold = false, bool isItalic = false, bool isStrikeThru = false, float angle = 0f) => skiaDrawText(rect, text, fontColor, fontName, fontSize, alignment, isBold, isItalic, isStrikeThru, angle);

        #endregion
    }
}
