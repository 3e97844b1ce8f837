using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Threading.Tasks;

using Svg.Skia;
using TelemetryRendering.Drawing;

namespace TelemetryRendering
{
    /// <summary>
    /// Holds only per-instance state: the caches, the claimed canvas and the canvas size. Each
    /// renderer instance therefore keeps its own bitmap, SVG and typeface caches.
    /// </summary>
    public class SkiaSharpBase
    {
        /// <summary>
        /// Triangle through Octagon use each shape's side count as their value, so for those
        /// members the value can be read as a corner count.
        /// </summary>
        public enum Shapes
        {
            RightTriangle = 2,
            Triangle = 3,
            Rectangle = 4,
            Pentagon = 5,
            Hexagon = 6,
            Octagon = 8,
        }


        /// <summary>
        /// Guards only the claim and release of _canvas in BeginPaint and EndPaint. The drawing
        /// calls themselves run outside the lock.
        /// </summary>
        private object _paintLock = new object();
        /// <summary>
        /// CacheBitmap replaces the whole dictionary once it holds more than this many entries. For
        /// example, with 257 entries the next non-null insert starts a fresh dictionary holding
        /// only that bitmap.
        /// </summary>
        private int _MAX_IMAGE_CACHE_SIZE_ = 256;

        /// <summary>
        /// When true, bitmaps are resampled to the requested draw size before caching, and their
        /// key includes that size. When false, the full-size bitmap is cached under its path or key
        /// alone and is scaled at draw time.
        /// </summary>
        public bool UseResizedBitmapCache { get; set; } = true;


        /// <summary>
        /// Bitmap cache keyed by path or Guid text, plus a "_WxH" suffix when UseResizedBitmapCache
        /// is on. Null values record loads that failed, so those loads are not retried until the
        /// cache is cleared or replaced.
        /// </summary>
        protected Dictionary<string, SKBitmap> _images = new Dictionary<string, SKBitmap>();
        /// <summary>
        /// SVG cache keyed by path or Guid text. This class never clears it, and failed loads are
        /// stored as null as well.
        /// </summary>
        protected Dictionary<string, SKSvg> _svgs = new Dictionary<string, SKSvg>();
        private char[] _CRLFSeparator = "\r\n".ToArray<char>();

        /// <summary>
        /// Every stroked border width is multiplied by this value, so a border width of 2 is
        /// stroked at 2.2 pixels.
        /// </summary>
        private float _borderMultiplier = 1.1f;
        /// <summary>
        /// Kernel size and target offset for the convolution filter built in skiaCreateCanvas.
        /// Offset (1, 1) is the centre cell of the 3x3 kernel, so each output pixel is weighted
        /// around itself.
        /// </summary>
        private SKSizeI _kernelSize = new SKSizeI(3, 3);
        private SKPointI _kernelOffset = new SKPointI(1, 1);

        // this kernel "sharpens" our images
        // it adds a 1-pixel filter, not just a render setting
        private float[] _kernel = new float[] 
        {
             0f, -0.1f, 0f,
            -0.1f,  1.4f, -0.1f,
             0f, -0.1f, 0f
        };

        // defaults to opaque dark gray
        public SKColor DefaultBackgroundColor { get { return new SKColor(0x33, 0x33, 0x33, 0xFF); } }
        /// <summary>
        /// Backing field for BackgroundColor. It starts at the same opaque dark gray that
        /// DefaultBackgroundColor returns.
        /// </summary>
        private SKColor _backgroundColor = new SKColor(0x33, 0x33, 0x33, 0xFF);

        /// <summary>
        /// Canvas size in pixels, set by skiaCreateCanvas or ResizeCanvas. skiaBeginDrawComponent
        /// centres components on it, and FontScale derives from the height.
        /// </summary>
        public int CanvasWidth { get; protected set; }
        public int CanvasHeight { get; protected set; }
        public SKColor BackgroundColor
        {
            get
            {
                return _backgroundColor;
            }
            set
            {
                // A colour with zero alpha is swapped for the default dark gray, so BeginPaint
                // never clears with a fully transparent colour. Any nonzero alpha is kept exactly
                // as given.
                _backgroundColor = value.Alpha == 0 ? DefaultBackgroundColor : value;
            }
        }

        /// <summary>
        /// The canvas claimed by BeginPaint; null means no paint pass is in progress. Helpers that
        /// draw on it need a successful BeginPaint first, or they dereference null and throw.
        /// </summary>
        private SKCanvas _canvas = null;
        /// <summary>
        /// Sharpening convolution built by skiaCreateCanvas. Until that call it is null, and paints
        /// that take it get no image filter.
        /// </summary>
        private SKImageFilter _imageFilter;
        public SKImageFilter ImageFilter
        {
            get { return _imageFilter; }
        }
        /// <summary>
        /// Font factor relative to a 640-pixel reference height: a 480-pixel canvas gives 0.75, a
        /// 1280-pixel one gives 2. Casting to decimal before dividing keeps the fraction that
        /// integer division would drop.
        /// </summary>
        public decimal FontScale { get { return (decimal)this.CanvasHeight / 640; } }

        // this dictionary simply saves us walking the disk a lot
        // since we have 2+ fonts per render, this is a nice performance increase
        private Dictionary<string, Dictionary<SKTypefaceStyle, SKTypeface>> _cacheTypeface = new Dictionary<string, Dictionary<SKTypefaceStyle, SKTypeface>>();

        /// <summary>
        /// Sets the canvas size, the background and the sharpening filter. It creates no SKCanvas,
        /// since BeginPaint receives one from the caller. It must run before drawing so that
        /// CanvasWidth, CanvasHeight and ImageFilter are set.
        /// </summary>
        protected void skiaCreateCanvas(int canvasWidth, int canvasHeight, SKColor bgColor)
        {
            // If either dimension is zero or negative, both fall back to 640x480. A valid width is
            // therefore replaced when only the height is bad.
            if (canvasWidth <= 0 || canvasHeight <= 0)
            {
                canvasWidth = 640;
                canvasHeight = 480;
            }

            // Alpha is forced to 0xFF first, so the setter's transparent-colour fallback never
            // triggers here and the stored background is always opaque.
            BackgroundColor = bgColor.WithAlpha(0xFF);

            CanvasWidth = canvasWidth;
            CanvasHeight = canvasHeight;
            // Builds the filter from the 3x3 kernel with gain 1, bias 0 and clamped edges,
            // convolving alpha as well. The weights sum to 1.0 (1.4 minus four times 0.1), so a
            // flat area of value 100 stays 100. A pixel of 100 with four zero neighbours becomes
            // 140, which sharpens edges.
            _imageFilter = SKImageFilter.CreateMatrixConvolution(_kernelSize, _kernel, 1f, 0f, _kernelOffset, SKShaderTileMode.Clamp, true);
        }

        /// <summary>
        /// Disposes and forgets every cached bitmap. The SVG and typeface caches, the canvas fields
        /// and the sizes are left as they are. Bitmaps the cache handed out earlier are disposed
        /// with it, so callers must not keep them past this call.
        /// </summary>
        public void DestroyCanvas()
        {
            foreach (var image in _images.Values)
            {
                if (image != null)
                    image.Dispose();
            }
            _images.Clear();
        }

        /// <summary>
        /// Only updates the stored size used for centring and FontScale. A zero width or height
        /// leaves both values unchanged, while negative values are stored as given.
        /// </summary>
        public void ResizeCanvas(int width, int height)
        {
            if (width == 0 || height == 0)
                return;

            CanvasWidth = width;
            CanvasHeight = height;
        }


        #region Helpers


        /// <summary>
        /// Multiplies by 180/π, so π radians gives 180 degrees.
        /// </summary>
        private double ToDegrees(double radians)
        {
            return (radians * (180 / Math.PI));
        }

        /// <summary>
        /// Multiplies by π/180, so 90 degrees gives about 1.5708 radians.
        /// </summary>
        private double ToRadians(double degrees)
        {
            return (degrees * (Math.PI / 180));
        }

