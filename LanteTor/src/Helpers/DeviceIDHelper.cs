/*
 * Supplies a per-install identifier and a device snapshot for a User_DeviceBindingModel. The
 * identifier is a random GUID created on first read, saved in preferences and read back
 * afterwards, and GetDeviceInfo embeds it in the model. On iOS the display size comes from the
 * platform display info; on other platforms it comes from App's screen values scaled by density.
 * Both members swallow exceptions, returning an empty string or null.
 */
using System;

using SyreBex.BindingModels;

using Xamarin.Essentials;

namespace LanteTor.Helpers
{
	public class DeviceIDHelper
	{
		/// <summary>
		/// Generate or read the current device ID
		/// </summary>
		public static string DeviceID
		{
			get {
				try
				{
					var deviceid = Preferences.Get("my_device_id", string.Empty);

					// A missing or whitespace-only stored value triggers a new GUID, so the ID
					// stays the same across calls once it is saved.
					if (string.IsNullOrWhiteSpace(deviceid))
					{
						deviceid = Guid.NewGuid().ToString();
						Preferences.Set("my_device_id", deviceid);
					}

					return deviceid;
				}
				catch (Exception)
				{
					// A failure yields an empty ID instead of an exception.
					return string.Empty;
				}
			}
		}

		/// <summary>
		/// Get device info
		/// </summary>
		/// <returns>Device info binding model</returns>
		public static User_DeviceBindingModel GetDeviceInfo()
		{
			try
			{
				string description;
				int deviceWidth;
				int deviceHeight;
				decimal deviceDensity;

				if (Xamarin.Essentials.DeviceInfo.Platform == DevicePlatform.iOS)
				{
					var displayInfo = DeviceDisplay.MainDisplayInfo;

					description = $"{Xamarin.Essentials.DeviceInfo.Manufacturer} {Xamarin.Essentials.DeviceInfo.Name}".Trim();
					// The int cast truncates fractional sizes, e.g. 1170.7 becomes 1170.
					deviceWidth = (int)displayInfo.Width;
					deviceHeight = (int)displayInfo.Height;
					deviceDensity  = (decimal)displayInfo.Density;
				}
				else if (Xamarin.Essentials.DeviceInfo.Platform == DevicePlatform.Android)
				{
					description = $"{Xamarin.Essentials.DeviceInfo.Manufacturer} {Xamarin.Essentials.DeviceInfo.Model}".Trim();
					// Width is the App value times density, e.g. 411 at 2.625 gives 1078.875,
					// truncated to 1078.
					deviceWidth = (int)((decimal)App.PlatformScreenWidth * App.PlatformScreenDensity);
					deviceHeight = (int)((decimal)App.PlatformScreenHeight * App.PlatformScreenDensity);
					deviceDensity = App.PlatformScreenDensity;
				}
				else
				{
					// Uses Model when Name is null or empty.
					description = string.IsNullOrEmpty(Xamarin.Essentials.DeviceInfo.Name) ?
						$"{Xamarin.Essentials.DeviceInfo.Manufacturer} {Xamarin.Essentials.DeviceInfo.Model}".Trim() :
						$"{Xamarin.Essentials.DeviceInfo.Manufacturer} {Xamarin.Essentials.DeviceInfo.Name}".Trim();
					deviceWidth = (int)((decimal)App.PlatformScreenWidth * App.PlatformScreenDensity);
					deviceHeight = (int)((decimal)App.PlatformScreenHeight * App.PlatformScreenDensity);
					deviceDensity = App.PlatformScreenDensity;
				}

				return new User_DeviceBindingModel()
				{
					DeviceID = DeviceIDHelper.DeviceID,
					Description = description,
					DisplayName = null,
					OSName = Xamarin.Essentials.DeviceInfo.Platform.ToString(),
					OSVersion = Xamarin.Essentials.DeviceInfo.VersionString ?? "",
					DeviceIdiom = Xamarin.Essentials.DeviceInfo.Idiom.ToString(),
					DisplayWidth = deviceWidth,
					DisplayHeight = deviceHeight,
					DisplayDensity = deviceDensity
				};
			}
			catch (Exception)
			{
			}

			// Reached only after an exception, so callers must handle null.
			return null;
		}
	}
}
