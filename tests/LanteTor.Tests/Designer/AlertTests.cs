using System.Linq;
using System.Threading.Tasks;
using LanteTor.Tests.Host;
using LanteTor.Tests.Service;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using TelemetryRendering;
using TelemetryRendering.Components;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using Xunit;
using static LanteTor.Tests.Designer.DesignerRun;

namespace LanteTor.Tests.Designer
{
    /// <summary>
    /// Alerts of the text, value indicator and value bar components, and the driver aids'
    /// check, in their properties in the Android host; saved with the page to the stand-in.
    /// </summary>
    public class AlertTests : IClassFixture<StandInFixture>
    {
        readonly StandInFixture _standIn;

        public AlertTests(StandInFixture standIn)
        {
            _standIn = standIn;
        }

        static T Params<T>(Page page, PageComponentTypes type) => JToken.FromObject(page.Components.Single(e => e.ComponentType == type).ComponentParams).ToObject<T>();

        [Fact]
        public async Task Alerts_AreAddedEditedAndRemoved_AndDriverAidsWithNoneShownAreRefused()
        {
            using var host = new HostRun();
            string strScreen = host.Run(_standIn, NewPageInEditor("Alerts"), Add("Text"), new[]
            {
                "save",
                // The text, opened again from the bar: a value field; an alert (less than 80, in
                // red), a second one (greater than), the first removed.
                Bar("Edit"), "wait 1", "tap Edit", "wait 2", "tap ActionButtonView:0", "wait 1", "tap Speed", "wait 1",
                "tap \\uf055", "wait 1", "tap ActionButtonView:3", "wait 1", "tap Less Than", "wait 1",
                "tap NumberButtonView:1", "wait 1", "tap 8", "tap 0", "tap \\uf058", "wait 1",
                "tap ColorButtonView:2", "wait 1", "tap More", "wait 1", "type Entry:0 #FFFF0000", "tap \\uf058", "wait 1",
                "tap \\uf055", "wait 1", "tap ActionButtonView:4", "wait 1", "tap item 0", "wait 1",
                "tap \\uf2ed", "wait 1", "show", "tap OK", "wait 1", "show", "tap \\uf058", "wait 1", "save",

                // Value indicator: two alerts, the first removed.
                Bar("Add"), "wait 1", "tap Value Indicator", "wait 2", "tap \\uf055", "wait 1", "tap NumberButtonView:0", "wait 1", "tap 5", "tap \\uf058", "wait 1",
                "tap \\uf055", "wait 1", "tap NumberButtonView:1", "wait 1", "tap 7", "tap \\uf058", "wait 1", "tap \\uf2ed", "wait 1", "tap OK", "wait 1", "tap \\uf058", "wait 1",
                // Value bar: an alert removed, another kept.
                Bar("Add"), "wait 1", "tap Value Bar", "wait 2", "tap \\uf055", "wait 1", "tap \\uf2ed", "wait 1", "tap OK", "wait 1",
                "tap \\uf055", "wait 1", "tap NumberButtonView:1", "wait 1", "tap 3", "tap \\uf058", "wait 1", "tap \\uf058", "wait 1",
                // Driver aids: with every aid hidden the properties are refused; one shown again.
                Bar("Add"), "wait 1", "tap Driver Aids", "wait 2",
                "tap Switch:0", "tap Switch:1", "tap Switch:2", "tap Switch:3", "tap Switch:4", "tap Switch:5", "tap Switch:6", "tap Switch:7",
                "tap \\uf058", "wait 1", "show", "tap OK", "wait 1", "tap Switch:2", "tap \\uf058", "wait 1",
                Bar("Save"), "wait 2",
            });

            Assert.Contains("Delete this entry?", Shown(strScreen, 0));
            Assert.Matches("CollectionView #listColorRanges\\s+item 0: StackLayout[^\\n]*\\s+Label \"Value\"\\s+ActionButtonView\\s+Button \"Greater Than\"\\s+NumberButtonView\\s+Button \"80\"", Shown(strScreen, 1));
            Assert.DoesNotContain("item 1:", Shown(strScreen, 1));
            Assert.Contains("At least one driver aid must be visible.", Shown(strScreen, 2));

            var page = (await Saved(_standIn)).GetPages().Single(e => e.IsUserPage && e.Name == "Alerts").Page;
            var text = Params<TextParams>(page, PageComponentTypes.Text);
            Assert.Equal(TelemetryValueTypes.Speed, text.ValueType);
            var alert = text.Alerts.Single();
            Assert.Equal((TelemetryValueAlertComparer.GreaterThan, 80m, (SKColor)SKColors.Red), (alert.CompareMethod, alert.Value, alert.TextColor.SKColor));
            Assert.Equal(7m, Params<ValueIndicatorParams>(page, PageComponentTypes.ValueIndicator).Alerts.Single().Value);
            Assert.Equal(3m, Params<ValueBarParams>(page, PageComponentTypes.ValueBar).Alerts.Single().Value);
            Assert.Single(Params<DriverAidsParams>(page, PageComponentTypes.DriverAids).DriverAids, e => e.Visible);

            // The canvas shows the text's value field where its custom text was.
            using (SKBitmap before = Png(host, 1), after = Png(host, 2))
            {
                Assert.True(Enumerable.Range(900, 500).Any(x => before.GetPixel(x, 540) != after.GetPixel(x, 540)));
            }
        }
    }
}
