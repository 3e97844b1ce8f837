/*
 * Holds the text typed into an IP address entry page and the height of its keypad buttons; a null
 * title or initial value falls back to "IP Address" or an empty string. Load, validate and save
 * are empty, so ValueString is neither parsed nor checked here.
 */
using LanteTor.Models;

using Xamarin.Forms;

namespace LanteTor.ViewModels.Editor.Common
{
    public class GetIPAddressViewModel : ComponentBaseViewModel
    {
        #region Properties / Fields

        private string _valueString;

        private int _numberButtonHeight = 64;

        #endregion

        #region Constructors
        public GetIPAddressViewModel(string title, string initialValue)
        {
            PageTitle = title != null ? title : "IP Address";

            // Starting from an empty string keeps ValueString non-null unless a caller later
            // assigns null.
            this.ValueString = initialValue != null ? initialValue : "";
            LoadParams();
        }
        #endregion

        #region Properties
        public string ValueString
        {
            get => _valueString;
            set => SetProperty(ref _valueString, value);
        }
        public int NumberButtonHeight
        {
            get => _numberButtonHeight;
            set => SetProperty(ref _numberButtonHeight, value);
        }
        #endregion

        public override void LoadParams()
        {
            //nothing to do
        }
        public override ValidationResult ValidateParams()
        {
            //no validation here
            return base.ValidateParams();
        }
        public override void SaveParams()
        {
            //do it in the parent
        }
    }
}
