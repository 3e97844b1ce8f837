/*
 * A value paired with a display name for use in lists. When the name is null or empty, the label
 * falls back to the value's own ToString.
 */
namespace TelemetryRendering.Editor
{
	public class SelectableObject<T>
	{
		public T Value { get; set; }
		public string Name { get; set; }

		public SelectableObject(T value, string name)
		{
			Name = name;
			Value = value;
			if (string.IsNullOrEmpty(Name))
				Name = value.ToString();
		}
		public override string ToString()
		{
			if (!string.IsNullOrEmpty(Name))
				return Name;
			return Value.ToString();
		}
	}

}
