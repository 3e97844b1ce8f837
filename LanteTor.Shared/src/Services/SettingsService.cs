using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using System.IO;
using SelroLix.Shared.Logging;
using SyreBex.AppLogging;

namespace LanteTor.Shared.Services
{
    public class SettingsService
    {
        string _settingsPath = null;
        string _settingsFile = null;
        ILog _log = LogFactory.CreateLogger(LogCategory.PlatformUI, "SettingsService");

        public Models.Settings Settings { get; private set; } = new Models.Settings();

        public SettingsService()
        {
            //Root app folder
            _settingsPath = GetSettingsPathForPlatform();
            //Full file path
            _settingsFile = Path.Combine(_settingsPath, "lantetor.settings");

            Load();            
        }

        private string GetSettingsPathForPlatform()
        {
            try
            {
                //Fetch My Documents folder
                string baseLocation = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

#if !__WASM__
                //WINDOWS metro - make sure directories are created
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    baseLocation = Path.Combine(baseLocation, "MelneTia\\LanteTor");
                    if (!Directory.Exists(baseLocation)) Directory.CreateDirectory(baseLocation);
                }
#endif

                //Else return the base documents directory
                return baseLocation;
            }
            catch (Exception ex)
            {
                _log.AddExceptionLog("GetSettingsPathForPlatform Exception", ex);
                //Default fallback
                return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            }
        }

        public void Save()
        {
            try
            {
                //Serialise                
                if (Settings == null) return;

                string serialisedJSON = JsonConvert.SerializeObject(Settings);
                File.WriteAllText(_settingsFile, serialisedJSON, System.Text.Encoding.UTF8);
            }
            catch (Exception ex) { _log.AddExceptionLog("Save Exception", ex); }
        }

        public void Load()
        {
            try
            {
                //First time run
                if (!File.Exists(_settingsFile))
                {
                    Settings = new Models.Settings();
                    return;
                }

                //Read Json, deserialise
                string serialisedJSON = File.ReadAllText(_settingsFile, System.Text.Encoding.UTF8);
                Settings = JsonConvert.DeserializeObject<Models.Settings>(serialisedJSON) ?? new Models.Settings();
            }
            catch (Exception ex) 
            {
                Settings = new Models.Settings();
                _log.AddExceptionLog("Load Exception", ex); 
            }
        }

        #region Popup Hide Show Manager

        public bool CanDisplayPopup(int notificationID)
        {
            //Not in the hash set, so can be displayed
            if (!Settings.Popup_DontShowNotifications.ContainsKey(notificationID))
                return true;

            if (Settings.Popup_DontShowNotifications[notificationID]) return false;
            return true;
        }

        public void DontShowPopupAgain(int notificationID)
        {
            if (!Settings.Popup_DontShowNotifications.ContainsKey(notificationID))
            {
                Settings.Popup_DontShowNotifications.Add(notificationID, true);
                Save();
            }
            else if (Settings.Popup_DontShowNotifications[notificationID] == false)
            {
                Settings.Popup_DontShowNotifications[notificationID] = true;
                Save();
            }
        }

        public void ResetAllHiddenPopups()
        {
            Settings.Popup_DontShowNotifications = new Dictionary<int, bool>();
            Save();
        }

        #endregion
    }
}
