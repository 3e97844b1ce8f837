using System;

namespace LanteTor.Helpers
{
    /// <summary>
    /// Names a packaged media resource of the app assembly (App.xaml.cs). The resource itself is not
    /// in the tree; the attribute only records its name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourcePackageAttribute : Attribute
    {
        /// <summary>
        /// Manifest name of the packaged resource
        /// </summary>
        public string ResourceName { get; }

        public ResourcePackageAttribute(string resourceName)
        {
            ResourceName = resourceName;
        }
    }
}
