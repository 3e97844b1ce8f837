/*
 * Supplies a track map for the current game and track, loading a stored map when one exists and
 * otherwise recording the player's laps to build one. Update caches the game and track under a
 * lock and reloads the map when the game, map reference or track length changes. While no map is
 * loaded and position data exists, Update feeds each frame to a per-lap recorder. A finished lap
 * is turned into a map on a worker task, which saves it and sets Map, and that ends generation.
 */
namespace TelemetryRendering.ComponentHelpers;

using TelemetryEngine.Telemetry;
using TelemetryInterfaces.Helpers;
using TelemetryInterfaces.TrackMapping;

public class TrackMapGenerator : IComponentHelper_TrackMapGenerator
{
    #region IMapGenerator

    public string Status { get; private set; } = "";
    public byte SamplesPerMeter { get; set; } = 1;
    public TrackMapDefinition Map { get; private set; }
    public bool IsGenerating { get; private set; }
    /// <summary>
    /// True only for four interfaces, based on the interface cached by the last Update; before any
    /// Update it is false.
    /// </summary>
    public bool UsePositionalSmoothing
    {
        get
        {
            lock (_lock)
            {
                return _lastGameInterface switch
                {
                    GameInterfaces.AUTOMOBILISTA or
                    GameInterfaces.AMS2 or
                    GameInterfaces.PROJECT_CARS_1 or
                    GameInterfaces.RF2 => true,

                    _ => false
                };
            }
        }
    }
    #endregion

    #region Lap Recording

    /// <summary>
    /// -1 means no lap has been recorded yet; UpdateForGeneration only accepts lap numbers above
    /// zero.
    /// </summary>
    private int _currentLapNum = -1;
    private ITrackMapGeneratorLap _currentLap;

    #endregion

    #region Cached Telemetry

    private object _lock = new();
    private GameInterfaces? _lastGameInterface = null;
    private Track _lastTrack = null;
    private GameCapabilities _lastGameCapabilities = (GameCapabilities)0;
    private bool _bHasPlayerLocation = true;
    private bool _bHasLapDistance = true;

    #endregion

    #region Helpers

    /// <summary>
    /// Returns the (flipX, flipY) defaults applied to loaded maps. The seven listed interfaces flip
    /// X only, and all others flip neither.
    /// </summary>
    public static (bool, bool) GetDefaultFlipOptions(GameInterfaces gameInterface)
    {
        return gameInterface switch
        {
            GameInterfaces.IRACING => (true, false),
            GameInterfaces.AUTOMOBILISTA or GameInterfaces.AMS2 or GameInterfaces.PROJECT_CARS_1 or GameInterfaces.RF2 or GameInterfaces.PROJECT_CARS_3 or GameInterfaces.Kart_Kraft => (true, false),
            _ => (false, false),
        };
    }

    #endregion

    #region Implementation

    private bool _bUpdating = false;
    /// <summary>
    /// Set by Reset; the lap recorder is then dropped at the start of the next Update, under the
    /// lock.
    /// </summary>
    private bool _bResetCurrentLapRequired = false;

    public void Update(Telemetry telemetry)
    {
        bool bNeedsMapRefresh = false;
        bool rActiveGeneration = false;
        string localFilePath = null;

        try
        {
            // copy/cache basic telemetry

            lock (_lock)
            {
                // If an Update is already running, this call returns at once and skips the frame.
                if (_bUpdating)
                {
                    return;
                }

                _bUpdating = true;

                if (_bResetCurrentLapRequired)
                {
                    _currentLap = null;
                    _bResetCurrentLapRequired = false;
                }

                // No cached game yet, or a change of game, map reference or track length, triggers
                // a map reload. For example, the same game and reference with a length going from
                // 4000 to 4200 reloads.
                if (!this._lastGameInterface.HasValue || this._lastGameInterface.Value != telemetry.GameInterface || _lastTrack?.TrackMapReference != telemetry.Track.TrackMapReference || _lastTrack?.TrackLength != telemetry.Track.TrackLength)
                {
                    bNeedsMapRefresh = true;

                    this._lastGameInterface = telemetry.GameInterface;
                    this._lastGameCapabilities = telemetry.GameCapabilities;
                    this._lastTrack = telemetry.Track;
                    this._bHasPlayerLocation = telemetry.GameCapabilities.HasFlag(GameCapabilities.PlayerLocation);
                    this._bHasLapDistance = telemetry.GameCapabilities.HasFlag(GameCapabilities.LapDistance);
                    localFilePath = _lastTrack?.TrackMapReference;
                }

                // base update active Map generation?
                rActiveGeneration = (this._lastTrack != null && this._bHasPlayerLocation);
            }

            // are we totally dependent on the generator?
            if (bNeedsMapRefresh)
            {
                TrackMapDefinition rMap = null;
                // check for cached [current] generation?
                if (!string.IsNullOrEmpty(localFilePath))
                {
                    // The embedded resource copy is tried first, and the local file is read only
                    // when the resource gives no map.
                    rMap = TrackMapDefinition.Load(localFilePath.AsTrackMapEmbeddedResourcePath());
                    if (rMap == null)
                    {
                        rMap = TrackMapDefinition.Load(localFilePath.AsTrackMapLocalFilePath());
                        // For these games, a locally saved map whose first x and z values are
                        // equal is discarded, so a new map gets recorded instead.
                        if ((rMap?.map != null)
                            && rMap.map.x.Count > 0 && rMap.map.z.Count > 0 && rMap.map.x[0] == rMap.map.z[0])
                        {
                            // ignore original telemetry map data for these games
                            if (telemetry.GameInterface == GameInterfaces.AUTOMOBILISTA || telemetry.GameInterface == GameInterfaces.AMS2
                                    || telemetry.GameInterface == GameInterfaces.PROJECT_CARS_1 || telemetry.GameInterface == GameInterfaces.RF2
                                    || telemetry.GameInterface == GameInterfaces.Kart_Kraft) {
                                rMap = null;
                            }
                        }
                        // For this interface, the saved flip options are replaced by the
                        // GetDefaultFlipOptions values.
                        if (rMap?.options != null && telemetry.GameInterface == GameInterfaces.PROJECT_CARS_3)
                        {
                            // Reset the file saved option files to whatever we have as (good) default...
                            (rMap.options.flipX, rMap.options.flipY) = GetDefaultFlipOptions(telemetry.GameInterface);
                        }
                    }
                }
                this.Map = rMap;
            }

            // Generation runs only while no map is loaded and the track and the player location
            // capability are known.
            this.IsGenerating = (this.Map == null && rActiveGeneration) ? UpdateForGeneration(telemetry) : false;

            // expose ?
            if (this.Map == null && this.IsGenerating)
            {
                Status = this._currentLap?.Status ?? "";
            }
            else
            {
                Status = "";
            }
        }
        finally
        {
            // The flag is always cleared here, even when loading or generation throws, so later
            // Updates are not blocked.
            lock (_lock)
            {
                _bUpdating = false;
            }
        }
    }

