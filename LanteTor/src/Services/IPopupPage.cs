namespace LanteTor.Services
{
	/// <summary>
	/// A page shown as a popup by <see cref="PopupManager.ShowPageAsPopup(IPopupPage)"/>, which waits
	/// until the page is completed and then reads its result.
	/// </summary>
	public interface IPopupPage
	{
		/// <summary>
		/// True once the user has closed the page
		/// </summary>
		bool Completed { get; }

		/// <summary>
		/// True if the user confirmed, false if cancelled
		/// </summary>
		bool Result { get; }
	}
}
