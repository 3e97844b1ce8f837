/*
 * Holds the header, optional message and list of selectable actions for an action-choice page, and
 * tracks which action the user picks. It also exposes a list height sized to the number of
 * actions.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using LanteTor.Models;
using LanteTor.Shared.ViewModels;
using SharedStrings = LanteTor.Shared.Strings;

namespace LanteTor.ViewModels
{
    public class RGActionPageViewModel : BaseViewModel
    {
        #region fields 
        string _header, _message;
        SelectableAction _selectedAction;
        #endregion // fields

        #region ctor

        /// <summary>
        /// Copies the given actions into Actions one by one; a null list throws here.
        /// </summary>
        public RGActionPageViewModel(string header, string message, List<SelectableAction> actions)
        {
            PageTitle = "Action";
            Header = header;
            Message = message;
            actions.ForEach(e => Actions.Add(e));
        }
        #endregion //ctor

        public ObservableCollection<SelectableAction> Actions { get; set; } = new ObservableCollection<SelectableAction>();
        /// <summary>
        /// Each row counts as 42 units, so three actions give 126.
        /// </summary>
        public int ListItemHeight => Actions.Count * 42;
        public SelectableAction SelectedAction
        {
            get { return _selectedAction; }
            set { SetProperty(ref _selectedAction, value); }
        }
        public string Header
        {
            get { return _header; }
            set { SetProperty(ref _header, value); }
        }
        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }
        /// <summary>
        /// An empty or null message both count as no message.
        /// </summary>
        public bool HasMessage => !string.IsNullOrEmpty(Message);
    }
}
