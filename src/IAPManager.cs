/*
 * Wraps Unity IAP as a singleton store listener. ExecuteInit reads product codes and types from
 * two catalogs and asks the store to initialize. OnInitialized saves the controller and extension
 * provider that every later call needs, and Purchase only starts a buy once both are set. A single
 * success callback is registered before a purchase, then run once and cleared when the store
 * reports the purchase in ProcessPurchase.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using UnityEngine.Purchasing;

using UnityEngine.SceneManagement;



public class IAPManager : SOLVITIX.Singleton<IAPManager>, IStoreListener

{

	public struct InAppInfo

	{

		public UnityEngine.Purchasing.ProductType eType;



		public string szCode;



		/// <summary>
		/// Any type string other than exactly "Consumable" maps to NonConsumable, so every other
		/// product type is registered as non-consumable.
		/// </summary>
		public InAppInfo(string type, string code)

		{

			if (type == "Consumable")

			{

				eType = ProductType.Consumable;

			}

			else

			{

				eType = ProductType.NonConsumable;

			}

			szCode = code;

		}

	}



	private IStoreController mStoreController;



	private IExtensionProvider mStoreExtensionProvider;



	private Action<PurchaseEventArgs> ActionPurchaseSuccess;



	private List<InAppInfo> listCode = new List<InAppInfo>();



	public void ExecuteInit()

	{

		List<SOLVITIX.IAPCoin.Book> books = SOLVITIX.IAPCoin.GetBooks();

		for (int i = 0; i < books.Count; i++)

		{

			// Entries are appended, not replaced, so calling ExecuteInit again adds a second copy
			// of every product to listCode.
			listCode.Add(new InAppInfo(books[i].PRODUCT_TYPE_GOOGLE, books[i].BILLING_CODE_GOOGLE));

		}

		List<SOLVITIX.IAPItem.Book> books2 = SOLVITIX.IAPItem.GetBooks();

		for (int j = 0; j < books2.Count; j++)

		{

			listCode.Add(new InAppInfo(books2[j].PRODUCT_TYPE_GOOGLE, books2[j].BILLING_CODE_GOOGLE));

		}

		// Initialization is only requested while no extension provider has arrived, so a repeated
		// call before OnInitialized requests it again.
		if (mStoreExtensionProvider == null)

		{

			ConfigurationBuilder configurationBuilder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

			for (int k = 0; k < listCode.Count; k++)

			{

				configurationBuilder.AddProduct(listCode[k].szCode, listCode[k].eType);

			}

			UnityPurchasing.Initialize(this, configurationBuilder);

		}

	}



	public void Purchase(string id)

	{

		if (isInitialized())

		{

			Product product = mStoreController.products.WithID(id);

			// An unknown id or an unavailable product is silently ignored; only the uninitialized
			// case shows a toast.
			if (product != null && product.availableToPurchase)

			{

				mStoreController.InitiatePurchase(product);

			}

		}

		else

		{

			SOLVITIX.NativeUtil.Instance.ShowToast("Purchase Failed");

		}

	}



	public bool isInitialized()

	{

		if (mStoreController == null)

		{

			return false;

		}

		if (mStoreExtensionProvider == null)

		{

			return false;

		}

		return true;

	}



	public void restorePurchases(Action _success, Action _failed)

	{

		// Restore is only attempted on iOS and macOS players; on other platforms, or before
		// initialization, neither callback is called.
		if (!isInitialized() || (UnityEngine.Application.platform != RuntimePlatform.IPhonePlayer && UnityEngine.Application.platform != RuntimePlatform.OSXPlayer))

		{

			return;

		}

		IAppleExtensions extension = mStoreExtensionProvider.GetExtension<IAppleExtensions>();

		extension.RestoreTransactions(delegate(bool result)

		{

			if (result)

			{

				_success();

			}

			else

			{

				_failed();

			}

		});

	}



	public void SetPurchaseSuccessAction(Action<PurchaseEventArgs> _action)

	{

		if (ActionPurchaseSuccess != null)

		{

			ActionPurchaseSuccess = null;

		}

		ActionPurchaseSuccess = _action;

	}



	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)

	{

		mStoreController = controller;

		mStoreExtensionProvider = extensions;

	}



	public void OnInitializeFailed(InitializationFailureReason error)

	{

	}



	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)

	{

		if (UnityEngine.Application.platform == RuntimePlatform.Android || UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)

		{

			if (ActionPurchaseSuccess != null)

			{

				// The callback is cleared after one use, so each purchase needs a fresh
				// SetPurchaseSuccessAction; returning Complete tells the store the purchase is
				// finished.
				ActionPurchaseSuccess(args);

				ActionPurchaseSuccess = null;

			}

		}

		else if (ActionPurchaseSuccess != null)

		{

			ActionPurchaseSuccess(args);

			ActionPurchaseSuccess = null;

		}

		return PurchaseProcessingResult.Complete;

	}



	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)

	{

	}

}
