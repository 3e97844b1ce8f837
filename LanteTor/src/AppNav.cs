/*
 * Centralises the app's page navigation as static async methods. Most destination methods check
 * the bUsingShell flag. When it is set and a Shell is current, they route by name through
 * Shell.GoToAsync; otherwise they replace Application.Current.MainPage with a new page instance.
 * The web view and layout editor pages are pushed onto the modal stack instead. Return and Back
 * close the top modal first, send a logged-out user to the login page, and otherwise go home or
 * back. The ReturnFromAsync methods send each child page to a fixed parent page by calling the
 * matching GoTo method.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using LanteTor.Shared;
using LanteTor.Shared.Enums;
using LanteTor.Views.Editor;

using TelemetryRendering.Editor;
using TelemetryRendering.Layouts;

using TelemetryInterfaces;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace LanteTor
{
    //https://docs.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/shell/

    //https://docs.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/shell/navigation/

    //https://docs.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/shell/navigation/pushmodal-popmodal

    //https://docs.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/shell/navigation/navigation-parameters

    internal static class AppNav
    {
        //20220202
        static bool bUsingShell = false;


        /// <summary>
        /// In shell mode with a Shell already current, this navigates to the "MainPage" route. In
        /// shell mode with no Shell yet, it installs a new Shell as the root and does not navigate.
        /// Otherwise it replaces the root with a fresh MainPage, which discards the previous root
        /// page and its navigation stack.
        /// </summary>
        internal static async Task Home()
        {
            if (bUsingShell)
            {
                // Shell.Current is null until a Shell has been made the MainPage, so the first
                // call creates one rather than routing.
                if (Shell.Current != null)
                    await Shell.Current.GoToAsync($"MainPage", true);
                else
                    Application.Current.MainPage = new Shell();
            }
            else
                Application.Current.MainPage = new MainPage();
        }
        internal static async Task Login()
        {
            // Awaiting an already completed task keeps the method awaitable while the page swap
            // itself happens synchronously.
            await Task.CompletedTask;

            Application.Current.MainPage = new LanteTor.Views.LoginPage();
        }
            
        //20211015
        internal static async Task Analyse()
        {
            // Like Login, this swaps the root page outright, so there is no back stack to return
            // through.
            await Task.CompletedTask;

            Application.Current.MainPage = new LanteTor.Views.AnalysePage();
        }

        //20210728
        internal static async Task Return()
        {
                // Only the top modal is popped, so a single call closes one modal layer and leaves
                // the root page untouched.
                if (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else if (!LanteTor.Services.SelvoVan.Service.IsLoggedIn)
                {
                    // A logged-out user is sent to login rather than home, so this path reaches
                    // Home only while the service reports a login.
                    Application.Current.MainPage = new LanteTor.Views.LoginPage();
                }
                else
                {
                    await Home();
                }
        }
        /// <summary>
        /// This matches Return except for the last branch, where shell mode steps back one level
        /// instead of going home.
        /// </summary>
        internal static async Task Back()
        {
            if (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
            {
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
            else if (!LanteTor.Services.SelvoVan.Service.IsLoggedIn)
            {
                Application.Current.MainPage = new LanteTor.Views.LoginPage();
            }
            else
            {
                if (bUsingShell && Shell.Current != null)
                {
                    // ".." is Shell's relative route for the previous page in the navigation
                    // stack.
                    await Shell.Current.GoToAsync($"..", true);
                }
                else
                    await Home();
            }
        }
        internal static void OnResume()
        {
        }
        /// <summary> Show subscription purchase page </summary>
        internal static async Task GoToAsync_SubscriptionPurchasePage()
        {
            // Each route string here must match a route registered with Shell, or GoToAsync will
            // fail. The non-shell branch builds a new page each time, so any earlier instance's
            // state is not reused.
            if (bUsingShell && Shell.Current != null)
                await Shell.Current.GoToAsync($"SubscriptionPurchasePage",true);
            else
                Application.Current.MainPage = new LanteTor.Views.SubscriptionPurchasePage();

        }
        /// <summary> Show account page </summary>
        internal static async Task GoToAsync_AccountPage()
        {
            if (bUsingShell && Shell.Current != null)
                await Shell.Current.GoToAsync($"AccountPage", true);
            else
                Application.Current.MainPage = new LanteTor.Views.AccountPage();

        }
        /// <summary> Show license history page </summary>
        internal static async Task GoToAsync_LicenseHistoryPage()
        {
            if (bUsingShell && Shell.Current != null)
                await Shell.Current.GoToAsync($"LicenseHistoryPage",true);
            else
                Application.Current.MainPage = new LanteTor.Views.LicenseHistoryPage();

        }
        /// <summary> Show launch page </summary>
        internal static async Task GoToAsync_LaunchPage()
        {
            if (bUsingShell && Shell.Current != null)
                await Shell.Current.GoToAsync($"LaunchPage", true);
            else
                Application.Current.MainPage = new LanteTor.Views.LaunchPage();

        }
        /// <summary> Show more options page </summary>
        internal static async Task GoToAsync_MoreOptionsPage()
        {
            if (bUsingShell && Shell.Current != null)
                await Shell.Current.GoToAsync($"MoreOptionsPage", true);
            else
                Application.Current.MainPage = new LanteTor.Views.MoreOptionsPage();

        }
        /// <summary> Show user preferences settings page </summary>
        internal static async Task GoToAsync_SettingsPage_UserPrefs()
        {
            if (bUsingShell && Shell.Current != null)
                await Shell.Current.GoToAsync($"SettingsPage_UserPrefs", true);
            else
                Application.Current.MainPage = new LanteTor.Views.SettingsPage_UserPrefs();

        }
        /// <summary> Show button map settings page </summary>
        internal static async Task GoToAsync_SettingsPage_ButtonMaps()
        {
            if (bUsingShell && Shell.Current != null)
                await Shell.Current.GoToAsync($"SettingsPage_ButtonMaps", true);
            else
                Application.Current.MainPage = new LanteTor.Views.SettingsPage_ButtonMaps();
        }
        /// <summary> Show modal web page with this target </summary>
        internal static async Task GoToAsync_WebViewPage(TargetPages target)
        {
            // In shell mode the enum is passed as text through the targetPage query parameter, so
            // the receiving page has to convert it back. In non-shell mode the enum value goes to
            // the constructor, and the page is pushed modally over the current page.
            if (bUsingShell && Shell.Current != null)
                await Shell.Current.GoToAsync($"{nameof(LanteTor.Views.WebViewPage)}?targetPage={target}",true);
            else
                await Application.Current.MainPage.Navigation.PushModalAsync(new LanteTor.Views.WebViewPage(target));
        }
            
        //20220411
        internal static async Task GoToAsync_SelectDesignerMode()
        {
            // SelectDesignerModePage, PageSelectionPage and DashboardSelectionPage come from the
            // Views.Editor namespace rather than LanteTor.Views.
            if (bUsingShell && Shell.Current != null)
                await Shell.Current.GoToAsync($"SelectDesignerModePage", true);
            else
                Application.Current.MainPage = new SelectDesignerModePage();

        }
        internal static async Task GoToAsync_DashboardPageSelectionPage()
        {
            if (bUsingShell && Shell.Current != null)
                await Shell.Current.GoToAsync($"PageSelectionPage", true);
            else
                Application.Current.MainPage = new PageSelectionPage();

        }
        internal static async Task GoToAsync_DashboardSelectionPage()
        {
            if (bUsingShell && Shell.Current != null)
                await Shell.Current.GoToAsync($"DashboardSelectionPage", true);
            else
                Application.Current.MainPage = new DashboardSelectionPage();

        }

        //201205
        internal static async Task GoToAsync_LayoutEditorPage(
            EditorSyncHelper editorSyncHelper,
            TelemetryRendering.Layouts.Page editablePage, TelemetryInterfaces.IInterfaceReader reader, bool bIsUserPage = true)
        {
            // This is always modal, whatever the shell setting, so popping it with Return or Back
            // lands on the page that opened it. bIsUserPage defaults to true when the caller omits
            // it.
            await Application.Current.MainPage.Navigation.PushModalAsync(new LayoutEditorPage(editorSyncHelper, editablePage, reader, bIsUserPage));

        }
        

        /// <summary> Return from subscription purchase page to account page </summary>
        internal static async Task ReturnFromAsync_SubscriptionPurchasePage()
        {
            // Both account subpages return through GoToAsync_AccountPage, so they follow the same
            // shell or root-replacement choice as a direct visit.
            await GoToAsync_AccountPage();
        }   
        /// <summary> Return from license history page to account page </summary>
        internal static async Task ReturnFromAsync_LicenseHistoryPage()
        {
            await GoToAsync_AccountPage();
        }
        /// <summary> Return from settings page to more options page </summary>
        internal static async Task ReturnFromAsync_SettingsPage_ButtonMaps()
        {
            // Both settings pages return to the more options page, which builds a fresh
            // MoreOptionsPage in non-shell mode.
            await GoToAsync_MoreOptionsPage();
        }
        /// <summary> Return from settings page to more options page </summary>
        internal static async Task ReturnFromAsync_SettingsPage_UserPrefs()
        {
            await GoToAsync_MoreOptionsPage();
        }
        internal static async Task ReturnFromAsync_DashboardPageSelectionPage()
        {
            // Leaving page selection goes to the launch page, one level above.
            await GoToAsync_LaunchPage();
        }
        internal static async Task ReturnFromAsync_CreatePage()
        {
            // Leaving the create page goes back to the dashboard page selection list rather than
            // to launch.
            await GoToAsync_DashboardPageSelectionPage();
        }
    }
}
