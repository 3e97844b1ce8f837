/*
 * Plain data holders for advert display: a named group of images keyed by integer, each with an
 * optional image path and a background colour, plus idle-timing and base-folder settings.
 */
using System.Collections.Generic;
using System.Drawing;

namespace LanteTor.Shared.Models
{
    public class AdvertGroup
    {
        public string Name { get; set; } = "";
        public Dictionary<int, AdvertImage> Images { get; set; } = new Dictionary<int, AdvertImage>();
    }

    public class AdvertImage
    {
        public string ImageLocation { get; set; } = null;
        public Color BackColor { get; set; } = Color.Black;
    }

    public class AdvertSettings
    {
        public int EnableAfterIdleTimeSec { get; set; } = 0;
        public int ShowNextAdImageSec { get; set; } = 0;
        public string BaseAutoAdvertFolder { get; set; } = null;
    }
}
