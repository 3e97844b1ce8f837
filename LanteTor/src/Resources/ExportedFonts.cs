using Xamarin.Forms;

// The icon font the pages name as FontFamily="FontAwesomeSolid": Font Awesome Free Solid, the file
// TelemetryRendering embeds (TelemetryRendering/Resources/Fonts, licence in LICENSES.txt there),
// linked into this assembly by LanteTor.csproj. FontAwesomeRegular and FontAwesomeBrandsRegular
// have no font file in the tree and fall back to the platform's font.
[assembly: ExportFont("fa-solid-900.ttf", Alias = "FontAwesomeSolid")]
