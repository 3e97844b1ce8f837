using Newtonsoft.Json;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using TelemetryEngine.Extensions;
using TelemetryRendering.Drawing;
using TelemetryRendering.LayoutEntities;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;

namespace TelemetryRendering.Components
{
    /// <summary>
    /// Abstract helper class to use as a starting point for creating new components. 
    /// Handles all base attributes to reduce repetitive code.
    /// You will still need to create component-specific layout entities and generate 
    /// the component layout (i.e. set up things like gauge images, ranges etc), but 
    /// that has to be done for all components anyway.
    /// </summary>
    public abstract partial class ComponentBase<T> where T : class
    {
        /// <summary>
        /// Font used for drawing editor glyphs
        /// </summary>
        protected string _fontAwesome;

        /// <summary>
        /// Page component this component was created from
        /// </summary>
        private PageComponent _sourcePageComponent;

        /// <summary>
        /// Component unique ID
        /// </summary>
        public Guid ComponentID => _sourcePageComponent.PageComponentID;

        /// <summary>
        /// Component type
        /// </summary>
        public PageComponentTypes ComponentType => _sourcePageComponent.ComponentType;

        /// <summary>
        /// Human-readable name of the component type
        /// </summary>
        public string ComponentName
        {
            get
            {
                try
                {
                    // The localized name is looked up under the key "PageComponentTypes_" followed
                    // by the enum name, e.g. "PageComponentTypes_DebugBox".
                    var name = Strings.ResourceManager.GetString($"PageComponentTypes_{ComponentType}");
                    // A missing or empty resource falls back to the enum name rather than showing
                    // a blank label.
                    if (string.IsNullOrEmpty(name))
                        name = ComponentType.ToString();

                    return name;
                }
                catch (Exception)
                {
                    // Any resource lookup failure also falls back to the enum name, so this getter
                    // never throws.
                    return ComponentType.ToString();
                }
            }
        }

        /// <summary>
        /// Component-specific params. This has been parsed from serialized JSON object
        /// stored in the source PageComponent. To update it, use the UpdateComponentParams
        /// method.
        /// </summary>
        public T ComponentParams { get; set; }


        /// <summary>
        /// Actual X of the component after initial startup drop-in animation, relative to the top 
        /// left corner of the design space
        /// </summary>
        public float X => _location.X;

        /// <summary>
        /// Actual Y of the component after initial startup drop-in animation, relative to the top 
        /// left corner of the design space
        /// </summary>
        public float Y => _location.Y;

        /// <summary>
        /// Actual width of the component after initial startup drop-in and resize animation
        /// </summary>
        public float Width => _size.Width;

        /// <summary>
        /// Actual height of the component after initial startup drop-in and resize animation
        /// </summary>
        public float Height => _size.Height;

        /// <summary>
        /// Scale that is applied to any text within the component
        /// </summary>
        public decimal Scale => _sourcePageComponent.Scale;

        /// <summary>
        /// Various anchor positions
        /// </summary>
        public Anchor Anchor => _anchor;

        /// <summary>
        /// Minimum X scroll value during runtime (calculated by UpdateLayoutPosition)
        /// </summary>
        public float Runtime_MinScrollX { get; private set; }

        /// <summary>
        /// Maximum X scroll value during runtime (calculated by UpdateLayoutPosition)
        /// </summary>
        public float Runtime_MaxScrollX { get; private set; }

        /// <summary>
        /// Minimum Y scroll value during runtime (calculated by UpdateLayoutPosition)
        /// </summary>
        public float Runtime_MinScrollY { get; private set; }

        /// <summary>
        /// Maximum Y scroll value during runtime (calculated by UpdateLayoutPosition)
        /// </summary>
        public float Runtime_MaxScrollY { get; private set; }

        /// <summary>
        /// Base scroll Y during runtime
        /// </summary>
        public float ScrollY => _baseScrollY;


        /// <summary>
        /// Various sub-elements that have been collected by the CreateComponentLayout method
        /// that descendant classes implement. MUST be initialized in that method!
        /// </summary>
        public List<ILayoutEntity> Elements { get; protected set; }


        /// <summary>
        /// Internal tracking of whether this UI element be rendered (see IsHidden)
        /// </summary>
        private bool _hidden;

        /// <summary>
        /// True if this UI element should not be rendered
        /// </summary>
        public bool IsHidden
        {
            get => _hidden;
            set => _hidden = value;
        }

        /// <summary>
        /// True if this UI element is currently editor selected (as opposed to selected by user!)
        /// </summary>
        public bool IsEditorSelected { get; private set; }

        /// <summary>
        /// Base X position of the component in editor mode, used when dragging etc.
        /// </summary>
        private float _baseX;

        /// <summary>
        /// Base Y position of the component in editor mode, used when dragging etc.
        /// </summary>
        private float _baseY;

