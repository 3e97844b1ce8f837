/*
 * Identifies custom popups by fixed numeric codes from 1 to 23. No member has the value 0, so a
 * default CustomPopup matches none of them.
 */
namespace LanteTor.Shared.Enums
{
    public enum CustomPopup
    {
        /// <summary>
        /// Each value is explicit, so the codes stay the same if members are reordered or stored as
        /// numbers.
        /// </summary>
        AnalysisRecommendUseDesktop = 1,
        HowToUnhideDashMenu = 2,
        SubscribersGetSelroLix = 3,
        ChangeDashPagesFromMenu = 4,
        ACC_TelemetryLimitations = 5,
        TelemetryRelayRequired = 6,
        ACC_TelemetryRelayRequired = 7,
        IR_TelemetryRelayRequired = 8,
        FM7_TelemetryLimitations = 9,
        AC_TelemetryLimitations = 10,
        AC_UDP_TelemetryLimitations= 11,
        ACC_UDP_TelemetryLimitations = 12,
        AC_TelemetryRelayRequired = 13,
        R3E_TelemetryRelayRequired = 14,
        GT6_TelemetryLimitations = 15,
        PC2SM_TelemetryRelayRequired = 16,
        AMS2SM_TelemetryRelayRequired = 17,
        FM8_TelemetryLimitations = 18,
        F1_2020 = 19,
        F1_2021 = 20,
        RFactor1 = 21,
        RFactor2 = 22,
        Automobilista = 23,
    }
}
