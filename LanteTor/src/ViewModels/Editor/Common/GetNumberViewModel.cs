/*
 * Backs a numeric entry page: the typed value is kept as text in ValueString, starting empty, next
 * to the allowed range and keypad button height. Load, validate and save are empty, so nothing
 * here parses ValueString or checks it against MinValue and MaxValue.
 */
using LanteTor.Models;

using Xamarin.Forms;

namespace LanteTor.ViewModels.Editor.Common
{
    public class GetNumberViewModel : ComponentBaseViewModel
    {
        #region Properties / Fields

        private string _valueString;

        private int _minValue;
        private int _maxValue;

        private bool _bAllowNegative;

        private int _numberButtonHeight = 64;

        #endregion

        #region Constructors
        public GetNumberViewModel(string title, int minValue, int maxValue)
        {
            PageTitle = title != null ? title : "Get Number";

            this.ValueString = "";
            // Negative input is allowed exactly when the range starts below zero; for example min
            // -10 enables it and min 0 does not. The flag is computed once here and is not
            // recomputed when MinValue is set later.
            AllowNegative = minValue < 0;
            MinValue = minValue;
            MaxValue = maxValue;

            LoadParams();
        }
        #endregion

        #region Properties
        public string ValueString
        {
            get => _valueString;
            set => SetProperty(ref _valueString, value);
        }

        public int MinValue
        {
            get => _minValue;
            set => SetProperty(ref _minValue, value);
        }
        public int MaxValue
        {
            get => _maxValue;
            set => SetProperty(ref _maxValue, value);
        }
        public bool AllowNegative
        {
            get => _bAllowNegative;
            set => SetProperty(ref _bAllowNegative, value);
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
