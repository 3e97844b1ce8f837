/*
 * A preset screen size for picking from a list. The constructor builds the display text from the
 * name, the size and the aspect ratio. The ratio is the larger side divided by the smaller,
 * rounded to two places, so it is the same for portrait and landscape.
 */
using System;

namespace TelemetryRendering.Editor
{
	public class SelectableDesignSize
	{
		public int Width { get; set; }
		public int Height { get; set; }
		public string Name { get; set; }

		// Name is the full description to display in the list of pre-sets

		public SelectableDesignSize(int width, int height, string name)
		{
			Width = width;
			Height = height;

			decimal aspectRatio;

			// A zero side gives a ratio of 0. For 1920 x 1080, 1920 / 1080 = 1.777… rounds to
			// 1.78.
			if (width == 0 || height == 0)
				aspectRatio = 0;
			else if(width >= height)
				aspectRatio = Math.Round( ((decimal)width) / ((decimal)height),2);
			else
				aspectRatio = Math.Round(((decimal)height) / ((decimal)width), 2);

			// When both sides are zero, only the bare name is shown, so the entry can serve as a
			// label with no size.
			if (width == 0 && height == 0)
				Name = name ?? "";
			else
				Name = $"{name ?? ""} ({width} x {height} : {aspectRatio})";

		}
		public override string ToString()
		{
			return Name ?? "";
		}
	}
}
