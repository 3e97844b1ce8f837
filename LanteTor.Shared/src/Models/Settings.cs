/*
 * Holds the user settings serialised to JSON with Newtonsoft: last-launch choices, sync options,
 * button maps, screens, relay targets, notification opt-outs and per-window form state. Account
 * credentials are kept only in encrypted Base64 form. The private Encrypt and Decrypt pair wraps
 * SimpleCryptoService with one fixed key and returns an empty string on any exception. Form state
 * lives in a dictionary keyed by window ID that is created on first write.
 */
using SyreBex.Sync;
using LanteTor.Shared.Enums;
using LanteTor.Shared.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces.ButtonMappings;

namespace LanteTor.Shared.Models
{
    public class Settings
    {
        private static readonly string _cryptoPwd = "YOUR_CRYPTO_PASSWORD";

        /// <summary>
        /// Null or empty input returns empty without calling the service. A failed decryption also
        /// gives empty, so callers cannot tell a bad stored value from none.
        /// </summary>
        private static string Decrypt(string encryptedB64String)
        {
            if (string.IsNullOrEmpty(encryptedB64String))
            {
                return string.Empty;
            }

            try
            {
                return SimpleCryptoService.Decrypt(encryptedB64String, _cryptoPwd);
            }
            catch (Exception) { }

            return string.Empty;
        }

        /// <summary>
        /// Unlike Decrypt, null or empty input is passed to the service. Any exception stores an
        /// empty string, which later decrypts as no value.
        /// </summary>
        private static string Encrypt(string unencryptedString)
        {

            try
            {
                return SimpleCryptoService.Encrypt(unencryptedString, _cryptoPwd);
            }
            catch (Exception) { }

            return string.Empty;

        }

        /// <summary>
        /// Attempts to decrypt the SelvoVanUserName_Encrypted property and return the SelvoVan user name
        /// </summary>
        /// <returns></returns>
        public string DecryptSelvoVanUserName()
        {
            return Decrypt(SelvoVanUserName_Encrypted);
        }

        /// <summary>
        /// Encrypts the supplied user name and sets the SelvoVan encrypted user name property
        /// </summary>
        public void EncryptSelvoVanUserName(string userName)
        {
            SelvoVanUserName_Encrypted = Encrypt(userName);
        }

        /// <summary>
        /// Attempts to decrypt the SelvoVanPassword_Encrypted property and return the SelvoVan password
        /// </summary>
        /// <returns></returns>
        public string DecryptSelvoVanPassword()
        {
            return Decrypt(SelvoVanPassword_Encrypted);
        }

        /// <summary>
        /// Encrypts the supplied password and sets the SelvoVan encrypted password property
        /// </summary>
        public void EncryptSelvoVanPassword(string password)
        {
            SelvoVanPassword_Encrypted = Encrypt(password);
        }

        [JsonProperty("DefaultPlayerName")]
        public string DefaultPlayerName { get; set; }

        [JsonProperty("SelvoVanUserName_Encrypted")]
        public string SelvoVanUserName_Encrypted { get; set; } = string.Empty;

        [JsonProperty("SelvoVanPassword_Encrypted")]
        public string SelvoVanPassword_Encrypted { get; set; } = string.Empty;

        [JsonProperty("HasPromptedForReview")]
        public bool HasPromptedForReview { get; set; }

        [JsonProperty("HasPromptedForFirewall")]
        public bool HasPromptedForFirewall { get; set; }

        /// <summary>
        /// The LastLaunch_ values are nullable, so a settings file without them deserialises to
        /// null instead of a default enum or flag.
        /// </summary>
        [JsonProperty("LastLaunch_DashboardID")]
        public Guid? LastLaunch_DashboardID { get; set; }

        [JsonProperty("LastLaunch_GameInterface")]
        public GameInterfaces? LastLaunch_GameInterface { get; set; }

        [JsonProperty("LastLaunch_ConsoleIPAddress")]
        public string LastLaunch_ConsoleIPAddress { get; set; }

