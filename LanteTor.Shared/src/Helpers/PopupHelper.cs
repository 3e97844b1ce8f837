/*
 * Supplies the text for the app's custom popups and its per-version change notes. Resolve maps a
 * popup kind to localized header, body and button strings and reports through IsResolved whether
 * the popup can be shown. GetChangeNotes returns fixed English notes for a few exact version
 * strings and an empty string for any other.
 */
using System;
using LanteTor.Shared;
using LanteTor.Shared.Enums;

namespace LanteTor.Shared.Helpers
{
    public class PopupHelper
    {
        /// <summary>
        /// Result of Resolve; when IsResolved is false the other properties keep their defaults,
        /// which are empty strings and bOnceOnly false.
        /// </summary>
        public class PopupInfo
        {
            public bool IsResolved { get; set; }
            public bool bOnceOnly { get; set; } = false;
            public string Header { get; set; } = String.Empty;
            public string Text { get; set; } = String.Empty;
            public string ButtonText { get; set; } = String.Empty;
        }

        /// <summary>
        /// Returns an unresolved PopupInfo both for a popup kind without a case and for a listed
        /// kind whose header or description string is null or empty.
        /// </summary>
        public static PopupInfo Resolve(CustomPopup popupType)
        {
            string header = null;
            string text = null;
            // These defaults are the Continue button and once-only display; every case below
            // replaces both with the Close button and bOnceOnly false, so only a new case that
            // leaves them untouched would keep them.
            var but = Strings.Popup_Button_Continue;
            bool bOnceOnly = true;

            switch (popupType)
            {
              case CustomPopup.AnalysisRecommendUseDesktop:
                header = Strings.Popup_AnalysisRecommendUseDesktop_Header;
                text = Strings.Popup_AnalysisRecommendUseDesktop_Description;
                but = Strings.Popup_Button_Close;
                bOnceOnly = false;
                break;

              case CustomPopup.HowToUnhideDashMenu:
                header = Strings.Popup_HowToUnhideDashMenu_Header;
                text = Strings.Popup_HowToUnhideDashMenu_Description;
                but = Strings.Popup_Button_Close;
                bOnceOnly = false;
                break;

              case CustomPopup.SubscribersGetSelroLix:
                header = Strings.Popup_SubscribersGetSelroLix_Header;
                text = Strings.Popup_SubscribersGetSelroLix_Description;
                but = Strings.Popup_Button_Close;
                bOnceOnly = false;
                break;

              case CustomPopup.ChangeDashPagesFromMenu:
                header = Strings.Popup_ChangeDashPagesFromMenu_Header;
                text = Strings.Popup_ChangeDashPagesFromMenu_Description;
                but = Strings.Popup_Button_Close;
                bOnceOnly = false;
                break;

              case CustomPopup.AC_TelemetryLimitations:
                header = Strings.Popup_AC_TelemetryLimitations_Header;
                text = Strings.Popup_AC_TelemetryLimitations_Description;
                but = Strings.Popup_Button_Close;
                bOnceOnly = false;
                break;

              case CustomPopup.ACC_TelemetryLimitations:
                header = Strings.Popup_ACC_TelemetryLimitations_Header;
                text = Strings.Popup_ACC_TelemetryLimitations_Description;
                but = Strings.Popup_Button_Close;
                bOnceOnly = false;
                break;

              case CustomPopup.FM7_TelemetryLimitations:
                header = Strings.Popup_FM7_TelemetryLimitations_Header;
                text = Strings.Popup_FM7_TelemetryLimitations_Description;
                but = Strings.Popup_Button_Close;
                bOnceOnly = false;
                break;

              case CustomPopup.FM8_TelemetryLimitations:
                header = Strings.Popup_FM8_TelemetryLimitations_Header;
                text = Strings.Popup_FM8_TelemetryLimitations_Description;
                but = Strings.Popup_Button_Close;
                bOnceOnly = false;
                break;

              case CustomPopup.GT6_TelemetryLimitations:
                header = Strings.Popup_GT6_TelemetryLimitations_Header;
                text = Strings.Popup_GT6_TelemetryLimitations_Description;
                but = Strings.Popup_Button_Close;
                bOnceOnly = false;
                break;

              // The relay-required popups for the different games all share one generic header and
              // description, so they show identical text.
              case CustomPopup.TelemetryRelayRequired:
                header = Strings.Popup_TelemetryRelayRequired_Header;
                text = Strings.Popup_TelemetryRelayRequired_Description;
                but = Strings.Popup_Button_Close;
                bOnceOnly = false;
                break;

              case CustomPopup.ACC_TelemetryRelayRequired:
                header = Strings.Popup_TelemetryRelayRequired_Header;
                text = Strings.Popup_TelemetryRelayRequired_Description;
                but = Strings.Popup_Button_Close;
                bOnceOnly = false;
                break;

              case CustomPopup.IR_TelemetryRelayRequired:
                header = Strings.Popup_TelemetryRelayRequired_Header;
                text = Strings.Popup_TelemetryRelayRequired_Description;
                but = Strings.Popup_Button_Close;
                bOnceOnly = false;
                break;

              case CustomPopup.AC_TelemetryRelayRequired:
                header = Strings.Popup_TelemetryRelayRequired_Header;
                text = Strings.Popup_TelemetryRelayRequired_Description;
                but = Strings.Popup_Button_Close;
                bOnceOnly = false;
                break;

              case CustomPopup.R3E_TelemetryRelayRequired:
                header = Strings.Popup_TelemetryRelayRequired_Header;
                text = Strings.Popup_TelemetryRelayRequired_Description;
                but = Strings.Popup_Button_Close;
                bOnceOnly = false;
                break;

              case CustomPopup.PC2SM_TelemetryRelayRequired:
                header = Strings.Popup_TelemetryRelayRequired_Header;
                text = Strings.Popup_TelemetryRelayRequired_Description;
                but = Strings.Popup_Button_Close;
                bOnceOnly = false;
                break;

              case CustomPopup.AMS2SM_TelemetryRelayRequired:
                header = Strings.Popup_TelemetryRelayRequired_Header;
                text = Strings.Popup_TelemetryRelayRequired_Description;
                but = Strings.Popup_Button_Close;
                bOnceOnly = false;
                break;

              case CustomPopup.AC_UDP_TelemetryLimitations:
                header = Strings.Popup_AC_UDP_TelemetryLimitations_Header;
                text = Strings.Popup_AC_UDP_TelemetryLimitations_Description;
                but = Strings.Popup_Button_Close;
                bOnceOnly = false;
                break;

              case CustomPopup.ACC_UDP_TelemetryLimitations:
                header = Strings.Popup_ACC_UDP_TelemetryLimitations_Header;
                text = Strings.Popup_ACC_UDP_TelemetryLimitations_Description;
                but = Strings.Popup_Button_Close;
                bOnceOnly = false;
                break;
            }

            // The strings come from localized resources, so an empty resource text makes even a
            // listed popup unresolved. Example: a listed kind whose description resolves to ""
            // returns IsResolved false, and the caller should not show it.
            if (String.IsNullOrEmpty(header) || String.IsNullOrEmpty(text))
                return new PopupInfo() { IsResolved = false };

            // Reached only when both header and text are non-empty; the button text is whatever
            // the matched case set.
            return new PopupInfo() { IsResolved = true, bOnceOnly = bOnceOnly, ButtonText = but, Header = header, Text = text };
        }


