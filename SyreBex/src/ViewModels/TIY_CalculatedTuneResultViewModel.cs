/*
 * Holds a calculated vehicle tune as read or written as JSON with Newtonsoft. Every property
 * carries an explicit JsonProperty key equal to its name, so renaming a property in code leaves
 * the JSON key unchanged. Many settings come in pairs, one value per unit (KPH/MPH, LB/KG, IN/CM,
 * LB_IN/KG_MM, PSI/BAR). Both are stored as received and nothing here converts between them, so a
 * consumer must read the one matching its unit choice.
 */
using SyreBex.Enums;
using Newtonsoft.Json;


namespace SyreBex.ViewModels
{
    public class TIY_CalculatedTuneResultViewModel
    {
        /// <summary>
        /// JSON input must use exactly these keys; any other key is ignored and leaves the property
        /// at its default.
        /// </summary>
        [JsonProperty("User_BalanceAdjustment")]
        public int User_BalanceAdjustment { get; set; }

        [JsonProperty("User_WeatherAdjustment")]
        public int User_WeatherAdjustment { get; set; }
        [JsonProperty("User_DriveType")]
        public TIY_DriveType User_DriveType { get; set; }

        [JsonProperty("AdjustableAeroInstalled")]
        public bool AdjustableAeroInstalled { get; set; }
        /// <summary>
        /// Gear ratios and other fractional settings use decimal, which keeps values like 3.42
        /// exactly instead of as a binary approximation.
        /// </summary>
        [JsonProperty("Gear_FinalDrive")]
        public decimal Gear_FinalDrive { get; set; }
        [JsonProperty("Gear_1st")]
        public decimal Gear_1st { get; set; }
        [JsonProperty("Gear_2nd")]
        public decimal Gear_2nd { get; set; }
        [JsonProperty("Gear_3rd")]
        public decimal Gear_3rd { get; set; }
        [JsonProperty("Gear_4th")]
        public decimal Gear_4th { get; set; }
        [JsonProperty("Gear_5th")]
        public decimal Gear_5th { get; set; }
        [JsonProperty("Gear_6th")]
        public decimal Gear_6th { get; set; }
        /// <summary>
        /// There are fixed slots for ten gears; the class holds nothing else about how many of them
        /// apply.
        /// </summary>
        [JsonProperty("Gear_7th")]
        public decimal Gear_7th { get; set; }
        [JsonProperty("Gear_8th")]
        public decimal Gear_8th { get; set; }
        [JsonProperty("Gear_9th")]
        public decimal Gear_9th { get; set; }
        [JsonProperty("Gear_10th")]
        public decimal Gear_10th { get; set; }
        [JsonProperty("Gear_TopSpeedKPH")]
        public decimal Gear_TopSpeedKPH { get; set; }
        [JsonProperty("Gear_TopSpeedMPH")]
        public decimal Gear_TopSpeedMPH { get; set; }
        /// <summary>
        /// RPM is a whole number, unlike the speed pair above it.
        /// </summary>
        [JsonProperty("Gear_TopSpeedRPM")]
        public int Gear_TopSpeedRPM { get; set; }

        /// <summary>
        /// A byte only holds 0 to 255, so a larger number in the JSON cannot be stored here.
        /// </summary>
        [JsonProperty("Gear_OptimiseForNumGears")]
        public byte Gear_OptimiseForNumGears { get; set; }

        /// <summary>
        /// Aero values are given per axle in pounds and in kilograms.
        /// </summary>
        [JsonProperty("Aero_FrontLB")]
        public decimal Aero_FrontLB { get; set; }
        [JsonProperty("Aero_RearLB")]
        public decimal Aero_RearLB { get; set; }
        [JsonProperty("Aero_FrontKG")]
        public decimal Aero_FrontKG { get; set; }
        [JsonProperty("Aero_RearKG")]
        public decimal Aero_RearKG { get; set; }

