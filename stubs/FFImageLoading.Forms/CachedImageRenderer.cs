// Stand-in for FFImageLoading.Forms.Platform's Android CachedImageRenderer (package
// FFImageLoading.Forms, not served here), the two calls LanteTor.Droid's MainActivity makes. There is no
// Android renderer on this machine: the host shows CachedImage views itself, so there is nothing
// to register.
namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        /// <summary>
        /// Called once by the activity; nothing to register here.
        /// </summary>
        public static void Init(bool enableFastRenderer)
        {
        }

        /// <summary>
        /// Called once by the activity; nothing to register here.
        /// </summary>
        public static void InitImageViewHandler()
        {
        }
    }
}
