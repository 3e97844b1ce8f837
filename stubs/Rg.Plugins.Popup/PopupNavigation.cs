// Stand-in for Rg.Plugins.Popup's PopupNavigation and its INavigation extension (package
// Rg.Plugins.Popup, not served here), written from LanteTor's use: a real stack of popup pages. The
// host shows the pages of PopupStack, bottom first, above the current page. A pushed page gets
// OnAppearing, a removed page OnDisappearing (LanteTor's popups set Completed there). There is no
// animation on this machine, so the animate flags change nothing.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        private static readonly PopupNavigation _instance = new PopupNavigation();

        private readonly List<PopupPage> _stack = new List<PopupPage>();

        /// <summary>
        /// The one popup stack of the app.
        /// </summary>
        public static PopupNavigation Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The popups now shown, bottom first; a copy, so it may be read from any thread.
        /// </summary>
        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock (_stack)
                {
                    return _stack.ToArray();
                }
            }
        }

        /// <summary>
        /// Shows the page above the current page and any popups already shown.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            lock (_stack)
            {
                _stack.Add(page);
            }

            page.SendAppearing();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Closes the topmost popup.
        /// </summary>
        public Task PopAsync(bool animate = true)
        {
            PopupPage page;
            lock (_stack)
            {
                if (_stack.Count == 0)
                    return Task.FromException(new InvalidOperationException("No popup is shown."));
                page = _stack[_stack.Count - 1];
                _stack.RemoveAt(_stack.Count - 1);
            }

            page.SendDisappearing();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Closes the given popup, wherever it is in the stack.
        /// </summary>
        internal Task RemovePageAsync(PopupPage page)
        {
            lock (_stack)
            {
                if (!_stack.Remove(page))
                    return Task.FromException(new InvalidOperationException("The popup is not shown."));
            }

            page.SendDisappearing();
            return Task.CompletedTask;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtensions
    {
        /// <summary>
        /// Closes the given popup, wherever it is in the popup stack (the navigation it is called
        /// on plays no part).
        /// </summary>
        public static Task RemovePopupPageAsync(this INavigation sender, PopupPage page, bool animate = true)
        {
            return Rg.Plugins.Popup.Services.PopupNavigation.Instance.RemovePageAsync(page);
        }
    }
}