        /// <summary>
        /// Base width of the component in editor mode, used when dragging etc.
        /// </summary>
        private float _baseWidth;

        /// <summary>
        /// Base height of the component in editor mode, used when dragging etc.
        /// </summary>
        private float _baseHeight;

        /// <summary>
        /// Base angle of the component in editor mode, used when dragging etc.
        /// </summary>
        private float _baseAngle;

        /// <summary>
        /// Base scroll X of the component in editor mode, used when dragging etc.
        /// </summary>
        private float _baseScrollX;

        /// <summary>
        /// Base scroll Y of the component in editor mode, used when dragging etc.
        /// </summary>
        private float _baseScrollY;

        /// <summary>
        /// Type of device for which the layout is being designed for
        /// </summary>
        public DeviceType Editor_DeviceType { get; set; }

        /// <summary>
        /// Flag indicating that editor properties should be applied
        /// </summary>
        public bool Editor_Enabled { get; set; }

        private float _dragOffsetX;

        private float _dragOffsetY;

        private float _resizeOffsetX;

        private float _resizeOffsetY;

        protected abstract int DefaultWidth { get; }

        protected abstract int DefaultHeight { get; }

        protected abstract bool LockAspect { get; }

        private float _lastScrollOffsetX;

        private float _lastScrollOffsetY;

        private float _scrollMomentum;

        public const float Runtime_MinScrollMomentum = 1;
        public const float Runtime_InitialScrollDecel = 0.1f;
        public const float Runtime_ScrollDecelIncrement = 0.1f;
        private float _scrollDeceleration;

        /// <summary>
        /// Ring buffer of recent vertical scroll deltas used to derive swipe momentum; a null slot
        /// marks where recorded history ends.
        /// </summary>
        private float?[] _yOffsetHistory;

        private int _yOffsetHistoryIndex;

        /// <summary>
        /// Flag to prevent telemetry update during drag/resizing
        /// </summary>
        public bool CanUpdateTelemetry => EditMode != ComponentEditMode.Dragging && EditMode != ComponentEditMode.Resizing;


        public virtual SKSize? Editor_MinSize { get; } = null;

        public virtual SKSize? Editor_MaxSize { get; } = null;

        public bool Editor_LockAspect => LockAspect;

        public bool Editor_CanResize => Editor_MinSize != null || Editor_MaxSize != null;

        public ComponentEditMode EditMode { get; set; }

        /// <summary>
        /// Flag indicating whether the component requires access to its "helpers"
        /// i.e. other OEMComponents that happen to be on the same page, e.g. if the 
        /// current OEMComponent needs a set of others on the page to enable/disable
        /// based upon a telemetry value
        /// </summary>
        public bool RequiresComponentHelpers => this is IComponentWithHelpers;


        /// <summary>
        /// Internal anchor state
        /// </summary>
        private Anchor _anchor;


        /// <summary>
        /// Internal storage for actual position of this component on the current 
        /// rendered surface. SKPoint is used to make positioning easier, and 
        /// then it is translated to a RenderParams (X,Y) before being passed
        /// down to layout entities.
        /// </summary>
        private SKPoint _location;

        /// <summary>
        /// Internal storage for actual size of this component
        /// </summary>
        private SKSize _size;

        /// <summary>
        /// Current canvas size the component has been calculated to, to be used for internal re-calcs
        /// </summary>
        protected SKSize _canvasSize;

        /// <summary>
        /// Current design size that component has been calculated to, to be used for internal re-calcs
        /// </summary>
        private SKSize _designSize;

        private SKRect _clickRect;

        private SKRect _resizeRect;

        private SKRect _propertiesRect;

        /// <summary>
        /// Flag to indicate that rendering may be clipped to the component bounds
        /// </summary>
        protected bool ClipToComponentBounds { get; set; } = false;

        /// <summary>
        /// Clipping is only requested when the component has a positive area, so a zero-sized
        /// component never clips everything away.
        /// </summary>
        public RenderParams GetRenderParams()
        {
            return new RenderParams()
            {
                X = X,
                Y = Y,
                Width = Width,
                Height = Height,
                CanClip = ClipToComponentBounds && Width > 0 && Height > 0
            };
        }

        public virtual object Editor_CreateDefaultComponentParams()
        {
            return null;
        }

        public virtual bool Editor_HasProperties => true;

        /// <summary>
        /// Components whose params type is EmptyParams have nothing component-specific to edit.
        /// </summary>
        public virtual bool Editor_HasCustomProperties => typeof(T) != typeof(EmptyParams);

