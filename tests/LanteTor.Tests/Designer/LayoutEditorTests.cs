using System.Linq;
using System.Threading.Tasks;
using LanteTor.Tests.Host;
using LanteTor.Tests.Service;
using SkiaSharp;
using TelemetryRendering.Layouts;
using Xunit;
using static LanteTor.Tests.Designer.DesignerRun;

namespace LanteTor.Tests.Designer
{
    /// <summary>
    /// The layout editor from the page layouts, in the Android host: the page on its canvas,
    /// components added from the bar's menu, touched, moved and resized, the bar's functions, and
    /// the page saved to the service stand-in.
    /// </summary>
    public class LayoutEditorTests : IClassFixture<StandInFixture>
    {
        readonly StandInFixture _standIn;

        public LayoutEditorTests(StandInFixture standIn)
        {
            _standIn = standIn;
        }

        [Fact]
        public async Task Editor_MovesResizesOrdersDeletesAndSnapsByTouch_WithTheBarsFunctions_AndAsksBeforeLeavingUnsaved()
        {
            using var host = new HostRun();
            string strScreen = host.Run(_standIn, NewPageInEditor("Editor Page"), new[] { "save" },
                Add("Text"), Add("Shape"), new[]
                {
                    // The shape (on top, selected) moved from the page's centre by 110,60 px
                    // (40,22 dp), then resized from its corner by 55 px (20 dp); the text, beside
                    // it, selected by a touch and brought to the front.
                    "swipe glview 1170 540 1280 600", "swipe glview 1405 725 1460 780", "touch glview 1000 540",
                    Bar("Edit"), "wait 1", "tap Bring to Front", "wait 1", Bar("Select"), "wait 1", "show", "tap Cancel", "wait 1",
                    // Snap to 20, the text moved by 36,18 dp.
                    Bar("Snap"), "wait 1", "tap 20", "wait 1", "swipe glview 1000 540 1100 590",
                    // The shape chosen from the list, deleted, then back by undo; redo and undo again.
                    Bar("Select"), "wait 1", "tap Shape", "wait 1", Bar("Remove"), "wait 1", "show", "tap OK", "wait 1", "save",
                    Bar("Undo"), "wait 1", Bar("Redo"), "wait 1", Bar("Undo"), "wait 1", "save",
                    // The page renamed; audio on; saved.
                    Bar("Page"), "wait 1", "type Name Edited Page", "tap Save", "wait 1", Bar("Audio"), "wait 1", Bar("Fullscreen"), "wait 1",
                    Bar("Save"), "wait 2", "save",
                    // A change not saved: leaving asks; cancel stays, no leaves without it.
                    "swipe glview 1100 590 800 590", Bar("Close"), "wait 1", "show", "tap Cancel", "wait 1", "show",
                    Bar("Close"), "wait 1", "tap No", "wait 2", "show",
                });

            // The list of components in their order, front last, after the text came to the front.
            Assert.Contains("Select Component", Shown(strScreen, 0));
            Assert.Matches("Label \"Shape\"\\s+item 1: StackLayout\\s+Label \"Text \\(Custom Text\\)\"", Shown(strScreen, 0));
            Assert.Contains("Delete Component", Shown(strScreen, 1));
            Assert.Contains("Save Changes", Shown(strScreen, 2));
            Assert.Contains("LayoutEditorPage", Shown(strScreen, 3));
            Assert.DoesNotContain("Save Changes", Shown(strScreen, 3));
            Assert.Contains("PageSelectionPage", Shown(strScreen, 4));
            Assert.Contains("Label \"Edited Page\"", Shown(strScreen, 4));

            // The canvas: the page's background colour at the centre at first; the shape gone
            // after its delete and back after undo; the audio button's glyph changed.
            using (SKBitmap empty = Png(host, 1), deleted = Png(host, 2), undone = Png(host, 3), audio = Png(host, 4))
            {
                Assert.Equal(empty.GetPixel(1300, 720), deleted.GetPixel(1300, 720));
                Assert.NotEqual(empty.GetPixel(1300, 720), undone.GetPixel(1300, 720));
                Assert.True(Enumerable.Range(1870, 70).Any(x => undone.GetPixel(x, 880) != audio.GetPixel(x, 880)));
            }

            var page = (await Saved(_standIn)).GetPages().Single(e => e.IsUserPage && e.Name == "Edited Page").Page;
            Assert.Equal(new[] { PageComponentTypes.Shape, PageComponentTypes.Text }, page.Components.Select(e => e.ComponentType));
            var shape = page.Components[0];
            var text = page.Components[1];
            // Moved by 40,22; the resize keeps its top left corner, so its centre moves by half.
            Assert.Equal((40 + 10, 22 + 10, 120, 120), (shape.X, shape.Y, shape.Width, shape.Height));
            // Moved by 36,18 on the grid of 20: the remainder is dropped. Its last move was not
            // saved.
            Assert.Equal((20, 0), (text.X, text.Y));
        }
    }
}
