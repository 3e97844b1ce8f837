/*
 * Shows a track map with car markers, a track name line, status texts for map generation, and two
 * clickable icons that cycle the map view mode and the driver label mode. The map comes from the
 * track map generator in the helpers passed to Update. Marker positions are refreshed on every
 * update, while the track name and icon visibility are recalculated only when the generator's map
 * object changes. UpdateMapModeIcon turns the two modes stored in the parameters into settings on
 * the map entity and glyphs on the icons, and HandleClick advances a mode and calls it again. The
 * background is drawn by Render itself, before the element list.
 */
using SkiaSharp;
using System;
using System.Collections.Generic;
using TelemetryEngine.Telemetry;
using TelemetryRendering.ComponentHelpers;
using TelemetryRendering.Drawing;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryRendering.LayoutEntities;
using TelemetryInterfaces.TrackMapping;


namespace TelemetryRendering.Components.TrackMapping
{
    public class TrackMap : ComponentBase<TrackMapParams>, IComponent, IComponentWithHelpers
    {
        /// <summary>
        /// Capabilities from the latest Update; HandleClick reads them to decide whether the
        /// all-driver label modes are allowed, and Reset clears them to None.
        /// </summary>
        GameCapabilities _lastGameCapabilities = GameCapabilities.None;
        BackgroundEntity _background = null;
        TrackMapEntity _trackMap = null;
        TextEntity _text;
        TextEntity _modeText;
        TextEntity _labelModeText;
        TextEntity _labelSizeText;
        TextEntity _txtNoTrackMap;
        TextEntity _txtTrackGeneration;
        TextEntity _txtTrackGenerationProgress;
        /// <summary>
        /// Set while an Update runs and guarded by _lock, so a call that arrives during another one
        /// returns at once instead of waiting.
        /// </summary>
        bool _bUpdating = false;

        protected override int DefaultWidth => 640;
        protected override int DefaultHeight => 480;

        protected override bool LockAspect => false;
        public string Editor_ComponentName => Strings.PageComponentTypes_TrackMap;
        public override SKSize? Editor_MinSize => new SKSize(128, 128);
        public override SKSize? Editor_MaxSize { get; } = null;

        private object _lock = new object();

        public TrackMap(PageComponent pageComponent) : base(pageComponent)
        {
            CreateComponentLayout();
        }

