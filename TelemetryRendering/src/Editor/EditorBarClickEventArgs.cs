/*
 * Event data for a click on an editor bar: the chosen bar function plus the click's X and Y
 * position, all fixed at construction.
 */
using System;

namespace TelemetryRendering.Editor
{
	public class EditorBarClickEventArgs : EventArgs
	{
		public EditorBarFunction Function { get; private set; }
		public int ClickX { get; private set; }
		public int ClickY { get; private set; }
		public EditorBarClickEventArgs(EditorBarFunction func, int clickX, int clickY)
		{
			Function = func;
			ClickX = clickX;
			ClickY = clickY;
		}
	}
}