        /// <summary>
        /// Updates the base X, Y location of the component
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void SetBase_Location(int x, int y)
        {
            _baseX = x;
            _baseY = y;

            this._sourcePageComponent.X = x;
            this._sourcePageComponent.Y = y;

            // Recalculates the rendered position against the last known canvas and design sizes,
            // which must already have been set by UpdateLayoutPosition.
            UpdateLayoutPosition(_canvasSize, _designSize);
        }

        /// <summary> 
        /// Updates the base width, height of the component
        /// </summary>
        /// <param name="baseWidth"></param>
        /// <param name="baseHeight"></param>
        public void SetBase_Size(float baseWidth, float baseHeight)
        {
            // Min and max limits only apply in editor mode; at runtime the requested size is
            // stored unclamped.
            if (Editor_Enabled)
            {
                if (Editor_MinSize != null)
                {
                    if (baseWidth < Editor_MinSize.Value.Width)
                        baseWidth = Editor_MinSize.Value.Width;

                    if (baseHeight < Editor_MinSize.Value.Height)
                        baseHeight = Editor_MinSize.Value.Height;
                }

                if (Editor_MaxSize != null)
                {
                    if (baseWidth > Editor_MaxSize.Value.Width)
                        baseWidth = Editor_MaxSize.Value.Width;

                    if (baseHeight > Editor_MaxSize.Value.Height)
                        baseHeight = Editor_MaxSize.Value.Height;
                }
            }

            _baseWidth = baseWidth;
            _baseHeight = baseHeight;

            // The stored page component keeps whole pixels, so fractions are truncated, e.g. 100.7
            // becomes 100.
            this._sourcePageComponent.Width = (int)_baseWidth;
            this._sourcePageComponent.Height = (int)_baseHeight;

            UpdateLayoutPosition(_canvasSize, _designSize);
        }

        /// <summary>
        /// Updates the base scroll x, y of the component
        /// </summary>
        /// <param name="baseScrollX"></param>
        /// <param name="baseScrollY"></param>
        public void SetBase_Scroll(float baseScrollX, float baseScrollY)
        {
            _baseScrollX = baseScrollX;
            // Scroll is clamped to the range computed for the layout; the max check runs first, so
            // if min exceeds max the value ends at min.
            if (_baseScrollX > Runtime_MaxScrollX)
                _baseScrollX = Runtime_MaxScrollX;
            else if (_baseScrollX < Runtime_MinScrollX)
                _baseScrollX = Runtime_MinScrollX;

            _baseScrollY = baseScrollY;
            if (_baseScrollY > Runtime_MaxScrollY)
                _baseScrollY = Runtime_MaxScrollY;
            else if (_baseScrollY < Runtime_MinScrollY)
                _baseScrollY = Runtime_MinScrollY;

            UpdateLayoutPosition(_canvasSize, _designSize);
        }

        /// <summary>
        /// Updates properties that are not in the base set
        /// </summary>
        /// <param name="anchor"></param>
        /// <param name="bHidden"></param>
        public void SetBase_Props(Anchor anchor, bool bHidden)
        {
            _anchor = anchor;
            _hidden = bHidden;

            this._sourcePageComponent.Anchor = anchor;
        }

        /// <summary>
        /// Updates max scroll Y for the layout. Useful for components that expand
        /// dynamically during runtime, e.g. log viewers
        /// </summary>
        /// <param name="maxScrollY"></param> 
        public void SetRuntime_MaxScrollY(float maxScrollY)
        {
            // A negative maximum would invert the scroll range, so it is floored at zero.
            if (maxScrollY < 0)
                maxScrollY = 0;

            Runtime_MaxScrollY = maxScrollY;

            // Pulls the current scroll back inside the new range before reapplying it, so
            // shrinking content never leaves the view scrolled past the end.
            if (_baseScrollY > Runtime_MaxScrollY)
                _baseScrollY = Runtime_MaxScrollY;

            SetBase_Scroll(_baseScrollX, _baseScrollY);
        }

        public void SetRuntime_ScrollToBottom(int onlyIfWithinNOfBottom)
        {
            // Only jumps to the bottom when already within the given distance of it, e.g. with max
            // 500 and N 20, a scroll of 480 or more jumps and 479 stays put.
            if (_baseScrollY < Runtime_MaxScrollY - onlyIfWithinNOfBottom)
                return;

            SetBase_Scroll(_baseScrollX, Runtime_MaxScrollY);
        }

        /// <summary>
        /// Returns the side of a square that fits both dimensions, treating a zero dimension as the
        /// default, e.g. (0, 40, 64) gives 40 and (0, 0, 64) gives 64.
        /// </summary>
        protected static int ToSquareWH(int width, int height, int defaultIfZero)
        {
            if (width == 0)
                width = defaultIfZero;
            if (height == 0)
                height = defaultIfZero;

            if (width < height)
                height = width;
            else if (height < width)
                width = height;

            return width;
        }

