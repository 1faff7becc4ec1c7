/*
 * Base for the scene controllers: purchase and message-box callbacks default to no-ops, each scene
 * must implement the two end hooks, and m_audioSource is the shared sound source.
 */
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;


//모든 게임의 기본입니다
public abstract class GameBasic : MonoBehaviour {

	public virtual void success_purchase(bool isSuccess, string productID) { }
	public virtual void failed_purchase(string message) { }
	public virtual void ResponseMessageBox( int attribute ) { }

	//초기화
	void Start()
	{
	}

	//파괴한다.
	public abstract void GUIGameEndMode_Destory();

	//끝난다.
	public abstract void did_fade_end();
	
	//오디오소스
	public AudioSource m_audioSource;
}
