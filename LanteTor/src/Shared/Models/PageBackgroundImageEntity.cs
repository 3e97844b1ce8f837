namespace LanteTor.Shared.Models
{
	/// <summary>
	/// Page background images
	/// </summary>
	public class PageBackgroundImageEntity
	{
		/// <summary>
		/// Resource uri for display
		/// </summary>
		public string ResourceUri { get; set; }

		/// <summary>
		/// Page key name
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Background picker entity constructor
		/// </summary>
		/// <param name="name">Page name</param>
		/// <param name="resourceUri">Resource uri</param>
		public PageBackgroundImageEntity(string name, string resourceUri)
		{
			// The name is the key; the URI is used only for display.
			this.ResourceUri = resourceUri;
			this.Name = name;
		}
	}
}