        public static string GetChangeNotes(string versionStr)
        {
            switch (versionStr)
            {
                case "2.0.25.100": return ""
                        + "- Added F1 2024 Interface.\r\n"
                        + "- Added Advanced Analysis support to Forza Motorsport 2023.\r\n"
                        + "- Updated Forza Motorsport 2023 car and track list.\r\n"
                        + "- Added page cycling by clicking on the dashboard.\r\n"
                        + "- Added new button mappings for dashboard pages 1 to 10.\r\n"
                        + "- Added Tyre Age (since last pitstop) to available telemetry fields.\r\n"
                        + "- Added min/max support for Ambient/Track temp display values.\r\n"
                        + "- Added mute/unmute button to editor to mute shift indicators while editing.\r\n";
                // Each note line ends with CRLF except the last one in this entry and in the
                // entries below it, so callers appending text should add their own line break.
                case "2.0.15.85": return ""
                        + "- Added F1 2023 Interface.\r\n"
                        + "- IMPORTANT: Shift Alert beep sounds have been added to some default dashboard pages by default. These can be disabled globally from the User Preferences section of the settings page.\r\n"
                        + "- Dashboard page background color shift indicators can now be disabled globally from the User Preferences section of the settings page.";
                case "2.0.11.73": return ""
                        + "- Improved Assetto Corsa Competizione interface to include opponent data.\r\n"
                        + "- Fix potential incorrect gear value in ACC.";
                case "2.0.9.70": return ""
                        + "- Added Project CARS 2 Shared Memory Interface.\r\n"
                        + "- Added hybrid timing + map page to the Default Dashboard.\r\n"
                        + "- Added Remote Telemetry receiver mode (PC -> PC).\r\n"
                        + "- Improvements to the Forza Motorsport 7 Interface.\r\n"
                        + "- Fixed incorrect fuel metric on RS Dash classic HUD 2.\r\n"
                        + "- Added command line launch options (PC version).\r\n"
                        + "- App will now auto login by default.\r\n"
                        + "- Added new anchoring telemetry editor options.";
                case "2.0.8.65": return ""
                        + "- Added Formula 1 Dashboard (inc MFD panels and HUD).\r\n"
                        + "- Added Percent Indicator to Value Indicator Widget.\r\n"
                        + "- Added Line to Shape Widget.\r\n"
                        + "- Misc improvements.";
            }

            // Any version without an entry gets an empty string, which callers can use to skip
            // showing notes.
            return String.Empty;
        }
    }
}
