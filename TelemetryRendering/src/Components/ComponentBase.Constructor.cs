using Newtonsoft.Json.Linq;
using SkiaSharp;
using System.Collections.Generic;
using TelemetryRendering.LayoutEntities;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;

namespace TelemetryRendering.Components
{
    public abstract partial class ComponentBase<T> where T : class
    {
        /// <summary>
        /// Family name under which the renderer loads the icon font used for editor glyphs.
        /// </summary>
        public const string FontAwesomeFamilyName = "FontAwesome";

        /// <summary>
        /// Number of recent scroll steps kept to work out swipe momentum.
        /// </summary>
        private const int ScrollHistoryLength = 8;

        /// <summary>
        /// Takes position, size, anchor and params from the page component. After a JSON load the
        /// params are a JObject and are read into T; missing params become the component's
        /// defaults (Editor_CreateDefaultComponentParams, else a new T). A zero width or height
        /// takes the component's default.
        /// </summary>
        protected ComponentBase(PageComponent pageComponent)
        {
            _sourcePageComponent = pageComponent;
            _fontAwesome = FontAwesomeFamilyName;
            _yOffsetHistory = new float?[ScrollHistoryLength];
            // A component draws inside its bounds; those that draw outside them (shapes, shift
            // lights) turn this off in their constructors, and the editor's selection frame skips it.
            ClipToComponentBounds = true;
            Elements = new List<ILayoutEntity>();

            _baseX = pageComponent.X;
            _baseY = pageComponent.Y;
            _baseWidth = pageComponent.Width != 0 ? pageComponent.Width : DefaultWidth;
            _baseHeight = pageComponent.Height != 0 ? pageComponent.Height : DefaultHeight;
            _anchor = pageComponent.Anchor;

            if (pageComponent.ComponentParams is T typedParams)
            {
                ComponentParams = typedParams;
            }
            else if (pageComponent.ComponentParams is JObject jsonParams)
            {
                ComponentParams = jsonParams.ToObject<T>();
            }
            else
            {
                ComponentParams = Editor_CreateDefaultComponentParams() as T ?? System.Activator.CreateInstance(typeof(T)) as T;
            }
            pageComponent.ComponentParams = ComponentParams;

            if (ComponentParams is ShapeParams shapeParams)
            {
                _baseAngle = shapeParams.Angle;
            }

            // Until the layout places it, the component sits at its base position and size.
            UpdateLayoutPosition(SKSize.Empty, SKSize.Empty);
        }
    }
}
