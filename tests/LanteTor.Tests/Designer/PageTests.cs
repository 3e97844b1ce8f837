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
    /// The designer's page layouts in the Android host: the list, a page created and edited with
    /// all its settings, duplicated and deleted, saved to the service stand-in.
    /// </summary>
    public class PageTests : IClassFixture<StandInFixture>
    {
        readonly StandInFixture _standIn;

        public PageTests(StandInFixture standIn)
        {
            _standIn = standIn;
        }

        [Fact]
        public async Task Pages_AreListedByOrientation_CreatedWithEverySetting_EditedDuplicatedAndDeleted_ButBuiltInOnesAreKept()
        {
            using var host = new HostRun();
            string strScreen = host.Run(_standIn, ToPages, new[]
            {
                // The list; a built-in page is neither edited nor deleted.
                "show", "tap item 0", "tap \\uf044", "wait 1", "show", "tap OK", "wait 1", "tap \\uf2ed", "wait 1", "show", "tap OK", "wait 1",
                // A new page: name, portrait, no background image but a colour (picked as hex),
                // resize mode, a custom design size from the number pad, a background shift light.
                "tap \\uf055", "wait 2", "type Name My Page", "tap Portrait", "tap Carbon", "wait 1", "tap None", "wait 1",
                "tap ColorButtonView:0", "wait 1", "tap More", "wait 1", "type Entry:0 #FF204080", "tap \\uf058", "wait 1",
                "tap Aspect Scale Then Resize", "wait 1", "tap Resize Canvas", "wait 1",
                "tap This Device", "wait 1", "tap Custom", "wait 1", "tap 850", "wait 1", "tap 1", "tap 2", "tap 0", "tap 0", "tap \\uf058", "wait 1",
                "tap \\uf3fd", "wait 2", "tap \\uf055", "wait 1", "tap \\uf058", "wait 1", "show",
                // Created: it opens in the editor, fitted to this screen, with the orientation note.
                "tap Create", "wait 3", "show", "tap OK", "wait 3", "show", "tap Hide Warning", "wait 1", "save",
                // Its settings edited from the editor, saved; leaving without saving again.
                Bar("Page"), "wait 1", "type Name My Portrait Page", "tap Resize Canvas", "wait 1", "tap Aspect Scale", "wait 1", "tap Save", "wait 1",
                Bar("Save"), "wait 2", Bar("Close"), "wait 1", "tap No", "wait 2",
                // Duplicated, then the first deleted.
                "tap item 2", "tap \\uf0c5", "wait 1", "tap Yes", "wait 3", "tap item 2", "tap \\uf2ed", "wait 1", "tap Yes", "wait 3", "show",
            });

            string strList = Shown(strScreen, 0);
            Assert.Matches("Label \"Lap Timing\"\\s+Label \"\\\\uf023\"\\s+Label \"Landscape\"\\s+Label \"960x640\"", strList);
            Assert.Matches("Label \"Lap Timing\"\\s+Label \"\\\\uf023\"\\s+Label \"Portrait\"\\s+Label \"640x960\"", strList);
            Assert.Contains("Built-in pages cannot be edited.", Shown(strScreen, 1));
            Assert.Contains("Built-in pages cannot be deleted.", Shown(strScreen, 2));
            string strSettings = Shown(strScreen, 3);
            Assert.Matches("Label \"Width\"\\s+NumberButtonView\\s+Button \"1200\"", strSettings);
            Assert.Contains("Button \"Resize Canvas\"", strSettings);
            Assert.Contains("The page's design resolution has changed to fit this device.", Shown(strScreen, 4));
            Assert.Contains("Rotate your device to portrait to edit this page.", Shown(strScreen, 5));
            string strAfter = Shown(strScreen, 6);
            Assert.Contains("Label \"My Portrait Page (Copy)\"", strAfter);
            Assert.DoesNotContain("Label \"My Portrait Page\"", strAfter);

            // The editor draws the page in its colour.
            using (SKBitmap editor = Png(host, 1))
            {
                Assert.Equal(new SKColor(0x20, 0x40, 0x80), editor.GetPixel(1170, 300));
            }

            var page = (await Saved(_standIn)).GetPages().Single(e => e.IsUserPage).Page;
            Assert.Equal("My Portrait Page (Copy)", page.PageName);
            Assert.Equal(PageOrientation.Portrait, page.PageOrientation);
            // 392x1200 fitted to this screen's 392x850 (dp) as it opened in the editor.
            Assert.Equal((392, 850), (page.DesignWidth, page.DesignHeight));
            Assert.Equal(PageResizeMethods.AspectScale, page.PageResizeMethod);
            Assert.Null(page.BackgroundImage);
            Assert.Equal(new SKColor(0x20, 0x40, 0x80), page.BackgroundColor.SKColor);
            // The light set at its creation: 400 below the maximum RPM, as the pad shows it.
            Assert.Equal(-400, page.BackgroundShiftIndicatorParams.Lights.Single().RPMOffset);
        }

        [Fact]
        public async Task APageWithNoName_IsRefusedWithTheMessage_AndTheNamedPageIsListed()
        {
            // A stand-in of its own, which keeps this test's page alone.
            using var standIn = new StandInFixture();
            using var host = new HostRun();
            string strScreen = host.Run(standIn, ToPages, new[]
            {
                "tap \\uf055", "wait 2", "type Name  ", "tap Create", "wait 1", "show", "tap Close", "wait 1",
                "type Name Named Page", "tap Create", "wait 4", Bar("Close"), "wait 2", "show",
            });

            string strRefused = Shown(strScreen, 0);
            Assert.Contains("Label #lblBody \"Enter a name for the page.\"", strRefused);
            Assert.Contains("Label \"Create Page\"", strRefused);
            Assert.Contains("Label \"Named Page\"", Shown(strScreen, 1));
            Assert.Equal("Named Page", (await Saved(standIn)).GetPages().Single(e => e.IsUserPage).Page.PageName);
        }
    }
}
