/*
 * Turns licence state, analysis usage and driver career figures into display strings for the main
 * page. OnAppearing, also run by LoadItemsCommand, sets IsBusy. It reads a persistent licence from
 * LicensingCore, or for unlicensed users the all-time analysis duration from settings. It then
 * reads the user email from secure storage and loads a personal-best session file whose driver
 * data fill the statistic strings. Each property setter goes through SetProperty, so bound views
 * are told when values change.
 */
using LanteTor.Licensing;
using LanteTor.Settings;
using LanteTor.Shared.Licensing;
using LanteTor.Shared.ViewModels;
using SkiaSharp;
using System;
using System.Globalization;
using TelemetryProcessing.Driver;
using TelemetryProcessing.Session;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using static LanteTor.Shared.Settings.SharedSettings;

namespace LanteTor.ViewModels
{
    public class MainPageViewModel : BaseViewModel
    {
        string statRaces;
        public string Statistic_Races { get => statRaces; set => SetProperty(ref statRaces, value); }

        string statWins;
        public string Statistic_Wins { get => statWins; set => SetProperty(ref statWins, value); }

        string statPodiums;
        public string Statistic_Podiums { get => statPodiums; set => SetProperty(ref statPodiums, value); }

        string statPoles;
        public string Statistic_Poles { get => statPoles; set => SetProperty(ref statPoles, value); }

        string statLapsCompleted;
        public string Statistic_LapsCompleted { get => statLapsCompleted; set => SetProperty(ref statLapsCompleted, value); }
        string statDistCovered;
        public string Statistic_DistanceCovered { get => statDistCovered; set => SetProperty(ref statDistCovered, value); }
        string statAvgQualifyingPos;
        public string Statistic_AvgQualifyingPos { get => statAvgQualifyingPos; set => SetProperty(ref statAvgQualifyingPos, value); }
        string statAvgFinishingPos;
        public string Statistic_AvgFinishingPos { get => statAvgFinishingPos; set => SetProperty(ref statAvgFinishingPos, value); }

        bool isLicensed = false;
        public bool IsLicensed { get => isLicensed; set => SetProperty(ref isLicensed, value); }

        string licenseName = "";
        public string LicenseName { get => licenseName; set => SetProperty(ref licenseName, value); }

        string licenseExpiryString = "";
        public string LicenseExpiryString { get => licenseExpiryString; set => SetProperty(ref licenseExpiryString, value); }

        bool isNotLicensed = false;
        public bool IsNotLicensed { get => isNotLicensed; set => SetProperty(ref isNotLicensed, value); }

        double analysisUsage = 0;
        public double AnalysisUsage { 
            get => analysisUsage;
            set => SetProperty(ref analysisUsage, value);
        }

        string analysisUsagePct;
        public string AnalysisUsagePct
        {
            get => analysisUsagePct;
            set => SetProperty(ref analysisUsagePct, value);
        }

        /// <summary>
        /// This is a field, not a property using SetProperty, so assigning it raises no change
        /// notification.
        /// </summary>
        public string UserEmail = ""; 

        public AsyncCommand LoadItemsCommand { get; }
        public MainPageViewModel()
        {
            LoadItemsCommand = new AsyncCommand(async () => await OnAppearing());
        }

        public async System.Threading.Tasks.Task OnAppearing()
        {
            IsBusy = true;

            bool persistent = false;
            object persistentLicense = null;
            // The licence comes back as an object through the out parameter and is cast to License
            // only when the call returns true.
            persistent = LicensingCore.Instance.GetPersistentLicense(out persistentLicense);
            
            if (persistent == true)
            {
                License licFile = (License)persistentLicense;

                IsLicensed = true;
                IsNotLicensed = false;
                // The expiry is converted to UTC and formatted with the invariant culture as a
                // two-digit day, the full English month name and a four-digit year.
                LicenseExpiryString = licFile.ExpiryDate.ToUniversalTime().ToString("dd MMMM yyyy", CultureInfo.InvariantCulture);
                LicenseName = licFile.Forename + " " + licFile.Surname;

                // Licensed users always see usage reset to zero.
                AnalysisUsage = 0.0;
                AnalysisUsagePct = "0 / 30 hours used";
            }
            else
            {
                IsLicensed = false;
                IsNotLicensed = true;
                LicenseExpiryString = "No license";
                LicenseName = "No license";

                long totalDuration = SettingsCoreEx.Instance.AllTimeAnalysis.TotalDuration;

                // TotalDuration is treated as seconds, so 27000 becomes 450 minutes, then 7.5
                // hours, rounded to two decimals.
                double ttlHours = Math.Round(((totalDuration / 60.0) / 60.0), 2);

                // Usage is a fraction of a 30-hour allowance: 7.5 hours gives 0.25 and the text
                // "7.5 / 30 hours used (1 free race result)".
                AnalysisUsage = ttlHours / 30.0;
                AnalysisUsagePct = ttlHours + " / 30 hours used (1 free race result)";
            }

            UserEmail = await Xamarin.Essentials.SecureStorage.GetAsync("UserEmail");

            var session = new JsonSession();
            await session.LoadFromFile("!PersonalBest.json");

            var driver = session.DriverInfo;

            // The race count is the number of session iterations in the weekend data, not the
            // driver's Races field used for the averages below.
            Statistic_Races = session.Weekend.sessionIterationsData.Count + "";
            Statistic_Wins = driver.WinCount + "";
            Statistic_Podiums = driver.PodiumCount + "";
            Statistic_Poles = driver.PoleCount + "";
            Statistic_LapsCompleted = driver.TotalLapsComplete + "";
            double dist = driver.TotalMetersDriven;

            // Distances over 1000 m are shown in whole kilometres, truncated, so 1500 m shows
            // "1km" and exactly 1000 m shows "1000m".
            if (dist > 1000.0)
            {
                dist /= 1000.0;

                Statistic_DistanceCovered = (int)dist + "km";
            } else
            {
                Statistic_DistanceCovered = (int)dist + "m";
            }

            // This avoids dividing by zero; with no races the averages keep their earlier values,
            // which are null at first.
            if (driver.Races > 0)
            {
                // A qualifying total of 17 over 4 races gives 4.25.
                Statistic_AvgQualifyingPos = Math.Round(driver.QualifyingPositionTotal / (double)driver.Races, 2) + "";
                Statistic_AvgFinishingPos = Math.Round(driver.FinishPositionTotal / (double)driver.Races, 2) + "";
            }

            // Clearing IsBusy stops the refresh spinner through the TwoWay binding.
            IsBusy = false;
        }
    }
}