        private static SKTypeface CreateSKTypefaceFromResource(string resourcePath)
        {
            try
            {
                string trimResource = resourcePath.Replace("resource://", "");
                // Resources are looked up in this assembly, which holds them.
                var assembly = typeof(SkiaSharpBase).Assembly;
                var resourceStream = assembly.GetManifestResourceStream(trimResource);
                if (resourceStream == null)
                    return null;

                return SKTypeface.FromStream(resourceStream);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null for a missing file or for any exception thrown while decoding, so callers
        /// need only a null check.
        /// </summary>
        public static SKBitmap CreateSKBitmapFromFile(string file)
        {
            try
            {
                if (!File.Exists(file))
                    return null;

                return SKBitmap.Decode(file);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Uses the same resource naming as the typeface loader. The resource stream is read into
        /// SKData for decoding, and both are disposed when the using blocks end.
        /// </summary>
        public static SKBitmap CreateSKBitmapFromResource(string resourcePath)
        {
            try
            {
                string trimResource = resourcePath.Replace("resource://", "");
                var assembly = typeof(SkiaSharpBase).Assembly;
                var resourceStream = assembly.GetManifestResourceStream(trimResource);
                if (resourceStream == null)
                    return null;

                using (Stream stream = resourceStream)
                using (SKData data = SKData.Create(stream))
                {
                    return SKBitmap.Decode(data);
                }
            }
            catch (Exception)
            { 
                return null;
            }
        }

        /// <summary>
        /// Decodes encoded image bytes, such as a PNG or JPEG file's contents, not raw pixels. Any
        /// exception is turned into a null result.
        /// </summary>
        public static SKBitmap CreateSKBitmapFromImageData(byte[] imageData)
        {
            try
            {
                return SKBitmap.Decode(imageData);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Parses the SVG through an XmlReader that allows a DTD but caps entity expansion at 1024
        /// characters. With no XmlResolver, external entities and DTDs are not fetched. A missing
        /// file or a parse error returns null.
        /// </summary>
        public static SKSvg CreateSKSvgFromFile(string file)
        {
            try
            {
                if (!File.Exists(file))
                    return null;

                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse, MaxCharactersFromEntities = 1024, XmlResolver = null };
                using (var xtr = XmlReader.Create(file, settings))
                {
                    var svg = new SKSvg();
                    svg.Load(xtr);
                    return svg;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Resource variant of the SVG loader with the same reader limits. The resource stream and
        /// the reader are both disposed once Load has built the picture.
        /// </summary>
        public static SKSvg CreateSKSvgFromResource(string resourcePath)
        {
            try
            {
                string trimResource = resourcePath.Replace("resource://", "");
                var assembly = typeof(SkiaSharpBase).Assembly;
                var resourceStream = assembly.GetManifestResourceStream(trimResource);
                if (resourceStream == null)
                    return null;

                using (Stream stream = resourceStream)
                {
                    var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse, MaxCharactersFromEntities = 1024, XmlResolver = null };
                    using (var xtr = XmlReader.Create(stream, settings))
                    {
                        var svg = new SKSvg();
                        svg.Load(xtr);
                        return svg;
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Wraps the bytes in a MemoryStream and parses them as SVG text with the same reader
        /// limits. Any failure, including malformed XML, returns null.
        /// </summary>
        public static SKSvg CreateSKSvgFromImageData(byte[] imageData)
        {
            try
            {
                using (var stream = new MemoryStream(imageData))
                {
                    var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse, MaxCharactersFromEntities = 1024, XmlResolver = null };
                    using (var xtr = XmlReader.Create(stream, settings))
                    {
                        var svg = new SKSvg();
                        svg.Load(xtr);
                        return svg;
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion


        #region Draw Management

        /// <summary>
        /// Claims the canvas for one paint pass. If another pass still holds _canvas it returns
        /// false without touching anything; otherwise it stores the canvas, resets it and clears
        /// it. Every true result must be paired with EndPaint, or all later BeginPaint calls keep
        /// returning false.
        /// </summary>
        protected bool BeginPaint(SKCanvas canvas)
        {
            // before we can begin, we must wait on anyone else utilizing the canvas
            lock (_paintLock)
            {
                // don't permit multiple calls to the canvas, that blows up our skia code
                if (_canvas != null)
                {
                    return false;
                }
                _canvas = canvas;
            }

            // Resetting the matrix drops any transform the caller left on the canvas. Component
            // translations then start from the canvas origin, and the clear fills with
            // BackgroundColor.
            _canvas.ResetMatrix();
            _canvas.Clear(BackgroundColor);
            return true;
        }

        /// <summary>
        /// Releases the canvas so the next BeginPaint can claim it. The canvas is neither flushed
        /// nor disposed here; it stays owned by the caller.
        /// </summary>
        protected void EndPaint()
        {
            lock (_paintLock)
            {
                _canvas = null;
            }
        }

        /// <summary>
        /// Stores a bitmap under key and returns what was stored, which may be a resized copy
        /// rather than image itself. Dictionary.Add throws on an existing key, so both GetBitmap
        /// overloads look the key up before calling this.
        /// </summary>
        private SKBitmap CacheBitmap(string key, SKBitmap image, SKSize size)
        {
            if (image == null)
            {
                // The null is stored as well, so the lookup in GetBitmap returns null for this key
                // without trying to load again.
                _images.Add(key, image);
                return image;
            }

            // Above 256 entries the whole dictionary is swapped for an empty one, and the old
            // bitmaps are disposed on a thread-pool task. Assuming no null entries, the 258th
            // distinct insert finds 257 entries and starts a fresh cache holding only itself.
            if (_images.Count > _MAX_IMAGE_CACHE_SIZE_)
            {
                // rather than delete old ones, just throw out the dictionary and start over
                try
                {
                    var oldCache = _images;
                    _images = new Dictionary<string, SKBitmap>();

                    // The old dictionary is captured before the swap, so the task disposes only
                    // bitmaps that _images no longer reaches.
                    Task.Run(() =>
                    {
                        foreach (var item in oldCache)
                        {
                            if (item.Value != null)
                                item.Value.Dispose();
                        }
                        oldCache.Clear();
                    });
                }
                catch (Exception)
                {
                }
            }

            // first scale our image to our target size to conserve memory
            if (UseResizedBitmapCache)
            {
                // Resampling happens only when the bitmap's size differs from the requested one. A
                // 512x512 source asked for at 64x64 becomes a new 64x64 bitmap, while an exact
                // match is cached unchanged.
                if (size.Width != image.Width || size.Height != image.Height)
                {
                    // The size is truncated to int, so a request 64.7 wide produces a 64-pixel
                    // bitmap even though the key text holds 64.7.
                    var newImage = new SKBitmap((int)size.Width, (int)size.Height);
                    // The source bitmap is disposed once it has been drawn into the copy, so only
                    // the resized bitmap survives. The caller's reference to image must not be
                    // used afterwards.
                    using (var canvas = new SKCanvas(newImage))
                    using (image)
                    {
                        using (var paint = new SKPaint())
                        {
                            // FilterQuality will apply bilinear interpolation, which adds some blur.  ImageFilter (convolution) 
                            //  clears that up with some nice edge work.
                            paint.ImageFilter = _imageFilter;
                            paint.FilterQuality = SKFilterQuality.High;
                            canvas.DrawBitmap(image, SKRect.Create(0f, 0f, newImage.Width, newImage.Height), paint);
                        }
                    }
                    _images.Add(key, newImage);
                    return newImage;
                }
            }

            _images.Add(key, image);
            return image;
        }

        private SKBitmap GetBitmap(string bitmapFile, SKSize size)
        {
            string key = bitmapFile;
            if (UseResizedBitmapCache)
            {
                key = $"{key}_{size.Width}x{size.Height}";
            }
            SKBitmap image;
            if (_images.TryGetValue(key, out image))
            {
                // don't cache the lookup as that flips the image back to the high res one
                return image;
            }

            // doesn't exist yet, try to create it
            if (bitmapFile.StartsWith("resource://"))
            {
                image = CreateSKBitmapFromResource(bitmapFile);
            }
            else
            {
                image = CreateSKBitmapFromFile(bitmapFile);
            }
            return CacheBitmap(key, image, size);

        }
        /// <summary>
        /// Same as the path overload but decodes from the supplied bytes under the caller's key.
        /// The bytes are decoded only on a cache miss, so new data passed under a key that is
        /// already cached is ignored.
        /// </summary>
        private SKBitmap GetBitmap(string key, byte[] bitmapData, SKSize size)
        {
            if (UseResizedBitmapCache)
            {
                key = $"{key}_{size.Width}x{size.Height}";
            }
            SKBitmap image;
            if (_images.TryGetValue(key, out image))
            {
                // don't cache the lookup as that flips the image back to the high res one
                return image;
            }

            // doesn't exist yet, try to create it
            image = CreateSKBitmapFromImageData(bitmapData);
            return CacheBitmap(key, image, size);
        }

        private SKSvg GetSVG(string svgFile)
        {
            SKSvg image;
            if (_svgs.TryGetValue(svgFile, out image))
            {
                return image;
            }

            if (svgFile.StartsWith("resource://"))
            {
                image = CreateSKSvgFromResource(svgFile);
            }
            else
            {
                image = CreateSKSvgFromFile(svgFile);
            }

            // The result is added even when it is null, so a bad path is remembered and later
            // calls return null at once for the life of this instance.
            _svgs.Add(svgFile, image);
            return image;
        }

        /// <summary>
        /// Byte-based SVG lookup keyed by the caller's key. As with bitmaps, data passed for a key
        /// that is already cached is never parsed again.
        /// </summary>
        private SKSvg GetSVG(string key, byte[] bitmapData)
        {
            SKSvg image;
            if (_svgs.TryGetValue(key, out image))
            {
                return image;
            }

            image = CreateSKSvgFromImageData(bitmapData);
            _svgs.Add(key, image);
            return image;
        }

        /// <summary>
        /// Saves the canvas and moves the origin so the component's box is centred on the canvas.
        /// For a 640x480 canvas and a 200x100 component, the origin ends at (220, 190). If the
        /// component's width or height is not positive, only the move to the canvas centre is
        /// applied. Must be paired with skiaEndDrawComponent.
        /// </summary>
        protected void skiaBeginDrawComponent(RenderParams renderParams)
        {
            _canvas.Save();
            _canvas.Translate(CanvasWidth / 2, CanvasHeight / 2);
            if (renderParams.Width > 0 && renderParams.Height > 0)
            {
                _canvas.Translate(-renderParams.Width / 2, -renderParams.Height / 2);
            }
            if (renderParams.CanClip)
            {
                // The clip uses the component's X and Y in the already translated space, so it is
                // relative to the centred box, not to the canvas corner.
                _canvas.ClipRect(new SKRect(renderParams.X, renderParams.Y, renderParams.X + renderParams.Width, renderParams.Y + renderParams.Height), SKClipOperation.Intersect);
            }
        }

        /// <summary>
        /// Restores the state saved by skiaBeginDrawComponent, removing its translation and clip.
        /// Begin and end calls must nest one-to-one.
        /// </summary>
        protected void skiaEndDrawComponent()
        {
            _canvas.Restore();
        }

        /// <summary>
        /// Saves the canvas and intersects the clip with clipRect in the current coordinates.
        /// Intersection can only shrink the clip, so a nested region never exceeds its parent. Pair
        /// each call with skiaEndClippedRegion.
        /// </summary>
        protected void skiaBeginClippedRegion(SKRect clipRect)
        {
            _canvas.Save();
            _canvas.ClipRect(clipRect, SKClipOperation.Intersect);
        }

        protected void skiaEndClippedRegion()
        {
            _canvas.Restore();
        }

        /// <summary>
        /// Draws with the caller's paint and applies no transform. The auto-restore is balanced, so
        /// the canvas state is unchanged afterwards.
        /// </summary>
        protected void skiaDrawBitmap(SKBitmap image, SKRect rect, SKPaint paint)
        {
            using (new SKAutoCanvasRestore(_canvas))
            {
                _canvas.DrawBitmap(image, SKRect.Create(rect.Left, rect.Top, rect.Width, rect.Height), paint);
            }
        }

        /// <summary>
        /// Routes to the canvas overload, using the canvas claimed by BeginPaint.
        /// </summary>
        protected void skiaDrawBitmap(SKBitmap image, SKRect rect, float angle = 0f, SKColor? tint = null, bool flipX = false, bool flipY = false)
        {
            skiaDrawBitmap(_canvas, image, rect, angle, tint, flipX, flipY);
        }

        /// <summary>
        /// Draws image stretched into rect, rotated by angle degrees and optionally mirrored about
        /// rect's centre, so the image turns and flips in place. The scale is concatenated after
        /// the rotation, so the image is mirrored in its own frame and then rotated. Disposing the
        /// auto-restore undoes both transforms.
        /// </summary>
        protected void skiaDrawBitmap(SKCanvas canvas, SKBitmap image, SKRect rect, float angle = 0f, SKColor? tint = null, bool flipX = false, bool flipY = false)
        {
            using (new SKAutoCanvasRestore(canvas))
            {
                SKPoint centerPoint = ToCenterPoint(rect);

                if (angle != 0)
                {
                    canvas.RotateDegrees(angle, centerPoint.X, centerPoint.Y);
                }

                if (flipX || flipY)
                {
                    canvas.Scale(flipX ? -1 : 1, flipY ? -1 : 1, centerPoint.X, centerPoint.Y);
                }

                // optionally change the image colors
                using (SKPaint paint = new SKPaint())
                {
                    // The tint becomes a colour matrix that scales each channel by tint/255 and
                    // keeps alpha. A tint of (255, 128, 0) leaves red unchanged, cuts green to
                    // about 50% and removes blue. The tint's own alpha is ignored.
                    if (tint != null)
                    {
                        float red = tint.Value.Red / 255f;
                        float green = tint.Value.Green / 255f;
                        float blue = tint.Value.Blue / 255f;

                        float[] matrix = new float[]
                        {
                            red, 0, 0, 0, 0, // red
                            0, green, 0, 0, 0, // green
                            0, 0, blue, 0, 0, // blue
                            0, 0, 0, 1, 0 // alpha
                        };
                        paint.ColorFilter = SKColorFilter.CreateColorMatrix(matrix);
                    }

                    // calling any scale, even 1:1, triggers color smearing that needs to be
                    // countered for every draw call.

                    // if we have not pre-sized the image or we are resizing we need FQ
                    // quicker no matter what, we just need to know if the user intended to upscale the image
                    // or load it with something bigger than it started with
                    if (UseResizedBitmapCache == false && (rect.Width != image.Width || rect.Height != image.Height))
                    {
                        paint.ImageFilter = _imageFilter;
                        paint.FilterQuality = SKFilterQuality.High;
                    }
                    else
                    {
                        paint.FilterQuality = SKFilterQuality.Low;
                    }

                    canvas.DrawBitmap(image, rect, paint);
                }
            }
        }

        /// <summary>
        /// Draws the srcRect part of image into dstRect, with the same rotation, flip and tint
        /// handling as the whole-image overload. srcSize is the size the image was requested at;
        /// with the resized cache on, image already has that size, so srcRect must be given in
        /// srcSize coordinates.
        /// </summary>
        protected void skiaDrawBitmap(SKCanvas canvas, SKBitmap image, SKSize srcSize, SKRect srcRect, SKRect dstRect, float angle = 0f, SKColor? tint = null, bool flipX = false, bool flipY = false)
        {
            using (new SKAutoCanvasRestore(canvas))
            {
                // Rotation and flips pivot on the centre of dstRect, where the image is drawn.
                SKPoint centerPoint = ToCenterPoint(dstRect);

                if (angle != 0)
                {
                    canvas.RotateDegrees(angle, centerPoint.X, centerPoint.Y);
                }

                if (flipX || flipY)
                {
                    canvas.Scale(flipX ? -1 : 1, flipY ? -1 : 1, centerPoint.X, centerPoint.Y);
                }

                // optionally change the image colors
                using (SKPaint paint = new SKPaint())
                {
                    if (tint != null)
                    {
                        float red = tint.Value.Red / 255f;
                        float green = tint.Value.Green / 255f;
                        float blue = tint.Value.Blue / 255f;

                        float[] matrix = new float[]
                        {
                            red, 0, 0, 0, 0, // red
                            0, green, 0, 0, 0, // green
                            0, 0, blue, 0, 0, // blue
                            0, 0, 0, 1, 0 // alpha
                        };
                        paint.ColorFilter = SKColorFilter.CreateColorMatrix(matrix);
                    }

                    // calling any scale, even 1:1, triggers color smearing that needs to be
                    // countered for every draw call.

                    // if we have not pre-sized the image or we are resizing we need FQ
                    // quicker no matter what, we just need to know if the user intended to upscale the image
                    // or load it with something bigger than it started with
                    if (UseResizedBitmapCache == false && (srcSize.Width != image.Width || srcSize.Height != image.Height))
                    {
                        paint.ImageFilter = _imageFilter;
                        paint.FilterQuality = SKFilterQuality.High;
                    }
                    else
                    {
                        paint.FilterQuality = SKFilterQuality.Low;
                    }

                    canvas.DrawBitmap(image, srcRect, dstRect, paint);
                }
            }
        }

        /// <summary>
        /// Fetches the bitmap at rect's size, so with the resized cache on the draw is 1:1. A file
        /// that cannot be loaded silently draws nothing.
        /// </summary>
        protected void skiaDrawBitmap(SKRect rect, string bitmapFile, float angle = 0f, SKColor? tint = null, bool flipX = false, bool flipY = false)
        {
            var image = GetBitmap(bitmapFile, size: rect.Size);
            if (image == null)
                return;

            skiaDrawBitmap(image, rect, angle, tint, flipX, flipY);
        }

        /// <summary>
        /// Requests the bitmap at srcSize rather than at dstRect's size, so a source image is
        /// cached once per source size whatever the destination.
        /// </summary>
        protected void skiaDrawBitmap(SKSize srcSize, SKRect srcRect, SKRect dstRect, string bitmapFile, float angle = 0f, SKColor? tint = null, bool flipX = false, bool flipY = false)
        {
            var image = GetBitmap(bitmapFile, size: srcSize);
            if (image == null)
                return;

            skiaDrawBitmap(_canvas, image, srcSize, srcRect, dstRect, angle, tint, flipX, flipY);
        }

        /// <summary>
        /// Keys the byte-data bitmap by the Guid's string form, plus the size when resizing is on.
        /// This overload offers no flip options, so both flips are passed as false.
        /// </summary>
        protected void skiaDrawBitmap(SKRect rect, Guid key, byte[] bitmapData, float angle = 0f, SKColor? tint = null)
        {
            var image = GetBitmap(key.ToString(), bitmapData, size: rect.Size);
            if (image == null)
                return;

            skiaDrawBitmap(image, rect, angle, tint, false, false);
        }

        /// <summary>
        /// Draws a parsed SVG picture scaled to fill rect, with the matrix mapping the picture's
        /// cull size onto rect. For example, a 24x24 picture drawn into a 48x48 rect at (10, 20)
        /// gets scale 2 and translation (10, 20). The aspect ratio changes if rect's proportions
        /// differ from the picture's. Rotation pivots on rect's centre and is undone on exit.
        /// </summary>
        private void skiaDrawSVG(SKSvg svg, SKRect rect, float angle = 0f, SKColor? tint = null)
        {
            using (new SKAutoCanvasRestore(_canvas))
            {
                SKPoint centerPoint = ToCenterPoint(rect);

                if (angle != 0)
                {
                    _canvas.RotateDegrees(angle, centerPoint.X, centerPoint.Y);
                }

                // optionally change the image colors
                using (SKPaint paint = new SKPaint())
                {
                    // Applies the same channel-scaling tint as the bitmap path to the whole
                    // picture as it is drawn, leaving alpha alone.
                    if (tint != null)
                    {
                        float red = tint.Value.Red / 255f;
                        float green = tint.Value.Green / 255f;
                        float blue = tint.Value.Blue / 255f;

                        float[] matrix = new float[]
                        {
                            red, 0, 0, 0, 0, // red
                            0, green, 0, 0, 0, // green
                            0, 0, blue, 0, 0, // blue
                            0, 0, 0, 1, 0 // alpha
                        };
                        paint.ColorFilter = SKColorFilter.CreateColorMatrix(matrix);
                    }

                    var scaledMatrix = SKMatrix.CreateScale(rect.Width / svg.Picture.CullRect.Width, rect.Height / svg.Picture.CullRect.Height);
                    scaledMatrix.TransX = rect.Left;
                    scaledMatrix.TransY = rect.Top;

                    // calling any scale, even 1:1, triggers color smearing that needs to be
                    // countered for every draw call.
                    if (angle != 0)
                    {
                        paint.FilterQuality = SKFilterQuality.Low;
                    }

                    _canvas.DrawPicture(svg.Picture, ref scaledMatrix, paint);
                }
            }
        }

        /// <summary>
        /// Loads or reuses the picture for svgFile and draws it into rect. A file that failed to
        /// load is skipped.
        /// </summary>
        protected void skiaDrawSVG(SKRect rect, string svgFile, float angle = 0f, SKColor? tint = null)
        {
            var svg = GetSVG(svgFile);
            if (svg == null)
                return;

            skiaDrawSVG(svg, rect, angle, tint);
        }

        /// <summary>
        /// Byte-data variant keyed by the Guid text. It also skips an SVG that parsed but produced
        /// no picture.
        /// </summary>
        protected void skiaDrawSVG(SKRect rect, Guid key, byte[] bitmapData, float angle = 0f, SKColor? tint = null)
        {
            var svg = GetSVG(key.ToString(), bitmapData: bitmapData);
            if (svg == null || svg.Picture == null)
                return;

            skiaDrawSVG(svg, rect, angle, tint);
        }

        /// <summary>
        /// Covers rect with the background colour at alpha 85 of 255, blending the area toward the
        /// background. It draws without antialiasing and applies no rotation or save/restore.
        /// </summary>
        protected void skiaDrawDepressedHighlight(SKRect rect)
        {
            using (SKPaint skiaPaint = new SKPaint())
            {
                var skiaRect = new SKRect(rect.Left, rect.Top, rect.Right, rect.Bottom);

                // hard coded to 1/3 opacity
                skiaPaint.Color = BackgroundColor.WithAlpha(85);
                skiaPaint.Style = SKPaintStyle.Fill;
                _canvas.DrawRect(skiaRect, skiaPaint);
            }
        }

        /// <summary>
        /// Places a byte-data bitmap inside rect using the alignment flags, a percentage scale and
        /// pixel offsets, then tests it against the container edges. The bitmap is requested at
        /// rect's size, so with the resized cache on it already matches rect. In that case the fit
        /// step is skipped, and only an imageScale other than 100 changes the size.
        /// </summary>
        protected void skiaDrawIconFromBitmap(SKRect rect, Guid key, byte[] bitmapData, AlignmentMethods alignment, byte imageScale = 100, short imageXOffset = 0, short imageYOffset = 0)
        {
            // Load our file and verify its great, or bail
            var image = GetBitmap(key.ToString(), bitmapData, size: rect.Size);
            if (image == null)
                return;

            // Starts from the bitmap's own pixel size, anchored at rect's top-left corner.
            // imageScale is read as a percentage below: 100 keeps the size, 50 halves it, and the
            // byte type caps it at 255, or 2.55 times.
            SKRect deviceRect = new SKRect(rect.Left, rect.Top, rect.Left + image.Width, rect.Top + image.Height);


            // we want to take the largest of the borders and scale every base image to fit in that
            //  space while maintaining aspect ratio


            // for our target container, we want it to be at least as big as our image at the scale provided
            // honor anchor request, then position the image offset slightly
            float scaleValue = ((float)imageScale) / 100;

            // if our container is smaller than the image, recalc it with respect to the image's aspect,
            // scaled by the scalevalue
            if (rect.Width < deviceRect.Width || rect.Height < deviceRect.Height)
            {
                // we want to fit the image into the container, but respect its aspect
                float aspect = deviceRect.Width / deviceRect.Height;

                // try to scale to our width and see if the resulting height is within our height
                // scale to the height if not
                if ((rect.Width / aspect) > (rect.Height))
                {
                    // we are heigher than we are wide, so max to our height then adjust our width to maintain aspect
                    deviceRect.Bottom = deviceRect.Top + (rect.Height * scaleValue);
                    // Height-limited fit: with rect 100x30 and a 200x100 image (aspect 2), 100 / 2
                    // = 50 exceeds 30. The box becomes 30 high and 60 wide, each multiplied by
                    // imageScale/100.
                    deviceRect.Right = deviceRect.Left + (rect.Height * aspect * scaleValue);
                }
                else
                {
                    // we are wider, scale to our width and then set our height to maintain aspect
                    deviceRect.Right = deviceRect.Left + (rect.Width * scaleValue);
                    // Width-limited fit: with rect 100x100 and the same 200x100 image, 100 / 2 =
                    // 50 fits. The box becomes 100 wide and 50 high, again multiplied by
                    // imageScale/100.
                    deviceRect.Bottom = deviceRect.Top + ((rect.Width / aspect) * scaleValue);
                }
            }
            else if (scaleValue != 1)
            {
                // The image already fits, so only the percentage applies. A 40x20 image at
                // imageScale 150 becomes 60x30; Bottom is set first, and Width still reads the old
                // Right when Right is set.
                deviceRect.Bottom = deviceRect.Top + (deviceRect.Height * scaleValue);
                deviceRect.Right = deviceRect.Left + (deviceRect.Width * scaleValue);
            }

            // preposition the rect based on the alignment request
            // always prefer top left if overridden with both requests (fix the UI to prevent this)
            if (deviceRect.Width < rect.Width)
            {
                // Horizontal placement runs only when the box is narrower than rect. The Right
                // flag is tested first, so it wins when Left and Right are both set. The centring
                // branch runs only when neither flag is set, and Left alone takes no branch.
                if (alignment.HasFlag(AlignmentMethods.Right))
                {
                    deviceRect.Left += rect.Width - deviceRect.Width;
                }
                else if (!alignment.HasFlag(AlignmentMethods.Left) && !alignment.HasFlag(AlignmentMethods.Right))
                {
                    deviceRect.Left += (rect.Width - deviceRect.Width) / 2;
                }
            }
            if (deviceRect.Height < rect.Height)
            {
                // Vertical placement follows the same order: Bottom is tested before Top, and
                // centring applies only when neither flag is set.
                if (alignment.HasFlag(AlignmentMethods.Bottom))
                {
                    deviceRect.Top += rect.Height - deviceRect.Height;
                }
                else if (!alignment.HasFlag(AlignmentMethods.Top) && !alignment.HasFlag(AlignmentMethods.Bottom))
                {
                    deviceRect.Top += (rect.Height - deviceRect.Height) / 2;
                }
            }

            // now position the image an offset from that anchor
            deviceRect.Left += imageXOffset;
            // The offsets are signed pixel values added to the Left and Top edges after alignment
            // and before the container tests.
            deviceRect.Top += imageYOffset;

            // never permit the image to be drawn outside the container rect
            if (deviceRect.Left < rect.Left)
            {
                deviceRect.Left = rect.Left;
            }
            // This test runs after the left-edge test. When the box is wider than rect, it is the
            // one that sets Left last.
            if (deviceRect.Left > (rect.Left + rect.Width) - deviceRect.Width)
            {
                deviceRect.Left = (rect.Left + rect.Width) - deviceRect.Width;
            }
            if (deviceRect.Top < rect.Top)
            {
                deviceRect.Top = rect.Top;
            }
            // This test runs after the top-edge test. When the box is taller than rect, it is the
            // one that sets Top last.
            if (deviceRect.Top > (rect.Top + rect.Height) - deviceRect.Height)
            {
                deviceRect.Top = (rect.Top + rect.Height) - deviceRect.Height;
            }

            // now draw it, using all our offsets
            using (SKPaint paint = new SKPaint())
            {
                // SKRect.Create rebuilds the draw rectangle from the adjusted Left, Top, Width and
                // Height. The default paint applies no tint, rotation or filter.
                _canvas.DrawBitmap(image, SKRect.Create(deviceRect.Left, deviceRect.Top, deviceRect.Width, deviceRect.Height), paint);
            }
        }

        /// <summary>
        /// SVG counterpart of skiaDrawIconFromBitmap. Unlike the bitmap version, the picture is
        /// always fitted to rect with its aspect kept, even when it is smaller than rect, and the
        /// fitted size is then multiplied by imageScale/100.
        /// </summary>
        protected void skiaDrawIconFromSVG(SKRect rect, Guid key, byte[] bitmapData, AlignmentMethods alignment, byte imageScale = 100, short imageXOffset = 0, short imageYOffset = 0)
        {
            // Load our file and verify its great, or bail
            var svg = GetSVG(key.ToString(), bitmapData: bitmapData);
            if (svg == null || svg.Picture == null)
                return;

            // Starts from the picture's cull-rect size. That size supplies only the aspect ratio,
            // since the fit below replaces both dimensions.
            SKRect deviceRect = new SKRect(rect.Left, rect.Top, rect.Left + svg.Picture.CullRect.Width, rect.Top + svg.Picture.CullRect.Height);


            // we want to take the largest of the borders and scale every base comp to fit in that
            //  space while maintaining aspect ratio


            // for our target container, we want it to be at least as big as our image at the scale provided
            // honor anchor request, then position the image offset slightly
            float scaleValue = ((float)imageScale) / 100;

            // we want to fit the image into the container, but respect its aspect
            float aspect = deviceRect.Width / deviceRect.Height;

            // try to scale to our width and see if the resulting height is within our height
            // scale to the height if not
            if ((rect.Width / aspect) > (rect.Height))
            {
                // we are heigher than we are wide, so max to our height then adjust our width to maintain aspect
                deviceRect.Bottom = deviceRect.Top + (rect.Height * scaleValue);
                // Example: a 24x24 picture in a 100x40 rect has aspect 1. 100 exceeds 40, so the
                // box is 40x40 at imageScale 100.
                deviceRect.Right = deviceRect.Left + (rect.Height * aspect * scaleValue);
            }
            else
            {
                // we are wider, scale to our width and then set our height to maintain aspect
                deviceRect.Right = deviceRect.Left + (rect.Width * scaleValue);
                // Example: the same picture in a 40x100 rect. 40 does not exceed 100, so the box
                // is again 40x40, this time limited by the width.
                deviceRect.Bottom = deviceRect.Top + ((rect.Width / aspect) * scaleValue);
            }


            // preposition the rect based on the alignment request
            // always prefer top left if overridden with both requests (fix the UI to prevent this)
            if (deviceRect.Width < rect.Width)
            {
                // Uses the same flag order as the bitmap icon: Right before Left, Bottom before
                // Top, and centring on an axis only when neither of its flags is set.
                if (alignment.HasFlag(AlignmentMethods.Right))
                {
                    deviceRect.Left += rect.Width - deviceRect.Width;
                }
                else if (!alignment.HasFlag(AlignmentMethods.Left) && !alignment.HasFlag(AlignmentMethods.Right))
                {
                    deviceRect.Left += (rect.Width - deviceRect.Width) / 2;
                }
            }
            if (deviceRect.Height < rect.Height)
            {
                if (alignment.HasFlag(AlignmentMethods.Bottom))
                {
                    deviceRect.Top += rect.Height - deviceRect.Height;
                }
                else if (!alignment.HasFlag(AlignmentMethods.Top) && !alignment.HasFlag(AlignmentMethods.Bottom))
                {
                    deviceRect.Top += (rect.Height - deviceRect.Height) / 2;
                }
            }

            // now position the image an offset from that anchor
            deviceRect.Left += imageXOffset;
            // The same signed offsets and the same four edge tests as the bitmap icon follow.
            deviceRect.Top += imageYOffset;

            // never permit the image to be drawn outside the container rect
            if (deviceRect.Left < rect.Left)
            {
                deviceRect.Left = rect.Left;
            }
            if (deviceRect.Left > (rect.Left + rect.Width) - deviceRect.Width)
            {
                deviceRect.Left = (rect.Left + rect.Width) - deviceRect.Width;
            }
            if (deviceRect.Top < rect.Top)
            {
                deviceRect.Top = rect.Top;
            }
            if (deviceRect.Top > (rect.Top + rect.Height) - deviceRect.Height)
            {
                deviceRect.Top = (rect.Top + rect.Height) - deviceRect.Height;
            }

            // now draw it, using all our offsets
            using (SKPaint paint = new SKPaint())
            {
                // Maps the cull size onto the final box. The scale is box size over picture size,
                // the translation is the box's top-left, and no paint is passed, so the picture's
                // own colours draw unchanged.
                var scaledMatrix = SKMatrix.MakeScale(deviceRect.Width / svg.Picture.CullRect.Width, deviceRect.Height / svg.Picture.CullRect.Height);
                scaledMatrix.TransX = deviceRect.Left;
                scaledMatrix.TransY = deviceRect.Top;

                _canvas.DrawPicture(svg.Picture, ref scaledMatrix, null);
            }
        }

        /// <summary>
        /// Fills the ellipse inscribed in rect, then strokes its outline at borderWidth times 1.1
        /// when borderWidth is positive. Both passes are antialiased and rotate by angle about
        /// rect's centre. The fill comes first so the border sits on top.
        /// </summary>
        protected void skiaFillEllipse(SKRect rect, SKColor borderColor, SKColor fillColor, float angle, int borderWidth = 1)
        {
            // save out our transform and rotate within the mid-dot
            using (new SKAutoCanvasRestore(_canvas))
            {
                SKPoint centerPoint = ToCenterPoint(rect);

                if (angle != 0)
                {
                    _canvas.RotateDegrees(angle, centerPoint.X, centerPoint.Y);
                }

                using (SKPaint skiaPaint = new SKPaint())
                {
                    var skiaRect = new SKRect(rect.Left, rect.Top, rect.Right, rect.Bottom);
                    skiaPaint.IsAntialias = true;
                    skiaPaint.Style = SKPaintStyle.Fill;
                    skiaPaint.Color = fillColor;
                    _canvas.DrawOval(skiaRect, skiaPaint);

                    if (borderWidth > 0)
                    {
                        skiaPaint.Style = SKPaintStyle.Stroke;
                        skiaPaint.Color = borderColor;
                        skiaPaint.StrokeWidth = borderWidth * _borderMultiplier;
                        _canvas.DrawOval(skiaRect, skiaPaint);
                    }
                }
            }
        }

        /// <summary>
        /// Draws a two-layer lit ellipse. First a full-size oval in highlightColor, then an oval
        /// inset by borderWidth on each side, filled with a radial gradient from brightColor at the
        /// centre to baseColor. When bIlluminated is set, both layers get a solid blur (sigma 16,
        /// then 32) that keeps the shape and adds a soft halo.
        /// </summary>
        protected void skiaIlluminateEllipse(SKRect rect, SKColor baseColor, SKColor brightColor, SKColor highlightColor, float angle, bool bIlluminated, int borderWidth = 1)
        {
            // save out our transform and rotate within the mid-dot
            using (new SKAutoCanvasRestore(_canvas))
            {
                SKPoint centerPoint = ToCenterPoint(rect);

                if (angle != 0)
                {
                    _canvas.RotateDegrees(angle, centerPoint.X, centerPoint.Y);
                }

                using (SKPaint skiaPaint = new SKPaint())
                {
                    var skiaRect = new SKRect(rect.Left, rect.Top, rect.Right, rect.Bottom);
                    skiaPaint.IsAntialias = true;
                    skiaPaint.Style = SKPaintStyle.Fill;
                    skiaPaint.Color = highlightColor;
                    if (bIlluminated)
                    {
                        skiaPaint.MaskFilter = SKMaskFilter.CreateBlur(SKBlurStyle.Solid, 16);
                    }
                    _canvas.DrawOval(skiaRect, skiaPaint);

                    // Insetting by borderWidth on every side leaves a ring of highlightColor
                    // visible around the gradient. A 100x60 rect with border 3 gives a 94x54 inner
                    // oval.
                    skiaRect.Left += borderWidth;
                    skiaRect.Right -= borderWidth;
                    skiaRect.Top += borderWidth;
                    skiaRect.Bottom -= borderWidth;

                    if (bIlluminated)
                    {
                        skiaPaint.MaskFilter = SKMaskFilter.CreateBlur(SKBlurStyle.Solid, 32);
                    }
                    // The gradient radius is half of rect's width, not of the inset oval. For a
                    // 100x60 rect it is 50, so the inner oval's edges, 47 and 27 pixels from the
                    // centre, stop short of pure baseColor.
                    skiaPaint.Shader = SKShader.CreateRadialGradient(new SKPoint(rect.MidX, rect.MidY), rect.Width / 2, new SKColor[] { brightColor, baseColor }, null, SKShaderTileMode.Clamp);
                    _canvas.DrawOval(skiaRect, skiaPaint);
                }
            }
        }

        /// <summary>
        /// Rectangle version of skiaIlluminateEllipse, with the same layers, inset and blur. The
        /// radial gradient still spans half the width, so for a 100x60 rect with border 3, the
        /// inner corners about 54 pixels out clamp to baseColor.
        /// </summary>
        protected void skiaIlluminateRectangle(SKRect rect, SKColor baseColor, SKColor brightColor, SKColor highlightColor, float angle, bool bIlluminated, int borderWidth = 1)
        {
            // save out our transform and rotate within the mid-dot
            using (new SKAutoCanvasRestore(_canvas))
            {
                SKPoint centerPoint = ToCenterPoint(rect);

                if (angle != 0)
                {
                    _canvas.RotateDegrees(angle, centerPoint.X, centerPoint.Y);
                }

                using (SKPaint skiaPaint = new SKPaint())
                {
                    var skiaRect = new SKRect(rect.Left, rect.Top, rect.Right, rect.Bottom);
                    skiaPaint.IsAntialias = true;
                    skiaPaint.Style = SKPaintStyle.Fill;
                    skiaPaint.Color = highlightColor;
                    if (bIlluminated)
                    {
                        skiaPaint.MaskFilter = SKMaskFilter.CreateBlur(SKBlurStyle.Solid, 16);
                    }
                    _canvas.DrawRect(skiaRect, skiaPaint);

                    skiaRect.Left += borderWidth;
                    skiaRect.Right -= borderWidth;
                    skiaRect.Top += borderWidth;
                    skiaRect.Bottom -= borderWidth;

                    if (bIlluminated)
                    {
                        skiaPaint.MaskFilter = SKMaskFilter.CreateBlur(SKBlurStyle.Solid, 32);
                    }
                    skiaPaint.Shader = SKShader.CreateRadialGradient(new SKPoint(rect.MidX, rect.MidY), rect.Width / 2, new SKColor[] { brightColor, baseColor }, null, SKShaderTileMode.Clamp);
                    _canvas.DrawRect(skiaRect, skiaPaint);
                }
            }
        }

        /// <summary>
        /// Outline-only ellipse with the same 1.1 stroke multiplier. A borderWidth of 0 gives
        /// stroke width 0, which Skia draws as a one-pixel hairline.
        /// </summary>
        protected void skiaDrawEllipse(SKRect rect, SKColor borderColor, float angle, int borderWidth = 1)
        {
            // save out our transform and rotate within the mid-dot
            using (new SKAutoCanvasRestore(_canvas))
            {
                SKPoint centerPoint = ToCenterPoint(rect);

                if (angle != 0)
                {
                    _canvas.RotateDegrees(angle, centerPoint.X, centerPoint.Y);
                }

                using (SKPaint skiaPaint = new SKPaint())
                {
                    var skiaRect = new SKRect(rect.Left, rect.Top, rect.Right, rect.Bottom);
                    skiaPaint.IsAntialias = true;
                    skiaPaint.Style = SKPaintStyle.Stroke;
                    skiaPaint.Color = borderColor;
                    skiaPaint.StrokeWidth = borderWidth * _borderMultiplier;
                    _canvas.DrawOval(skiaRect, skiaPaint);
                }
            }
        }

        /// <summary>
        /// Fills, then optionally strokes, an already built path. rect is used only to find the
        /// rotation pivot, so the path is drawn at its own coordinates.
        /// </summary>
        protected void skiaDrawPath(SKPath path, SKRect rect, SKColor borderColor, SKColor fillColor, int borderWidth, float angle)
        {
            // save out our transform and rotate within the mid-dot
            using (new SKAutoCanvasRestore(_canvas))
            {
                SKPoint centerPoint = ToCenterPoint(rect);

                if (angle != 0)
                {
                    _canvas.RotateDegrees(angle, centerPoint.X, centerPoint.Y);
                }

                using (SKPaint skiaPaint = new SKPaint())
                {
                    skiaPaint.IsAntialias = true;
                    skiaPaint.Style = SKPaintStyle.Fill;
                    skiaPaint.Color = fillColor;
                    _canvas.DrawPath(path, skiaPaint);

                    if (borderWidth > 0)
                    {
                        skiaPaint.Style = SKPaintStyle.Stroke;
                        skiaPaint.Color = borderColor;
                        skiaPaint.StrokeWidth = borderWidth * _borderMultiplier;
                        _canvas.DrawPath(path, skiaPaint);
                    }
                }
            }
        }

        /// <summary>
        /// Strokes a path rotated about rotationCenter, with an optional effect from pathEffect.
        /// The native effect is created for each call and disposed after drawing. The effect's
        /// StrokeCap is applied only when an effect is given; otherwise the paint's default cap
        /// stays.
        /// </summary>
        protected void skiaDrawPath(SKPath path, SKColor lineColor, int lineWidth, SKPoint rotationCenter, float rotationAngle, PathEffect pathEffect = null)
        {
            // save out our transform and rotate within the mid-dot
            using (new SKAutoCanvasRestore(_canvas))
            {
                using (SKPaint skiaPaint = new SKPaint())
                using (SKPathEffect skiaPathEffect = pathEffect == null ? null : pathEffect.CreateEffect())
                {
                    // The rotation comes after the save, so disposing the auto-restore removes it
                    // again.
                    if (rotationAngle != 0)
                    {
                        _canvas.RotateDegrees(rotationAngle, rotationCenter.X, rotationCenter.Y);
                    }

                    skiaPaint.IsAntialias = true;
                    skiaPaint.IsStroke = true;
                    skiaPaint.StrokeWidth = lineWidth;
                    skiaPaint.Color = lineColor;
                    skiaPaint.PathEffect = skiaPathEffect;

                    if (pathEffect != null)
                    {
                        skiaPaint.StrokeCap = pathEffect.StrokeCap;
                    }

                    // hit us now please
                    _canvas.DrawPath(path, skiaPaint);
                }
            }
        }

        /// <summary>
        /// Fills and/or strokes rect, rotated about its centre, with corners rounded at radius
        /// chamfer on both axes. The fill is skipped when shapeColor has zero alpha. The border is
        /// skipped when borderWidth is 0 or the border colour has zero alpha, so either part can be
        /// turned off with alpha 0.
        /// </summary>
        protected void skiaDrawRectangle(SKRect rect, SKColor shapeBorderColor, SKColor shapeColor, int borderWidth, int chamfer, float angle)
        {
            // save out our transform and rotate within the mid-dot
            using (new SKAutoCanvasRestore(_canvas))
            {
                SKPoint centerPoint = ToCenterPoint(rect);

                if (angle != 0)
                {
                    _canvas.RotateDegrees(angle, centerPoint.X, centerPoint.Y);
                }

                using (SKPaint skiaPaint = new SKPaint())
                {
                    skiaPaint.IsAntialias = true;
                    var skiaRect = new SKRect(rect.Left, rect.Top, rect.Right, rect.Bottom);

                    if (shapeColor.Alpha > 0)
                    {
                        skiaPaint.Color = shapeColor;
                        skiaPaint.Style = SKPaintStyle.Fill;
                        if (chamfer > 0)
                        {
                            _canvas.DrawRoundRect(skiaRect, chamfer, chamfer, skiaPaint);
                        }
                        else
                        {
                            _canvas.DrawRect(skiaRect, skiaPaint);
                        }
                    }
                    if (borderWidth > 0 && shapeBorderColor.Alpha > 0)
                    {
                        skiaPaint.Color = shapeBorderColor;
                        skiaPaint.Style = SKPaintStyle.Stroke;
                        skiaPaint.StrokeWidth = borderWidth * _borderMultiplier;
                        if (chamfer > 0)
                        {
                            _canvas.DrawRoundRect(skiaRect, chamfer, chamfer, skiaPaint);
                        }
                        else
                        {
                            _canvas.DrawRect(skiaRect, skiaPaint);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Outline-only rectangle drawn without antialiasing. Unlike the fill-and-border overload,
        /// it strokes even when borderWidth is 0, which Skia renders as a hairline.
        /// </summary>
        protected void skiaDrawRectangle(SKRect rect, SKColor borderColor, int borderWidth, int chamfer, float angle)
        {
            // save out our transform and rotate within the mid-dot
            using (new SKAutoCanvasRestore(_canvas))
            {
                SKPoint centerPoint = ToCenterPoint(rect);

                if (angle != 0)
                {
                    _canvas.RotateDegrees(angle, centerPoint.X, centerPoint.Y);
                }

                using (SKPaint skiaPaint = new SKPaint())
                {
                    var skiaRect = new SKRect(rect.Left, rect.Top, rect.Right, rect.Bottom);
                    skiaPaint.Color = borderColor;
                    skiaPaint.Style = SKPaintStyle.Stroke;
                    skiaPaint.IsStroke = true;
                    skiaPaint.StrokeWidth = borderWidth * _borderMultiplier;

                    if (chamfer > 0)
                    {
                        _canvas.DrawRoundRect(skiaRect, chamfer, chamfer, skiaPaint);
                    }
                    else
                    {
                        _canvas.DrawRect(skiaRect, skiaPaint);
                    }
                }
            }
        }

        /// <summary>
        /// Fills rect through a shader, such as a gradient, with no rotation or save/restore. The
        /// shader is not disposed here, so the caller keeps ownership.
        /// </summary>
        protected void skiaFillRectangle(SKRect rect, SKShader shader, int chamfer = 0)
        {
            using (SKPaint skiaPaint = new SKPaint())
            {
                var skiaRect = new SKRect(rect.Left, rect.Top, rect.Right, rect.Bottom);
                skiaPaint.IsAntialias = true;
                skiaPaint.Shader = shader;
                if (chamfer > 0)
                {
                    _canvas.DrawRoundRect(rect, chamfer, chamfer, skiaPaint);
                }
                else
                {
                    _canvas.DrawRect(skiaRect, skiaPaint);
                }
            }
        }

        /// <summary>
        /// Solid-colour counterpart of the shader fill. When chamfer is above 0, the corners are
        /// rounded with that radius on both axes.
        /// </summary>
        protected void skiaFillRectangle(SKRect rect, SKColor fillColor, int chamfer = 0)
        {
            using (SKPaint skiaPaint = new SKPaint())
            {
                var skiaRect = new SKRect(rect.Left, rect.Top, rect.Right, rect.Bottom);
                skiaPaint.IsAntialias = true;
                skiaPaint.Color = fillColor;
                if (chamfer > 0)
                {
                    _canvas.DrawRoundRect(rect, chamfer, chamfer, skiaPaint);
                }
                else
                {
                    _canvas.DrawRect(skiaRect, skiaPaint);
                }
            }
        }

        /// <summary>
        /// Fills rect with half-transparent white (alpha 127) and draws an opaque red one-pixel
        /// outline over it.
        /// </summary>
        protected void skiaDrawSelectionRectangle(SKRect rect)
        {
            using (SKPaint skiaPaint = new SKPaint())
            {
                var skiaRect = new SKRect(rect.Left, rect.Top, rect.Right, rect.Bottom);
                skiaPaint.IsAntialias = true;
                skiaPaint.Color = new SKColor(0xFF, 0xFF, 0xFF, 0x7F);
                skiaPaint.Style = SKPaintStyle.Fill;
                _canvas.DrawRect(skiaRect, skiaPaint);

                skiaPaint.Color = new SKColor(0xFF, 0x00, 0x00, 0xFF);
                skiaPaint.Style = SKPaintStyle.Stroke;
                skiaPaint.StrokeWidth = 1;
                _canvas.DrawRect(skiaRect, skiaPaint);
            }
        }

        /// <summary>
        /// Dims rect with half-transparent black (alpha 127) and draws no outline.
        /// </summary>
        protected void skiaDrawUnSelectedRectangle(SKRect rect)
        {
            using (SKPaint skiaPaint = new SKPaint())
            {
                var skiaRect = new SKRect(rect.Left, rect.Top, rect.Right, rect.Bottom);
                skiaPaint.IsAntialias = true;
                skiaPaint.Color = new SKColor(0x00, 0x00, 0x00, 0x7F);
                skiaPaint.Style = SKPaintStyle.Fill;
                _canvas.DrawRect(skiaRect, skiaPaint);
            }
        }

        protected void skiaDrawLine(float x1, float y1, float x2, float y2, SKColor color, int lineWidth, PathEffect pathEffect = null)
        {
            skiaDrawLine(_canvas, x1, y1, x2, y2, color, lineWidth, pathEffect);
        }

        /// <summary>
        /// Draws one line whose thickness comes from lineWidth. No save/restore is needed because
        /// no transform is applied. An optional effect is created for each call and disposed along
        /// with the paint.
        /// </summary>
        protected void skiaDrawLine(SKCanvas canvas, float x1, float y1, float x2, float y2, SKColor color, int lineWidth, PathEffect pathEffect = null)
        {
            using (SKPaint skiaPaint = new SKPaint())
            using (SKPathEffect skiaPathEffect = pathEffect == null ? null : pathEffect.CreateEffect())
            {
                skiaPaint.IsAntialias = true;
                skiaPaint.Color = color;
                skiaPaint.Style = SKPaintStyle.Fill;
                skiaPaint.StrokeWidth = lineWidth;
                skiaPaint.PathEffect = skiaPathEffect;

                if (pathEffect != null)
                {
                    skiaPaint.StrokeCap = pathEffect.StrokeCap;
                }

                canvas.DrawLine(x1, y1, x2, y2, skiaPaint);
            }
        }

        protected void skiaDrawLine(float x1, float y1, float x2, float y2, SKColor color, int lineWidth, float angle, PathEffect pathEffect = null)
        {
            skiaDrawLine(_canvas, x1, y1, x2, y2, color, lineWidth, angle, pathEffect);
        }

        /// <summary>
        /// Rotates the line about its midpoint before drawing. ToCenterPoint averages the two ends,
        /// so (0, 0) to (10, 4) pivots on (5, 2). It works even when x2 &lt; x1, because Width is
        /// then negative and the halving still lands midway.
        /// </summary>
        protected void skiaDrawLine(SKCanvas canvas, float x1, float y1, float x2, float y2, SKColor color, int lineWidth, float angle, PathEffect pathEffect = null)
        {
            // save out our transform and rotate to the angle we need
            using (new SKAutoCanvasRestore(canvas))
            {
                SKPoint centerPoint = ToCenterPoint(new SKRect(x1, y1, x2, y2));

                if (angle != 0)
                {
                    canvas.RotateDegrees(angle, centerPoint.X, centerPoint.Y);
                }

                using (SKPaint skiaPaint = new SKPaint())
                using (SKPathEffect skiaPathEffect = pathEffect == null ? null : pathEffect.CreateEffect())
                {
                    skiaPaint.IsAntialias = true;
                    skiaPaint.Color = color;
                    skiaPaint.Style = SKPaintStyle.Fill;
                    skiaPaint.StrokeWidth = lineWidth;
                    skiaPaint.PathEffect = skiaPathEffect;

                    if (pathEffect != null)
                    {
                        skiaPaint.StrokeCap = pathEffect.StrokeCap;
                    }

                    canvas.DrawLine(x1, y1, x2, y2, skiaPaint);
                }
            }
        }

        /// <summary>
        /// Starts a batch of draws under a shared transform and returns the restore object. The
        /// caller must dispose it, usually with using, to pop the save. Translation comes first,
        /// then rotation and uniform scale about origin; with scale 2 at origin (100, 100) and no
        /// translation, a point at (110, 100) draws at (120, 100).
        /// </summary>
        protected SKAutoCanvasRestore skiaCreateRenderBatch(SKPoint origin, float scale, SKPoint translate, float angle)
        {
            // save out our transform and rotate within the render context
            SKAutoCanvasRestore autoCanvasRestore = new SKAutoCanvasRestore(_canvas);

            // SKPoint.Empty is (0, 0), so a zero translation is skipped.
            if (translate != SKPoint.Empty)
            {
                _canvas.Translate(translate.X, translate.Y);
            }

            if (angle != 0)
            {
                _canvas.RotateDegrees(angle, origin.X, origin.Y);
            }

            if (scale != 1.0f)
            {
                _canvas.Scale(scale, scale, origin.X, origin.Y);
            }

            return autoCanvasRestore;
        }

        #endregion


        #region Map Drawing


        /// <summary>
        /// Draws a track outline. jokerPath goes first in blue, mapPath is drawn over it in white,
        /// then sfLinePath in wheat, rotated by sfRotation degrees about sfCenter. All three use a
        /// 20-pixel antialiased stroke. A null or empty mapPath draws nothing, even if the other
        /// paths are set.
        /// </summary>
        protected void skiaDrawTrackMap(SKPath mapPath, SKPath jokerPath, float sfRotation, SKPoint sfCenter, SKPath sfLinePath)
        {
            if (mapPath == null || mapPath.IsEmpty)
                return;

            // save out our transform
            using (new SKAutoCanvasRestore(_canvas))
            {
                using (SKPaint skiaPaint = new SKPaint())
                {
                    skiaPaint.IsAntialias = true;
                    skiaPaint.IsStroke = true;
                    skiaPaint.StrokeWidth = 8;

                    skiaPaint.Color = SKColors.Red;
                    skiaPaint.StrokeWidth = 20;
                    if (jokerPath != null && !jokerPath.IsEmpty)
                    {
                        skiaPaint.Color = SKColors.CornflowerBlue;
                        _canvas.DrawPath(jokerPath, skiaPaint);
                    }
                    skiaPaint.Color = SKColors.White;
                    _canvas.DrawPath(mapPath, skiaPaint);

                    if (sfLinePath != null && !sfLinePath.IsEmpty)
                    {
                        skiaPaint.Color = SKColors.Wheat;

                        // The rotation is confined to its own save, so it applies only to
                        // sfLinePath.
                        using (new SKAutoCanvasRestore(_canvas))
                        {
                            _canvas.RotateDegrees(sfRotation, sfCenter.X, sfCenter.Y);
                            _canvas.DrawPath(sfLinePath, skiaPaint);
                        }
                    }
                }
            }
        }

        #endregion


        #region Text Management


        private void PreloadCustomFontFromResource(string fontFamily, SKTypefaceStyle style, string fontResource)
        {
            if (!fontResource.StartsWith("resource://"))
                return;

            // been done already
            if (_cacheTypeface.ContainsKey(fontFamily) && _cacheTypeface[fontFamily].ContainsKey(style))
            {
                return;
            }

            SKTypeface typeface = CreateSKTypefaceFromResource(fontResource);
            if (typeface == null)
                return;

            if (!_cacheTypeface.ContainsKey(fontFamily))
            {
                _cacheTypeface.Add(fontFamily, new Dictionary<SKTypefaceStyle, SKTypeface>());
            }
            _cacheTypeface[fontFamily].Add(style, typeface);
        }

        /// <summary>
        /// helper to speed up a component from re-detecting a font than has already been loaded
        /// simply calls this on initialization if you have a custom font
        /// </summary>
        /// <param name="fontFamilyName">name you typically put in your FontName when creating the controls</param>
        /// <param name="fontResourceNormal">resource path, like resource://telemtry.fonts/yourfonthere.ttf</param>
        /// <param name="fontResourceBold">specific font file for bold</param>
        /// <param name="fontResourceItalic">font file or null if no italic support</param>
        /// <param name="fontResourceBoldItalic">specific font file or null to fake it from the bold or normal</param>
        protected void PreloadCustomFontFromResources(string fontFamilyName, string fontResourceNormal, string fontResourceBold, string fontResourceItalic, string fontResourceBoldItalic)
        {
            // The family name is the key GetTextPainter later matches against fontName, so it must
            // be non-empty. Each non-empty path is registered under its own style. BoldItalic
            // equals Bold | Italic, which is the combined style GetTextPainter builds.
            if (string.IsNullOrEmpty(fontFamilyName))
            {
                throw new ArgumentException("Must provide a valid font family name");
            }
            if (!string.IsNullOrEmpty(fontResourceNormal))
            {
                PreloadCustomFontFromResource(fontFamilyName, SKTypefaceStyle.Normal, fontResourceNormal);
            }

            if (!string.IsNullOrEmpty(fontResourceBold))
            {
                PreloadCustomFontFromResource(fontFamilyName, SKTypefaceStyle.Bold, fontResourceBold);
            }

            if (!string.IsNullOrEmpty(fontResourceItalic))
            {
                PreloadCustomFontFromResource(fontFamilyName, SKTypefaceStyle.Italic, fontResourceItalic);
            }

            if (!string.IsNullOrEmpty(fontResourceBoldItalic))
            {
                PreloadCustomFontFromResource(fontFamilyName, SKTypefaceStyle.BoldItalic, fontResourceBoldItalic);
            }
        }

        protected SKPaint GetTextPainter(string text, string fontName, float fontSize, SKColor fontColor, bool isBold, bool isItalic)
        {
            SKPaint skiaPaint = new SKPaint();

            // a lower bounds on the font size that still looks ok
            if (fontSize < 8)
            {
                fontSize = 8;
            }

            // select our style, default normal, and override if set
            SKTypefaceStyle typefaceStyle = SKTypefaceStyle.Normal;
            if (isItalic)
            {
                typefaceStyle |= SKTypefaceStyle.Italic;
            }
            if (isBold)
            {
                typefaceStyle |= SKTypefaceStyle.Bold;
            }

            SKTypeface typeface = null;
            // A family preloaded for Normal only still misses here for Bold. It then falls through
            // to FromFamilyName with the family name, and that result is cached under Bold.
            if (_cacheTypeface.ContainsKey(fontName) && _cacheTypeface[fontName].ContainsKey(typefaceStyle))
            {
                // get from our cache so we don't walk the disk again
                typeface = _cacheTypeface[fontName][typefaceStyle];
            }
            else
            {
                // load a custom resource, first attempt
                if (fontName.StartsWith("resource://"))
                {
                    // A resource font loads the same file for every style, so bold or italic
                    // requests get that same typeface, cached under each style separately.
                    typeface = CreateSKTypefaceFromResource(fontName);
                }

                // one last try, hit the file system
                if (typeface == null)
                {
                    typeface = SKTypeface.FromFamilyName(fontName, typefaceStyle);
                }

                // cache it
                if (!_cacheTypeface.ContainsKey(fontName))
                {
                    _cacheTypeface.Add(fontName, new Dictionary<SKTypefaceStyle, SKTypeface>());
                }
                _cacheTypeface[fontName].Add(typefaceStyle, typeface);
            }

            skiaPaint.Typeface = typeface;
            skiaPaint.TextSize = fontSize;
            skiaPaint.IsAntialias = true;
            skiaPaint.Color = fontColor;
            skiaPaint.IsStroke = false;
            skiaPaint.TextEncoding = SKTextEncoding.Utf8;

            return skiaPaint;
        }

        private SKPaint GetLinePainter(float lineWidth, SKColor fontColor)
        {
            return new SKPaint()
            {
                IsAntialias = true,
                Color = fontColor,
                IsStroke = true,
                StrokeWidth = lineWidth,
            };
        }

        /// <summary>
        /// Returns the ink bounds of text relative to its baseline origin, so Top is usually
        /// negative. The advance width that MeasureText returns is not used.
        /// </summary>
        protected SKRect skiaMeasureSimpleText(string text, SKPaint paint)
        {
            SKRect textBounds = new SKRect();
            paint.MeasureText(text, ref textBounds);
            return textBounds;
        }

        protected void skiaDrawSimpleText(SKRect rect, string text, AlignmentMethods alignment, SKPaint paint, float angle, bool bUnderlined = false)
        {
            skiaDrawSimpleText(_canvas, rect, text, alignment, paint, angle, bUnderlined);
        }

        /// <summary>
        /// Draws one line of text in rect with the caller's paint, rotated about rect's centre and
        /// clipped to rect. It sets TextAlign on the caller's paint, and StrokeWidth when
        /// underlining, and those changes remain after it returns.
        /// </summary>
        protected void skiaDrawSimpleText(SKCanvas canvas, SKRect rect, string text, AlignmentMethods alignment, SKPaint paint, float angle, bool bUnderlined = false)
        {
            using (new SKAutoCanvasRestore(canvas))
            {
                SKPoint centerPoint = ToCenterPoint(rect);

                if (angle != 0)
                {
                    canvas.RotateDegrees(angle, centerPoint.X, centerPoint.Y);
                }

                float xPos = 0f;
                float yPos = 0f;

                var textBoundsHeight = paint.TextSize;

                // Left is tested before Right, so with both flags set the text is left-aligned;
                // with neither it is centred on rect's middle.
                if (alignment.HasFlag(AlignmentMethods.Left))
                {
                    paint.TextAlign = SKTextAlign.Left;
                    xPos = rect.Left;
                }
                else if (alignment.HasFlag(AlignmentMethods.Right))
                {
                    paint.TextAlign = SKTextAlign.Right;
                    xPos = rect.Left + rect.Width;
                }
                else
                {
                    paint.TextAlign = SKTextAlign.Center;
                    xPos = rect.Left + rect.Width / 2;
                }

                // yPos is the baseline. Top puts it one TextSize below rect's top, and Bottom puts
                // it on rect's bottom edge, where descenders fall outside and are clipped.
                if (alignment.HasFlag(AlignmentMethods.Top))
                {
                    yPos = rect.Top + paint.TextSize;
                }
                else if (alignment.HasFlag(AlignmentMethods.Bottom))
                {
                    yPos = rect.Top + rect.Height;
                }
                else // only specifying fontheight, not actual height (which includes mystery line height between font glyphs)
                {
                    // Centring uses TextSize rather than measured bounds and lifts the baseline by
                    // 15% of it. For a rect at top 0 that is 40 high with TextSize 20, the
                    // baseline is 10 + 20 − 3 = 27.
                    yPos = rect.Top + (paint.TextSize / 2) + (rect.Height / 2) - (paint.TextSize * 0.15f);
                }

                // always clip our text to the bounds requested to prevent offscreen render on fonts that overshoot
                var clipRect = new SKRect(rect.Left, rect.Top, rect.Right, rect.Bottom);
                canvas.ClipRect(clipRect, SKClipOperation.Intersect);

                // simple non-offset, non-color draw
                canvas.DrawText(text, xPos, yPos, paint);

                // The underline width comes from measuring the text between two dots and
                // subtracting two dot widths, so leading and trailing spaces count. With a dot 4
                // wide and ". ab ." measuring 30, the line is 22 long.
                if (bUnderlined)
                {
                    // get our whitespace offset, hard to measure underline over whitespace
                    SKRect lineRect = new SKRect();
                    float lineOffset = 0f;
                    if (lineOffset == 0)
                    {
                        paint.MeasureText(".", ref lineRect);
                        lineOffset = lineRect.Width;
                    }

                    // measure the underline offsets from our margins
                    paint.MeasureText("." + text + ".", ref lineRect);
                    // The line sits UnderlinePosition below the baseline and uses the font's
                    // underline thickness when the font reports one. Otherwise the paint's current
                    // StrokeWidth is used.
                    paint.GetFontMetrics(out var metrics);
                    var lineYoffset = metrics.UnderlinePosition;
                    if (metrics.UnderlineThickness != null)
                    {
                        paint.StrokeWidth = metrics.UnderlineThickness.GetValueOrDefault();
                    }
                    var lineWidth = lineRect.Width - (2 * lineOffset);
                    var lineXoffset = xPos;
                    // The start x is shifted to match the text alignment: back half the width for
                    // centred text, back the full width for right-aligned text, and not at all for
                    // left.
                    if (paint.TextAlign == SKTextAlign.Center)
                    {
                        lineXoffset -= 0.5f * lineWidth;
                    }
                    else if (paint.TextAlign == SKTextAlign.Right)
                    {
                        lineXoffset -= lineWidth;
                    }

                    // draw our solid line underneath the text using the same paint
                    var lineY = yPos + lineYoffset.GetValueOrDefault();
                    canvas.DrawLine(lineXoffset, lineY, lineXoffset + lineWidth, lineY, paint);
                }
            }
        }

        protected void skiaDrawText(SKRect rect, string text, SKColor fontColor, string fontName, float fontSize, AlignmentMethods alignment, bool isBold, bool isItalic, bool isStrikeThru, float angle)
        {
            skiaDrawText(_canvas, rect, text, fontColor, fontName, fontSize, alignment, isBold, isItalic, isStrikeThru, angle);
        }

        /// <summary>
        /// Draws text that may hold several lines separated by '|', using a paint from
        /// GetTextPainter. It aligns the block in rect, clips to rect and rotates about rect's
        /// centre.
        /// </summary>
        protected void skiaDrawText(SKCanvas canvas, SKRect rect, string text, SKColor fontColor, string fontName, float fontSize, AlignmentMethods alignment, bool isBold, bool isItalic, bool isStrikeThru, float angle)
        {
            using (new SKAutoCanvasRestore(canvas))
            {
                using (SKPaint skiaPaint = GetTextPainter(text, fontName, fontSize, fontColor, isBold, isItalic))
                {
                    // The bounds are measured over the whole string, '|' characters included, and
                    // that one height sets the spacing for every line.
                    SKRect textBounds = new SKRect(0, 0, 0, fontSize);
                    skiaPaint.MeasureText(text, ref textBounds);

                    // we need to handle proper vertical alignment based on the number of lines
                    var textBoundsHeight = textBounds.Height;

                    // handle default alignments verses overrides
                    string[] multilineSplit = text.Split('|');
                    var xOffset = 0f;
                    var yOffset = 0f;
                    // Line spacing is 1.2 times the measured height, truncated to int. A height of
                    // 20 gives lineHeight 24 and lineHeightAdjust 4.
                    var lineHeight = (int)(textBoundsHeight * 1.2f);
                    var lineHeightAdjust = (int)(lineHeight - textBoundsHeight);
                    // The horizontal rules match skiaDrawSimpleText: Left wins over Right, and
                    // with neither flag the text is centred.
                    if (alignment.HasFlag(AlignmentMethods.Left))
                    {
                        skiaPaint.TextAlign = SKTextAlign.Left;
                        xOffset = rect.Left;
                    }
                    else if (alignment.HasFlag(AlignmentMethods.Right))
                    {
                        skiaPaint.TextAlign = SKTextAlign.Right;
                        xOffset = rect.Left + rect.Width;
                    }
                    else
                    {
                        skiaPaint.TextAlign = SKTextAlign.Center;
                        xOffset = rect.Left + rect.Width / 2;
                    }

                    // yOffset is where the first line's ink bottom will sit: one line height below
                    // the top for Top, rect's bottom for Bottom, or near the middle otherwise. In
                    // the multi-line case, lineHeight / 2 is integer division, so 25 gives 12.
                    if (alignment.HasFlag(AlignmentMethods.Top))
                    {
                        yOffset = rect.Top + lineHeight;
                    }
                    else if (alignment.HasFlag(AlignmentMethods.Bottom))
                    {
                        yOffset = rect.Top + rect.Height;
                    }
                    else if (multilineSplit.Length > 1)
                    {
                        yOffset = rect.Top + lineHeight / 2 + (rect.Height / 2);
                    }
                    else 
                    {
                        yOffset = rect.Top + (textBoundsHeight / 2) + (rect.Height / 2);
                    }

                    // shift the render point up a little bit to compensate for multi-lines of text
                    if (multilineSplit.Length > 1)
                    {
                        // Multi-line blocks move up by the spacing gap plus half the extra lines'
                        // total height. With 3 lines of height 20 in a rect at top 0 that is 100
                        // high and no vertical flag, 12 + 50 = 62, minus 4 + 1 × 24, gives 34. The
                        // shift also runs when Top or Bottom is set.
                        yOffset -= (lineHeightAdjust + ((multilineSplit.Length - 1) / 2f * lineHeight));
                    }

                    // always clip our text to the bounds requested to prevent offscreen render on fonts that overshoot
                    var clipRect = new SKRect(rect.Left, rect.Top, rect.Right, rect.Bottom);
                    canvas.ClipRect(clipRect, SKClipOperation.Intersect);

                    for (int i = 0; i < multilineSplit.Length; i++)
                    {
                        // draw a clipped, potentially multi-line and/or microfont string
                        skiaPaint.MeasureText(multilineSplit[i], ref textBounds);
                        // baselineOffset is minus the line's ink bottom, so each baseline is
                        // raised by that line's own descent and its ink bottom lands on yOffset +
                        // i × lineHeight. A line with descent 4 draws its baseline 4 pixels
                        // higher.
                        float baselineOffset = -(textBounds.Top + textBounds.Height);
                        float finalYOffset = yOffset + i * lineHeight + baselineOffset;
                        canvas.DrawText(multilineSplit[i], xOffset, finalYOffset, skiaPaint);
                    }
                }
            }
        }
        /// <summary>
        /// Measures the ink bounds of the whole string with the same font selection as
        /// skiaDrawText. '|' characters are included and not split into lines, and the colour has
        /// no effect on the size.
        /// </summary>
        protected SKSize skiaMeasureText(string text, string fontName, float fontSize, bool isBold, bool isItalic)
        {
            using (SKPaint skiaPaint = GetTextPainter(text, fontName, fontSize, new SKColor(0), isBold, isItalic))
            {
                SKRect textBounds = new SKRect(0, 0, 0, fontSize);
                skiaPaint.MeasureText(text, ref textBounds);
                return new SKSize(textBounds.Width, textBounds.Height);
            }
        }

        #endregion


        #region Util

        /// <summary>
        /// Midpoint of rect, found as each edge plus half the size: (10, 20, 50, 60) gives (30,
        /// 40).
        /// </summary>
        protected SKPoint ToCenterPoint(SKRect rect)
        {
            return new SKPoint()
            {
                X = rect.Left + rect.Width / 2,
                Y = rect.Top + rect.Height / 2,
            };
        }
        #endregion
    }

}
