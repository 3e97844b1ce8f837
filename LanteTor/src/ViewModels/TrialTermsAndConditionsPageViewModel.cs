/*
 * Shows trial licence terms with the trial length filled in and records whether the user has
 * agreed.
 */
using SharedStrings = LanteTor.Shared.Strings;


using LanteTor.Shared.ViewModels;

namespace LanteTor.ViewModels
{
    public class TrialTermsAndConditionsPageViewModel : BaseViewModel
    {
        bool _bHasAgreed = false;
        
        public TrialTermsAndConditionsPageViewModel(int trialDays)
        {
            PageTitle = "Trial Terms";
            
            // The shared template receives the day count as its first argument, so 14 fills its
            // first placeholder with 14.
            TrialTerms = string.Format(SharedStrings.Licensing_TrialTerms, trialDays);
        }
        public string TrialTerms { get; private set; }

        public bool HasAgreed
        {
            get { return _bHasAgreed; }
            set { SetProperty(ref _bHasAgreed, value); }
        }
    }
}
