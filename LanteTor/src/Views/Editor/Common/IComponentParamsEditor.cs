namespace LanteTor.Views.Editor.Common
{
	/// <summary>
	/// A component parameters editor: checks what the user entered and writes it back to the
	/// component's parameters.
	/// </summary>
	public interface IComponentParamsEditor
	{
		/// <summary>
		/// Checks the entered values without saving them.
		/// </summary>
		/// <returns>Validation result</returns>
		Models.ValidationResult ValidateParams();

		/// <summary>
		/// Writes the entered values to the component's parameters.
		/// </summary>
		void SaveParams();
	}
}
