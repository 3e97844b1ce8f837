/*
 * Builds a fixed catalog of game interface entries and picks one as the current selection. Each
 * entry gets the caller's rsdl flags, the license flag it requires, a telemetry interface, a
 * display name, a logo file, three boolean options and a dashboard key; some also set
 * CreateAsRSTXReader. Older titles are appended only when bIncludeUnsupported is true. Lookups
 * take the first match, by required flag in the account page and by telemetry interface here, so
 * list order decides which of several matching entries wins.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using TelemetryEngine.Telemetry;
using SyreBex.Enums;
using LanteTor.Shared.Models;

namespace LanteTor.Shared.ViewModels
{
	public class GameInterfacesViewModelBase : BaseViewModel
	{
		#region Backing Fields

		GameInterfaceEntity _selectedGameInterface;

		#endregion Backing Fields

		#region Fields and Properties

		/// <summary>
		/// The setter is public, so the whole collection can be replaced after construction.
		/// </summary>
		public ObservableCollection<GameInterfaceEntity> GameInterfaces { get; set; } = new ObservableCollection<GameInterfaceEntity>();

		#endregion Fields and Properties

		public GameInterfacesViewModelBase(SelroLixLicenseFlags rsdl, bool bIncludeUnsupported = false)
		{
			// The collection is new at this point, so clearing it removes nothing; the list is
			// built only once, in the constructor.
			GameInterfaces.Clear();
			// Assetto Corsa has two entries under the same flag. The PC entry is listed first, so
			// a lookup by flag alone returns it, and it is also the default when no start
			// interface matches.
			GameInterfaces.Add(new GameInterfaceEntity(rsdl, SelroLixLicenseFlags.AC, TelemetryEngine.Telemetry.GameInterfaces.AC_PC, "Assetto Corsa (PC)", "logo_ac.png", true, false, false, "rs-dash-ac") { CreateAsRSTXReader = true });
			GameInterfaces.Add(new GameInterfaceEntity(rsdl, SelroLixLicenseFlags.AC, TelemetryEngine.Telemetry.GameInterfaces.ASSETTO_CORSA_UDP, "Assetto Corsa (Playstation)", "logo_acudp.png", false, true, false, "rs-dash-ac"));

			GameInterfaces.Add(new GameInterfaceEntity(rsdl, SelroLixLicenseFlags.ACC, TelemetryEngine.Telemetry.GameInterfaces.ACC, "Assetto Corsa Competizione (PC Only)", "logo_acc.png", true, false, false, "rs-dash-acc") { CreateAsRSTXReader = true });

			GameInterfaces.Add(new GameInterfaceEntity(rsdl, SelroLixLicenseFlags.AMS2, TelemetryEngine.Telemetry.GameInterfaces.AMS2, "AutoMobilista 2", "logo_ams2.png", true, false, false, "rs-dash-ams2"));
			// The two AutoMobilista 2 entries share a flag, logo and dashboard key, and differ in
			// telemetry interface and in CreateAsRSTXReader, which only the shared-memory entry
			// sets.
			GameInterfaces.Add(new GameInterfaceEntity(rsdl, SelroLixLicenseFlags.AMS2, TelemetryEngine.Telemetry.GameInterfaces.AMS2_SHARED_MEM, "AutoMobilista 2 (Shared Memory)", "logo_ams2.png", true, false, false, "rs-dash-ams2") { CreateAsRSTXReader = true });

			GameInterfaces.Add(new GameInterfaceEntity(rsdl, SelroLixLicenseFlags.F12020, TelemetryEngine.Telemetry.GameInterfaces.F1_2020, "Formula 1 2020", "logo_f12020.png", true, true, true,  "rs-dash-f12020"));
			GameInterfaces.Add(new GameInterfaceEntity(rsdl, SelroLixLicenseFlags.F12021, TelemetryEngine.Telemetry.GameInterfaces.F1_2021, "Formula 1 2021", "logo_f12021.png", true, true, true, "rs-dash-f12021"));
			GameInterfaces.Add(new GameInterfaceEntity(rsdl, SelroLixLicenseFlags.F12022, TelemetryEngine.Telemetry.GameInterfaces.F1_2022, "Formula 1 2022", "logo_f12022.png", true, true, true, "rs-dash-f12022"));
			GameInterfaces.Add(new GameInterfaceEntity(rsdl, SelroLixLicenseFlags.F12023, TelemetryEngine.Telemetry.GameInterfaces.F1_2023, "Formula 1 2023", "logo_f12023.png", true, true, true, "rs-dash-f12023"));
			// Formula 1 2024 is keyed to SelroLixLicenseFlags.ALL rather than to a year flag of
			// its own, so a lookup by required flag finds it only when matching ALL.
			GameInterfaces.Add(new GameInterfaceEntity(rsdl, SelroLixLicenseFlags.ALL, TelemetryEngine.Telemetry.GameInterfaces.F1_2024, "Formula 1 2024", "logo_f12024.png", true, true, true, "rs-dash-f12024"));
			GameInterfaces.Add(new GameInterfaceEntity(rsdl, SelroLixLicenseFlags.FM7, TelemetryEngine.Telemetry.GameInterfaces.FORZA_MOTORSPORT_7, "Forza Motorsport 7", "logo_fm7.png", true, false, true, "rs-dash-fm7"));
			GameInterfaces.Add(new GameInterfaceEntity(rsdl, SelroLixLicenseFlags.FM8, TelemetryEngine.Telemetry.GameInterfaces.FORZA_MOTORSPORT_2023, "Forza Motorsport 2023", "logo_fm2023.png", true, false, true, "rs-dash-fm8"));
			GameInterfaces.Add(new GameInterfaceEntity(rsdl, SelroLixLicenseFlags.GTSport, TelemetryEngine.Telemetry.GameInterfaces.GRAN_TURISMO_SPORT, "Gran Turismo Sport", "logo_gtsport.png", false, true, false, "rs-dash-gts"));
			GameInterfaces.Add(new GameInterfaceEntity(rsdl, SelroLixLicenseFlags.GT7, TelemetryEngine.Telemetry.GameInterfaces.GRAN_TURISMO_7, "Gran Turismo 7", "logo_gt7.png", false, true, false, "rs-dash-gt7"));
			GameInterfaces.Add(new GameInterfaceEntity(rsdl, SelroLixLicenseFlags.IR, TelemetryEngine.Telemetry.GameInterfaces.IRACING, "iRacing", "logo_ir.png", true, false, false, "rs-dash-ir") { CreateAsRSTXReader = true });
			GameInterfaces.Add(new GameInterfaceEntity(rsdl, SelroLixLicenseFlags.PCARS2, TelemetryEngine.Telemetry.GameInterfaces.PROJECT_CARS_2, "Project CARS 2", "logo_pcars2.png", true, true, true, "rs-dash-pcars2"));
			// As with AutoMobilista 2, the shared-memory Project CARS 2 entry follows the main one
			// under the same flag, so lookups by flag return the main entry.
			GameInterfaces.Add(new GameInterfaceEntity(rsdl, SelroLixLicenseFlags.PCARS2, TelemetryEngine.Telemetry.GameInterfaces.PROJECT_CARS_2_SHARED_MEM, "Project CARS 2 (Shared Memory)", "logo_pcars2.png", true, false, false, "rs-dash-pcars2") { CreateAsRSTXReader = true });
			GameInterfaces.Add(new GameInterfaceEntity(rsdl, SelroLixLicenseFlags.R3E, TelemetryEngine.Telemetry.GameInterfaces.R3E, "RaceRoom Racing Experience", "logo_r3e.png", true, false, false, "rs-dash-r3e") { CreateAsRSTXReader = true });

			// Older titles go after the supported ones, so first-match lookups by flag or
			// interface prefer a supported entry when both match.
			if (bIncludeUnsupported)
			{
				GameInterfaces.Add(new GameInterfaceEntity(rsdl, SelroLixLicenseFlags.AMS, TelemetryEngine.Telemetry.GameInterfaces.AUTOMOBILISTA, "AutoMobilista", "logo_ams.png", true, false, false, "rs-dash-ams") { CreateAsRSTXReader = true });
				// Four optional entries (AutoMobilista, Formula 1 2016, Kart Kraft and rFactor 2)
				// use the AUTOMOBILISTA interface, so selecting by that interface returns
				// AutoMobilista, the first of them.
				GameInterfaces.Add(new GameInterfaceEntity(rsdl, SelroLixLicenseFlags.F12016, TelemetryEngine.Telemetry.GameInterfaces.AUTOMOBILISTA, "Formula 1 2016", "logo_f12016.png", true, true, true, "rs-dash-f12016"));
				GameInterfaces.Add(new GameInterfaceEntity(rsdl, SelroLixLicenseFlags.F12017, TelemetryEngine.Telemetry.GameInterfaces.F1_2017, "Formula 1 2017", "logo_f12017.png", true, true, true, "rs-dash-f12017"));
				GameInterfaces.Add(new GameInterfaceEntity(rsdl, SelroLixLicenseFlags.F12018, TelemetryEngine.Telemetry.GameInterfaces.F1_2018, "Formula 1 2018", "logo_f12018.png", true, true, true, "rs-dash-f12018"));
				GameInterfaces.Add(new GameInterfaceEntity(rsdl, SelroLixLicenseFlags.F12019, TelemetryEngine.Telemetry.GameInterfaces.F1_2019, "Formula 1 2019", "logo_f12019.png", true, true, true, "rs-dash-f12019"));
				GameInterfaces.Add(new GameInterfaceEntity(rsdl, SelroLixLicenseFlags.KK, TelemetryEngine.Telemetry.GameInterfaces.AUTOMOBILISTA, "Kart Kraft", "logo_kk.png", true, false, false, "rs-dash-kk") { CreateAsRSTXReader = true });
				GameInterfaces.Add(new GameInterfaceEntity(rsdl, SelroLixLicenseFlags.PCARS, TelemetryEngine.Telemetry.GameInterfaces.PROJECT_CARS_1, "Project CARS 1", "logo_pcars.png", true, true, true, "rs-dash-pcars1"));
				GameInterfaces.Add(new GameInterfaceEntity(rsdl, SelroLixLicenseFlags.PCARS3, TelemetryEngine.Telemetry.GameInterfaces.PROJECT_CARS_3, "Project CARS 3", "logo_pcars3.png", true, true, true, "rs-dash-pcars3"));
				GameInterfaces.Add(new GameInterfaceEntity(rsdl, SelroLixLicenseFlags.RF2, TelemetryEngine.Telemetry.GameInterfaces.AUTOMOBILISTA, "rFactor 2", "logo_rf2.png", true, false, false, "rs-dash-rf2") { CreateAsRSTXReader = true });
			}
		}
		public GameInterfaceEntity SelectedGameInterface { get => _selectedGameInterface; set => SetProperty(ref _selectedGameInterface, value); }
		#region Lifecycle

		public void OnAppearing()
		{
			this.SelectedGameInterface = null;
			// IsBusy stays true from here until ExecuteLoadItemsCommand clears it in its finally
			// block.
			this.IsBusy = true;
		}

		public async Task ExecuteLoadItemsCommand(StartParams startParams, Action<Action> invokeOnMainThread)
		{
			IsBusy = true;

			try
			{
				// The selection runs inside the main-thread callback; awaiting the completed task
				// below adds no delay, so the method finishes synchronously.
				invokeOnMainThread(() =>
				{
					// A start interface picks the first entry with that telemetry interface. With
					// no match or no start parameters, a selection left from before is kept;
					// otherwise the first entry, Assetto Corsa (PC), is chosen.
					if (startParams != null)
						SelectedGameInterface = GameInterfaces.Where(e => e.GameInterface == startParams.GameInterface).FirstOrDefault();

					if (SelectedGameInterface == null)
						SelectedGameInterface = GameInterfaces.FirstOrDefault();
				});

				await Task.CompletedTask;

			}
			catch (Exception)
			{
				return;
			}
			finally
			{
				IsBusy = false;
			}
		}

		#endregion Lifecycle
	}
}
