// Stand-in for FFImageLoading.Forms' EmbeddedResourceImageSource (package FFImageLoading.Forms,
// not served here), written from LanteTor's ResourceHelper: an image source for a resource embedded
// in an assembly. It is a stream image source whose stream is that resource.
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class EmbeddedResourceImageSource : StreamImageSource
    {
        /// <summary>
        /// The source of the resource resourceName (its full manifest name) in assembly.
        /// </summary>
        public EmbeddedResourceImageSource(string resourceName, Assembly assembly)
        {
            ResourceName = resourceName;
            Stream = token => Task.FromResult(assembly.GetManifestResourceStream(resourceName));
        }

        /// <summary>
        /// The full manifest name of the resource (the host shows it as the image's name).
        /// </summary>
        public string ResourceName { get; }
    }
}
