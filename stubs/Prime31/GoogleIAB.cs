// Stand-in for the Prime31 Google Play billing plug-in: purchases are never paid; only a test can own one.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31
{
	public class GooglePurchase
	{
		public string orderId, productId, purchaseToken;
	}

	public class GoogleSkuInfo { }

	public static class GoogleIABManager
	{
		public static Action billingSupportedEvent;
		public static Action<string> billingNotSupportedEvent, queryInventoryFailedEvent, consumePurchaseFailedEvent;
		public static Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static Action<string, string> purchaseCompleteAwaitingVerificationEvent;
		public static Action<GooglePurchase> purchaseSucceededEvent, consumePurchaseSucceededEvent;
		public static Action<string, int> purchaseFailedEvent;

		static GoogleIABManager()
		{
			Engine.ResetHooks += () =>
			{
				billingSupportedEvent = null;
				queryInventorySucceededEvent = null;
				purchaseFailedEvent = null;
				purchaseSucceededEvent = null;
				purchaseCompleteAwaitingVerificationEvent = null;
				consumePurchaseSucceededEvent = null;
				consumePurchaseFailedEvent = null;
			};
		}
	}

	public static class GoogleIAB
	{
		static List<GooglePurchase> owned = new List<GooglePurchase>();

		static GoogleIAB() { Engine.ResetHooks += owned.Clear; }

		public static void AddOwnedPurchaseForTest(string productId)
		{
			owned.Add(new GooglePurchase { productId = productId, orderId = "GPA.test-" + owned.Count, purchaseToken = Guid.NewGuid().ToString("N") });
		}

		public static void init(string publicKey)
		{
			// Billing is always reported as supported, a frame later; the real plug-in can fire
			// billingNotSupportedEvent instead.
			Engine.Later(() => GoogleIABManager.billingSupportedEvent?.Invoke());
		}

		public static void queryInventory(string[] skus)
		{
			List<GooglePurchase> found = owned.Where(p => skus.Contains(p.productId)).ToList();
			Engine.Later(() => GoogleIABManager.queryInventorySucceededEvent?.Invoke(found, new List<GoogleSkuInfo>()));
		}

		public static void purchaseProduct(string sku)
		{
			Console.WriteLine("[billing] purchase of " + sku + " not paid");
			// Every purchase fails here with response code 1, where the real plug-in opens the
			// Google Play purchase flow.
			Engine.Later(() => GoogleIABManager.purchaseFailedEvent?.Invoke("purchase of " + sku + " was not paid", 1));
		}

		public static void consumeProduct(string sku)
		{
			GooglePurchase p = owned.Find(x => x.productId == sku);
			owned.Remove(p);
			if (p != null) Engine.Later(() => GoogleIABManager.consumePurchaseSucceededEvent?.Invoke(p));
			else Engine.Later(() => GoogleIABManager.consumePurchaseFailedEvent?.Invoke(sku + " is not owned"));
		}
	}

	public static class Utils
	{
		public static void logObject(object obj) { System.Diagnostics.Trace.WriteLine(Json.encode(obj)); }
	}
}
