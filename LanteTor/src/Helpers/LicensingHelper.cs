/*
 * Wraps the in-app billing plugin to list, restore and buy subscriptions, to decide whether a
 * purchase still counts as active, and to pass purchases on to Service.UpdateLicenses. Each
 * billing entry point checks platform support, connects, does its work and disconnects in a
 * finally block. Errors inside those calls become alerts on the page given to the constructor, and
 * the caller gets null. Restore and purchase both acknowledge Android purchases before updating
 * licence status. Lengths registered through RegisterSubscription drive the expiry calculation,
 * and their product IDs are what the parameterless GetSubscriptionProducts queries.
 */
using Plugin.InAppBilling;
using SyreBex.BindingModels;
using Newtonsoft.Json;
using LanteTor.Services;
using static LanteTor.Services.SelvoVan;
using LanteTor.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LanteTor.Helpers
{
	public class LicensingHelper
	{
		/// <summary>
		/// Target page for every alert; when it is null, DisplayAlert returns without showing
		/// anything, so the helper runs silently.
		/// </summary>
		private ContentPage _contentPage;
		/// <summary>
		/// Maps product ID to renewal length in months; read by the expiry calculation and used as
		/// the product list for the parameterless GetSubscriptionProducts.
		/// </summary>
		private Dictionary<string, int> _subscriptionLengthMonths = new Dictionary<string, int>();

		public LicensingHelper(ContentPage contentPage)
		{
			_contentPage = contentPage;

		}

		/// <summary>
		/// Returns an empty list, never null, when the restore fails or finds nothing, so callers
		/// need not null-check.
		/// </summary>
		public async Task<IEnumerable<InAppBillingPurchase>> RestoreAllPurchases()
		{
			var subPurchases = await RestoreSubscriptionPurchases();		

			var allPurchases = new List<InAppBillingPurchase>();
			if (subPurchases != null && subPurchases.Count() > 0)
				allPurchases.AddRange(subPurchases);


			return allPurchases;

		}

		/// <summary>
		/// Registering an ID again overwrites its length; a length of zero or less makes the expiry
		/// calculation fall back to the product-ID suffix rules.
		/// </summary>
		public void RegisterSubscription(string productId, int renewalPeriodMonths)
		{
			if (_subscriptionLengthMonths.ContainsKey(productId))
			{
				_subscriptionLengthMonths[productId] = renewalPeriodMonths;
				return;
			}

			_subscriptionLengthMonths.Add(productId, renewalPeriodMonths);
		}

		/// <summary>
		/// Purchased, PaymentPending and Restored states get three days of grace past the computed
		/// expiry; Canceled counts only up to the expiry itself; every other state is inactive.
		/// Example: an unregistered ".monthly" product bought on 10 Jan expires on 10 Feb, so a
		/// Purchased one stays active until 13 Feb UTC.
		/// </summary>
		public bool IsActiveSubscription(InAppBillingPurchase purchase)
		{
			var isValidSubState = false;
			
			var expiryDateUTC = GetSubscriptionExpiryDateTimeUTC(purchase);

			if (purchase.State == PurchaseState.Purchased
					|| purchase.State == PurchaseState.PaymentPending
					|| purchase.State == PurchaseState.Restored)
			{
				 
				expiryDateUTC = expiryDateUTC.AddDays(3);
				isValidSubState = true;
			}
			else if (purchase.State == PurchaseState.Canceled)
			{
				// Just a warning here - purchase date will likely have expired
				isValidSubState = true;			
			}
			
			if (!isValidSubState)
				return false;

			// Inclusive comparison; when expiry calculation failed it returns DateTime.MinValue,
			// which is always in the past, so the result is false.
			return DateTime.UtcNow <= expiryDateUTC;

		}

		private DateTime GetSubscriptionExpiryDateTimeUTC(InAppBillingPurchase purchase)
		{
			// Rules are tried in order: a registered positive month count, then a ".monthly"
			// suffix (one month), then ".yearly" (one year), both matched case-insensitively, and
			// otherwise one month.
			DateTime AddSubscriptionLength(DateTime origDateTime, string productID)
			{
				var monthsToAdd = 0;
				if (_subscriptionLengthMonths.ContainsKey(productID))
				{
					monthsToAdd = _subscriptionLengthMonths[productID];
				}

				if(monthsToAdd > 0)
				{
					return origDateTime.AddMonths(monthsToAdd);
				}

				if (productID.ToLower().EndsWith(".monthly"))
				{
					return origDateTime.AddMonths(1);
				}

				if (productID.ToLower().EndsWith(".yearly"))
				{
					return origDateTime.AddYears(1);
				}

				return origDateTime.AddMonths(1);

			}

			try
			{
				var expiryDateUtc = AddSubscriptionLength(purchase.TransactionDateUtc, purchase.ProductId);

				// on Android only, keep adding subscription length until we get a date in the future.
				// Handles problem where Android API doesn't return the restored purchases if they have expired
				if (DeviceInfo.Platform == DevicePlatform.Android)
				{
					// Rolls forward one period at a time, e.g. a yearly product bought 1 Mar 2021
					// and checked in June 2023 steps to 2022, 2023, then 1 Mar 2024. The date
					// returned on Android is therefore never earlier than the moment checked, so
					// activity there rests on purchase state alone.
					while (expiryDateUtc < DateTime.UtcNow)
					{
						expiryDateUtc = AddSubscriptionLength(expiryDateUtc, purchase.ProductId);
					}						
				}
			

				return expiryDateUtc;
			}
			catch(Exception e)
			{
				// Any failure, such as a null product ID or date overflow, yields the earliest
				// possible date, which IsActiveSubscription treats as expired.
				return DateTime.MinValue;			
			}

		}


		public async Task<IEnumerable<InAppBillingProduct>> GetSubscriptionProducts()
		{
			// Returns null rather than an empty sequence when nothing has been registered.
			if (_subscriptionLengthMonths.Count == 0)
				return null;
			
			return await GetSubscriptionProducts(_subscriptionLengthMonths.Keys.ToArray());
		}


		public async Task<IEnumerable<InAppBillingProduct>> GetSubscriptionProducts(string[] subscriptionProductIDs)
		{
			if (!CrossInAppBilling.IsSupported)
			{
				await DisplayAlert(Strings.Licensing_Title_BillingError, Strings.Licensing_Description_BillingNotAvailable, Strings.Message_Button_Ok);
				return null;
			}

			var billing = CrossInAppBilling.Current;
			try
			{
				var connected = await billing.ConnectAsync(true);
				if (!connected)
				{
					await DisplayAlert(Strings.Licensing_Title_ConnectionFailed, Strings.Licensing_Description_ConnectionFailed, Strings.Message_Button_Ok);
					return null;
				}

				// The finally block still disconnects after this return.
				return await billing.GetProductInfoAsync(ItemType.Subscription, subscriptionProductIDs);

			}
			catch (InAppBillingPurchaseException purchaseEx)
			{
				// An empty message, as for a user cancellation, suppresses the alert.
				var purchaseErrMsg = ResolveBillingErrorMessage(purchaseEx);
				if (!string.IsNullOrEmpty(purchaseErrMsg))
					await DisplayAlert(Strings.Licensing_Title_GetProductsFailed, purchaseErrMsg, Strings.Message_Button_Ok);

			}
			catch (Exception ex)
			{
				await DisplayAlert(Strings.Licensing_Title_GetProductsFailed, string.Format(Strings.Licensing_Description_RequestFailed, ex.Message), Strings.Message_Button_Ok);
			}
			finally
			{
				// Disconnect, it is okay if we never connected
				await billing.DisconnectAsync();
			}

			// Reached only after one of the catch blocks has handled an exception.
			return null;
		}

		public async Task<IEnumerable<InAppBillingPurchase>> RestoreSubscriptionPurchases()
		{
			if (!CrossInAppBilling.IsSupported)
			{
				await DisplayAlert(Strings.Licensing_Title_BillingError, Strings.Licensing_Description_BillingNotAvailable, Strings.Message_Button_Ok);
				return null;
			}

			var billing = CrossInAppBilling.Current;
			try
			{
				var connected = await billing.ConnectAsync(true);
				if (!connected)
				{
					await DisplayAlert(Strings.Licensing_Title_ConnectionFailed, Strings.Licensing_Description_ConnectionFailed, Strings.Message_Button_Ok);
					return null;
				}


				var verifier = DependencyService.Get<IInAppBillingVerifyPurchase>();

				var purchases = await billing.GetPurchasesAsync(ItemType.Subscription);

				// Check for null here if billling unavailable so we don't go any further.
				// it will be null if the feature is unavailable.
				if(purchases == null)
				{
					return null;
				}
                
				// finalize on android if required, need for active subscription checks
				foreach (var purchase in purchases)
				{
					// Acknowledgement happens before de-duplication, so every purchase the store
					// returned is finalized, not only the ones kept.
					await FinalizePurchaseIfRequired(purchase);					
                }

				// These can either be expired or not, they could fetch multiple subscriptions per id, we're only interested in the
				// last expiry.
				var uniqueSubscribePurchaseIds = purchases.Select(e => e.Id).Distinct().ToList();

				// Keeps one purchase per Id, the one with the latest TransactionDateUtc; e.g. two
				// entries for the same Id dated January and February leave only February. Output
				// order follows the first appearance of each Id.
				var filteredPurchases = new List<InAppBillingPurchase>();
				foreach (var id in uniqueSubscribePurchaseIds)
				{
					var filteredSubPurchase = purchases.Where(e => e.Id == id).OrderByDescending(e => e.TransactionDateUtc).FirstOrDefault();
					if (filteredSubPurchase != null)
						filteredPurchases.Add(filteredSubPurchase);
				}

				purchases = filteredPurchases;

				// Errors from the licence update are caught and shown inside UpdateLicenseStatus,
				// so they do not stop the purchases being returned.
				await UpdateLicenseStatus(purchases.ToList());

				return purchases;
			}
			catch (InAppBillingPurchaseException purchaseEx)
			{
				var purchaseErrMsg = ResolveBillingErrorMessage(purchaseEx);
				if (!string.IsNullOrEmpty(purchaseErrMsg))
					await DisplayAlert(Strings.Licensing_Title_AppStoreError, purchaseErrMsg, Strings.Message_Button_Ok);

			}
			catch (NullReferenceException)
			{
				// A null dereference anywhere in the restore gets its own "subscriptions not
				// found" message instead of the generic failure text.
				await DisplayAlert(Strings.Licensing_Title_RestorePurchasesFailed, Strings.Licensing_Description_RestoreSubscriptionsNotFound, Strings.Message_Button_Ok);

			}
			catch (Exception ex)
			{
				// Something has gone wrong!
				await DisplayAlert(Strings.Licensing_Title_RestorePurchasesFailed, string.Format(Strings.Licensing_Description_RequestFailed, ex.Message), Strings.Message_Button_Ok);
			}
			finally
			{
				// Disconnect, it is okay if we never connected
				await billing.DisconnectAsync();
			}

			return null;
		}

		public async Task<InAppBillingPurchase> Purchase_Subscription(string subscriptionProductId)
		{
			if (!CrossInAppBilling.IsSupported)
			{
				await DisplayAlert(Strings.Licensing_Title_BillingError, Strings.Licensing_Description_BillingNotAvailable, Strings.Message_Button_Ok);
				return null;
			}

			var billing = CrossInAppBilling.Current;
			try
			{
				var connected = await billing.ConnectAsync(true);
				if (!connected)
				{
					await DisplayAlert(Strings.Licensing_Title_ConnectionFailed, Strings.Licensing_Description_ConnectionFailed, Strings.Message_Button_Ok);
					return null;
				}

				var licensePayload = new Licensing_PayloadBindingModel();
				licensePayload.UserId = App.SettingsSvc.Settings.DecryptSelvoVanUserName();
				licensePayload.DeviceId = DeviceIDHelper.DeviceID;
				var payload = JsonConvert.SerializeObject(licensePayload);

				// Try to purchase this product
				var productPurchase = await billing.PurchaseAsync(subscriptionProductId, ItemType.Subscription);
				// A null result from the store counts as a failed purchase and skips
				// acknowledgement and licence update.
				if (productPurchase == null)
				{
					await DisplayAlert(Strings.Licensing_Title_PurchaseFailed, Strings.Licensing_Description_PurchaseFailed, Strings.Message_Button_Ok);
					return null;
				}

				// Acknowledges before reporting, so the licence update sees the IsAcknowledged
				// value set by finalization.
				await FinalizePurchaseIfRequired(productPurchase);

				await UpdateLicenseStatus(new System.Collections.Generic.List<InAppBillingPurchase>() { productPurchase });

				return productPurchase;

			}
			catch (InAppBillingPurchaseException purchaseEx)
			{
				var purchaseErrMsg = ResolveBillingErrorMessage(purchaseEx);
				if (!string.IsNullOrEmpty(purchaseErrMsg))
					await DisplayAlert(Strings.Licensing_Title_PurchaseFailed, purchaseErrMsg, Strings.Message_Button_Ok);

			}
			catch (Exception ex)
			{
				// Something else has gone wrong
				await DisplayAlert(Strings.Licensing_Title_PurchaseFailed, string.Format(Strings.Licensing_Description_PurchaseFailedEx, ex.Message), Strings.Message_Button_Ok);
			}
			finally
			{
				// Disconnect, it is okay if we never connected
				await billing.DisconnectAsync();
			}

			return null;
		}

		/// <summary>
		/// On Android, an already acknowledged purchase returns true at once; a Purchased one is
		/// finalized by transaction ID and takes the store's result. Other platforms are simply
		/// marked acknowledged. The returned flag is the purchase's IsAcknowledged value.
		/// </summary>
		private async Task<bool> FinalizePurchaseIfRequired(InAppBillingPurchase purchase)
		{
			if (Device.RuntimePlatform == Device.Android)
			{
				if (purchase.IsAcknowledged.HasValue && purchase.IsAcknowledged.Value)
				{
					return true;
				}

				// Just in case we need to acknowledge on Android, still hit the dodgy flags above
				// first as this is a known issue with Google acknowledgements not being returned in API
				// reported by lots of people, note this does not occur in iOS, it's just straight up ready
				// to go.
				if (purchase.State == PurchaseState.Purchased)
				{
					var finalizeResults = await CrossInAppBilling.Current.FinalizePurchaseAsync(new string[] { purchase.TransactionIdentifier });
					// Picks the result whose ID matches case-insensitively; if none matches,
					// FirstOrDefault gives false.
					var finalizeResult = finalizeResults.Where(e => e.Item1.Equals(purchase.TransactionIdentifier, StringComparison.OrdinalIgnoreCase)).Select(e => e.Item2).FirstOrDefault();

					purchase.IsAcknowledged = finalizeResult;
				}
			}
			else
			{
				// may not be necessary for other platforms
				purchase.IsAcknowledged = true;
			}

			return purchase.IsAcknowledged.Value;
		}

		/// <summary>
		/// Sends the purchases to the licence service; a null list is ignored. The result pairs a
		/// success flag with a message, and an alert appears only when the call failed and a
		/// message came back. Exceptions are shown as alerts, not rethrown.
		/// </summary>
		public async Task UpdateLicenseStatus(List<InAppBillingPurchase> purchases)
		{
			if (purchases == null)
				return;

			try
			{

				var result = await Service.UpdateLicenses(purchases);

				if (!result.Item1 && !string.IsNullOrEmpty(result.Item2))
				{
					await DisplayAlert(Strings.Licensing_Title_RemoteLicenseUpdateError,
							string.Format(Strings.Licensing_Description_RemoteLicenseUpdateError, result.Item2), Strings.Message_Button_Ok);
				}

			}
			catch (Exception ex)
			{

				await DisplayAlert(Strings.Licensing_Title_RemoteLicenseUpdateError,
						string.Format(Strings.Licensing_Description_RemoteLicenseUpdateError, ex.Message), Strings.Message_Button_Ok);
			}
		}

		/// <summary>
		/// Maps a billing error to user-facing text. UserCancelled, and any error not listed, leave
		/// the string empty so callers show no alert.
		/// </summary>
		private string ResolveBillingErrorMessage(InAppBillingPurchaseException purchaseEx)
		{
			var msg = string.Empty;
			switch (purchaseEx.PurchaseError)
			{
				// BILLING ERRORS            
				case PurchaseError.UserCancelled:
					break;
				case PurchaseError.AlreadyOwned:
					msg = Strings.Licensing_PurchaseError_AlreadyOwned;
					break;
				case PurchaseError.AppStoreUnavailable:
					msg = Strings.Licensing_PurchaseError_AppStoreUnavailable;
					break;
				case PurchaseError.BillingUnavailable:
					msg = Strings.Licensing_PurchaseError_BillingUnavailable;
					break;
				case PurchaseError.DeveloperError:
					// Includes the numeric error code in the message.
					msg = string.Format(Strings.Licensing_PurchaseError_DeveloperError, (int)purchaseEx.PurchaseError);
					break;
				case PurchaseError.GeneralError:
					// GeneralError prefers the exception's own message and falls back to a
					// formatted text with the numeric code.
					if (!string.IsNullOrEmpty(purchaseEx.Message))
						msg = purchaseEx.Message;
					else
						msg = string.Format(Strings.Licensing_PurchaseError_GeneralError, (int)purchaseEx.PurchaseError);
						break;
				case PurchaseError.InvalidProduct:
					msg = Strings.Licensing_PurchaseError_InvalidProduct;
					break;
				case PurchaseError.ItemUnavailable:
					msg = Strings.Licensing_PurchaseError_ItemUnavailable;
					break;
				case PurchaseError.PaymentInvalid:
					msg = Strings.Licensing_PurchaseError_PaymentInvalid;
					break;
				case PurchaseError.PaymentNotAllowed:
					msg = Strings.Licensing_PurchaseError_PaymentNotAllowed;
					break;
				case PurchaseError.ProductRequestFailed:
					msg = Strings.Licensing_PurchaseError_ProductRequestFailed;
					break;
				case PurchaseError.RestoreFailed:
					msg = Strings.Licensing_PurchaseError_RestoreFailed;
					break;
				case PurchaseError.ServiceUnavailable:
					msg = Strings.Licensing_PurchaseError_ServiceUnavailable;
					break;
		}

			return msg;
		}

		// Convenience method for handling caller null context.
		private async Task DisplayAlert(string title, string message, string buttonText)
		{

			// Skips the alert when there is no page or no message; a missing button label defaults
			// to the standard OK text.
			if (_contentPage == null)
				return;

			if (string.IsNullOrEmpty(message))
				return;

			if (string.IsNullOrEmpty(buttonText))
				buttonText = Strings.Message_Button_Ok;

			
			await PopupManager.ShowAlert(_contentPage, title, message, buttonText);
		}
	}
}
