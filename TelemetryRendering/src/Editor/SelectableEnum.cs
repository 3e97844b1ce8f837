using System;
using System.Text;

namespace TelemetryRendering.Editor
{
	public class SelectableEnum<T> where T : System.Enum
	{
		public T EnumValue { get; set; }
		public string Name { get; set; }
		public bool IsLocalisable { get; set; }

		public SelectableEnum(T enumValue)
		{
			EnumValue = enumValue;

			// See if we have a language string to display the name in place of the enum

			try
			{
				// The key is type name and value, such as "UserDataType_DashboardPage".
				// IsLocalisable is true only if that lookup returned text.
				Name = Strings.ResourceManager.GetString($"{typeof(T).Name}_{enumValue}")!;
			}
			catch (Exception) { }

			IsLocalisable = !string.IsNullOrEmpty(Name);

			if (string.IsNullOrEmpty(Name))
				Name = enumValue.ToString();
		}
		public override string ToString()
		{
			if (!string.IsNullOrEmpty(Name))
				return Name;
			return EnumValue.ToString();
		}
	}

}
