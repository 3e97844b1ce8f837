/*
 * Draws a track outline with one marker per driver, plus optional auto-zoom and auto-rotation
 * around the focused driver. UpdatePath turns the map definition into map, joker and finish-line
 * paths and swaps them in under a lock. The previous paths go onto a disposal queue instead of
 * being disposed at once. UpdateMarkers fills a fixed pool of markers from driver telemetry,
 * records the focused driver's heading and speed, and disposes at most one queued path per call.
 * Render copies the current paths under the same lock, fits or zooms the map, draws it, then draws
 * the other markers and the focused marker last.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SkiaSharp;
using TelemetryRendering.Components.TrackMapping;
using TelemetryInterfaces.TrackMapping;

namespace TelemetryRendering.LayoutEntities
{
    public class TrackMapEntity : ILayoutEntity
    {
        /// <summary>
        /// Number of pool entries written by the last UpdateMarkers; Render draws only indexes
        /// below this.
        /// </summary>
        private int _numMarkers = 0;
        /// <summary>
        /// Fixed pool of 64 markers reused every update; drivers past index 63 get no marker.
        /// </summary>
        private TrackMapMarker[] _markers = new TrackMapMarker[64];

        /// <summary>
        /// Focused driver's marker, drawn last and used as the auto-track pivot; it is assigned
        /// only when a focused driver is found and is never reset to null here.
        /// </summary>
        private TrackMapMarker _playerMarker = null;
        private float _autoOrientAngle = 0;
        private decimal _autoTrackSpeedKPH = 0;

        /// <summary>
        /// Speed-to-zoom mapping for auto-track: below 60 kph the zoom is 2, above 200 kph it is
        /// 1.25, and it falls linearly in between.
        /// </summary>
        private readonly decimal  _autoTrackMinSpeed = 60;
        private readonly float    _autoTrackMinSpeedZoom = 2;
        private readonly decimal  _autoTrackMaxSpeed = 200;
        private readonly float    _autoTrackMaxSpeedZoom = 1.25f;

        /// <summary>
        /// Union of map and joker bounds, widened by 80 units on each side; Render uses it for the
        /// fit zoom and the default centre.
        /// </summary>
        private SKRect _backingStore_mapBounds = SKRect.Empty;

        /// <summary>
        /// Guards the path and bounds fields and the disposal queue; readers copy the references
        /// while holding it and draw outside it.
        /// </summary>
        private object _lock = new object();
        private SKPath _backingStore_mapPath = new SKPath();
        private SKPath _backingStore_jokerPath = new SKPath();
        private SKPath _backingStore_finishLinePath = new SKPath();
        private SKPoint _finishLineCenter = SKPoint.Empty;
        private float _finishLineRotation = 0;
        /// <summary>
        /// Replaced paths wait here so that a Render which copied an old reference just before a
        /// swap can still draw with it. Disposal only starts once more than a second has passed
        /// since the last swap.
        /// </summary>
        private List<SKPath> _pathsToDispose = new List<SKPath>();
        private DateTime _pathsToDisposeLastUpdatedUTC = DateTime.UtcNow;

        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; } = 64;
        public float Height { get; set; } = 64;
        public float Angle { get; set; } = 0; // not used by renderer. All entities need these properties though
        public SKColor? Tint { get; set; } = null; // not used by renderer. All entities need these properties though
        public bool ShowOpponentNames { get; set; } = true;
        public bool Visible { get; set; } = true;
        /// <summary>
        /// A value of 0 hides names, up to 3 uses the short name and larger values use the full
        /// name; it also sets the width of the label box.
        /// </summary>
        public int MaxNameChars { get; set; } = 3;

        public bool AutoTrack { get; set; } = false;
        public bool AutoOrient { get; set; } = false;

        private TrackMapDefinition _trackMap { get; set; }
        public TrackMapDefinition MapDataSource
        {
            get
            {
                return _trackMap;
            }
            set
            {
                _trackMap = value;
                // Assigning a source rebuilds the paths immediately; assigning null leaves the
                // previous paths in place because UpdatePath returns early.
                UpdatePath();
            }
        }

        public TrackMapEntity(float x, float y, float width, float height, SKColor? tint = null)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            Tint = tint;

            // Pre-filling the pool lets UpdateMarkers write into any slot without null checks.
            for (int i = 0; i < _markers.Length; i++)
            {
                _markers[i] = new TrackMapMarker();
            }

        }

        /// <summary>
        /// Builds all new geometry on the side and publishes it in one locked swap, so readers
        /// never see a half-built set of paths.
        /// </summary>
        public void UpdatePath()
        {
            SKPath newPath = new SKPath();
            SKPath newJokerPath = new SKPath();
            SKPath newFinishLinePath = new SKPath();
            SKRect newMapBounds = SKRect.Empty;

            var map = _trackMap;

            if (map == null) return;

            // Flip multipliers mirror the game's X and Z; UpdateMarkers applies the same signs to
            // raw driver positions so markers line up with the outline.
            int xMul = (map.options.flipX ? -1 : 1);
            int zMul = (map.options.flipY ? -1 : 1);
            // Pairs x[i] with z[i] using the shorter list's length, so unmatched extra values are
            // dropped; empty lists give an empty polygon. Game Z becomes screen Y.
            SKPoint[] ToPoly(TrackMap_Path map)
            {
                int count = Math.Min(map.x.Count, map.z.Count);
                if (count <= 0) return Array.Empty<SKPoint>();
                SKPoint[] arr = new SKPoint[count];
                for (int i = 0; i < count; i++) arr[i] = new SKPoint(map.x[i] * xMul, map.z[i] * zMul);
                return arr;
            }

            // Adds the polyline open (close = false); its bounds seed the combined bounds.
            newPath.AddPoly(ToPoly(map.map), false);
            newMapBounds = newPath.Bounds;

            if (map.joker?.map != null)
            {
                newJokerPath.AddPoly(ToPoly(map.joker.map), false);
                // An empty joker path is skipped so it cannot disturb the map bounds.
                if (newJokerPath.Bounds != SKRect.Empty)
                {
                    newMapBounds.Union(newJokerPath.Bounds);
                }
            }

            if (map.finishLine != null)
            {
                _finishLineCenter = new SKPoint(map.finishLine.x * xMul, map.finishLine.z * zMul);

                var flLeft = _finishLineCenter;
                flLeft.Offset(-32, 0);  //offset ends to the left....
                var flRight = _finishLineCenter;
                flRight.Offset(32, 0); //offset ends to the right

                // Builds a 64-unit horizontal segment centred on the line; the rotation is not
                // applied here and is passed separately to DrawTrackMap.
                newFinishLinePath.AddPoly(new[] { flLeft, flRight }, false);
                _finishLineRotation = map.finishLine.rotation;

                // Each flipped axis mirrors the angle, so 30 becomes 330; when both axes are
                // flipped, 30 becomes 330 and then 30 again.
                if (xMul < 0)
                {
                    _finishLineRotation = 360f - _finishLineRotation;  //I hate trig.;
                }
                if (zMul < 0)
                {
                    _finishLineRotation = 360f - _finishLineRotation;  //I hate trig.;
                }
            }
            // With a margin of 80 units on every side, a map 1000 units wide is fitted as 1160.
            newMapBounds.Inflate(80f, 80f);

            // The old paths are queued rather than disposed because a concurrent Render may still
            // be drawing them outside the lock.
            lock (_lock)
            {
                _pathsToDispose.Add(_backingStore_mapPath);
                _pathsToDispose.Add(_backingStore_jokerPath);
                _pathsToDispose.Add(_backingStore_finishLinePath);

                // Restarts the one-second wait before any queued path may be disposed.
                _pathsToDisposeLastUpdatedUTC = DateTime.UtcNow;

                _backingStore_mapPath = newPath;
                _backingStore_jokerPath = newJokerPath;
                _backingStore_finishLinePath = newFinishLinePath;
                _backingStore_mapBounds = newMapBounds;
            }
        }

        /// <summary>
        /// Drivers are read in array order: index 0 is treated as the leader in races, and the
        /// first null entry ends the list.
        /// </summary>
        public void UpdateMarkers(
            TelemetryEngine.Telemetry.Car playerCar,
            TelemetryEngine.Telemetry.Driver[] drivers,
            TelemetryEngine.Telemetry.Driver spectatedDriver,
            bool bIsRace,
            bool bSmoothMarkerPos,
            bool bUseLapProgress,
            bool bCanShowOpponentNames)
        {
            // Without a map, the markers and _numMarkers keep their previous values.
            if (_trackMap == null) return;

            int xMul = (_trackMap.options.flipX ? -1 : 1);
            int zMul = (_trackMap.options.flipY ? -1 : 1);
            int numMarkers = 0;

            SKPath localPath = null;
            // Each call disposes only the oldest queued path, so the three paths retired by one
            // UpdatePath need at least three calls after the one-second wait.
            lock (_lock)
            {
                localPath = _backingStore_mapPath;
                if (_pathsToDispose.Count > 0)
                {
                    if (DateTime.UtcNow.Subtract(_pathsToDisposeLastUpdatedUTC).TotalSeconds > 1)
                    {
                        _pathsToDispose[0].Dispose();
                        _pathsToDispose.RemoveAt(0);
                    }
                }
            }
            int pathNumPoints = localPath?.PointCount ?? 0;

            int numDrivers = Math.Min(drivers.Length, _markers.Length);
            for (int i = 0; i < numDrivers; i++)
            {
                // Entries after the first null are ignored, so drivers must be packed at the front
                // of the array.
                if (drivers[i] == null)
                {
                    break;
                }

                numMarkers++;
                // In lap-progress mode the percentage picks a point along the already-flipped
                // path: with 500 points, 37.5% gives index 187, and 100% gives 500, which is
                // clamped to 499.
                if (bUseLapProgress)
                {
                    if (localPath != null && pathNumPoints > 0)
                    {
                        _markers[i].IsHidden = false;
                        int pathIndex = (int)((decimal)pathNumPoints * (drivers[i].LapProgressPct / 100));
                        if (pathIndex <= 0)
                            pathIndex = 0;
                        else if (pathIndex >= pathNumPoints)
                            pathIndex = pathNumPoints - 1;

                        _markers[i].UpdateMarkerPos(localPath[pathIndex].X, localPath[pathIndex].Y, bSmoothMarkerPos);
                    }
                    else
                    {
                        // With no path points there is nowhere to place the marker, so it is
                        // hidden.
                        _markers[i].IsHidden = true;
                    }

                }
                else
                {
                    _markers[i].IsHidden = false;
                    // Raw world coordinates get the same flips that were applied to the path.
                    _markers[i].UpdateMarkerPos(drivers[i].X * xMul, drivers[i].Z * zMul, bSmoothMarkerPos);
                }

                _markers[i].Position = drivers[i].CurrentPosition;
                _markers[i].IsLeader = bIsRace && i == 0;
                _markers[i].IsInPits = drivers[i].InPits;
                _markers[i].IsRace = bIsRace;

                // The spectated driver is focused; when nobody is spectated, the player is focused
                // instead.
                if ((spectatedDriver == null && drivers[i].IsPlayer) || drivers[i] == spectatedDriver)
                {
                    _markers[i].IsFocused = true;
                    // The focused driver's name is shown regardless of the opponent-name flags.
                    _markers[i].DriverName = (MaxNameChars <= 3 ? drivers[i].DriverNameShort : drivers[i].DriverName);
                    _playerMarker = _markers[i];

                    // The player's heading and speed come from playerCar; any other focused
                    // driver's come from that driver's own Car.
                    if (drivers[i].IsPlayer && playerCar != null)
                    {
                        if (AutoOrient)
                        {
                            // When Y is flipped the heading is turned by 180 degrees: 270 becomes
                            // 90.
                            _autoOrientAngle = (zMul < 0 ? (playerCar.OrientationDeg + 180) % 360 : playerCar.OrientationDeg);
                        }

                        if (AutoTrack)
                        {
                            _autoTrackSpeedKPH = playerCar.SpeedKPH;
                        }
                    }
                    else
                    {
                        if (AutoOrient)
                        {
                            _autoOrientAngle = (zMul < 0 ? (drivers[i].Car.OrientationDeg + 180) % 360 : drivers[i].Car.OrientationDeg);
                        }

                        if (AutoTrack)
                        {
                            _autoTrackSpeedKPH = drivers[i].Car.SpeedKPH;
                        }
                    }
                }
                else
                {
                    _markers[i].IsFocused = false;
                    if (_markers[i].IsLeader)
                    {
                        // The leader's name is always shown, using the same short or full choice
                        // as the focused driver.
                        _markers[i].DriverName = (MaxNameChars <= 3 ? drivers[i].DriverNameShort : drivers[i].DriverName);
                    }
                    else
                    {
                        // An opponent's name is blanked if either show flag is off or MaxNameChars
                        // is 0.
                        _markers[i].DriverName = !bCanShowOpponentNames || !ShowOpponentNames || MaxNameChars == 0
                            ? string.Empty 
                            : (MaxNameChars <= 3 ? drivers[i].DriverNameShort : drivers[i].DriverName);
                    }
                }
            }

            // Counts only the drivers actually processed, because the loop can stop early at a
            // null entry.
            _numMarkers = numMarkers;
        }

        /// <summary>
        /// Draws the marker circle and, when names are allowed, a leader line plus a name box to
        /// the circle's upper right. All sizes are in map units, because the caller's render batch
        /// applies the map zoom.
        /// </summary>
        private void RenderMarker(RenderLayoutSkiaCanvasRendererBase canvas, TrackMapMarker marker, float markerZoom)
        {
            if (marker.IsHidden)
                return;

            // At markerZoom 1 the diameter is 32; at 0.5 it is 24.
            float diameter = Math.Min(32, 48 * markerZoom);  // limit to max of 32
            float fontSize = Math.Max(8, TextEntity.DefaultFontSize * markerZoom); // not too smally  
            // With a font size of 20, the line inset is 10, the line width 5 and the name-box
            // border 2 (2.5 truncated).
            int borderTextOffset = (int)(fontSize * 0.5f);
            int borderTextWidth = Math.Max(1, (int)(fontSize * 0.25f));
            int borderDriverNameOffset = (int)(fontSize * 0.5f);
            int borderDriverNameWidth = Math.Max(1, (int)(fontSize * 0.125f));

            SKRect circleRect = SKRect.Create(marker.X - (diameter / 2), marker.Z - (diameter / 2), diameter, diameter);

            canvas.FillCircle(circleRect, marker.FillColor, marker.BorderColor, 2);

            if (MaxNameChars > 0 && marker.CanDisplayName)
            {
                // Rotating the label by the opposite of the map angle keeps the text upright while
                // the map turns.
                float markerAngle = AutoOrient ? -_autoOrientAngle : 0f;

                using (var transform = canvas.CreateRenderBatch(new SKPoint(marker.X, marker.Z), 1, SKPoint.Empty, markerAngle))
                {
                    using (var TEMP_font = canvas.GetStringPainter(marker.DriverName, TextEntity.Font_Default, fontSize * 1.5f, SKColors.White, true, false))
                    {
                        // Width is counted in characters: MaxNameChars plus 3 in races. In a race
                        // with MaxNameChars 3 and font size 20, this gives 6 × 25 = 150.
                        float width = (marker.IsRace ? 3 : 0) + MaxNameChars;
                        width *= (MaxNameChars <= 3 ? fontSize * 1.25f : fontSize);

                        SKRect rect = SKRect.Create(circleRect.Left + diameter, circleRect.Top - (diameter), width, fontSize * 2f);

                        // The horizontal text scale is measured once and cached on the marker; a
                        // non-null cached value is reused on later frames.
                        if (marker.DriverNameTextScale == null)
                        {
                            SKRect textBounds = canvas.MeasureSimpleText(marker.DriverName, TEMP_font);
                            if (textBounds.Width > rect.Width)
                            {
                                // Text wider than the box is squeezed, with 2% extra, and
                                // truncated to three decimals: a 150-wide box and 200-wide text
                                // give 0.735.
                                marker.DriverNameTextScale = (int)(rect.Width / textBounds.Width * 980) / 1000f;
                            }
                            else
                            {
                                marker.DriverNameTextScale = 1f;
                            }
                        }

                        canvas.DrawLine(circleRect.MidX, circleRect.MidY, rect.Left + borderTextOffset, rect.Bottom - borderTextOffset, marker.FillColor, borderTextWidth);
                        canvas.DrawFilledRectangle(rect, marker.BorderColor, marker.FillColor, borderDriverNameWidth, borderDriverNameOffset, 0);
                        // The painter is created white for measuring, then switched to black
                        // before the text is drawn.
                        TEMP_font.Color = SKColors.Black;
                        TEMP_font.TextScaleX = marker.DriverNameTextScale.Value;
                        canvas.DrawSimpleText(rect, marker.DisplayName, AlignmentMethods.TopLeft, TEMP_font);
                    }
                }
            }
        }

        /// <summary>
        /// The map is drawn in a render batch that pivots, scales, offsets and rotates it into this
        /// element's rectangle.
        /// </summary>
        public void Render(RenderLayoutSkiaCanvasRendererBase canvas, float xOffset, float yOffset)
        {
            if (!Visible) return;

            if (_trackMap == null) return;

            SKPath localPath;
            SKPath jokerPath;
            SKPath finishLinePath;
            SKRect mapBounds;
            // Copies the references under the lock so a concurrent UpdatePath cannot swap them
            // mid-frame.
            lock (_lock)
            {
                localPath = _backingStore_mapPath;
                jokerPath = _backingStore_jokerPath;
                finishLinePath = _backingStore_finishLinePath;
                mapBounds = _backingStore_mapBounds;
            }

            float elemX = X + xOffset;
            float elemY = Y + yOffset;
            float autoZoom = 0;
            float zoomFactor = 0;
            float angle;
            SKRect canvasRect;
            SKPoint pivot, offset;
            float markerZoom;

            if (zoomFactor == 0)
            {
                // The fit zoom is the smaller of the width and height ratios times 0.9: a 300×200
                // element over 1000×500 bounds gives 0.3 versus 0.4, so 0.27.
                float elemZoom = Width / mapBounds.Width;
                float elemZoomY = Height / mapBounds.Height;
                zoomFactor = elemZoom < elemZoomY ? elemZoom : elemZoomY;
                zoomFactor *= 0.9f;
                // The fit zoom is kept in autoZoom so markers can be scaled relative to it when
                // auto-track replaces zoomFactor.
                autoZoom = zoomFactor;
            }

            if (_playerMarker != null && AutoTrack)
            {
                if (_autoTrackSpeedKPH < _autoTrackMinSpeed)
                {
                    zoomFactor = _autoTrackMinSpeedZoom;
                }
                else if (_autoTrackSpeedKPH > _autoTrackMaxSpeed)
                {
                    zoomFactor = _autoTrackMaxSpeedZoom;
                }
                else
                {
                    // between 60 and 200 kph
                    float slowToFastScale = (_autoTrackMinSpeedZoom - _autoTrackMaxSpeedZoom) / (float)(_autoTrackMaxSpeed - _autoTrackMinSpeed);
                    // At 130 kph the slope is 0.75 / 140 ≈ 0.005357, so the zoom is 2 − 70 ×
                    // 0.005357 = 1.625, rounded to four decimals.
                    zoomFactor = (float)Math.Round(_autoTrackMinSpeedZoom - (float)(_autoTrackSpeedKPH - _autoTrackMinSpeed) * slowToFastScale, 4);
                }
            }
            angle = AutoOrient ? _autoOrientAngle : 0f;

            canvasRect = SKRect.Create(elemX, elemY, Width, Height);
            // The pivot is the focused marker when tracking, otherwise the centre of the bounds;
            // the offset moves that point to the element's centre.
            pivot = ((AutoTrack && _playerMarker != null)
                ? new SKPoint(_playerMarker.X, _playerMarker.Z)
                : new SKPoint(mapBounds.MidX, mapBounds.MidY));

            offset = ((AutoTrack && _playerMarker != null) 
                ? new SKPoint(canvasRect.MidX - _playerMarker.X, canvasRect.MidY - _playerMarker.Z) 
                : new SKPoint(canvasRect.MidX - mapBounds.MidX, canvasRect.MidY - mapBounds.MidY));

            // Dividing the fit zoom by the track zoom cancels the extra zoom on markers: with
            // autoZoom 0.27 and zoom 2, markers are drawn at 0.135 in map units.
            markerZoom = !AutoTrack
                ? 1f
                : autoZoom / zoomFactor;

            using (var pivotScope = canvas.CreateRenderBatch(pivot, zoomFactor, offset, angle))
            {
                // The map goes down first so that every marker is drawn over it.
                canvas.DrawTrackMap(localPath, jokerPath, _finishLineRotation, _finishLineCenter, finishLinePath);

                // Drawing in reverse puts lower indexes, including the leader at 0, on top; the
                // focused marker is skipped here and drawn last.
                for (int i = _numMarkers - 1; i >= 0; i--)
                {
                    if (!_markers[i].IsFocused)
                    {
                        RenderMarker(canvas, _markers[i], markerZoom);
                    }
                }

                if (_playerMarker != null)
                {
                    RenderMarker(canvas, _playerMarker, markerZoom);
                }
            }
        }
    }
}
