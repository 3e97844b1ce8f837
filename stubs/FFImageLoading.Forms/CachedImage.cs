// Stand-in for FFImageLoading.Forms' CachedImage (package FFImageLoading.Forms, not served here),
// written from LanteTor's use: a view that holds its image source and display settings. Nothing is
// decoded or drawn here; the host reads Source when it shows the view.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : View
    {
        /// <summary>
        /// The image to show.
        /// </summary>
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage), null);

        /// <summary>
        /// How the image fills the view.
        /// </summary>
        public static readonly BindableProperty AspectProperty =
            BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(CachedImage), Aspect.AspectFit);

        /// <summary>
        /// Whether the image fades in once loaded.
        /// </summary>
        public static readonly BindableProperty FadeAnimationEnabledProperty =
            BindableProperty.Create(nameof(FadeAnimationEnabled), typeof(bool), typeof(CachedImage), true);

        /// <summary>
        /// Length of the fade, in milliseconds.
        /// </summary>
        public static readonly BindableProperty FadeAnimationDurationProperty =
            BindableProperty.Create(nameof(FadeAnimationDuration), typeof(int), typeof(CachedImage), 0);

        /// <summary>
        /// Whether an image that comes from the cache fades in too.
        /// </summary>
        public static readonly BindableProperty FadeAnimationForCachedImagesProperty =
            BindableProperty.Create(nameof(FadeAnimationForCachedImages), typeof(bool), typeof(CachedImage), true);

        /// <summary>
        /// The image to show.
        /// </summary>
        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// How the image fills the view.
        /// </summary>
        public Aspect Aspect
        {
            get { return (Aspect)GetValue(AspectProperty); }
            set { SetValue(AspectProperty, value); }
        }

        /// <summary>
        /// Whether the image fades in once loaded.
        /// </summary>
        public bool FadeAnimationEnabled
        {
            get { return (bool)GetValue(FadeAnimationEnabledProperty); }
            set { SetValue(FadeAnimationEnabledProperty, value); }
        }

        /// <summary>
        /// Length of the fade, in milliseconds.
        /// </summary>
        public int FadeAnimationDuration
        {
            get { return (int)GetValue(FadeAnimationDurationProperty); }
            set { SetValue(FadeAnimationDurationProperty, value); }
        }

        /// <summary>
        /// Whether an image that comes from the cache fades in too.
        /// </summary>
        public bool FadeAnimationForCachedImages
        {
            get { return (bool)GetValue(FadeAnimationForCachedImagesProperty); }
            set { SetValue(FadeAnimationForCachedImagesProperty, value); }
        }
    }
}
