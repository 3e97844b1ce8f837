using System.Collections.Generic;

namespace LanteTor.Models
{
	/// <summary>
	/// POCO class for returning validation result
	/// </summary>
	public class ValidationResult
	{
		/// <summary>
		/// Gets and sets a list of validation errors
		/// </summary>
		public List<string>? Errors { get; set; }

		/// <summary>
		/// Whether validation passed or not
		/// </summary>
		public bool Valid { get { return Errors == null || Errors.Count == 0; } }

		/// <summary>
		/// Empty constructor
		/// </summary>
		public ValidationResult() { }

		/// <summary>
		/// Error constructor
		/// </summary>
		/// <param name="error">Error to initialize in list</param>
		public ValidationResult(string error)
		{
			// A single error, even an empty string, makes Valid false; with no errors or a null
			// list, Valid is true.
			Errors = new List<string>() { error };
		}
	}
}
