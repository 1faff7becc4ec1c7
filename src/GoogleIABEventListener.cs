/*
 * Relays in-app billing events to the game: while enabled it subscribes to the billing manager's
 * static events, and when a purchase succeeds it posts the purchase data to a verification server
 * before consuming the product. The signed data and signature come from the awaiting-verification
 * event and wait in static fields until purchaseSucceededEvent builds the form, so that event must
 * arrive first. A coroutine decrypts and parses the reply. A true result consumes _ProductID;
 * anything else reports failure to the GameBasic on the object tagged GameState. Consume results
 * go to an open query-inventory panel if one exists, otherwise to GameBasic.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GoogleIABEventListener : MonoBehaviour
{
	/// <summary>
	/// _ProductID is not assigned in this class. It is read both for the verification form and for
	/// consumeProduct, so one value ties the two steps together.
	/// </summary>
	public static string _ProductID = string.Empty;
	public static string _SignedData = string.Empty;
	public static string _Signature = string.Empty;

	private GameObject m_sender;

	/// <summary>
	/// Subscribing here and removing the same handlers in OnDisable keeps a disabled listener from
	/// receiving the static events, so each += needs its matching -=.
	/// </summary>
	void OnEnable()
	{
		Prime31.GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		Prime31.GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		Prime31.GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		Prime31.GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		Prime31.GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		Prime31.GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		Prime31.GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		Prime31.GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		Prime31.GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
	}
	
	void OnDisable()
	{
		// Remove all event handlers
		Prime31.GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		Prime31.GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		Prime31.GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		Prime31.GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		Prime31.GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
		Prime31.GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		Prime31.GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		Prime31.GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		Prime31.GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
	}

	void Start()
	{
		// Looked up once. If no object carries the GameState tag, m_sender stays null and each
		// callback that reports through it skips its report.
		m_sender = GameObject.FindWithTag ("GameState");
	}
	
	void billingSupportedEvent()
	{
	}
	
	void billingNotSupportedEvent( string error )
	{
	}
	
	void queryInventorySucceededEvent( List<Prime31.GooglePurchase> purchases, List<Prime31.GoogleSkuInfo> skus )
	{
		Prime31.Utils.logObject( purchases );
		Prime31.Utils.logObject( skus );
		
		// Both the sender and its GameRoom component are checked, so inventory results are dropped
		// if either is missing.
		if( m_sender != null )
		{
			GameRoom rm = m_sender.GetComponent<GameRoom>();
			if( rm != null )
			{
				rm.success_queryinventory_purchase( purchases );
			}
		}
		
		foreach( Prime31.GoogleSkuInfo sku in skus )
		{
		}
	}
	
	void queryInventoryFailedEvent( string error )
	{
	}

	void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
	{
		// Kept for the verification post in purchaseSucceededEvent; a later purchase overwrites
		// them.
		_SignedData = purchaseData;
		_Signature = signature;
	}
	
	void purchaseSucceededEvent( Prime31.GooglePurchase purchase )
	{
		// When the order id is null or empty, the purchase token is sent in the orderId field
		// instead.
		string orderId = purchase.orderId;
		if (string.IsNullOrEmpty(orderId))
		{
			orderId = purchase.purchaseToken;
		}
		
		// Dictionary.Add throws on a duplicate key, so each field name below must stay unique.
		Dictionary<string, string> post = new Dictionary<string, string>();
		
		post.Add("os", "android");
		post.Add("productIdentifier", _ProductID);
		post.Add("signature", _Signature);
		post.Add("receipt", _SignedData);
		post.Add("appname", "Bloody Alice Defence");
		post.Add("orderId", orderId);
		post.Add("language", Application.systemLanguage.ToString());
		
		VerifyInAppPurchase("http://iap-verify.example/verifyinapppurchase", post);
	}

	void purchaseFailedEvent( string error, int response )
	{
		if( m_sender != null )
		{
			GameBasic basic = m_sender.GetComponent<GameBasic>();
			basic.failed_purchase( error );
		}
	}

	void consumePurchaseSucceededEvent( Prime31.GooglePurchase purchase )
	{
		// An active query-inventory panel takes priority. Only without one does GameBasic receive
		// success_purchase(true, productId).
		UIPanelQueryInvetory queryPanel = FindObjectOfType<UIPanelQueryInvetory>();
		if( queryPanel != null )
		{
			queryPanel.ResultConsumeProduct( true, purchase.productId );
		}
		else
		{
			if( m_sender != null )
			{
				GameBasic basic = m_sender.GetComponent<GameBasic>();
				basic.success_purchase( true, purchase.productId );
			}
		}
	}
	
	void consumePurchaseFailedEvent( string error )
	{
		// Mirrors the success path, but passes false with the error text where the product id
		// would go.
		UIPanelQueryInvetory queryPanel = FindObjectOfType<UIPanelQueryInvetory>();
		if( queryPanel != null )
		{
			queryPanel.ResultConsumeProduct( false, error );
		}
		else
		{
			if( m_sender != null )
			{
				GameBasic basic = m_sender.GetComponent<GameBasic>();
				basic.success_purchase( false, error );
			}
		}
	}

	public WWW VerifyInAppPurchase(string url, Dictionary<string, string> post)
	{
		// Every dictionary entry becomes a form field, and passing the form makes the WWW a POST.
		// The returned object is the same request the coroutine waits on.
		WWWForm form = new WWWForm();
		
		foreach (KeyValuePair<string, string> post_arg in post)
		{
			form.AddField(post_arg.Key, post_arg.Value);
		}
		
		WWW www = new WWW(url, form);
		
		StartCoroutine(VerifyInAppPurchaseCallback(www));
		
		return www;
	}
	
	private IEnumerator VerifyInAppPurchaseCallback(WWW www)
	{
		// Yielding the WWW suspends the coroutine until the request finishes.
		yield return www;
		
		// A null error means the request itself succeeded. The reply is decrypted and parsed as
		// JSON, and its result field goes through Convert.ToBoolean: "true" consumes the product,
		// while "false" reports failure.
		if (www.error == null)
		{
			string result = define.AES_Decrypt(www.text);
			var data = SimpleJSON.JSON.Parse(result);
			
			if (Convert.ToBoolean((string)data["result"]))
			{
				// The product is consumed only after server approval. The outcome arrives later
				// through consumePurchaseSucceededEvent or consumePurchaseFailedEvent.
				Prime31.GoogleIAB.consumeProduct(_ProductID);
			}
			else
			{
				if( m_sender != null )
				{
					GameBasic basic = m_sender.GetComponent<GameBasic>();
					basic.failed_purchase( "Purchase Failed!" );
				}
			}
		}
		else
		{
			// A request error gets the same generic failure message as a rejected verification.
			if( m_sender != null )
			{
				GameBasic basic = m_sender.GetComponent<GameBasic>();
				basic.failed_purchase( "Purchase Failed!" );
			}
		}
	}
}
