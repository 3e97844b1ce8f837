// Part of the stand-in for the Android platform of Xamarin.Forms: the native views (renderers)
// behind Xamarin.Forms elements. Android gives every element of a page it shows a native view,
// and one to each element added later; an element with a native view is platform-enabled, which
// Xamarin.Forms requires before it measures and lays the element out. The activity attaches the
// pages it shows; the host attaches what it shows itself (popups, list items). A web view's native
// view loads its source as Android's does: Navigating, the page fetched over HTTP, then Navigated
// with the result (Failure where the page cannot be had).
using System;
using System.Net.Http;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms.Platform.Android
{
    public static class NativeViews
    {
        private static readonly ConditionalWeakTable<Element, object> _watched = new ConditionalWeakTable<Element, object>();
        private static readonly ConditionalWeakTable<WebView, object> _webViews = new ConditionalWeakTable<WebView, object>();
        private static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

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

        private static async void Load(WebView webView)
        {
            if (!(webView.Source is UrlWebViewSource source) || string.IsNullOrEmpty(source.Url))
                return;
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, source.Url);
            webView.SendNavigating(navigating);
            if (navigating.Cancel)
                return;

            WebNavigationResult result;
            try
            {
                using (HttpResponseMessage response = await _http.GetAsync(source.Url))
                    result = response.IsSuccessStatusCode ? WebNavigationResult.Success : WebNavigationResult.Failure;
            }
            catch (Exception)
            {
                result = WebNavigationResult.Failure;
            }
            webView.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, source.Url, result));
        }
    }
}
