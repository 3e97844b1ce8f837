/*
 * Models one dashboard page: its design size, background, resize policy and placed components, all
 * saved to and loaded from JSON. Resize is the main path: it first calls ResetToOriginalSize so
 * every call scales from the same stored size, scales each component by one factor, may reshape
 * the target to the canvas aspect ratio, and then re-anchors components through ResizeComponents.
 * The background size and the size snapshot are private state outside the JSON, so loaded or
 * cloned pages start without them.
 */
using Newtonsoft.Json;
using SelroLix.Shared.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelemetryRendering.Layouts
{
    public class Page
    {
        public enum Direction
        {
            LeftRight,

            UpDown
        }

        [JsonProperty("PageOrientation")]
        public PageOrientation PageOrientation { get; set; }

        [JsonProperty("PageID")]
        public Guid PageID { get; set; } = Guid.NewGuid();

        [JsonProperty("PageResizeMethod")]
        public PageResizeMethods PageResizeMethod { get; set; } = PageResizeMethods.AspectScaleThenResize;

        /// <summary>
        /// 960 by 640 applies whenever neither the JSON nor a constructor gives a size.
        /// </summary>
        [JsonProperty("DesignWidth")]
        public int DesignWidth { get; set; } = 960;

        [JsonProperty("DesignHeight")]
        public int DesignHeight { get; set; } = 640;

        [JsonProperty("PageName")]
        public string PageName { get; set; } = string.Empty;

        [JsonProperty("BackgroundColor")]
        public SKColorEx BackgroundColor { get; set; }

        [JsonProperty("BackgroundImage")]
        public string BackgroundImage { get; set; }

        [JsonProperty("BackgroundShiftIndicatorParams")]
        public ComponentParams.PageBackgroundShiftIndicatorParams BackgroundShiftIndicatorParams { get; set; }

        [JsonProperty("Components")]
        public List<PageComponent> Components { get; set; } = new List<PageComponent>();

        /// <summary>
        /// Zero means not yet set, the state after the parameterless constructor or JSON loading;
        /// GetBackgroundSize then falls back to the design size.
        /// </summary>
        [JsonIgnore]
        private int _backgroundWidth = 0;
        [JsonIgnore]
        private int _backgroundHeight = 0;

        /// <summary>
        /// Set by the first ResetToOriginalSize call; as a private field it is not written by the
        /// JSON serialiser, so clones start without one.
        /// </summary>
        Page _originalEntityCopy = null;

        [JsonIgnore]
        public int HalfDesignWidth { get { return DesignWidth / 2; } }
        [JsonIgnore]
        public int HalfDesignHeight { get { return DesignHeight / 2; } }

        public Page()
        {

        }

        /// <summary>
        /// Equal width and height count as landscape, so 640 by 640 gives Landscape.
        /// </summary>
        public Page(string pageName, int designWidth, int designHeight) : this(pageName, designWidth >= designHeight ? PageOrientation.Landscape : PageOrientation.Portrait, designWidth, designHeight)
        {
            
        }

        public Page(string pageName, PageOrientation orientation, int designWidth, int designHeight)
        {
            PageName = pageName;
            PageOrientation = orientation;
            DesignWidth = designWidth;
            DesignHeight = designHeight;
            _backgroundWidth = designWidth;
            _backgroundHeight = designHeight;
        }

        public (int Width, int Height) GetBackgroundSize()
        {
            if (_backgroundWidth == 0 || _backgroundHeight == 0)
            {
                return (DesignWidth, DesignHeight);
            }

            return (_backgroundWidth, _backgroundHeight);
        }

        /// <summary>
        /// The first call only records a snapshot and restores nothing, so the size at that moment
        /// becomes the original. Later calls restore the design size from it and set the background
        /// to match. Each component keeps its own snapshot in the same way.
        /// </summary>
        public void ResetToOriginalSize()
        {
            if (_originalEntityCopy == null)
            {
                _originalEntityCopy = Clone();
            }
            else
            {
                DesignWidth = _originalEntityCopy.DesignWidth;
                DesignHeight = _originalEntityCopy.DesignHeight;
                _backgroundWidth = _originalEntityCopy.DesignWidth;
                _backgroundHeight = _originalEntityCopy.DesignHeight;
            }

            Components.ForEach(e =>
            {
                e.ResetToOriginalSize();
            });
        }

        public string Serialise()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// The new canvas size comes first and the size being scaled from second. The background is
        /// treated as a rectangle at the origin anchored on all four sides; each component follows
        /// its own Anchor, and results are truncated to int.
        /// </summary>
        void ResizeComponents(int newDesignWidth, int newDesignHeight, int origDesignWidth, int origDesignHeight)
        {
            (SkiaSharp.SKPoint pos, SkiaSharp.SKSize size) = RenderLayoutHelper.CalculateLayoutPosition(
                new SkiaSharp.SKSize(newDesignWidth, newDesignHeight), new SkiaSharp.SKSize(origDesignWidth, origDesignHeight),
                0,
                0,
                _backgroundWidth,
                _backgroundHeight, Anchor.Left | Anchor.Right | Anchor.Top | Anchor.Bottom);


            _backgroundWidth = (int)size.Width;
            _backgroundHeight = (int)size.Height;

            // Then also others
            Components.ForEach(e =>
            {
                (SkiaSharp.SKPoint pos2, SkiaSharp.SKSize size2) =
                  RenderLayoutHelper.CalculateLayoutPosition(new SkiaSharp.SKSize(newDesignWidth, newDesignHeight), new SkiaSharp.SKSize(origDesignWidth, origDesignHeight), e.X, e.Y, e.Width, e.Height, e.Anchor);

                e.X = (int)pos2.X;
                e.Y = (int)pos2.Y;
                e.Width = (int)size2.Width;
                e.Height = (int)size2.Height;
            });
        }

        /// <summary>
        /// Example with AspectScaleThenResize, design 960 by 640, canvas 1920 by 1080: scales 2 and
        /// 1.6875, the smaller capped to 1.3, so a component 100 wide at X 50 becomes 130 wide at X
        /// 65 and the design 1248 by 832. Canvas aspect 1.777 exceeds 1.5, so the target becomes
        /// 1479 by 832, components are re-anchored to it, and the page ends at 1479 by 832.
        /// </summary>
        public void Resize(int canvasWidth, int canvasHeight)
        {
            // Reset to original size
            ResetToOriginalSize();

            decimal wScale = (decimal)canvasWidth / (decimal)DesignWidth;
            decimal hScale = (decimal)canvasHeight / (decimal)DesignHeight;

            decimal scale = 1.0M;

            scale = Math.Min(wScale, hScale);

            // AspectScaleThenResize may enlarge up to 1.3 times and None may only shrink;
            // ResizeCanvas and AspectScale take the factor uncapped.
            if (PageResizeMethod == PageResizeMethods.AspectScaleThenResize)
            {
                scale = Math.Min(1.3M, scale);
            }
            else if (PageResizeMethod == PageResizeMethods.None)
            {
                scale = Math.Min(1.0M, scale);
            }


            Components.ForEach(e =>
            {
                int scaledWidth = (int)((decimal)e.Width * scale);
                int scaledHeight = (int)((decimal)e.Height * scale);

                // Scaled sizes are rounded down to even numbers, e.g. 131 becomes 130.
                scaledWidth = scaledWidth - (scaledWidth % 2);
                scaledHeight = scaledHeight - (scaledHeight % 2);

                e.X = (int)((decimal)e.X * scale);
                e.Y = (int)((decimal)e.Y * scale);

                // A zero width or height stays zero; any other size stays at least 1 even when
                // scaling and even-rounding drive it to 0.
                e.Width = e.Width == 0 ? 0 : Math.Max(1, scaledWidth);
                e.Height = e.Height == 0 ? 0 : Math.Max(1, scaledHeight);

                e.Scale = scale;
            });

            DesignWidth = (int)Math.Round((decimal)DesignWidth * scale, 0);
            DesignHeight = (int)Math.Round((decimal)DesignHeight * scale, 0);

            DesignWidth = DesignWidth - (DesignWidth % 2);
            DesignHeight = DesignHeight - (DesignHeight % 2);

            _backgroundWidth = DesignWidth;
            _backgroundHeight = DesignHeight;

            // bChangeSize reshapes the target to the canvas aspect ratio at the current design
            // scale; bResizeChildren re-anchors components toward that target.
            bool bChangeSize = false;
            bool bResizeChildren = false;

            switch (PageResizeMethod)
            {
                case PageResizeMethods.AspectScaleThenResize:
                    {
                        bChangeSize = true;
                        bResizeChildren = true;
                        break;
                    }
                case PageResizeMethods.ResizeCanvas:
                    {
                        // ResizeCanvas reshapes only when the canvas is smaller than the scaled
                        // design in either direction; otherwise components are re-anchored
                        // straight to the raw canvas size.
                        if (canvasWidth < DesignWidth || canvasHeight < DesignHeight)
                        {
                            bChangeSize = true;
                        }
                        else
                        {
                            bChangeSize = false;
                        }
                        bResizeChildren = true;
                        break;
                    }
                case PageResizeMethods.AspectScale:
                    {
                        bChangeSize = true;
                        bResizeChildren = false;
                        break;
                    }
                case PageResizeMethods.None:
                default:
                    {
                        bChangeSize = false;
                        bResizeChildren = false;
                        break;
                    }
            }

            if (bChangeSize)
            {
                // A zero design or canvas height makes these decimal divisions throw
                // DivideByZeroException.
                decimal myAspect = (decimal)DesignWidth / (decimal)DesignHeight;
                decimal canvasAspect = (decimal)canvasWidth / (decimal)canvasHeight;

                // The side the canvas has relatively more of is extended while the other keeps its
                // design value, so the target takes the canvas shape at design scale.
                if (canvasAspect > myAspect)
                {
                    canvasWidth = (int)((decimal)DesignHeight * canvasAspect);
                    canvasHeight = DesignHeight;
                }
                else if (canvasAspect < myAspect)
                {
                    canvasWidth = DesignWidth;
                    canvasHeight = (int)((decimal)DesignWidth / canvasAspect);
                }
                else
                {
                    // With exactly equal aspects the method returns here, keeping the scaled
                    // design size and skipping re-anchoring and the final assignment.
                    return;
                }
            }

            if (bResizeChildren)
            {
                ResizeComponents(canvasWidth, canvasHeight, DesignWidth, DesignHeight);
            }

            // Every other path, None included, ends with the design size set to the possibly
            // reshaped canvas size, while the background keeps the size set above or by
            // ResizeComponents.
            DesignWidth = canvasWidth;
            DesignHeight = canvasHeight;
        }

        /// <summary>
        /// True as soon as any component's Anchor combines two opposite sides, or one of the listed
        /// sides with the matching Lock flag; an empty component list gives false.
        /// </summary>
        private bool HasExpandableComponents()
        {
            foreach(var comp in Components)
            {
                if (comp.Anchor.HasFlag(Anchor.Top) && comp.Anchor.HasFlag(Anchor.Bottom)) { return true; }
                if (comp.Anchor.HasFlag(Anchor.Left) && comp.Anchor.HasFlag(Anchor.Right)) { return true; }
                if (comp.Anchor.HasFlag(Anchor.Top) && comp.Anchor.HasFlag(Anchor.LockBottom)) { return true; }
                if (comp.Anchor.HasFlag(Anchor.BottomLeft) && comp.Anchor.HasFlag(Anchor.LockTop)) { return true; }
                if (comp.Anchor.HasFlag(Anchor.Left) && comp.Anchor.HasFlag(Anchor.LockRight)) { return true; }
                if (comp.Anchor.HasFlag(Anchor.Right) && comp.Anchor.HasFlag(Anchor.LockLeft)) { return true; }
            }

            return false;
        }

        /// <summary>
        /// The JSON round trip copies only serialised members, so the clone has no snapshot, zero
        /// background size, and components whose Scale is back at 1.0.
        /// </summary>
        public Page Clone()
        {
            string serialisedEntities = JsonConvert.SerializeObject(this);
            return JsonConvert.DeserializeObject<Page>(serialisedEntities);
        }

        /// <summary>
        /// No property names are listed to skip here, unlike Dashboard.CreateCopy, which names
        /// PageID.
        /// </summary>
        public Page CreateCopy()
        {
            Page newPage = Clone();

            var ignoredObjectTypeNames = new List<string> { typeof(IRenderLayoutHelper).Namespace };
            var ignoredPropertyNames = new List<string> { };
            TelemetryEngine.Utils.DuplicationHelper.RemapIDGuids(newPage, ignoredObjectTypeNames, ignoredPropertyNames, true);

            return newPage;
        }
    }
}
