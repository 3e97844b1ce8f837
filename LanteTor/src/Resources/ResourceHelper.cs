using System;
using System.Reflection;

using FFImageLoading.Forms;

using TelemetryRendering.Drawing;

namespace LanteTor.Resources
{
	public class ResourceHelper
	{
		/// <summary>
		/// Defines the backed assembly for embedded resources
		/// </summary>
		public enum ResourceLocation
		{
			/// <summary>
			/// TelemetryRendering library embedded resources
			/// </summary>
			TelemetryRendering
		}

		/// <summary>
		/// Gets the interface logo for the current default client
		/// </summary>
		/// <param name="interfaceCode">Interface code (lowercase of SyreBex.Enums.EngineInterfaces</param>
		/// <returns>Logo image source (embedded resource) for Xamarin.Forms ImageSource</returns>
		public EmbeddedResourceImageSource GetInterfaceLogo(string interfaceCode)
		{
			// For example, the code "ACC" maps to "logo_acc.png". A null code throws here, outside
			// the try block.
			var resourceName = $"logo_{interfaceCode.ToLowerInvariant()}.png";
			return GetResource(ResourceLocation.TelemetryRendering, resourceName);
		}

		/// <summary>
		/// Get embedded resource
		/// </summary>
		/// <param name="location">Resource type (location) to be decoded</param>
		/// <param name="resourceName">Resource name</param>
		/// <returns>Image resource or null</returns>
		public EmbeddedResourceImageSource GetResource(ResourceLocation location, string resourceName)
		{
			try
			{
				// Only TelemetryRendering is mapped; any other location gives null.
				Assembly? assembly = null;
				string? resourceID = null;

				if (location == ResourceLocation.TelemetryRendering)
				{
					// The assembly holding RenderParams is the one that holds these resources.
					assembly = (typeof(RenderParams)).Assembly;
					resourceID = $"TelemetryRendering.Resources.{resourceName}";
				}

				if (String.IsNullOrEmpty(resourceID))
					return null;

				// The resource is not checked for existence here, so a wrong name fails only when
				// the image loads.
				return new EmbeddedResourceImageSource(resourceID, assembly);
			}
			catch (Exception)
			{
			}

			return null;
		}
	}
}
