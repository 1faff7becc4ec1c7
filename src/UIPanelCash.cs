/*
 * Shows five coin packs and starts a Google Play in-app purchase through Prime31 GoogleIAB.
 * OnEnable picks normal or hard-mode artwork based on define._hard. onClickCash maps button i to
 * product i, or to product i+5 in hard mode, so define._arrProducts is indexed up to 9.
 * PurchaseProduct shows the loading window, logs an analytics event and records the product id
 * before it requests the purchase.
 */
using UnityEngine;

public class UIPanelCash : UIPanelBasic {
	[SerializeField] private GameObject[] m_btnCash;
	[SerializeField] private GameObject m_btnExit;

	[SerializeField] private UISprite[] m_sprBack; // [5]

	private void Awake() {
		define.Instance.AddClickEventListener(m_btnCash[0], onClickCash);
		define.Instance.AddClickEventListener(m_btnCash[1], onClickCash);
		define.Instance.AddClickEventListener(m_btnCash[2], onClickCash);
		define.Instance.AddClickEventListener(m_btnCash[3], onClickCash);
		define.Instance.AddClickEventListener(m_btnCash[4], onClickCash);

		define.Instance.AddClickEventListener(m_btnExit, onClickExit);
	}

	void OnEnable() {
		transform.localScale = new Vector3(0.8f, 0.8f);

		for (int i=0; i<5; i++) {
			if (define._hard == 0) {
				// Produces sprite names such as "cash2_00@2x" for the third button, or
				// "hcash2_00@2x" when define._hard is not 0.
				m_sprBack[i].spriteName = string.Format("cash{0}_00@2x", i);
			}
			else {
				m_sprBack[i].spriteName = string.Format("hcash{0}_00@2x", i);
			}
		}
	}

	private void Start() {
	}

	public void Show() {
	}

	private void PurchaseProduct(int index)
	{
		// 상점에 등록된 인앱결제 처리 수행
		GameRoom.GetRoom().LoadingWindowActivity(true);

		define.Instance.SendGoogleAnalytics ( new GAEvent("GAME_ACTION", "BuyCash", "Type: "+ index) );

		string productKey = define._arrProducts[index];
		// The product id is stored on GoogleIABEventListener before purchaseProduct is called.
		GoogleIABEventListener._ProductID = productKey;
		Prime31.GoogleIAB.purchaseProduct(productKey);
	}

	private void onClickCash(GameObject go) {
		for (int i=0; i<5; i++) {
			if (go == m_btnCash[i]) {
				int index = i;
				// Hard-mode offset: in hard mode the second button (i = 1) buys
				// define._arrProducts[6].
				if (define._hard > 0) {
					index += 5;
				}

				PurchaseProduct(index);
				break;
			}
		}
	}

	private void onClickExit(GameObject go) {
		OnOut();
	}
}
