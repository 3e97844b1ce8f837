/*
 * Wraps a selectable dashboard so it can be listed and shown by name; name, lock state and ID are
 * read through to the wrapped dashboard on each access.
 */
using SyreBex.ViewModels;
using LanteTor.Shared.Helpers;
using System;
using TelemetryInterfaces;
using TelemetryRendering.Editor;
using TelemetryRendering.Layouts;

namespace LanteTor.Shared.Models
{
    public class DashboardEntity
    {
        public SelectableDashboard Dashboard { get; set; }

        public string Name { get { return Dashboard.Name; } }
        /// <summary>
        /// Any dashboard that is not a user dashboard counts as locked.
        /// </summary>
        public bool IsLocked { get { return !Dashboard.IsUserDashboard; } }
        public Guid DashboardID { get { return Dashboard.Dashboard.DashboardID; } }

        public DashboardEntity(SelectableDashboard selection)
        {
            this.Dashboard = selection;
        }

        public override string ToString()
        {
            // Unlike the properties above, which throw when Dashboard is null, this falls back to
            // the type name.
            return Dashboard?.Name ?? base.ToString();
        }
    }
}
