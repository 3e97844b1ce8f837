/*
 * Receives its target through Shell query parameters: a named target page, or a custom page given
 * by URI and name. Each is exposed as a bindable property for a web view page.
 */
using System;
using Xamarin.Forms;
using LanteTor.Shared.Enums;
using LanteTor.Shared.ViewModels;

using rtp = LanteTor.Shared.Enums.TargetPages;
using SharedStrings = LanteTor.Shared.Strings;

namespace LanteTor.ViewModels
{
    /// <summary>
    /// Each attribute maps a query key to a setter-only property that converts the raw string.
    /// </summary>
    [QueryProperty(nameof(QueryTargetPage), "targetPage")]
    [QueryProperty(nameof(QueryTargetCustomPageUri), "targetCustomPageUri")]
    [QueryProperty(nameof(QueryTargetCustomPageName), "targetCustomPageName")]
    public class WebViewModel : BaseViewModel
    {
        TargetPages? _targetPageType = null;
        Uri _customPageUri = null;
        string _customPageName = null;
        /// <summary>
        /// Starting value of this class's own PageTitle, which hides the base class's PageTitle.
        /// </summary>
        string _pageTitle = "Document";

        public WebViewModel()
        {
            // Writes the base class's PageTitle, not the Document-initialised one declared here.
            base.PageTitle = "About";
        }

        public string QueryTargetPage
        {
            set
            {
                // Enum.Parse is case-sensitive here and throws if the value is not a TargetPages
                // member name.
                TargetPage = (TargetPages)Enum.Parse(typeof(TargetPages), value);
            }
        }

        public string QueryTargetCustomPageUri
        {
            set
            {
                // This Uri constructor accepts only absolute URIs, so a relative or malformed
                // value throws.
                CustomPageUri = new Uri(value);
            }
        }

        public string QueryTargetCustomPageName 
        {
            set
            {
                CustomPageName = value;
            }
        }

        public string PageTitle
        {
            get { return _pageTitle; }
            set { SetProperty(ref _pageTitle, value); }
        }

        public TargetPages? TargetPage
        {
            get { return _targetPageType; }
            set { SetProperty(ref _targetPageType, value); }
        }

        public Uri CustomPageUri
        {
            get { return _customPageUri; }
            set { SetProperty(ref _customPageUri, value); }
        }

        public string CustomPageName
        {
            get { return _customPageName; }
            set { SetProperty(ref _customPageName, value); }
        }
    }
}
