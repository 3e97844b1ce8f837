// Stand-in for Xamarin.CommunityToolkit's AsyncCommand (package Xamarin.CommunityToolkit, not
// served here), written from LanteTor's view models: a command that runs an asynchronous action,
// awaited through ExecuteAsync or started by a bound control through ICommand.Execute.
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    public class AsyncCommand : ICommand
    {
        private readonly Func<Task> _execute;

        /// <summary>
        /// A command that runs execute.
        /// </summary>
        public AsyncCommand(Func<Task> execute)
        {
            _execute = execute;
        }

        /// <summary>
        /// The command can always run, so this is never raised.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Runs the action.
        /// </summary>
        public Task ExecuteAsync()
        {
            return _execute();
        }

        /// <summary>
        /// The command can always run.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Starts the action for a bound control; a fault is raised on the calling context.
        /// </summary>
        public async void Execute(object parameter)
        {
            await ExecuteAsync();
        }
    }
}
