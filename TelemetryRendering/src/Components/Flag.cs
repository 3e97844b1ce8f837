using System.Collections.Generic;
using SkiaSharp;
using TelemetryEngine.Telemetry;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryRendering.LayoutEntities;

namespace TelemetryRendering.Components
{
    /// <summary>
    /// Rectangle in the colour of the flag the player is shown, drawn as a black and white
    /// chequer for the chequered flag and not at all while no flag is out. It is a component of
    /// its own and also part of the session info bar, which places it with the position
    /// constructor and draws it at its own offset.
    /// </summary>
    public class Flag : ComponentBase<EmptyParams>, IComponent
    {
        protected override int DefaultWidth => 64;

        protected override int DefaultHeight => 48;

        protected override bool LockAspect => false;

        public string Editor_ComponentName => Strings.PageComponentTypes_Flag;

        public override SKSize? Editor_MinSize { get; } = new SKSize(16, 12);

        public override SKSize? Editor_MaxSize { get; } = null;

        /// <summary>
        /// Columns and rows of the chequered pattern.
        /// </summary>
        private const int CheckColumns = 6;

        private const int CheckRows = 4;

        private BackgroundEntity _flag;

        private List<BackgroundEntity> _checks;

        private Flags _lastFlag = Flags.None;

        public Flag(PageComponent pageComponent)
            : base(pageComponent)
        {
            CreateComponentLayout();
        }

        /// <summary>
        /// Creates a flag placed inside another component; x and y are relative to that
        /// component's origin, which its Render passes as the offset.
        /// </summary>
        public Flag(int x, int y, int w, int h, Anchor anchor)
            : base(new PageComponent(PageComponentTypes.Flag, x, y, w, h, anchor, new EmptyParams()))
        {
            CreateComponentLayout();
        }

        /// <summary>
        /// One bordered rectangle fills the component; the black squares of the chequer sit on
        /// it, every other cell of a 6 × 4 grid, and are shown only for the chequered flag.
        /// </summary>
        protected override void CreateComponentLayout()
        {
            _flag = new BackgroundEntity(0, 0, Width, Height, Scale, SKColors.Transparent, Skins.DataGrid_Border, 1);

            _checks = new List<BackgroundEntity>();
            float cellWidth = Width / CheckColumns;
            float cellHeight = Height / CheckRows;
            for (int row = 0; row < CheckRows; row++)
            {
                for (int col = row % 2; col < CheckColumns; col += 2)
                {
                    _checks.Add(new BackgroundEntity(col * cellWidth, row * cellHeight, cellWidth, cellHeight, SKColors.Black));
                }
            }

            this.Elements = new List<ILayoutEntity>() { _flag };
            this.Elements.AddRange(_checks);

            ApplyFlag(_lastFlag);
        }

        /// <summary>
        /// Sets the rectangle's colour for the flag and shows the chequer only for the chequered
        /// flag; with no flag nothing is drawn.
        /// </summary>
        private void ApplyFlag(Flags flag)
        {
            _lastFlag = flag;

            _flag.Visible = flag != Flags.None;
            _flag.BackgroundColor = GetFlagColor(flag);

            foreach (var check in _checks)
            {
                check.Visible = flag == Flags.Checkered;
            }
        }

        /// <summary>
        /// The chequered flag is white under its black squares; keep racing shows green, as the
        /// track is clear again.
        /// </summary>
        private static SKColor GetFlagColor(Flags flag)
        {
            switch (flag)
            {
                case Flags.Green:
                case Flags.KeepRacing:
                    return SKColors.LimeGreen;
                case Flags.Yellow:
                    return SKColors.Yellow;
                case Flags.Blue:
                    return SKColors.DodgerBlue;
                case Flags.White:
                case Flags.Checkered:
                    return SKColors.White;
                case Flags.Red:
                    return SKColors.Red;
                case Flags.Black:
                    return SKColors.Black;
                default:
                    return SKColors.Transparent;
            }
        }

        public void Reset()
        {
            ApplyFlag(Flags.None);
        }

        /// <summary>
        /// Shows the flag the player's car is given; without a player no flag is shown.
        /// </summary>
        public void Update(Telemetry telemetry)
        {
            ApplyFlag(telemetry?.Player?.Flag ?? Flags.None);
        }

        /// <summary>
        /// Hides the base Render rather than overriding it, as Text does: the flag's own position
        /// is added to the supplied offsets, so a parent passes its own origin.
        /// </summary>
        public new void Render(RenderLayoutSkiaCanvasRendererBase canvas, float xOffset, float yOffset)
        {
            if (IsHidden)
            {
                return;
            }

            base.Render(canvas, X + xOffset, Y + yOffset);
        }

        /// <summary>
        /// Draws nothing when hidden. Otherwise it renders the elements at the component's own
        /// offset.
        /// </summary>
        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            if (IsHidden)
            {
                return;
            }

            base.Render(canvas, X, Y);
        }
    }
}
