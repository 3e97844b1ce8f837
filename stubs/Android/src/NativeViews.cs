// Part of the stand-in for the Android platform of Xamarin.Forms: the native views (renderers)
// behind Xamarin.Forms elements. Android gives every element of a page it shows a native view,
// and one to each element added later; an element with a native view is platform-enabled, which
// Xamarin.Forms requires before it measures and lays the element out. The activity attaches the
// pages it shows; the host attaches what it shows itself (popups, list items). A web view's native
// view reports navigation as Android's does, Navigating then Navigated; there is no browser engine
// here and it fetches nothing, so the result is Failure (the host prints the address).
using System.Runtime.CompilerServices;

namespace Xamarin.Forms.Platform.Android
{
    public static class NativeViews
    {
        private static readonly ConditionalWeakTable<Element, object> _watched = new ConditionalWeakTable<Element, object>();
        private static readonly ConditionalWeakTable<WebView, object> _webViews = new ConditionalWeakTable<WebView, object>();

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
            if (element is WebView webView && !_webViews.TryGetValue(webView, out _))
            {
                _webViews.Add(webView, null);
                webView.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == WebView.SourceProperty.PropertyName)
                        Load(webView);
                };
                Load(webView);
            }
            foreach (Element child in ((IElementController)element).LogicalChildren)
                Enable(child);
        }

        private static void Load(WebView webView)
        {
            if (!(webView.Source is UrlWebViewSource source) || string.IsNullOrEmpty(source.Url))
                return;
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, source.Url);
            webView.SendNavigating(navigating);
            if (navigating.Cancel)
                return;
            // Reported later on the main thread, as a page load finishes after the page is shown.
            Device.BeginInvokeOnMainThread(() => webView.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, source.Url, WebNavigationResult.Failure)));
        }
    }
}
