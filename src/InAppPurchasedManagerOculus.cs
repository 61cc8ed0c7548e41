/*
 * Reads the Oculus store catalog and this user's purchases, and launches checkout for a SKU. Each
 * fetch starts an asynchronous IAP request, then a coroutine polls a flag that the request's
 * callback sets, for up to about 5 seconds. After that it copies whatever arrived into the public
 * ProductList or PurchaseList. Initialize runs the two fetches in order, and only when online.
 * UpdateProductInformation then saves each product's price and whether the user owns it. A
 * purchase callback returns the game to the menu.
 */
using Oculus.Platform;
using Oculus.Platform.Models;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InAppPurchasedManagerOculus : InAppPurchasedManager
{
	#region Properties
	private bool mApplicationEntitled = false;

	private bool entitledReturned = false;

	private bool productBySkuReturned = false;

	private bool purchaseProductReturned = false;

	/// <summary>
	/// Raw catalog from the last successful callback. GetProducts copies it into ProductList after
	/// its wait ends.
	/// </summary>
	private ProductList ShoppingProducts = null;

	public List<Product> ProductList = null;

	private PurchaseList PurchaseProducts = null;

	public List<Purchase> PurchaseList = null;
	#endregion

	#region Initialize and Update Product Information
	/// <summary>
	/// Both lists are created empty first, so that offline runs leave UpdateProductInformation with
	/// empty, non-null lists. AlreadyListed is set whether or not either fetch succeeded.
	/// </summary>
	public override IEnumerator Initialize()
	{
		ProductList = new List<Product>();
		PurchaseList = new List<Purchase>();
		if (WebConnection.HasInternetConnection())
		{
			yield return StartCoroutine(GetProducts());
			yield return StartCoroutine(GetPurchases());
		}

		AlreadyListed = true;
	}

	/// <summary>
	/// Update Product List with Purchase List
	/// </summary>
	public override void UpdateProductInformation()
	{
		if (ProductList == null)
		{
			return;
		}

		foreach (Product product in ProductList)
		{
			// Find gives null when no purchase has this SKU, which saves the product as not owned.
			// With duplicate SKUs the first purchase found is used.
			Purchase purchase = PurchaseList.Find(x => x.Sku == product.Sku);

			PlayerConfiguration.SaveProduct(product.Sku, product.FormattedPrice, purchase != null);
		}
	}

	#endregion

	#region RetrieveProducts
	/// <summary>
	/// Get all the products from the store.
	/// </summary>
	private void RetrieveProducts()
	{
		// The flag is reset before the request goes out, so that GetProducts waits for this
		// response and not an earlier one.
		productBySkuReturned = false;
		if (ShoppingProducts != null)
		{
			ShoppingProducts.Clear();
		}
		IAP.GetProductsBySKU(null).OnComplete(GetProductsBySKUCallback);
	}

	private void GetProductsBySKUCallback(Message msg)
	{
		if (!msg.IsError)
		{
			ShoppingProducts = msg.GetProductList();
		}
		else
		{
			Error err = msg.GetError();
			Debug.Log("GetProductsBySKUCallback Error code: " + err.Code + " http: " + err.HttpCode + " msg: " + err.Message);
		}
		// The flag is set on both success and error, so the waiting coroutine ends early either
		// way. On error ShoppingProducts keeps its earlier, cleared contents.
		productBySkuReturned = true;
	}
	#endregion

	#region Get Products Information
	public IEnumerator GetProducts()
	{
		Debug.Log("Getting products from web.");
		RetrieveProducts();
		// The counter starts at Time.time and grows by each frame's deltaTime. The loop ends when
		// the callback has fired or about 5 seconds of frames have passed, roughly 300 frames at
		// 60 fps.
		float timeout = Time.time;  // Current Time
		float maximumTimeout = Time.time + 5.0f;
		while (!productBySkuReturned && timeout < maximumTimeout)
		{
			yield return null;
			timeout += Time.deltaTime;
		}

		// The list is rebuilt even after a timeout. A response arriving later updates
		// ShoppingProducts but reaches ProductList only on the next GetProducts.
		ProductList = new List<Product>();
		if (ShoppingProducts != null)
		{
			for (int i = 0; i < ShoppingProducts.Count; i++)
			{
				ProductList.Add(ShoppingProducts[i]);
			}
			Debug.Log("Products returned from web.");
		}
		else
		{
			Debug.Log("No products returned from web.");
		}
		yield return null;
	}

	public IEnumerator GetPurchases()
	{
		Debug.Log("Getting purchases from web.");
		RetrievePurchases();
		float timeout = Time.time;  // Current Time
		float maximumTimeout = Time.time + 5.0f;
		while (!purchaseProductReturned && timeout < maximumTimeout)
		{
			yield return null;
			timeout += Time.deltaTime;
		}

		PurchaseList = new List<Purchase>();
		if (PurchaseProducts != null)
		{
			for (int i = 0; i < PurchaseProducts.Count; i++)
			{
				Debug.Log("PurchaseProducts[" + i + "]: " + PurchaseProducts[i]);
				PurchaseList.Add(PurchaseProducts[i]);
			}
			Debug.Log("Purchases returned from web.");
		}
		else
		{
			Debug.Log("No purchases returned from web.");
		}
		yield return null;
	}
	#endregion
	#region GetViewerPurchases

	/// <summary>
	/// Get all the products purchased by a user.
	/// </summary>
	public void RetrievePurchases()
	{
		purchaseProductReturned = false;
		// Only the public copy is cleared here. PurchaseProducts keeps its old value until the
		// callback replaces it, so on an error or a timeout GetPurchases copies the previous
		// result.
		if (PurchaseList != null)
		{
			PurchaseList.Clear();
		}
		IAP.GetViewerPurchases().OnComplete(GetViewerPurchasesCallback);
	}

	private void GetViewerPurchasesCallback(Message msg)
	{
		if (!msg.IsError)
		{
			PurchaseProducts = msg.GetPurchaseList();
		}
		else
		{
			Error err = msg.GetError();
			Debug.Log("GetViewerPurchasesCallback Error code: " + err.Code + " http: " + err.HttpCode + " msg: " + err.Message);
		}
		purchaseProductReturned = true;
	}
	#endregion

	#region Initialize Transaction

	/// <summary>
	/// Invoque buy options for the desired SKU.
	/// </summary>
	/// <param name="sku"></param>
	public override void InitiatePurchase(string sku)
	{
		// Debug builds never open the store checkout; they show a message box naming the SKU
		// instead.
		if (!Debug.isDebugBuild)
		{
			IAP.LaunchCheckoutFlow(sku).OnComplete(LaunchCheckoutFlowCallback);
		}
		else
		{
			Debug.Log("Trying to purchase on Debug Mode, product SKU '" + sku + "'.");
			IController<GameController>.Instance.MessageBoxManager.ShowMessageBox("Trying to purchase on Debug Mode, product SKU '" + sku + "'.");
		}
	}

	private void LaunchCheckoutFlowCallback(Message msg)
	{
		if (!msg.IsError)
		{
			Purchase purchase = msg.GetPurchase();
			Debug.Log("User purchased " + purchase.Sku + ".");
		}
		else
		{
			Error err = msg.GetError();
			Debug.Log("LaunchCheckoutFlowCallback Error code: " + err.Code + " http: " + err.HttpCode + " msg: " + err.Message);
		}
		// The return to the menu happens after success and error alike.
		IController<GameController>.Instance.ChangeState(GameStateEnum.MENU);
	}
	#endregion
}
