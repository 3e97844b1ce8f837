// Part of the stand-in for the Android platform of Xamarin.Forms: the native views (renderers)
// behind Xamarin.Forms elements. Android gives every element of a page it shows a native view,
// and one to each element added later; an element with a native view is platform-enabled, which
// Xamarin.Forms requires before it measures and lays the element out. The activity attaches the
// pages it shows; the host attaches what it shows itself (popups, list items).
using System.Runtime.CompilerServices;

namespace Xamarin.Forms.Platform.Android
{
    public static class NativeViews
    {
        private static readonly ConditionalWeakTable<Element, object> _watched = new ConditionalWeakTable<Element, object>();

        /// <summary>
        /// Host hook: gives element, all under it and all added under it later a native view.
        /// </summary>
        public static void Attach(Element element)
        {
            if (_watched.TryGetValue(element, out _))
                return;
            _watched.Add(element, null);
            element.DescendantAdded += (sender, e) => Enable(e.Element);
            Enable(element);
        }

        private static void Enable(Element element)
        {
            if (element is VisualElement visual && !visual.IsPlatformEnabled)
                visual.IsPlatformEnabled = true;
            foreach (Element child in ((IElementController)element).LogicalChildren)
                Enable(child);
        }
    }
}