        public bool HandleDragging(int clickX, int clickY, int deltaX, int deltaY, int snapTo)
        {
            if (this is Internal.EditorBar)
            {
                // Force editor to not snap to grid so it drags smoothly
                snapTo = 0;
            }

            // Returns false when no edit is in progress so the caller can route the gesture
            // elsewhere.
            if (EditMode == ComponentEditMode.None)
                return false;
            else if (EditMode == ComponentEditMode.Resizing)
                Editor_Property_UpdateResizeOffset(deltaX, deltaY);
            else if (EditMode == ComponentEditMode.Dragging)
                Editor_Property_UpdateDraggingOffset(deltaX, deltaY, snapTo);
            else if (EditMode == ComponentEditMode.Scrolling)
                Runtime_Property_UpdateScrollOffset(deltaX, deltaY);

            UpdateLayoutPosition(_canvasSize, _designSize);

            return true;
        }

        public bool HandleDraggingFinished(int deltaX, int deltaY, int snapTo)
        {
            if (this is Internal.EditorBar)
            {
                // Force editor to not snap to grid so it drags smoothly
                snapTo = 0;
            }

            // Clears any pending drag and resize offsets so a stray preview never lingers when no
            // edit was active.
            if (EditMode == ComponentEditMode.None)
            {
                Editor_Property_UpdateDraggingOffset(0, 0, snapTo);
                Editor_Property_UpdateResizeOffset(0, 0);
                return false;
            }
            else if (EditMode == ComponentEditMode.Resizing)
                Editor_Property_CommitResizeOffset(deltaX, deltaY);
            else if (EditMode == ComponentEditMode.Dragging)
                Editor_Property_CommitDraggingOffset(deltaX, deltaY, snapTo);
            else if (EditMode == ComponentEditMode.Scrolling)
                Runtime_Property_CommitScrollOffset(deltaX, deltaY);

            // Ends the edit so the next gesture starts fresh and telemetry updates resume.
            EditMode = ComponentEditMode.None;

            return true;
        }

        public void Runtime_Property_UpdateScrollOffset(float offsetX, float offsetY)
        {
            // A component with an all-zero scroll range is not scrollable, so the gesture is
            // ignored.
            if (Runtime_MinScrollX == 0 && Runtime_MaxScrollX == 0 && Runtime_MinScrollY == 0 && Runtime_MaxScrollY == 0)
                return;

            // Scrolling is reversed for positional calculations
            float deltaX = _lastScrollOffsetX - offsetX;
            // Offsets are cumulative from gesture start, so the step is the difference from the
            // previous offset; e.g. offsets 10 then 25 give a step of -15.
            float deltaY = _lastScrollOffsetY - offsetY;

            // Truncated to whole pixels so scroll positions stay on integer values.
            SetBase_Scroll((int)(_baseScrollX + deltaX), (int)(_baseScrollY + deltaY));

            _lastScrollOffsetX = offsetX;
            _lastScrollOffsetY = offsetY;

            // Track swipe momentum history
            _yOffsetHistory[_yOffsetHistoryIndex] = deltaY;
            // Wraps around so only the most recent deltas, up to the buffer length, are kept.
            _yOffsetHistoryIndex++;
            if (_yOffsetHistoryIndex >= _yOffsetHistory.Length)
                _yOffsetHistoryIndex = 0;
        }

        public void Runtime_Property_CommitScrollOffset(float offsetX, float offsetY)
        {
            if (Runtime_MinScrollX == 0 && Runtime_MaxScrollX == 0 && Runtime_MinScrollY == 0 && Runtime_MaxScrollY == 0)
                return;

            // Applies the final offset first so the last movement is both scrolled and recorded in
            // the history.
            Runtime_Property_UpdateScrollOffset(offsetX, offsetY);

            // Reset so the next gesture's cumulative offsets start from zero.
            _lastScrollOffsetX = 0;
            _lastScrollOffsetY = 0;

            _scrollMomentum = 0;
            int momentumValues = 0;
            // Averages the recorded deltas and clears them; the scan stops at the first empty
            // slot.
            for (int i = 0; i < _yOffsetHistory.Length; i++)
            {
                if (!_yOffsetHistory[i].HasValue)
                    break;

                _scrollMomentum += _yOffsetHistory[i].Value;
                momentumValues++;

                _yOffsetHistory[i] = null;
            }

            _yOffsetHistoryIndex = 0;

            // Each release restarts deceleration from its initial value.
            _scrollDeceleration = Runtime_InitialScrollDecel;

            // Average step per frame, e.g. deltas 4, 6, 8 give a momentum of 6.
            if (momentumValues > 0)
                _scrollMomentum = _scrollMomentum / momentumValues;
            else
                _scrollMomentum = 0;

            if (Math.Abs(_scrollMomentum) < Runtime_MinScrollMomentum)
                _scrollMomentum = 0; // No momentum required for super slow swipes
        }

