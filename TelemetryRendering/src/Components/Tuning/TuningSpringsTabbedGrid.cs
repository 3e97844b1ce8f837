/*
 * Holds two spring tuning grids, one for all sources and one without rumble, and feeds both the
 * same telemetry on each update. Only the selected grid is drawn, and a click switches between
 * them. Because both grids keep updating, switching shows data that is already current.
 */
using System.Collections.Generic;

using TelemetryEngine.Extensions;
using TelemetryEngine.Telemetry;
using TelemetryEngine.Tuning;

using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryRendering.LayoutEntities;

namespace TelemetryRendering.Components.Tuning
{
  public class TuningSpringsTabbedGrid : ComponentBaseTuning<EmptyParams>, IComponent
  {
    private TuningSpringsGrid _gridAll;
    private TuningSpringsGrid _gridNoRumble;

    /// <summary>
    /// Starts at the enum's default value. Render draws neither grid for any value other than All
    /// or NoRumble.
    /// </summary>
    private TuningSpringSources _showing;

    private int _lastLap;

    protected override int DefaultWidth => 250;
    protected override int DefaultHeight => 250;

    protected override bool LockAspect => false;
    public string Editor_ComponentName => "Tuning Springs Tabbed Grid";

    public TuningSpringsTabbedGrid(PageComponent pageComponent) : base(pageComponent)
    {
      _gridAll = new TuningSpringsGrid(TuningSpringSources.All, pageComponent);
      _gridNoRumble = new TuningSpringsGrid(TuningSpringSources.NoRumble, pageComponent);

      Elements = new List<ILayoutEntity>();

      // Only the all-sources grid sets the component's size.
      SetBase_Size(_gridAll.Width, _gridAll.Height);
    }

    public void Reset()
    {
      _lastLap = 0;
      _gridAll.Reset();
      _gridNoRumble.Reset();
    }

    public void Update(Telemetry telemetry)
    {
      // Skips the update when there is no player or the lap number is zero or less, so neither
      // grid takes in data.
      if ((telemetry.Player?.CurrentLapNum ?? 0) <= 0)
        return;

      _gridAll.Update(telemetry);
      _gridNoRumble.Update(telemetry);
    }

    public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
    {
      if (IsHidden)
        return;

      if(_showing == TuningSpringSources.All)
      {
        _gridAll.Render(canvas);
      }
      else if (_showing == TuningSpringSources.NoRumble)
      {
        _gridNoRumble.Render(canvas);
      }

      Render(canvas, X, Y);
    }

    public override bool HandleClick(int mouseX, int mouseY)
    {
      // A click anywhere toggles the grid and always reports the click as handled.
      NextLayout();
      return true;
    }

    public void NextLayout()
    {
      if (_showing == TuningSpringSources.All)
        _showing = TuningSpringSources.NoRumble;
      else
        _showing = TuningSpringSources.All;
    }
  }
}
