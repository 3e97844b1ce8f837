using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace LanteTor.Shared.ViewModels
{
    /// <summary>
    /// Base of the page view models: raises PropertyChanged for the bound views, and carries the
    /// busy flag and the page title every page binds to.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        bool _bIsBusy = false;
        string _pageTitle = string.Empty;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsBusy { get => _bIsBusy; set => SetProperty(ref _bIsBusy, value); }
        public string PageTitle { get => _pageTitle; set => SetProperty(ref _pageTitle, value); }

        /// <summary>
        /// Stores the value and raises PropertyChanged only when it differs from the stored one;
        /// returns whether it changed.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