        public void Editor_Property_UpdateDraggingOffset(float offsetX, float offsetY, int snapTo)
        {
            // Snapping adjusts the offset so the resulting position is a multiple of the grid,
            // e.g. base 103, offset 10, grid 8 gives a remainder of 1 and offset 9, landing at
            // 112.
            if (snapTo > 0)
            {
                // Quantize positions to grid
                var xDiff = (_baseX + offsetX) % snapTo;
                var yDiff = (_baseY + offsetY) % snapTo;

                offsetX += -xDiff;
                offsetY += -yDiff;
            }

            // Store new drag offsets, propagated to all layout entities
            _dragOffsetX = offsetX;
            _dragOffsetY = offsetY;

            UpdateLayoutPosition(_canvasSize, _designSize);
            // The new location must be calculated before elements are repositioned.
            RepositionElements();
        }

        public void Editor_Property_UpdateResizeOffset(float offsetX, float offsetY)
        {
            // Quantize dimensions to grid
            var gridSize = 2;
            // Sizes are always quantized to even values, e.g. base 101 plus offset 10 leaves a
            // remainder of 1, so the offset becomes 9 and the size 110.
            if (gridSize > 0)
            {
                var xDiff = (_baseWidth + offsetX) % gridSize;
                var yDiff = (_baseHeight + offsetY) % gridSize;

                offsetX += -xDiff;
                offsetY += -yDiff;
            }

            // Lock aspect
            if (Editor_LockAspect)
            {
                // The smaller of the two offsets drives the other, scaled by the default aspect
                // ratio, so growth follows the more restrained axis.
                if (offsetX < offsetY)
                    offsetY = offsetX * ((float)DefaultHeight / DefaultWidth);
                else if (offsetY < offsetX)
                    offsetX = offsetY * ((float)DefaultWidth / DefaultHeight);
            }

            // Clamp min
            if (Editor_MinSize != null)
            {
                // With aspect locked, both axes snap together to the limit so the ratio is not
                // broken by clamping only one side.
                if (Editor_LockAspect)
                {
                    if (_baseWidth + offsetX < Editor_MinSize.Value.Width || _baseHeight + offsetY < Editor_MinSize.Value.Height)
                    {
                        offsetX = Editor_MinSize.Value.Width - _baseWidth;
                        offsetY = Editor_MinSize.Value.Height - _baseHeight;
                    }
                }
                else
                {
                    if (_baseWidth + offsetX < Editor_MinSize.Value.Width)
                        offsetX = Editor_MinSize.Value.Width - _baseWidth;
                    if (_baseHeight + offsetY < Editor_MinSize.Value.Height)
                        offsetY = Editor_MinSize.Value.Height - _baseHeight;
                }
            }

            // Clamp max
            if (Editor_MaxSize != null)
            {
                if (Editor_LockAspect)
                {
                    if (_baseWidth + offsetX > Editor_MaxSize.Value.Width || _baseHeight + offsetY > Editor_MaxSize.Value.Height)
                    {
                        offsetX = Editor_MaxSize.Value.Width - _baseWidth;
                        offsetY = Editor_MaxSize.Value.Height - _baseHeight;
                    }
                }
                else
                {
                    if (_baseWidth + offsetX > Editor_MaxSize.Value.Width)
                        offsetX = Editor_MaxSize.Value.Width - _baseWidth;
                    if (_baseHeight + offsetY > Editor_MaxSize.Value.Height)
                        offsetY = Editor_MaxSize.Value.Height - _baseHeight;
                }
            }

            // Store new resize offsets, propagated to all layout entities
            _resizeOffsetX = offsetX;
            _resizeOffsetY = offsetY;

            // Half the resize is applied as a drag offset so the component grows from its centre
            // rather than its corner.
            _dragOffsetX = _resizeOffsetX / 2;
            _dragOffsetY = _resizeOffsetY / 2;

            UpdateLayoutPosition(_canvasSize, _designSize);
            ResizeElements();
        }


        public void Editor_Property_CommitDraggingOffset(float deltaX, float deltaY, int snapSize)
        {
            // Previews the final offset once more so the committed position includes grid
            // snapping.
            Editor_Property_UpdateDraggingOffset(deltaX, deltaY, snapSize);

            // The drag offset is folded into the base location, then cleared, otherwise it would
            // be applied twice.
            SetBase_Location((int)(_baseX + _dragOffsetX), (int)(_baseY + _dragOffsetY));

            Editor_Property_UpdateDraggingOffset(0, 0, 0);
            RepositionElements();
        }

