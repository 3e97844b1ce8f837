// Stand-in for FFImageLoading.Svg.Forms' SvgCachedImage (package FFImageLoading.Svg.Forms, not
// served here), written from LanteTor's BuySubscriptionItemView: a CachedImage whose source is an SVG.
// It holds its Source and settings like CachedImage; nothing is drawn here.
using FFImageLoading.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : CachedImage
    {
    }
}
