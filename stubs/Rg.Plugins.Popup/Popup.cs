// Stand-in for Rg.Plugins.Popup's Popup class (package Rg.Plugins.Popup, not served here), the two
// calls LanteTor.Droid's MainActivity makes. Init's parameter is an Android Context in the package; it is
// typed object here so this project needs no Android stand-in.
using System;
using System.Linq;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>
        /// Called once by the activity. There is no native popup layer on this machine (the host
        /// draws PopupNavigation's stack), so there is nothing to set up.
        /// </summary>
        public static void Init(object context)
        {
        }

        /// <summary>
        /// Gives the back press to the topmost popup; a popup whose OnBackButtonPressed does not
        /// handle it is closed. With no popup shown, backPressedHandler runs. Returns true when a
        /// popup took the press.
        /// </summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var stack = PopupNavigation.Instance.PopupStack;
            if (stack.Count == 0)
            {
                backPressedHandler?.Invoke();
                return false;
            }

            PopupPage page = stack[stack.Count - 1];
            // A handler may close the popup itself; only one still shown is closed here.
            if (!page.SendBackButtonPressed() && PopupNavigation.Instance.PopupStack.Contains(page))
                PopupNavigation.Instance.RemovePageAsync(page);
            return true;
        }
    }
}