        public void Editor_Property_CommitResizeOffset(float deltaX, float deltaY)
        {
            Editor_Property_UpdateResizeOffset(deltaX, deltaY);

            // Location is committed before size because the resize also moved the component by
            // half its growth.
            SetBase_Location((int)(_baseX + _dragOffsetX), (int)(_baseY + _dragOffsetY));
            SetBase_Size((int)(_baseWidth + _resizeOffsetX), (int)(_baseHeight + _resizeOffsetY));

            // Clears both resize and centring offsets now that they are part of the base values.
            Editor_Property_UpdateResizeOffset(0, 0);
            ResizeElements();
        }

        public void UpdateLayoutPosition(SKSize canvasSize, int designWidth, int designHeight)
        {
            UpdateLayoutPosition(canvasSize, new SKSize(designWidth, designHeight));
        }

        public void UpdateLayoutPosition(SKSize canvasSize, SKSize designSize)
        {
            _canvasSize = canvasSize;
            _designSize = designSize;

            // In editor mode anchoring is ignored so components are shown at their design
            // positions.
            var rp = RenderLayoutHelper.CalculateLayoutPosition(
                canvasSize,
                designSize,
                _baseX + _dragOffsetX,
                _baseY + _dragOffsetY,
                _baseWidth + _resizeOffsetX,
                _baseHeight + _resizeOffsetY,
                Editor_Enabled ? Anchor.None : _anchor
            );

            _location = rp.Item1;
            _size = rp.Item2;
        }

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas, float xOffset, float yOffset)
        {
            // Apply swipe momentum if any
            if (_scrollMomentum != 0 && EditMode == ComponentEditMode.None)
            {
                SetBase_Scroll((int)_baseScrollX, (int)(_baseScrollY + _scrollMomentum));
                // Deceleration grows each frame, e.g. momentum 6 becomes 5.9, then 5.7, then 5.4,
                // stopping when the step exceeds what remains or it falls below the minimum.
                if (_scrollDeceleration > Math.Abs(_scrollMomentum))
                {
                    _scrollMomentum = 0;
                }
                else
                {
                    if (_scrollMomentum > 0)
                        _scrollMomentum -= _scrollDeceleration;
                    else if (_scrollMomentum < 0)
                        _scrollMomentum += _scrollDeceleration;
                }
                _scrollDeceleration += Runtime_ScrollDecelIncrement;

                if (Math.Abs(_scrollMomentum) < Runtime_MinScrollMomentum)
                    _scrollMomentum = 0;
            }

            if (!IsHidden)
            {
                foreach (var c in Elements)
                    c.Render(canvas, xOffset, yOffset);
            }

            if (_baseAngle != 0)
            {
                // Rotation
                var angle = MathExtensions.DegreesToRadians(_baseAngle);
                // The hit area of a rotated component is its axis-aligned bounding box, centred on
                // the unrotated one.
                double rotatedBoundingBoxHeight = Width * Math.Abs(Math.Sin(angle)) + Height * Math.Abs(Math.Cos(angle));
                double rotatedBoundingBoxWidth = Width * Math.Abs(Math.Cos(angle)) + Height * Math.Abs(Math.Sin(angle));

                _clickRect.Left = xOffset - (int)((rotatedBoundingBoxWidth - Width) / 2);
                _clickRect.Top = yOffset - (int)((rotatedBoundingBoxHeight - Height) / 2);

                _clickRect.Right = _clickRect.Left + (int)rotatedBoundingBoxWidth;
                _clickRect.Bottom = _clickRect.Top + (int)rotatedBoundingBoxHeight;
            }
            else
            {
                _clickRect.Left = xOffset;
                _clickRect.Top = yOffset;
                _clickRect.Right = xOffset + Width;
                _clickRect.Bottom = yOffset + Height;
            }

            // On phones and tablets the handle boxes scale with the component, between 32 and 48
            // pixels; elsewhere they are fixed at 32.
            var boxSize = this.Editor_DeviceType == DeviceType.Phone ? (int)Math.Max(32, Math.Min(48, Math.Min(_clickRect.Width, _clickRect.Height))) :
                this.Editor_DeviceType == DeviceType.Tablet ? (int)Math.Max(32, Math.Min(48, Math.Min(_clickRect.Width, _clickRect.Height))) :
                32;

            // The resize handle sits in the bottom-right corner of the hit area and the properties
            // handle in the top-left.
            _resizeRect.Left = _clickRect.Right - boxSize;
            _resizeRect.Top = _clickRect.Bottom - boxSize;
            _resizeRect.Right = _clickRect.Right;
            _resizeRect.Bottom = _clickRect.Bottom;

            _propertiesRect.Left = _clickRect.Left;
            _propertiesRect.Top = _clickRect.Top;
            _propertiesRect.Right = _clickRect.Left + boxSize;
            _propertiesRect.Bottom = _clickRect.Top + boxSize;
        }