        protected override void CreateComponentLayout()
        {
            // Default parameters are filled in because the entities below read several parameter
            // flags.
            if (ComponentParams == null)
                ComponentParams = new TrackMapParams();

            // The background is kept out of the element list and drawn separately in Render.
            _background = new BackgroundEntity(0, 0, Width, Height, Skins.Timing_BG_Row);

            _trackMap = new TrackMapEntity(0, 0, Width, Height);

            // Track name line along the bottom edge, inset 5 units from the left and 25 from the
            // bottom, all scaled by Scale; hidden when the parameters turn the name off.
            _text = new TextEntity((int)(5 * Scale), Height - (int)(25 * Scale), Width - (int)(10 * Scale), (int)(20 * Scale), (float)Scale, AlignmentMethods.Left, false);
                _text.Value = "<Track Name>";
                _text.IsHidden = !ComponentParams.ShowTrackName;

            // The no-map text and the two generation texts each fill the whole component and are
            // centred; all start hidden, and Update decides which ones show.
            _txtNoTrackMap = new TextEntity(
                0, 0, (int)Width, (int)Height, (float)Scale,
                TextFontTypes.Default, 32, AlignmentMethods.Center, false
            );
                _txtNoTrackMap.Value = "No Track Map";
                _txtNoTrackMap.IsHidden = true;

            _txtTrackGeneration = new TextEntity(
                0, 0, (int)Width, (int)Height, (float)Scale,
                TextFontTypes.Default, 32, AlignmentMethods.Center, false
            );
                _txtTrackGeneration.Value = "Generating Track Map";
                _txtTrackGeneration.IsHidden = true;

            // Offset by the heading's font size plus 8, so the progress line sits below the
            // generation heading, which uses the same font size.
            _txtTrackGenerationProgress = new TextEntity(
                0, (0+_txtNoTrackMap.FontSize+8), (int)Width, (int)Height, (float)Scale,
                TextFontTypes.Default, 16, AlignmentMethods.Center, false
            );
                _txtTrackGenerationProgress.Value = "Waiting for start of lap..";
                _txtTrackGenerationProgress.IsHidden = true;

            // Mode icon: a 64-unit square whose corner sits 72 units from the right and bottom
            // edges, leaving an 8-unit margin. With Scale 1 and a 640x480 component it starts at
            // (568, 408).
            int iconSize = (int)(64 * Scale);
            float offsetX_ModeIcon = Width - (int)(72 * Scale);
            float offsetY_ModeIcon = Height - (int)(72 * Scale);
            _modeText = new TextEntity(offsetX_ModeIcon, offsetY_ModeIcon, iconSize, iconSize, (float)Scale, _fontAwesome, 48, AlignmentMethods.Center, false);
            _modeText.BackgroundColor = Skins.TrackMap_BG_Button;
            _modeText.TextColor = Skins.TrackMap_Text_Button;
            _modeText.IsHidden = true;

            // When the mode toggle is shown, the label icon moves one slot further left (x = 496
            // in the same example); otherwise it takes the mode icon's place.
            if (ComponentParams.ShowMapModeToggle)
                offsetX_ModeIcon -= (int)(72 * Scale);

            _labelModeText = new TextEntity(offsetX_ModeIcon, _modeText.Y, _modeText.Width, _modeText.Height, (float)Scale, _fontAwesome,
                48, AlignmentMethods.Center, false);
            _labelModeText.BackgroundColor = Skins.TrackMap_BG_Button;
            _labelModeText.TextColor = Skins.TrackMap_Text_Button;
            _labelModeText.IsHidden = true;

            // Overlay glyph drawn 42 units down inside the label icon, on a transparent
            // background, to mark short or long names.
            _labelSizeText = new TextEntity(_labelModeText.X, _labelModeText.Y + (int)(42 * Scale), _labelModeText.Width, (int)(32 * Scale), (float)Scale, _fontAwesome,
                24, AlignmentMethods.Center, false);
            _labelSizeText.BackgroundColor = Skins.Transparent;
            _labelSizeText.TextColor = Skins.TrackMap_Text_ButtonOverlay;
            _labelSizeText.IsHidden = true;

            // Must run after the map entity and the icon texts exist, because it writes to both.
            UpdateMapModeIcon();

            // Draw order puts the map under the name line, the icons and the status texts.
            Elements = new List<ILayoutEntity>() 
            {
                _trackMap, _text, _modeText, _labelModeText, _labelSizeText, _txtNoTrackMap, _txtTrackGeneration, _txtTrackGenerationProgress
            };
        }

        /// <summary>
        /// Only the capabilities and the name text are cleared. The map source is kept, so the name
        /// line stays empty until the generator supplies a different map object.
        /// </summary>
        public void Reset()
        {
            _lastGameCapabilities = GameCapabilities.None;
            _text.Value = "";
        }

        /// <summary>
        /// Left empty; this component is driven by the overload that also receives the helpers.
        /// </summary>
        public void Update(Telemetry telemetry)
        {
        }