    /// <summary>
    /// Clears the cached game and track so the next Update reloads the map. The lap recorder itself
    /// is dropped by that Update through the flag.
    /// </summary>
    public void Reset()
    {
        lock (_lock) {
            _lastGameInterface = null;
            _lastTrack = null;
            _lastGameCapabilities = 0;
            _bResetCurrentLapRequired = true;
        }
        Map = null;
    }

    /// <summary>
    /// Feeds the player's data to the current lap recorder and returns whether a map is being
    /// generated. It returns false when spectating, when the race is not racing or finished, or
    /// when there is no player or no lap number above zero.
    /// </summary>
    private bool UpdateForGeneration(Telemetry telemetry)
    {
        if (telemetry.SessionInfo.IsSpectating)
        {
            return false;
        }

        if (telemetry.SessionInfo.RaceState != RaceStates.Racing && telemetry.SessionInfo.RaceState != RaceStates.Finished)
        {
            return false;
        }

        Driver player = telemetry.Player;

        if (player == null)
        {
            return false;
        }

        short currentLapNum = (short) player.CurrentLapNum;
        if (currentLapNum <= 0)
        {
            return false;
        }

        // A negative lap time drops the recorder if it belongs to this lap. A fresh recorder
        // starts once the time is positive again.
        if (player.CurrentLapTime < 0)
        {
            if (_currentLapNum == currentLapNum && _currentLap != null)
            {
                this.DebugLog($"TrackMapGenerator:Update -> Lap {currentLapNum} is being removed, invalid lap time {player.CurrentLapTime}!");
                this._currentLap = null;
            }
            return false;
        }

        if (player.CurrentLapTime == 0)
        {
            return false;
        }

        // On a new lap number, the finished recorder is finalised with the previous lap's time,
        // invalid flag and pit flag. It is then converted on a worker task so the frame is not
        // held up.
        if (currentLapNum != _currentLapNum && _currentLap != null && player.LastLap != null)
        {
            // lap has ended
            ITrackMapGeneratorLap completeLap = _currentLap;
            completeLap.Finalise(player.LastLap.LapTime, player.LastLap.Invalid, player.LastLap.PitIn || player.LastLap.PitOut);
            _currentLap = null;
            _currentLapNum = currentLapNum;
            string trackMapReference = null;
            // The map reference is read under the lock because Update and Reset replace
            // _lastTrack.
            lock (_lock)
            {
                trackMapReference = _lastTrack?.TrackMapReference;
            }
            System.Threading.Tasks.Task.Run(() => { ToTrackMap(completeLap, telemetry.GameInterface, trackMapReference); });
        }

        if (_currentLap == null)
        {
            this.DebugLog($"TrackMapGenerator:Update -> Lap {currentLapNum} generator record is being created!");
            // Without the lap distance capability, the NoTrackInfo recorder is used; otherwise the
            // lap-distance recorder is used.
            if (!_bHasLapDistance)
            {
                _currentLap = new TrackMapGeneratorLap_NoTrackInfo(telemetry, this.SamplesPerMeter);
            }
            else
            {
                _currentLap = new TrackMapGeneratorLap_LapDistance(telemetry, this.SamplesPerMeter);
            }
            _currentLapNum = currentLapNum;
        }

        _currentLap.Update(player);

        return true;
    }

    /// <summary>
    /// Runs on a thread-pool task and skips laps the recorder cannot use. It saves the generated
    /// map when a reference exists, then sets Map, which stops generation on the next Update.
    /// </summary>
    private void ToTrackMap(ITrackMapGeneratorLap lap, GameInterfaces gameInterface, string trackMapReference)
    {
        if (!lap.CanGenerateTrackMap)
        {
            return;
        }

        TrackMapDefinition rMap = lap.ToGeneratedLap(gameInterface);

        if (!string.IsNullOrEmpty(trackMapReference))
        {
            TrackMapDefinition.Save(rMap, trackMapReference.AsTrackMapLocalFilePath());
        }

        this.Map = rMap;
    }

    private void DebugLog(string message)
    {
    }

#endregion
}