        /// <summary>
        /// Renders the selection and anchor graphics if this object is editor-selected.
        /// </summary>
        /// <param name="canvas">Destination canvas</param>
        public void Editor_RenderProperties(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            // Do not allow adjustment of editor bar within layout
            if (this is Internal.EditorBar)
                return;

            void DrawAnchor(float x, float y, string glyph)
            {
                var anchorButtonRect = new SKRect(x - 8, y - 8, x + 8, y + 8);
                canvas.FillCircle(anchorButtonRect, SKColors.Black, SKColors.YellowGreen, 1);
                using (var p = canvas.GetStringPainter("", _fontAwesome, 12, SKColors.White))
                    canvas.DrawSimpleText(anchorButtonRect, glyph, AlignmentMethods.Center, p, 0, false);
            }

            if (IsEditorSelected && _clickRect.Width > 0 && _clickRect.Height > 0)
            {
                // Draw rectangle
                canvas.DrawRectangle(
                    new SKRect(
                        _clickRect.Left + 1,
                        _clickRect.Top + 1,
                        _clickRect.Right - 1,
                        _clickRect.Bottom - 1),
                    SKColors.Yellow, 2);

                if (!(this is Internal.EditorBar))
                {
                    // Label text shrinks with the height of the selection, from 12 down to 8
                    // points.
                    var textSize = _clickRect.Height > 64 ? 12 : _clickRect.Height > 48 ? 11 : _clickRect.Height > 32 ? 10 : _clickRect.Height > 24 ? 9 : 8;
                    var textRect = new SKRect(
                        _clickRect.Left,
                        _clickRect.Bottom - (textSize + 8),
                        _clickRect.Right,
                        _clickRect.Bottom);

                    canvas.FillRectangle(
                        textRect,
                        SKColors.Yellow.WithAlpha(220),
                        0);

                    using (var p = canvas.GetStringPainter("", TextEntity.Font_Default, textSize, SKColors.Black, true, false))
                    {
                        if (_baseAngle % 360 != 0)
                            canvas.DrawSimpleText(textRect, $"{X},{Y}     {Width}x{Height}x{_baseAngle}°", AlignmentMethods.Center, p);
                        else
                            canvas.DrawSimpleText(textRect, $"{X},{Y}     {Width}x{Height}", AlignmentMethods.Center, p);
                    }
                }

                // Anchor markers are hidden while resizing; a direction anchor takes precedence
                // over a lock on the same side.
                if (EditMode != ComponentEditMode.Resizing)
                {
                    // Draw anchors
                    if (_anchor.HasFlag(Anchor.Left))
                        DrawAnchor(_clickRect.Left, _clickRect.MidY, FontAwesomeGlyphs.caret_left);
                    else if (_anchor.HasFlag(Anchor.LockLeft))
                        DrawAnchor(_clickRect.Left, _clickRect.MidY, FontAwesomeGlyphs.padlock);

                    if (_anchor.HasFlag(Anchor.Right))
                        DrawAnchor(_clickRect.Right, _clickRect.MidY, FontAwesomeGlyphs.caret_right);
                    else if (_anchor.HasFlag(Anchor.LockRight))
                        DrawAnchor(_clickRect.Right, _clickRect.MidY, FontAwesomeGlyphs.padlock);

                    if (_anchor.HasFlag(Anchor.Top))
                        DrawAnchor(_clickRect.MidX, _clickRect.Top, FontAwesomeGlyphs.caret_up);
                    else if (_anchor.HasFlag(Anchor.LockTop))
                        DrawAnchor(_clickRect.MidX, _clickRect.Top, FontAwesomeGlyphs.padlock);

                    if (_anchor.HasFlag(Anchor.Bottom))
                        DrawAnchor(_clickRect.MidX, _clickRect.Bottom, FontAwesomeGlyphs.caret_down);
                    else if (_anchor.HasFlag(Anchor.LockBottom))
                        DrawAnchor(_clickRect.MidX, _clickRect.Bottom, FontAwesomeGlyphs.padlock);
                }

                // Draw resize & props buttons
                if (Editor_CanResize && EditMode != ComponentEditMode.Dragging)
                {
                    canvas.FillRectangle(
                        _resizeRect,
                        EditMode == ComponentEditMode.Resizing
                            ? SKColors.YellowGreen.WithAlpha(150)
                            : SKColors.YellowGreen
                        );

                    using (var p = canvas.GetStringPainter("", _fontAwesome, 18, EditMode == ComponentEditMode.Resizing
                            ? SKColors.White.WithAlpha(150)
                            : SKColors.White))
                    {
                        // Mirrors the glyph horizontally so it points along the bottom-right
                        // resize direction.
                        p.TextScaleX = -1;
                        canvas.DrawSimpleText(_resizeRect, FontAwesomeGlyphs.expand_alt, AlignmentMethods.Center, p, 0, false);
                    }
                }

                if (Editor_HasProperties && EditMode != ComponentEditMode.Resizing && EditMode != ComponentEditMode.Dragging)
                {
                    canvas.FillRectangle(
                        _propertiesRect,
                        SKColors.YellowGreen
                        );

                    using (var p = canvas.GetStringPainter("", _fontAwesome, 18, SKColors.White))
                    {
                        canvas.DrawSimpleText(_propertiesRect, FontAwesomeGlyphs.pencil_alt, AlignmentMethods.Center, p, 0, false);
                    }
                }
            }
        }

