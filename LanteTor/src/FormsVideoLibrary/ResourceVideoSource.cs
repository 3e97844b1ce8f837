using Xamarin.Forms;

namespace FormsVideoLibrary
{
    /// <summary>
    /// A video the platform project packages with the app (Android: Resources/raw), named by its
    /// file name.
    /// </summary>
    public class ResourceVideoSource : Element
    {
        public static readonly BindableProperty PathProperty =
            BindableProperty.Create(nameof(Path), typeof(string), typeof(ResourceVideoSource), null);

        /// <summary>
        /// File name of the video
        /// </summary>
        public string Path
        {
            get { return (string)GetValue(PathProperty); }
            set { SetValue(PathProperty, value); }
        }
    }
}