        /// <summary>
        /// Skips the whole call if another Update is in progress. The flag is cleared in finally,
        /// so an exception cannot leave it set and block every later update.
        /// </summary>
        public void Update(Telemetry telemetry, ComponentHelpers.ComponentHelpers helpers)
        {
            lock (_lock)
            {
                if (_bUpdating)
                    return;

                _bUpdating = true;
            }
            try
            {
                _lastGameCapabilities = telemetry.GameCapabilities;

                var mapGenerator = helpers?.TrackMapGenerator;
                var map = mapGenerator?.Map; 

                // Compares by reference, so any new map object counts as a change. The block
                // below, including the name text, runs only when the object is swapped or becomes
                // null.
                if (!object.ReferenceEquals(_trackMap.MapDataSource, map)) // map has changed
                {
                    _trackMap.MapDataSource = map;

                    _txtNoTrackMap.IsHidden = map != null;

                    // Each icon is shown only when its toggle is enabled and a map exists.
                    _modeText.IsHidden = (!ComponentParams.ShowMapModeToggle || map == null);
                    _labelModeText.IsHidden = (!ComponentParams.ShowLabelModeToggle || map == null);
                    _labelSizeText.IsHidden = (!ComponentParams.ShowLabelModeToggle || map == null);

                    // The name text uses the fullest form the data allows: name, variation and
                    // length; else name and length; else "Unknown Track" with a positive length;
                    // else empty. With no track data the previous text stays.
                    if (telemetry.Track != null)
                    {
                        if (!string.IsNullOrEmpty(telemetry.Track.VariationName))
                            _text.Value = $"{telemetry.Track.TrackName} {telemetry.Track.VariationName} ({telemetry.Track.TrackLength}m)";
                        else if (!string.IsNullOrEmpty(telemetry.Track.TrackName))
                            _text.Value = $"{telemetry.Track.TrackName} ({telemetry.Track.TrackLength}m)";
                        else if (telemetry.Track.TrackLength > 0)
                            _text.Value = $"Unknown Track ({telemetry.Track.TrackLength}m)";
                        else
                            _text.Value = string.Empty;
                    }

                    if (map != null)
                    {
                        _txtTrackGeneration.IsHidden = true;
                        _txtTrackGenerationProgress.IsHidden = true;
                    }
                }

                // These flags and the race check are recomputed on every call and passed with the
                // car, race order and spectated driver so the map entity can place the markers.
                bool bPositionalSmoothing = mapGenerator?.UsePositionalSmoothing == true;
                bool usesTrackCoords = telemetry.GameCapabilities.HasFlag(GameCapabilities.UsesTrackCoords) == true;
                bool usesClasses = telemetry.GameCapabilities.HasFlag(GameCapabilities.Driver_UsesClasses) == true;
                bool isRace = telemetry.SessionInfo.SessionType == SessionTypes.Race;

                _trackMap.UpdateMarkers(telemetry.Car, telemetry.RaceOrder, telemetry.SpectatedDriver, isRace, bPositionalSmoothing, usesTrackCoords, usesClasses);

                // With no map, a generator that exists shows its heading and status line in place
                // of the no-map text, and a null status becomes empty. With no generator, only the
                // no-map text shows.
                if (map == null)
                {
                    if (mapGenerator != null)
                    {
                        if (!mapGenerator.IsGenerating)
                        {
                            // generation Helper is started, but map generation has not started yet.
                            _txtTrackGeneration.Value = "Track Map Generator";
                        }
                        else
                        {
                            _txtTrackGeneration.Value = "Generating Track Map";
                        }

                        _txtTrackGenerationProgress.Value = mapGenerator.Status ?? "";

                        _txtNoTrackMap.IsHidden = true;
                        _txtTrackGeneration.IsHidden = false;
                        _txtTrackGenerationProgress.IsHidden = false;
                    }
                    else
                    {
                        // generation Helper is not running, but no map is available.
                        _txtTrackGeneration.IsHidden = true;
                        _txtTrackGenerationProgress.IsHidden = true;
                        _txtNoTrackMap.IsHidden = false;
                    }
                }
                else
                {
                    _txtTrackGeneration.IsHidden = true;
                    _txtTrackGenerationProgress.IsHidden = true;
                }
            }
            finally
            {
                lock (_lock)
                    _bUpdating = false;
            }
        }

        /// <summary>
        /// Draws the background first, so the element list, rendered at the same position, lies on
        /// top of it.
        /// </summary>
        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            if (IsHidden) return;

            float x = X;
            float y = Y;

            _background.Render(canvas, x, y);

            Render(canvas, x, y);
        }

