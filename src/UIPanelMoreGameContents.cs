using UnityEngine;
using System.Collections;

public class UIPanelMoreGameContents : MonoBehaviour {

	public UITexture m_tex;

	private string m_strLinkURL;
	private string m_strImageURL;
	private string m_strTitle;
	
	void Awake() {
		define.Instance.AddClickEventListener(gameObject, onClickLinkGame);
	}

	// Use this for initialization
	void Start () {
	
	}

	public void initialize(string linkURL, string imageURL, string title) {
		m_strLinkURL = linkURL;
		m_strImageURL = imageURL;
		m_strTitle = title;
		Texture2D tempTex = null;
		if(define.Instance.GetImageFromLocal(m_strImageURL , ref tempTex)) {
			m_tex.mainTexture = tempTex;
		}
		else {
			StartCoroutine( onLoadImageURL( m_strImageURL ) );
		}
	}

	IEnumerator onLoadImageURL(string url) {
		m_tex.mainTexture = new Texture2D (4, 4, TextureFormat.RGBA32, false);
		while(true) {
			WWW www = new WWW( url );
			yield return www;
			if (www.error == null && ((Texture2D)m_tex.mainTexture).LoadImage(www.bytes))
				define.Instance.SaveImageToLocal( url , (Texture2D)m_tex.mainTexture);
			www.Dispose();
			break;
		}
	}

	void onClickLinkGame(GameObject go) {
		GameTitle.GetTitle().playSound(0);
#if UNITY_ANDROID
		define.Instance.ConnectReviewPage_Android("com" + m_strLinkURL);
#elif UNITY_IPHONE
		define.Instance.ConnectReviewPage_iOS(m_strLinkURL);
#endif
	}
}
