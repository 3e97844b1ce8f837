namespace LanteTor.Models
{
	/// <summary>
	/// Sets up a tuple for action selection in a listbox
	/// </summary>
	public class SelectableAction
	{
		/// <summary>
		/// Value
		/// </summary>
		public object Value { get; set; }

		/// <summary>
		/// Selection name
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="value">Value</param>
		/// <param name="name">Name</param>
		public SelectableAction(object value, string name)
		{
			// Value and Name are independent, so a value may be of any type while Name is what is
			// shown.
			this.Value = value;
			this.Name = name;
		}

		/// <summary>
		/// Display
		/// </summary>
		/// <returns>Name for display</returns>
		public override string ToString()
		{
			// A null name is shown as empty text.
			return Name ?? "";
		}
	}
}