        [JsonProperty("Alignment_Camber_Front")]
        public decimal Alignment_Camber_Front { get; set; }
        [JsonProperty("Alignment_Camber_Rear")]
        public decimal Alignment_Camber_Rear { get; set; }
        [JsonProperty("Alignment_Toe_Front")]
        public decimal Alignment_Toe_Front { get; set; }
        [JsonProperty("Alignment_Toe_Rear")]
        public decimal Alignment_Toe_Rear { get; set; }
        /// <summary>
        /// Caster is given for the front only; there is no rear caster value.
        /// </summary>
        [JsonProperty("Alignment_Caster_Front")]
        public decimal Alignment_Caster_Front { get; set; }
        [JsonProperty("ARB_Front")]
        public decimal ARB_Front { get; set; }
        [JsonProperty("ARB_Rear")]
        public decimal ARB_Rear { get; set; }
        /// <summary>
        /// Brake balance and pressure are whole numbers.
        /// </summary>
        [JsonProperty("Brakes_Balance")]
        public int Brakes_Balance { get; set; }
        [JsonProperty("Brakes_Pressure")]
        public int Brakes_Pressure { get; set; }
        [JsonProperty("Damping_Rebound_Front")]
        public decimal Damping_Rebound_Front { get; set; }
        [JsonProperty("Damping_Rebound_Rear")]
        public decimal Damping_Rebound_Rear { get; set; }
        [JsonProperty("Damping_Bump_Front")]
        public decimal Damping_Bump_Front { get; set; }
        [JsonProperty("Damping_Bump_Rear")]
        public decimal Damping_Bump_Rear { get; set; }

        /// <summary>
        /// Differential values are integers per axle for acceleration and deceleration, plus one
        /// split value.
        /// </summary>
        [JsonProperty("Diff_Accel_Front")]
        public int Diff_Accel_Front { get; set; }
        [JsonProperty("Diff_Decel_Front")]
        public int Diff_Decel_Front { get; set; }
        [JsonProperty("Diff_Accel_Rear")]
        public int Diff_Accel_Rear { get; set; }
        [JsonProperty("Diff_Decel_Rear")]
        public int Diff_Decel_Rear { get; set; }
        [JsonProperty("Diff_Split")]
        public int Diff_Split { get; set; }

        /// <summary>
        /// Ride height is given per axle in inches and in centimetres.
        /// </summary>
        [JsonProperty("RideHeight_FrontIN")]
        public decimal RideHeight_FrontIN { get; set; }
        [JsonProperty("RideHeight_RearIN")]
        public decimal RideHeight_RearIN { get; set; }
        [JsonProperty("RideHeight_FrontCM")]
        public decimal RideHeight_FrontCM { get; set; }
        [JsonProperty("RideHeight_RearCM")]
        public decimal RideHeight_RearCM { get; set; }

        /// <summary>
        /// Spring rates are given per axle in lb/in and in kg/mm.
        /// </summary>
        [JsonProperty("Springs_FrontLB_IN")]
        public decimal Springs_FrontLB_IN { get; set; }
        [JsonProperty("Springs_RearLB_IN")]
        public decimal Springs_RearLB_IN { get; set; }
        [JsonProperty("Springs_FrontKG_MM")]
        public decimal Springs_FrontKG_MM { get; set; }
        [JsonProperty("Springs_RearKG_MM")]
        public decimal Springs_RearKG_MM { get; set; }

        /// <summary>
        /// Tyre pressures are given per axle in PSI and in bar.
        /// </summary>
        [JsonProperty("Tyres_Pressure_FrontPSI")]
        public decimal Tyres_Pressure_FrontPSI { get; set; }
        [JsonProperty("Tyres_Pressure_RearPSI")]
        public decimal Tyres_Pressure_RearPSI { get; set; }
        [JsonProperty("Tyres_Pressure_FrontBAR")]
        public decimal Tyres_Pressure_FrontBAR { get; set; }
        [JsonProperty("Tyres_Pressure_RearBAR")]
        public decimal Tyres_Pressure_RearBAR { get; set; }
    }
}
