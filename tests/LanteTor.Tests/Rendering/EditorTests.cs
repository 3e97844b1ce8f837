/*
 * Drives RenderLayoutHelper in editor mode through the nested Editor wrapper and checks the page
 * model afterwards. Editor loads a W×H page, paints it on a TestCanvas, and records bar clicks.
 * Tests change the page with Editor_* calls or with Drag, then read results through Props and
 * Order. The runtime-click and shift-light tests use RenderTests' Load, OnePageDashboard, Area,
 * Drive and TestCanvas.Count instead of the wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SkiaSharp;
using SyreBex.Enums;
using TelemetryRendering;
using TelemetryRendering.Components;
using TelemetryRendering.Editor;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using Xunit;
using static LanteTor.Tests.Rendering.RenderTests;

namespace LanteTor.Tests.Rendering
{
    /// <summary>
    /// The layout editor as the designer page drives it: RenderLayoutHelper in editor mode, touches
    /// in canvas coordinates, and the page's JSON.
    /// </summary>
    [Collection("UDP")]
    public class EditorTests
    {
        /// <summary>
        /// Owns one helper, its canvas and the page it edits; each test builds its own.
        /// </summary>
        sealed class Editor
        {
            public readonly RenderLayoutHelper Helper;
            public readonly TestCanvas Canvas;
            public readonly Page Page = new Page("Edit", W, H);
            public readonly List<EditorBarFunction> BarClicks = new List<EditorBarFunction>();

            /// <summary>
            /// A scale of 2 is a view half the page's size, whose touches come in view units.
            /// </summary>
            public Editor(float scale = 1f)
            {
                // The view measures W/scale by H/scale, while the page stays W×H. With scale 2 the
                // view is half the page in each direction. Editor_Enabled is set in the
                // initializer, so it is already on when the page loads.
                Helper = new RenderLayoutHelper((int)(W / scale), (int)(H / scale), W, H, scale, DeviceType.Phone) { Editor_Enabled = true };
                Canvas = new TestCanvas(Helper, W, H);
                Helper.OnEditorBar_Click += (s, e) => BarClicks.Add(e.Function);
                // Loads the page with fixed units: litres, bar, km/h and Celsius.
                Helper.Editor_LoadPage(Page, UOM_Method_Fuel.Litre, UOM_Method_Pressure.Bar, UOM_Method_Speed.KPH, UOM_Method_Temperature.Celcius);
            }

            /// <summary>
            /// A drag as the page reports it: moves, then the end of the gesture; then a repaint.
            /// </summary>
            public void Drag(int fromX, int fromY, int dx, int dy)
            {
                // Paints before and after the gesture. The finishing call gets the same total
                // offset as the move.
                Canvas.Paint();
                Helper.HandleDragging(fromX, fromY, dx, dy);
                Helper.HandleDraggingFinished(dx, dy);
                Canvas.Paint();
            }

            /// <summary>
            /// Finds the helper's current component by ComponentID and not by reference. Single
            /// throws when the id is absent or repeated.
            /// </summary>
            public EditableComponentProperties Props(IComponent c) => Helper.Editor_GetComponentProperties(Helper.GetComponents().Single(e => e.ComponentID == c.ComponentID));

            /// <summary>
            /// Gives page component ids in stored order; the z-order test shows that the front is
            /// the last entry.
            /// </summary>
            public List<Guid> Order() => Helper.Editor_CurrentPage.Components.Select(e => e.PageComponentID).ToList();
        }

        [Fact]
        public void Components_AreAddedMovedResizedDeleted_WithUndoAndRedo()
        {
            var editor = new Editor();
            var text = editor.Helper.Editor_AddComponent(PageComponentTypes.Text);
            Assert.Same(text, editor.Helper.Editor_SelectedComponent);
            var start = editor.Props(text);

            // Move: a drag from the component's centre.
            editor.Drag(W / 2, H / 2, 40, 24);
            Assert.Equal((start.X + 40, start.Y + 24), (editor.Props(text).X, editor.Props(text).Y));

            // Resize: a drag from the resize box in the bottom-right corner.
            var area = Area(editor.Props(text).X, editor.Props(text).Y, start.Width, start.Height);
            // Area turns the page rectangle into canvas coordinates. Starting 4 px inside the
            // bottom-right corner lands on the resize box, so the drag changes size rather than
            // position.
            editor.Drag(area.Right - 4, area.Bottom - 4, 20, 10);
            Assert.Equal((start.Width + 20, start.Height + 10), (editor.Props(text).Width, editor.Props(text).Height));

            // Undo reverses in order: the first undo restores the size and the second the
            // position. Redo then reapplies the move only.
            editor.Helper.Editor_Undo();
            Assert.Equal((start.Width, start.Height), (editor.Props(text).Width, editor.Props(text).Height));
            editor.Helper.Editor_Undo();
            Assert.Equal((start.X, start.Y), (editor.Props(text).X, editor.Props(text).Y));
            editor.Helper.Editor_Redo();
            Assert.Equal(start.X + 40, editor.Props(text).X);

            // Deleting empties the page, and one undo brings the component back.
            editor.Helper.Editor_DeleteComponent(text.ComponentID);
            Assert.Empty(editor.Helper.Editor_CurrentPage.Components);
            editor.Helper.Editor_Undo();
            Assert.Single(editor.Helper.Editor_CurrentPage.Components);
        }

        [Fact]
        public void ADragOnAViewHalfThePageSize_MovesTheComponentUnderTheFinger()
        {
            var editor = new Editor(2f);
            var text = editor.Helper.Editor_AddComponent(PageComponentTypes.Text);
            // Clearing the selection first shows that the drag itself selects the component under
            // the finger.
            editor.Helper.Editor_ClearSelection();
            var start = editor.Props(text);

            // The page's centre, in view units.
            editor.Drag(W / 4, H / 4, 40, 24);

            Assert.Same(text, editor.Helper.Editor_SelectedComponent);
            // The offsets are asserted unchanged in page units, although the touch point was given
            // in view units.
            Assert.Equal((start.X + 40, start.Y + 24), (editor.Props(text).X, editor.Props(text).Y));
        }

        [Fact]
        public void GridSnap_RoundsAMoveToTheGrid()
        {
            var editor = new Editor();
            var shape = editor.Helper.Editor_AddComponent(PageComponentTypes.Shape);
            // Sets the grid size before snapping is turned on.
            editor.Helper.Editor_SetGridSize(16);
            editor.Helper.Editor_SnapToGrid = true;

            editor.Drag(W / 2, H / 2, 21, 37);

            // 21 and 37 are about 1.3 and 2.3 grid steps of 16, so they end at 16 and 32.
            Assert.Equal((16, 32), (editor.Props(shape).X, editor.Props(shape).Y));
        }

        [Fact]
        public void CopyPaste_AndZOrder()
        {
            var editor = new Editor();
            var first = editor.Helper.Editor_AddComponent(PageComponentTypes.Shape);
            editor.Helper.Editor_Copy(first);
            editor.Helper.Editor_Paste();

            var pasted = editor.Helper.Editor_SelectedComponent;
            Assert.NotEqual(first.ComponentID, pasted.ComponentID);
            // The pasted copy gets a new id, is selected, is offset by 8,8 from the original, and
            // is appended last.
            Assert.Equal((editor.Props(first).X + 8, editor.Props(first).Y + 8), (editor.Props(pasted).X, editor.Props(pasted).Y));
            Assert.Equal(new[] { first.ComponentID, pasted.ComponentID }, editor.Order());

            // Sending to back moves the copy to index 0, and bringing it to front returns it to
            // the end.
            editor.Helper.Editor_SendComponentToBack(pasted.ComponentID);
            Assert.Equal(new[] { pasted.ComponentID, first.ComponentID }, editor.Order());
            editor.Helper.Editor_BringComponentToFront(pasted.ComponentID);
            Assert.Equal(new[] { first.ComponentID, pasted.ComponentID }, editor.Order());
        }

        [Fact]
        public void PageProperties_AreApplied()
        {
            var editor = new Editor();
            var props = editor.Helper.Editor_GetPageProperties();
            props.PageName = "Renamed";
            props.BackgroundColor = SKColors.Navy;

            // The edited property object only reaches the page through this call; the colour is
            // read back through an SKColor cast.
            editor.Helper.Editor_SetPageProperties(props);

            Assert.Equal("Renamed", editor.Helper.Editor_CurrentPage.PageName);
            Assert.Equal(SKColors.Navy, (SKColor)editor.Helper.Editor_CurrentPage.BackgroundColor);
        }

        [Fact]
        public void EditorBar_Clicks_ReachTheEditorPage()
        {
            var editor = new Editor();
            editor.Canvas.Paint();
            // Read after Paint, because the bar is taken as the helper's last component.
            var bar = editor.Helper.GetComponents().Last();
            var barArea = Area((int)bar.X, (int)bar.Y, (int)bar.Width, (int)bar.Height);

            // The first button of the lower row adds a component.
            Assert.True(editor.Helper.IsEditorBarClicked(barArea.Left + 10, barArea.Top + 58));
            // The click is both recognised as a bar hit and handled, and it raises one
            // AddComponent event.
            Assert.True(editor.Helper.HandleClick(barArea.Left + 10, barArea.Top + 58, false));

            Assert.Equal(new[] { EditorBarFunction.AddComponent }, editor.BarClicks);
        }

        [Fact]
        public void PageJson_RoundTrips_WithTypedParams_AndCopiesGetNewIDs()
        {
            var editor = new Editor();
            // TextParams are given so that the round trip can show the typed parameters surviving.
            editor.Helper.Editor_AddComponent(PageComponentTypes.Text, new TextParams() { ValueType = TelemetryValueTypes.Speed, FontSize = 40 });
            var saved = editor.Helper.Editor_SerialisePage();
            Assert.True(saved.Success);

            Assert.True(editor.Helper.Editor_DeserialisePage(saved.SerialisedPageData));
            var loaded = editor.Helper.GetComponents().First();
            // Deserialising restores TextParams as their own type, along with their values.
            var textParams = Assert.IsType<TextParams>(editor.Helper.Editor_GetComponentProperties(loaded).ComponentParams);
            Assert.Equal((TelemetryValueTypes.Speed, 40), (textParams.ValueType, textParams.FontSize));

            var page = editor.Helper.Editor_CurrentPage;
            // CreateCopy gives the page and its components new ids, while Clone keeps the
            // component ids.
            var copy = page.CreateCopy();
            Assert.NotEqual(page.PageID, copy.PageID);
            Assert.NotEqual(page.Components[0].PageComponentID, copy.Components[0].PageComponentID);
            Assert.Equal(page.Components[0].PageComponentID, page.Clone().Components[0].PageComponentID);

            var dashboard = OnePageDashboard();
            dashboard.DashboardPages_Landscape[0].Page = page;
            dashboard.DashboardPages_Landscape[0].PageID = page.PageID;
            // A dashboard copy gets a new DashboardID but still refers to the same PageID. The
            // JSON round trip keeps each DashboardPageID.
            var dashboardCopy = dashboard.CreateCopy();
            Assert.NotEqual(dashboard.DashboardID, dashboardCopy.DashboardID);
            Assert.Equal(page.PageID, dashboardCopy.DashboardPages_Landscape[0].PageID);
            var reloaded = JsonConvert.DeserializeObject<Dashboard>(JsonConvert.SerializeObject(dashboard));
            Assert.Equal(dashboard.DashboardPages_Landscape[0].DashboardPageID, reloaded.DashboardPages_Landscape[0].DashboardPageID);
        }

        [Fact]
        public void RuntimeClick_OnAComponent_IsReported_AndMissesAreNot()
        {
            var map = new PageComponent(PageComponentTypes.TrackMap, 0, 0, 400, 300, Anchor.None, new TrackMapParams());
            var helper = Load(OnePageDashboard(map));
            var canvas = new TestCanvas(helper, W, H);
            var clicked = new List<PageComponentTypes>();
            helper.OnComponentClicked += (s, e) => clicked.Add(e.Component.ComponentType);
            canvas.Paint();

            var area = Area(0, 0, 400, 300);
            // One click 10 px inside the map's top-left corner and one 10 px outside it; only the
            // first is reported.
            helper.HandleClick(area.Left + 10, area.Top + 10, false);
            helper.HandleClick(area.Left - 10, area.Top - 10, false);

            Assert.Equal(new[] { PageComponentTypes.TrackMap }, clicked);
        }

        [Fact]
        public void ShiftLights_AndTheBeep_FollowRPM()
        {
            var lights = new ShiftIndicatorParams() { Lights = { new ShiftIndicatorLightParams() { Color = SKColors.Red, RPMOffset = -3000, CanBeep = true } } };
            var helper = Load(OnePageDashboard(new PageComponent(PageComponentTypes.ShiftIndicator, 0, 0, 100, 100, Anchor.None, lights)));
            var canvas = new TestCanvas(helper, W, H);
            int iBeeps = 0;
            helper.OnAudioPlaybackRequired += (s, e) => iBeeps++;
            var area = Area(0, 0, 100, 100);
            // Counts only strong red with low green and blue, so other colours in the area are not
            // taken as lit.
            bool Lit(SKColor c) => c.Red > 150 && c.Green < 100 && c.Blue < 100;

            // Redline 13000: the light comes on at 10000.
            helper.UpdateDatasource(Drive(250, 9000));
            Assert.Equal(0, TestCanvas.Count(canvas.Paint(), area, Lit));
            Assert.Equal(0, iBeeps);

            // Crossing the threshold lights more than 100 pixels and asks for audio exactly once.
            helper.UpdateDatasource(Drive(250, 11000));
            Assert.True(TestCanvas.Count(canvas.Paint(), area, Lit) > 100);
            Assert.Equal(1, iBeeps);
        }
    }
}
