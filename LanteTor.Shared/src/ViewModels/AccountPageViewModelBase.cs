/*
 * Holds the account page state (email, analysis usage, license details and two license lists) as
 * bindable properties. The constructor and each load copy account fields through
 * SetBasicsFromAppAccount, which falls back to empty values when the account has no license.
 * ExecuteLoadItemsCommand fetches the account and the active licenses at the same time. On the
 * main thread it then sorts the licenses into the LanteTor or SelroLix list by AppGroupCode and
 * adds catalog entries for flags the account holds but no active license covers. It inserts a
 * no-subscription placeholder when the LanteTor list is empty, and IsBusy is cleared on success
 * and on failure.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using SyreBex.Enums;
using SyreBex.ViewModels;
using LanteTor.Shared.Models;

namespace LanteTor.Shared.ViewModels
{
	public class AccountPageViewModelBase : BaseViewModel
	{
		#region Backing Fields

		string _userEmail;
		string _analysisUsagePct;
		double _analysisUsage;
		string _licenseName;
		DateTime? _licenseExpiry;
		bool _bIsLicensed;
		bool _bIsNotLicensed;
		bool _bHasStorage;
		bool _bHasOtherLicenses;
		bool _bIsDeleting;
		bool _bIsSyncing;
		string _syncStausMessage;
		bool _bCanDelete = true;

		#endregion Backing Fields

		#region Fields and Properties

		public event EventHandler<string> OnDownloadError;

		public ObservableCollection<LicenseEntity> LanteTorLicenses { get; } = new ObservableCollection<LicenseEntity>();
		public ObservableCollection<LicenseEntity> SelroLixClassicLicenses { get; } = new ObservableCollection<LicenseEntity>();

		#endregion Fields and Properties

		public AccountPageViewModelBase(User_AccountViewModel account)
		{
			// Prefills from the given account so the page has values before the first load; a null
			// account leaves every field at its default.
			SetBasicsFromAppAccount(account);
		}

		public string UserEmail { get => _userEmail; set => SetProperty(ref _userEmail, value); }
		public string AnalysisUsagePct { get => _analysisUsagePct; set => SetProperty(ref _analysisUsagePct, value); }
		public double AnalysisUsage { get => _analysisUsage; set => SetProperty(ref _analysisUsage, value); }
		public string LicenseName { get => _licenseName; set => SetProperty(ref _licenseName, value); }
		public DateTime? LicenseExpires { get => _licenseExpiry; set => SetProperty(ref _licenseExpiry, value); }
		public bool IsLicensed { get => _bIsLicensed; set => SetProperty(ref _bIsLicensed, value); }
		public bool IsNotLicensed { get => _bIsNotLicensed; set => SetProperty(ref _bIsNotLicensed, value); }
		public bool HasStorage { get => _bHasStorage; set => SetProperty(ref _bHasStorage, value); }
		public bool HasOtherLicenses { get => _bHasOtherLicenses; set => SetProperty(ref _bHasOtherLicenses, value); }
		public bool CanDelete { get => _bCanDelete; set => SetProperty(ref _bCanDelete, value); }
		public bool IsDeleting { get => _bIsDeleting; set => SetProperty(ref _bIsDeleting, value); }
		public bool IsSyncing { get => _bIsSyncing; set => SetProperty(ref _bIsSyncing, value); }
		public string SyncStausMessage { get => _syncStausMessage; set => SetProperty(ref _syncStausMessage, value); }

		#region Lifecycle

		public void OnAppearing()
		{
			IsBusy = true;
		}

		void SetBasicsFromAppAccount(User_AccountViewModel account)
		{
			if (account == null)
				return;

			UserEmail = account.Name ?? "";

			if (account.License != null)
			{
				AnalysisUsagePct = string.Format("{0}%", account.License.AnalysisUsagePct);
				// The percentage is kept twice, as text and as a 0–1 fraction: for example, 45
				// gives "45%" and 0.45.
				AnalysisUsage = account.License.AnalysisUsagePct / 100d;
				LicenseName = account.License.LicenseName ?? "";
				LicenseExpires = account.License.LicenseExpiresUTC?.ToLocalTime();
				// Any set bit in RSDL counts as licensed; IsNotLicensed is kept as the inverse for
				// binding.
				IsLicensed = (long)account.License.RSDL > 0L;
				IsNotLicensed = !IsLicensed;
				HasStorage = account.License.AccessFlags.HasFlag(LicenseAccessFlags.SelvoVan_SessionStorage);
				return;
			}

			AnalysisUsagePct = "";
			AnalysisUsage = 0d;
			LicenseName = "";
			LicenseExpires = null;
			IsLicensed = false;
			IsNotLicensed = !IsLicensed;
			HasStorage = false;
		}

		protected async Task ExecuteLoadItemsCommand(Func<Task<User_AccountViewModel>> getAccountFunc, Func<Task<List<Licensing_UserLicenseViewModel>>> getActiveLicensesFunc, Action<Action> invokeOnMainThread)
		{
			IsBusy = true;

			try
			{
				// The license request is started before the account is awaited, so both calls run
				// at the same time.
				var activeLicensesTask = getActiveLicensesFunc();
				var account = await getAccountFunc();
				var activeLicenses = await activeLicensesTask;

				invokeOnMainThread(() =>
				{
					SetBasicsFromAppAccount(account);

					// Both lists are cleared before the null check, so a failed license download
					// leaves them empty, raises OnDownloadError and skips both the placeholder and
					// the HasOtherLicenses update.
					LanteTorLicenses.Clear();
					SelroLixClassicLicenses.Clear();

					if (activeLicenses == null)
					{
						OnDownloadError?.Invoke(this, Strings.Licensing_Description_ActiveUserLicenseDownloadFailed);
						return;
					}

					foreach (var license in activeLicenses)
					{
						if (license.AppGroupCode == 0)
							LanteTorLicenses.Add(new LicenseEntity(license));
						else
							SelroLixClassicLicenses.Add(new LicenseEntity(license));
					}

					if (account?.License != null && (long)account.License.RSDL > 0L)
					{
						// Building the catalog with unsupported titles included lets older game
						// flags on the account find an entry too.
						var gameInterfaces = new GameInterfacesViewModelBase(account.License.RSDL, true);

						foreach (SelroLixLicenseFlags rsLic in Enum.GetValues(typeof(SelroLixLicenseFlags)))
						{
							// The zero member and any member equal to long.MaxValue are skipped,
							// leaving only members whose bits RSDL contains.
							if (rsLic == 0 || (long)rsLic == long.MaxValue || !account.License.RSDL.HasFlag(rsLic))
								continue;

							// Takes the first catalog entry whose required license equals this
							// flag; for AC, which has two entries, the PC one comes first.
							var gameInterface = gameInterfaces.GameInterfaces.Where(e => e.Requiredlicense == rsLic).FirstOrDefault();
							if (gameInterface == null)
								continue;

							// A catalog entry is added only when no active license's RSDL contains
							// this flag, so flags already represented by a downloaded license are
							// not listed twice.
							if (activeLicenses == null || !activeLicenses.Where(e => ((SelroLixLicenseFlags)e.RSDL).HasFlag(rsLic)).Any())
								SelroLixClassicLicenses.Add(new LicenseEntity(gameInterface));
						}
					}

					if (LanteTorLicenses.Count == 0)
						LanteTorLicenses.Add(LicenseEntity.NoSubscription());

					HasOtherLicenses = SelroLixClassicLicenses.Count > 0;
				});
			}
			catch (Exception)
			{
				// An exception from either fetch ends the load silently, leaving the earlier
				// properties and lists in place.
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
