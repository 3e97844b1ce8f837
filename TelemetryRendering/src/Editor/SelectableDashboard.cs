/*
 * Pairs a dashboard with a flag that marks it as user-owned or built-in. Clone makes an
 * independent deep copy by round-tripping the object through JSON.
 */
using TelemetryRendering.Layouts;
using Newtonsoft.Json;

namespace TelemetryRendering.Editor
{
	public class SelectableDashboard
	{
		public Dashboard Dashboard { get; set; }
		public bool IsUserDashboard { get; set; }

		public string Name { get { return Dashboard.DashboardName ?? ""; } }

		public SelectableDashboard(Dashboard dashboard, bool bIsUserDashboard)
		{
			Dashboard = dashboard;
			IsUserDashboard = bIsUserDashboard;
		}

		public SelectableDashboard Clone()
		{
			// Serializing and then deserializing means nested pages and lists are copied rather
			// than shared.
			return JsonConvert.DeserializeObject<SelectableDashboard>(JsonConvert.SerializeObject(this));
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
