/*
 * Stores one component's placement on a page (its type, position, size, anchor and free-form
 * parameters) as the JSON record that ComponentFactory turns into a live component. Page.Resize
 * writes X, Y, Width, Height and Scale here, and ResetToOriginalSize brings position and size back
 * from a snapshot.
 */
using Newtonsoft.Json;
using SelroLix.Shared.Logging;
using System;

namespace TelemetryRendering.Layouts
{
    public class PageComponent
    {
        /// <summary>
        /// Private, so not written to JSON; clones and loaded components start without a snapshot.
        /// </summary>
        PageComponent _originalEntityCopy = null;

        [JsonProperty("PageComponentID")]
        public Guid PageComponentID { get; set; } = Guid.NewGuid();

        [JsonProperty("ComponentType")]
        public PageComponentTypes ComponentType { get; set; }

        [JsonProperty("X")]
        public int X { get; set; }

        [JsonProperty("Y")]
        public int Y { get; set; }

        [JsonProperty("Width")]
        public int Width { get; set; }

        [JsonProperty("Height")]
        public int Height { get; set; }

        [JsonProperty("Anchor")]
        public Anchor Anchor { get; set; }

        [JsonProperty("ComponentParams")]
        public object ComponentParams { get; set; }


        /// <summary>
        /// Not saved, so every loaded or cloned component starts at 1.0 until Page.Resize sets it.
        /// </summary>
        [JsonIgnore]
        public decimal Scale { get; set; } = 1.0M;

        public PageComponent()
        {

        }

        /// <summary>
        /// Gives a 0 by 0 size, which Page.Resize keeps at zero.
        /// </summary>
        public PageComponent(PageComponentTypes type, int x, int y, Anchor anchor) : this(type, x, y, 0, 0, anchor)
        {

        }

        public PageComponent(PageComponentTypes type, int x, int y, int width, int height, Anchor anchor) : this(type, x, y, width, height, anchor, null)
        {

        }

        public PageComponent(PageComponentTypes type, int x, int y, int width, int height, Anchor anchor, object componentParams)
        {
            ComponentType = type;
            X = x;
            Y = y;
            Width = width;
            Height = height;
            Anchor = anchor;
            ComponentParams = componentParams;
        }

        public PageComponent Clone()
        {
            string serialisedEntities = JsonConvert.SerializeObject(this);
            return JsonConvert.DeserializeObject<PageComponent>(serialisedEntities);
        }

        /// <summary>
        /// The first call only records the current values; later calls restore X, Y, Width and
        /// Height from that snapshot and leave Scale and the other fields unchanged.
        /// </summary>
        public void ResetToOriginalSize()
        {
            if (_originalEntityCopy == null)
            {
                _originalEntityCopy = Clone();
            }
            else
            {
                X = _originalEntityCopy.X;
                Y = _originalEntityCopy.Y;
                Width = _originalEntityCopy.Width;
                Height = _originalEntityCopy.Height;
            }
        }
    }
}
