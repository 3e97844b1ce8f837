/*
 * Holds the state of the account deletion confirmation. CanDelete is recomputed in both input
 * setters, so it is true only while the terms are agreed and a non-empty password is entered.
 */
using Xamarin.Forms;
using LanteTor.Shared.ViewModels;
using LanteTor.Shared;

namespace LanteTor.ViewModels
{
    public class DeleteAccountConfirmationPageViewModel : BaseViewModel
    {
        #region private fields
        bool _bHasAgreed = false;
        string _password = null;
        bool _bCanDelete = false;
        #endregion

        #region public properties
        public string DeleteAccountTerms { get; private set; }
        #endregion
        #region constructor

        public DeleteAccountConfirmationPageViewModel()
        {
            PageTitle = "Delete Confirmation";
            DeleteAccountTerms = Strings.Account_DeleteTerms;
        }
        #endregion

        #region public properties

        public bool HasAgreed
        {
            get { return _bHasAgreed; }
            set
            {
                SetProperty(ref _bHasAgreed, value);
                // A password of "" or null keeps CanDelete false even after agreeing; the same
                // rule is repeated in the Password setter.
                CanDelete = _bHasAgreed && !string.IsNullOrEmpty(_password);
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                SetProperty(ref _password, value);
                CanDelete = _bHasAgreed && !string.IsNullOrEmpty(_password);
            }
        }

        public bool CanDelete
        {
            get { return _bCanDelete; }
            set
            {
                SetProperty(ref _bCanDelete, value);
            }
        }
        #endregion
        #region lifecycle events
        #endregion
    }
}
