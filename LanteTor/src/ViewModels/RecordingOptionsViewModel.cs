/*
 * Lets a recording-options page load its items through the base class, passing the app start
 * parameters and a main-thread dispatcher.
 */
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using LanteTor.Shared.Models;
using LanteTor.Shared.ViewModels;
using SharedStrings = LanteTor.Shared.Strings;


namespace LanteTor.ViewModels
{
	public class RecordingOptionsViewModel : RecordingOptionsViewModelBase
    {
        public AsyncCommand LoadItemsCommand { get; }

        public RecordingOptionsViewModel() : base()
		{
			LoadItemsCommand = new AsyncCommand(execute: async () => await ExecuteLoadItemsCommand());
		}

		/// <summary>
		/// Wrapped by LoadItemsCommand so the base class's loader can be triggered by binding.
		/// </summary>
		async Task ExecuteLoadItemsCommand()
		{
            await base.ExecuteLoadItemsCommand(
                App.StartParams, 
                Device.BeginInvokeOnMainThread);
        }
    }
}
