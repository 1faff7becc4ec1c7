/*
 * Consumes pending Google Play purchases from the static _Purchases list. Start consumes the first
 * or closes at once when none are left; ResultConsumeProduct credits a successful product to the
 * GameRoom, consumes the next, updates the inventory button and closes the panel.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;
public class UIPanelQueryInvetory : UIPanelBasic
{
    /// <summary>
    /// Static, so it is filled before the panel opens; OnDisable empties it when the panel closes.
    /// </summary>
    public static List<GooglePurchase> _Purchases = new List<GooglePurchase>();
    public GameObject m_objLoading;

    void Awake()
    {
       
    }
    void OnDisable()
    {
        _Purchases.Clear();
    }

    void Start()
    {
        if (_Purchases.Count == 0)
        {
            OnOut();
            return;
        }

        m_objLoading.SetActive(true);
        GoogleIAB.consumeProduct(_Purchases[0].productId);
        // Removed right after the consume call; the product ID comes back through
        // ResultConsumeProduct.
        _Purchases.RemoveAt(0);
	}

    public void Show()
    {
        
    }

    public void ResultConsumeProduct(bool isSuccess ,string productID)
    {
        GameObject obj = GameObject.FindWithTag("GameState");
        GameRoom room = obj.GetComponent<GameRoom>();

        if(isSuccess && room != null)
        {
            room.processPurcaseProduct(productID);
        }

        if (_Purchases.Count > 0)
        {
            GoogleIAB.consumeProduct(_Purchases[0].productId);
            _Purchases.RemoveAt(0);
        }

        if(room !=null)
            room.panelMain.BtnQueryInventory.SetActive(_Purchases.Count >0);
        OnOut();
    }
}