        [JsonProperty("LastLaunch_CreateAsRSTXReader")]
        public bool? LastLaunch_CreateAsRSTXReader { get; set; }

        [JsonProperty("LastLaunch_RecordingOption")]
        public RecordingMethods? LastLaunch_RecordingOption { get; set; }

        [JsonProperty("LastLaunch_FormStateProperties")]
        public Dictionary<int, FormStateProperties> LastLaunch_FormStateProperties { get; set; }

        [JsonProperty("LastChangeNotesVersionShown")]
        public string LastChangeNotesVersionShown { get; set; }


        [JsonProperty("ShiftAlertOption")]
        public ShiftAlertOptions ShiftAlertOption { get; set; } = ShiftAlertOptions.All;

        /// <summary>
        /// New settings sync every session type: AllLaps analysis for practice, qualifying and
        /// race, FastestLapOnly for time trial, and None for other sessions.
        /// </summary>
        [JsonProperty("SelvoVanSyncOptions")]
        public SyncOptions SelvoVanSyncOptions { get; set; } = new SyncOptions
        {
            SyncSessionPractice = true,
            SyncSessionQualifying = true,
            SyncSessionRace = true,
            SyncSessionTimeTrial = true,
            SyncSessionOther = true,

            AnalysisModePractice = TelemetryProcessing.Enums.AnalysisSyncMode.AllLaps,
            AnalysisModeQualifying = TelemetryProcessing.Enums.AnalysisSyncMode.AllLaps,
            AnalysisModeRace = TelemetryProcessing.Enums.AnalysisSyncMode.AllLaps,
            AnalysisModeTimeTrial = TelemetryProcessing.Enums.AnalysisSyncMode.FastestLapOnly,
            AnalysisModeOther = TelemetryProcessing.Enums.AnalysisSyncMode.None
        };

        [JsonProperty("ButtonMaps")]
        public List<ButtonMapAssignment> ButtonMaps { get; set; } = new List<ButtonMapAssignment>();

        [JsonProperty("ControlChannelScreens")]
        public List<PhysicalScreen> ControlChannelScreens { get; set; }

        [JsonProperty("TelemetryRelayTargets")]
        public List<TelemetryRelayTarget> TelemetryRelayTargets { get; set; } = new List<TelemetryRelayTarget>();

        [JsonProperty("Popup_DontShowNotifications")]
        public Dictionary<int, bool> Popup_DontShowNotifications { get; set; } = new Dictionary<int, bool>();

        /// <summary>
        /// Has no JsonProperty attribute, but Newtonsoft still serialises public properties by
        /// default, under the property name.
        /// </summary>
        public AdvertSettings Adverts { get; set; }

        public Settings() { }
        /// <summary>
        /// Creates the dictionary on first use, then adds or overwrites the entry for windowID, so
        /// each window keeps only its latest state.
        /// </summary>
        public void SetFormStateProperties(int windowID, FormStateProperties props)
        {
            if (this.LastLaunch_FormStateProperties == null)
            {
                this.LastLaunch_FormStateProperties = new Dictionary<int, FormStateProperties>();
            }
            if (!this.LastLaunch_FormStateProperties.ContainsKey(windowID))
            {
                this.LastLaunch_FormStateProperties.Add(windowID, props);
            }
            else
            {
                this.LastLaunch_FormStateProperties[windowID] = props;
            }
        }

        /// <summary>
        /// Returns null when no dictionary exists yet or the ID has no entry, so callers must treat
        /// null as no saved state.
        /// </summary>
        public FormStateProperties GetFormStateProperties(int launchWindowID)
        {
            if (this.LastLaunch_FormStateProperties == null)
            {
                return null;
            }
            if (!this.LastLaunch_FormStateProperties.ContainsKey(launchWindowID))
            {
                return null;
            }
            return this.LastLaunch_FormStateProperties[launchWindowID];
        }

    }

}
