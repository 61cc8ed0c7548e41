using System.Collections;
using UnityEngine;

/// <summary>
/// The store: lists products and purchases, saves them, and starts a purchase.
/// </summary>
public abstract class InAppPurchasedManager : MonoBehaviour
{
	public bool AlreadyListed = false;

	public abstract IEnumerator Initialize();
	public abstract void UpdateProductInformation();
	public abstract void InitiatePurchase(string sku);
}