        /// <summary>
        /// The view mode sets the map entity's AutoTrack and AutoOrient flags and the mode glyph.
        /// Full map clears both flags, both player modes set AutoTrack, and only the player
        /// orientation mode also sets AutoOrient. A mode no case matches leaves the previous
        /// settings.
        /// </summary>
        private void UpdateMapModeIcon()
        {
            switch (ComponentParams.MapViewMode)
            {
                case TrackMapViewMode.FullMap:
                    _trackMap.AutoTrack = false;
                    _trackMap.AutoOrient = false;
                    _modeText.Value = FontAwesomeGlyphs.map_marked;
                    break;

                case TrackMapViewMode.TrackPlayer_NoOrientation:
                    _trackMap.AutoTrack = true;
                    _trackMap.AutoOrient = false;
                    _modeText.Value = FontAwesomeGlyphs.crosshairs;
                    break;

                case TrackMapViewMode.TrackPlayer_PlayerOrientation:
                    _trackMap.AutoTrack = true;
                    _trackMap.AutoOrient = true;
                    _modeText.Value = FontAwesomeGlyphs.location_arrow;
                    break;
            }

            // Name limits are 0, 3 or 10 characters. None hides the size overlay by clearing its
            // glyph and angle, and the all-driver modes use the larger 48 font for the icon.
            switch (ComponentParams.DriverLabelMode)
            {
                case TrackMapLabelMode.None:
                    _trackMap.MaxNameChars = 0;
                    _trackMap.ShowOpponentNames = false;

                    _labelModeText.Value = FontAwesomeGlyphs.user_alt_slash;
                    _labelModeText.FontSize = 40;

                    _labelSizeText.Value = string.Empty;
                    _labelSizeText.Angle = 0;
                    break;

                case TrackMapLabelMode.PlayerLeader_Short:
                    _trackMap.MaxNameChars = 3;
                    _trackMap.ShowOpponentNames = false;

                    _labelModeText.Value = FontAwesomeGlyphs.user;
                    _labelModeText.FontSize = 40;

                    _labelSizeText.Value = FontAwesomeGlyphs.compress_alt;
                    _labelSizeText.Angle = 45;
                    break;

                case TrackMapLabelMode.PlayerLeader_Long:
                    _trackMap.MaxNameChars = 10;
                    _trackMap.ShowOpponentNames = false;

                    _labelModeText.Value = FontAwesomeGlyphs.user;
                    _labelModeText.FontSize = 40;

                    _labelSizeText.Value = FontAwesomeGlyphs.expand_alt;
                    _labelSizeText.Angle = 45;
                    break;

                case TrackMapLabelMode.All_Short:
                    _trackMap.MaxNameChars = 3;
                    _trackMap.ShowOpponentNames = true;

                    _labelModeText.Value = FontAwesomeGlyphs.users;
                    _labelModeText.FontSize = 48;

                    _labelSizeText.Value = FontAwesomeGlyphs.compress_alt;
                    _labelSizeText.Angle = 45;
                    break;

                case TrackMapLabelMode.All_Long:
                    _trackMap.MaxNameChars = 10;
                    _trackMap.ShowOpponentNames = true;

                    _labelModeText.Value = FontAwesomeGlyphs.users;
                    _labelModeText.FontSize = 48;

                    _labelSizeText.Value = FontAwesomeGlyphs.expand_alt;
                    _labelSizeText.Angle = 45;
                    break;
            }
        }

        /// <summary>
        /// Clicks are tested against the icon rectangles in the entities' coordinates, and a hidden
        /// icon ignores clicks. A hit advances the mode and returns true without passing the click
        /// on.
        /// </summary>
        public override bool HandleClick(int clickX, int clickY)
        {
            if (!_modeText.IsHidden)
            {
                var modeIcon = SKRect.Create(_modeText.X, _modeText.Y, _modeText.Width, _modeText.Height);
                if (modeIcon.Contains(clickX, clickY))
                {
                    // Moves to the next numeric enum value and wraps to FullMap once the next
                    // value is not defined.
                    if (Enum.IsDefined(typeof(TrackMapViewMode), (int)ComponentParams.MapViewMode + 1))
                        ComponentParams.MapViewMode = (TrackMapViewMode)((int)ComponentParams.MapViewMode + 1);
                    else
                        ComponentParams.MapViewMode = TrackMapViewMode.FullMap;

                    UpdateMapModeIcon();
                    return true;
                }
            }

            if (!_labelModeText.IsHidden)
            {
                var labelIcon = SKRect.Create(_labelModeText.X, _labelModeText.Y, _labelModeText.Width, _labelModeText.Height);
                if (labelIcon.Contains(clickX, clickY))
                {
                    if (Enum.IsDefined(typeof(TrackMapLabelMode), (int)ComponentParams.DriverLabelMode + 1))
                        ComponentParams.DriverLabelMode = (TrackMapLabelMode)((int)ComponentParams.DriverLabelMode + 1);
                    else
                        ComponentParams.DriverLabelMode = TrackMapLabelMode.None;

                    // In games without driver classes, landing on either all-driver mode resets it
                    // to None. After Reset the capabilities are None, so these modes stay
                    // unavailable until the next Update.
                    if (!_lastGameCapabilities.HasFlag(GameCapabilities.Driver_UsesClasses))
                    {
                        if (ComponentParams.DriverLabelMode == TrackMapLabelMode.All_Long || ComponentParams.DriverLabelMode == TrackMapLabelMode.All_Short)
                        {
                            ComponentParams.DriverLabelMode = TrackMapLabelMode.None;
                        }
                    }

                    UpdateMapModeIcon();
                    return true;
                }
            }

            // Clicks outside both icons go to the base handler.
            return base.HandleClick(clickX, clickY);
        }
    }
}
