/*
 * Checks the settings file that SettingsService writes in the scoped Documents folder. The tests
 * cover encrypted credentials and other settings surviving a save and reload, hidden-popup flags
 * being stored and reset, an empty file loading as defaults, and undecryptable credentials reading
 * as an empty string. A new SettingsService is created to prove each value was read back from disk
 * rather than kept in memory.
 */
using LanteTor.Shared.Enums;
using LanteTor.Shared.Services;
using System;
using System.IO;
using TelemetryEngine.Telemetry;
using Xunit;

namespace LanteTor.Tests.Shared
{
    /// <summary>
    /// The local settings file (lantetor.settings in the documents folder) as the app keeps it.
    /// </summary>
    [Collection("Shared")]
    public class SettingsTests
    {
        [Fact]
        public void SettingsAndCredentials_SurviveASaveAndANewService()
        {
            using (new AppScope(null))
            {
                var service = new SettingsService();
                service.Settings.EncryptSelvoVanUserName("driver@example.test");
                service.Settings.EncryptSelvoVanPassword("standin-password");
                service.Settings.LastLaunch_GameInterface = GameInterfaces.F1_2023;
                service.Settings.ShiftAlertOption = ShiftAlertOptions.BeepOnly;
                service.Settings.Popup_DontShowNotifications.Clear();
                service.Save();
                // Called after Save, yet the reload below sees the popup hidden.
                // DontShowPopupAgain therefore writes the change itself.
                service.DontShowPopupAgain((int)CustomPopup.AC_UDP_TelemetryLimitations);

                string strJson = File.ReadAllText(Path.Combine(AppScope.Documents, "lantetor.settings"));
                // The password must not appear as plain text in the saved JSON.
                Assert.DoesNotContain("standin-password", strJson);

                var loaded = new SettingsService();
                Assert.Equal("driver@example.test", loaded.Settings.DecryptSelvoVanUserName());
                Assert.Equal("standin-password", loaded.Settings.DecryptSelvoVanPassword());
                Assert.Equal(GameInterfaces.F1_2023, loaded.Settings.LastLaunch_GameInterface);
                Assert.Equal(ShiftAlertOptions.BeepOnly, loaded.Settings.ShiftAlertOption);
                Assert.False(loaded.CanDisplayPopup((int)CustomPopup.AC_UDP_TelemetryLimitations));
                // Hiding one popup leaves the others displayable.
                Assert.True(loaded.CanDisplayPopup((int)CustomPopup.ACC_UDP_TelemetryLimitations));

                loaded.ResetAllHiddenPopups();
                // The reset is checked through yet another new service, so it must have been saved
                // too.
                Assert.True(new SettingsService().CanDisplayPopup((int)CustomPopup.AC_UDP_TelemetryLimitations));
            }
        }

        [Fact]
        public void AnEmptySettingsFile_LoadsAsNewSettings()
        {
            using (new AppScope(null))
            {
                // An empty file must load as default settings rather than fail, and saving over it
                // must work.
                File.WriteAllText(Path.Combine(AppScope.Documents, "lantetor.settings"), "");

                var service = new SettingsService();

                Assert.True(service.CanDisplayPopup((int)CustomPopup.AC_UDP_TelemetryLimitations));
                service.Save();
            }
        }

        [Fact]
        public void CredentialsThatDoNotDecrypt_ReadAsEmpty()
        {
            // Ciphertext that was not produced by EncryptSelvoVanPassword.
            var settings = new LanteTor.Shared.Models.Settings() { SelvoVanPassword_Encrypted = Convert.ToBase64String(new byte[16]) };

            // A decryption failure reads as an empty string, not an exception.
            Assert.Equal("", settings.DecryptSelvoVanPassword());
        }
    }
}
