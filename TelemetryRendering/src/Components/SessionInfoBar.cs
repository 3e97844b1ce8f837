/*
 * Draws a horizontal session bar with the session name on the left, laps or time remaining on the
 * right and a race flag centred between them. All sizes come from Width and Height when the layout
 * is created. Update rewrites both texts from the session info and then passes the telemetry on to
 * the flag. The flag is kept out of the element list, so Render draws it on its own after the
 * background, line and texts, using the same origin.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;
using TelemetryEngine.Extensions;
using TelemetryEngine.Telemetry;
using TelemetryRendering.LayoutEntities;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;

namespace TelemetryRendering.Components
{
    public class SessionInfoBar : ComponentBase<EmptyParams>, IComponent
    {
        protected override int DefaultWidth => 640;
        protected override int DefaultHeight => 48;
        protected override bool LockAspect => false;
        public string Editor_ComponentName => Strings.PageComponentTypes_SessionInfoBar;

        public override SKSize? Editor_MaxSize { get; } = null;
        public override SKSize? Editor_MinSize { get; } = new SKSize(512, 48);

        BackgroundEntity _bg;
        BackgroundEntity _line;
        TextEntity _sessionName;
        TextEntity _sessionLapsOrTimeLeft;
        Flag _flag;

        public SessionInfoBar(PageComponent pageComponent)
            : base(pageComponent)
        {
            CreateComponentLayout();
        }

        protected override void CreateComponentLayout()
        {
            SKColor bg = Skins.SessionInfoBar_BG;
            SKColor line = Skins.SessionInfoBar_Line;

            // Worked for the default 640×48 size: flagHeight 38, flagWidth 51, margin 6, sessionW
            // 640-51-24 = 565, text halves 282 each, and fontHeight min(38, 128) = 38.
            int flagHeight = (int)(Height * 0.8);
            int flagWidth = (int)(flagHeight * 1.35f);

            int margin = (int)(Width * 0.01);
            int sessionW = (int)(Width - flagWidth - (4 * margin));
            // A very narrow component can make the width zero or negative; anything at or below 16
            // is clamped to 8 so the text entities keep a positive width.
            if (sessionW <= 16)
                sessionW = 8;
            int sessionNameW = (int)(sessionW * 0.5f);
            int sessionLapsW = (int)(sessionW * 0.5f);

            int fontHeight = Math.Min((int)(Height * 0.8), (int)(Width * 0.2));

            // isQual is always false here, so the texts start as an empty name and "0:00".
            var isQual = false;

            _bg = new BackgroundEntity(0, 0, Width, Height, bg);
            _line = new BackgroundEntity(0, Height - 2, Width, 2, line);
            _sessionName = new TextEntity(margin, 0, sessionNameW, Height, 1.0f,
                TextFontTypes.Default,
                fontHeight, AlignmentMethods.Center, false);
            // Right-aligned and placed flush with the right margin, so the laps or time text grows
            // leftward toward the flag.
            _sessionLapsOrTimeLeft = new TextEntity(Width - sessionLapsW - margin, 0, sessionLapsW, Height, 1.0f,
                TextFontTypes.Default,
                fontHeight, AlignmentMethods.Right, false);

            int flagY = (int)((Height - flagHeight) / 2);
            // The flag is centred horizontally and vertically; at 640×48 that gives x 320-25 = 295
            // and y 5.
            _flag = new Flag((int)((Width / 2) - (flagWidth / 2)), flagY, flagWidth, flagHeight, Anchor.None);

            _sessionName.TextColor = Skins.SessionInfoBar_SessionName;
            _sessionName.Value = isQual ? "QUALIFYING" : "";
            _sessionLapsOrTimeLeft.Value = isQual ? "LAP 333 / 555" : "0:00";
            Elements = new List<ILayoutEntity>()
            {
                _bg, _line, _sessionName, _sessionLapsOrTimeLeft
            };
        }

        public void Reset()
        {
            // Only the name and the flag are cleared; the laps or time text keeps its last value
            // until the next Update.
            _sessionName.Value = "";
            _flag.Reset();
        }

        public void Update(Telemetry telemetry)
        {
            if (telemetry.SessionInfo.SessionType == SessionTypes.None)
                _sessionName.Value = "";
            else
                _sessionName.Value = telemetry.SessionInfo.SessionType.ToString().ToUpper();

            // A time-based session always shows time remaining, even when a lap count is also set.
            if (telemetry.SessionInfo.IsTimeBasedSession)
                _sessionLapsOrTimeLeft.Value = TelemetryEngine.Extensions.ValueExtensions.ToSessionTimeString(telemetry.SessionInfo.SessionTimeRemaining);
            else if (telemetry.SessionInfo.SessionNumLaps > 0 && telemetry.Player is not null)
                _sessionLapsOrTimeLeft.Value = $"Lap {telemetry.Player.CurrentLapNum} / {telemetry.SessionInfo.SessionNumLaps}";
            else
                _sessionLapsOrTimeLeft.Value = "";

            _flag.Update(telemetry);
        }

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            if (IsHidden)
                return;
            float x = X;
            float y = Y;
            Render(canvas, x, y);
            // The flag is drawn last, so it sits on top of the background and the texts.
            _flag.Render(canvas, x, y);
        }
    }
}
