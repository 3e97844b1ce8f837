using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LanteTor.Tests.Host;
using LanteTor.Tests.Service;
using SkiaSharp;
using SyreBex.Helpers;
using SyreBex.Enums;
using TelemetryRendering.Editor;

namespace LanteTor.Tests.Designer
{
    /// <summary>
    /// The designer as a person reaches it in the Android host: signed in, Launch, "Edit
    /// Dashboard", then dashboards (CONFIGURE) or page layouts (DESIGN, past the small-screen
    /// note); the screens each "show" printed; and what the service stand-in keeps.
    /// </summary>
    internal static class DesignerRun
    {
        public static readonly string[] ToDesigner = HostRun.SignIn.Concat(new[] { "tap LAUNCH", "wait 3", "tap Edit Dashboard", "wait 2" }).ToArray();

        public static readonly string[] ToDashboards = ToDesigner.Concat(new[] { "tap CONFIGURE", "wait 3" }).ToArray();

        public static readonly string[] ToPages = ToDesigner.Concat(new[] { "tap DESIGN", "wait 1", "tap OK", "wait 3" }).ToArray();

        /// <summary>
        /// A new page (This Device's size, landscape) named strName, made from the page layouts
        /// and open in the layout editor.
        /// </summary>
        public static string[] NewPageInEditor(string strName) => ToPages.Concat(new[] { "tap \\uf055", "wait 2", "type Name " + strName, "tap Create", "wait 4" }).ToArray();

        /// <summary>
        /// A touch on the editor bar's button (at the bottom of the 2340x1080 canvas, as the PNGs
        /// show it): Add, Select, Edit, Remove, Snap, Page, Undo, Redo; Audio, Fullscreen, Save,
        /// Close on the row above.
        /// </summary>
        public static string Bar(string strButton)
        {
            string[] lower = { "Add", "Select", "Edit", "Remove", "Snap", "Page", "Undo", "Redo" };
            string[] upper = { "Audio", "Fullscreen", "Save", "Close" };
            int i = Array.IndexOf(lower, strButton);
            return i >= 0 ? $"touch glview {149 + i * 291} 1015" : $"touch glview {1906 + Array.IndexOf(upper, strButton) * 121} 880";
        }

        /// <summary>
        /// Adds a component of the type the add menu names strType and confirms its properties
        /// when they open.
        /// </summary>
        public static string[] Add(string strType) => new[] { Bar("Add"), "wait 1", "tap " + strType, "wait 2", "tap \\uf058", "wait 1" };

        /// <summary>
        /// The PNG of the editor canvas the n-th save (from 1) wrote; canvases of a popup above it
        /// are saved too, under their own names.
        /// </summary>
        public static SKBitmap Png(HostRun host, int n) => SKBitmap.Decode(Directory.GetFiles(Path.Combine(host.DataFolder, "png"), "*-glview.png").OrderBy(e => e).ElementAt(n - 1));

        /// <summary>
        /// Runs the host with the steps; returns what it printed.
        /// </summary>
        public static string Run(this HostRun host, StandInFixture standIn, params IEnumerable<string>[] steps)
        {
            return host.Run(standIn.Address, steps.SelectMany(e => e).ToArray());
        }

        /// <summary>
        /// What the screen showed at the n-th "show" (from 0): the page and what is above it.
        /// </summary>
        public static string Shown(string strOutput, int n)
        {
            int iStart = -1;
            for (int i = 0; i <= n; i++)
            {
                iStart = strOutput.IndexOf("> show\n", iStart + 1, StringComparison.Ordinal);
                if (iStart < 0)
                    throw new InvalidOperationException($"no show {n} in:\n{strOutput}");
            }
            int iEnd = strOutput.IndexOf("\n> ", iStart + 1, StringComparison.Ordinal);
            return iEnd < 0 ? strOutput.Substring(iStart) : strOutput.Substring(iStart, iEnd - iStart);
        }

        /// <summary>
        /// The user's dashboards and pages as the service stand-in keeps them, read through the
        /// app's own sync helper.
        /// </summary>
        public static async Task<EditorSyncHelper> Saved(StandInFixture standIn)
        {
            var sync = new EditorSyncHelper(new DashboardHelper(standIn.NewTokenHelper()), null, UOM_Method_Fuel.Litre, UOM_Method_Pressure.Bar, UOM_Method_Speed.KPH, UOM_Method_Temperature.Celcius);
            await sync.Refresh();
            return sync;
        }
    }
}