        public ComponentClickResult MouseInRegion(int mouseX, int mouseY, bool bIncludeDragOffset = false)
        {
            var cr = new ComponentClickResult();

            // Mouse coordinates are translated relative to the canvas centre and the component's
            // half size before testing against the hit rectangles.
            var cx = this._canvasSize.Width / 2;
            var cy = this._canvasSize.Height / 2;

            var x = mouseX - cx + Width / 2;
            var y = mouseY - cy + Height / 2;

            // Unless told otherwise, the current drag offset is added so hits follow the component
            // while it is being dragged.
            if (!bIncludeDragOffset)
            {
                x += _dragOffsetX;
                y += _dragOffsetY;
            }

            if (_clickRect.Contains(x, y))
                cr.ComponentClickRegion |= ComponentClickRegion.Component;

            if (IsEditorSelected)
            {
                if (Editor_CanResize && _resizeRect.Contains(x, y))
                    cr.ComponentClickRegion |= ComponentClickRegion.ResizeBox;

                if (Editor_HasProperties && _propertiesRect.Contains(x, y))
                    cr.ComponentClickRegion |= ComponentClickRegion.PropertiesBox;
            }

            // Relative coordinates are measured from the component's laid-out position and may be
            // negative or beyond its size.
            cr.RelativeMouseX = (int)(x - this.X);
            cr.RelativeMouseY = (int)(y - this.Y);

            return cr;
        }

        /// <summary>
        /// Override this method to implement javascript-free engine interactions
        /// </summary>
        public virtual bool HandleClick(int clickX, int clickY)
        {
            return false;
        }

        /// <summary>
        /// Generates a fresh layout, wrapping all of our UI elements into a well-parameterised object
        /// utilizing whatever bitmaps and other stuff we may have
        /// </summary>
        protected abstract void CreateComponentLayout();

        /// <summary>
        /// Resize any graphics (we call CreateComponentLayout here by default, but you could do it yourself if you want too)
        /// </summary>
        public virtual void ResizeElements()
        {
            CreateComponentLayout();
        }

        /// <summary>
        /// Re-position any graphics if using a graphical editor
        /// </summary>
        public virtual void RepositionElements()
        {

        }

        public void UpdateComponentParams(T componentParams)
        {
            this.ComponentParams = componentParams;
            CreateComponentLayout();
        }

        public void Editor_Select()
        {
            IsEditorSelected = true;
        }

        public void Editor_Deselect()
        {
            IsEditorSelected = false;
        }

        /// <summary>
        /// Clones the underlying PageComponent
        /// </summary>
        public PageComponent Editor_Duplicate()
        {
            try
            {
                // A JSON round trip produces a deep copy; a new ID keeps the duplicate distinct
                // from its source. Any failure returns null.
                var result = JsonConvert.DeserializeObject<PageComponent>(JsonConvert.SerializeObject(this._sourcePageComponent));
                result.PageComponentID = Guid.NewGuid();

                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public EditableComponentProperties GetProperties()
        {
            return new EditableComponentProperties(this.ComponentID)
            {
                X = (int)_baseX,
                Y = (int)_baseY,
                Width = (int)_baseWidth,
                Height = (int)_baseHeight,
                IsHidden = _hidden,
                Anchor = _anchor,
                ComponentParams = ComponentParams,
            };
        }

        public void SetProperties(EditableComponentProperties properties)
        {
            // Properties belonging to another component are ignored.
            if (this.ComponentID != properties.ComponentID)
                return;

            SetBase_Location(properties.X, properties.Y);
            SetBase_Size(properties.Width, properties.Height);
            SetBase_Props(properties.Anchor, properties.IsHidden);

            // Params of another type are skipped, leaving current params and layout unchanged.
            if (properties.ComponentParams is T)
            {
                this.UpdateComponentParams((T)properties.ComponentParams);
                this._sourcePageComponent.ComponentParams = this.ComponentParams;

                // Extract base angle for editor from shape params
                if (this.ComponentParams is ShapeParams)
                    _baseAngle = (this.ComponentParams as ShapeParams)?.Angle ?? 0;
            }
        }

        public override string ToString()
        {
            return this.ComponentName;
        }
    }
}
