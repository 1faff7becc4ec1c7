/*
 * Sends game-data save and load requests one at a time. Request queues a parameter dictionary,
 * ExecuteRequest takes the next one only while none is active, and SendRequest serializes it to
 * JSON, encrypts it and posts it as the MSG form field through WWWManager. CallbackLoadComplete
 * decrypts the reply and hands it to Response, which reads the result code, calls the caller's
 * callback and then starts the next queued request. A failed load or a timeout goes through
 * CheckErrorPopup instead, which cancels every load, empties the queue and answers each dropped
 * request as failed. The single instance is built lazily by Instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
using MiniJSON;
using NetCommon;

//-------------------------------------------------------
// Server
public class Server
{
    /// <summary>
    /// Created on first access to Instance; the constructor also wires WWWManager's timeout
    /// handling, so that wiring happens only once.
    /// </summary>
    private static Server mInstance;

    //-------------------------------------------------------
    private const string DEFAULT_HEADER_KEY = "Content-Type";
    private const string DEFAULT_HEADER_VALUE = "application/x-www-form-urlencoded";
    private const string DEFAULT_SERVER = "http://gamedata.example";
    private const int DEFAULT_RETRY_REQ_COUNT = 0;
    /// <summary>
    /// Reset to DEFAULT_RETRY_REQ_COUNT when a request is dequeued and incremented on each send, so
    /// it counts sends of the active request.
    /// </summary>
    private int mRetryCount = 0;
    /// <summary>
    /// Handed to WWWManager as its timeout in the constructor; when it expires, CallbackTimeOut
    /// fails the whole queue.
    /// </summary>
    private const float DEFAULT_TIME_OUT = 31.0f;
    private int mTimeOutCount = 0;
    private bool m_isResetIDNeed;

	//-------------------------------------------------------
    private RequestData mActivatedRequestInfoBackup = null;
	/// <summary>
	/// The request whose reply is awaited; null means the server is idle and the next Request may
	/// send immediately.
	/// </summary>
	private RequestData mActivatedRequestInfo = null;
	/// <summary>
	/// FIFO of requests waiting behind the active one; replies are matched to requests only by this
	/// order.
	/// </summary>
	private Queue<RequestData> queueRequestInfos = new Queue<RequestData>();
	/// <summary>
	/// Maps each packet type to its URL path and a flag; GetUrl indexes it directly, so every type
	/// that is sent must be registered here.
	/// </summary>
	private Dictionary<PacketType, KeyValuePair<string, bool>> dicRespondData = new Dictionary<PacketType, KeyValuePair<string, bool>>();

	public delegate void VoidDelegate();
    public delegate void ResponseCallback(bool is_success, int error_code, string response_data);

	//-------------------------------------------------------
    public VoidDelegate mCallbackDisconnect = null;
    public VoidDelegate mCallbackPrevDisconnect = null;

    //-------------------------------------------------------
    public Server()
    {
        // Must run before any request is sent, because GetUrl looks paths up with the dictionary
        // indexer and would throw for an unregistered type.
        RegisterURLs();

        // time out
        WWWManager.Instance.timeout_time = DEFAULT_TIME_OUT;
        // A timeout is reported through CallbackTimeOut rather than CallbackLoadComplete.
        WWWManager.Instance.CallbackTimeOut = CallbackTimeOut;
    }

    //-------------------------------------------------------
    public static Server Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new Server();
            }
            return mInstance;
        }
    }

    //-------------------------------------------------------
    public static GalnevexCommon.eStoreType StoreType
    {
        get
        {
            // Always reports the same store type; no other value is returned.
            return GalnevexCommon.eStoreType.ONE_STORE;
        }
    }

    //-------------------------------------------------------
    // 대기 중인 모든 패킷과 모든 패킷 전송 종료
    public void StopAll()
    {
        // Clearing the active request and the queue drops them without calling their callbacks;
        // CheckErrorPopup answers them itself before calling this.
        mActivatedRequestInfo = null;
        mTimeOutCount = 0;

        queueRequestInfos.Clear();
    }

    //-------------------------------------------------------
    // callback이 null이 아닌 경우도 처리하기 위해 추가된 함수
    public void SetDisconnetCallback(VoidDelegate callback_prev, VoidDelegate callback)
    {
        // The two delegates are only stored here; nothing in this class invokes them.
        mCallbackDisconnect = callback;
        mCallbackPrevDisconnect = callback_prev;
    }

    //-------------------------------------------------------
    public void SetBaseUrl(string url)
    {
        mBaseUrl = url;
    }

    //-------------------------------------------------------
    // BASE URL
    private string mBaseUrl;

    //-------------------------------------------------------
    // 전송 데이터
    private enum PacketType
    {
        SaveGameData = 0,
        LoadGameData = 1,
    }

    //-------------------------------------------------------
    // 등록 URLs
    private void RegisterURLs()
    {
        SetURL(PacketType.SaveGameData, "savegamedata", 0f, true);
        SetURL(PacketType.LoadGameData, "loadgamedata", 0f, true);
    }

    //-------------------------------------------------------
    // url, delay, move to title
    private void SetURL(PacketType type, string url, float delay, bool move2title)
    {
        // A second registration of the same type is ignored, so the first path set for a type
        // stays in effect.
        if (dicRespondData.ContainsKey(type) == false)
        {
            dicRespondData.Add(type, new KeyValuePair<string, bool>(url, move2title));
        }
    }

    //-------------------------------------------------------
    private void Request(PacketType type, Dictionary<string,object> dic_params, ResponseCallback callback)
    {
        RequestData info = new RequestData(type, dic_params, callback);
        queueRequestInfos.Enqueue(info);

        // Only an idle server starts sending here; otherwise the request waits until Response
        // calls ExecuteRequest after the current reply.
        if (mActivatedRequestInfo == null)
        {
            ExecuteRequest();
        }
    }

    //-------------------------------------------------------
    // EXECUTE START
    private void ExecuteRequest()
    {
        // Guards against sending two requests at once and against dequeuing from an empty queue.
        if (mActivatedRequestInfo != null || queueRequestInfos.Count == 0)
        {
            return;
        }

        mRetryCount = DEFAULT_RETRY_REQ_COUNT;

        // The request stays active until Response, CallbackTimeOut or CheckErrorPopup clears it.
        mActivatedRequestInfo = queueRequestInfos.Dequeue();
        mActivatedRequestInfoBackup = mActivatedRequestInfo;
        SendRequest();
    }

    //-------------------------------------------------------
    private void SendRequest()
    {
        if (mActivatedRequestInfo == null)
        {
            return;
        }

        mRetryCount ++;

        //-------------------------------------------------------
        WWWManager.Instance.WWWRequest.AddHeaderData(DEFAULT_HEADER_KEY, DEFAULT_HEADER_VALUE);

        // The parameters are JSON-serialized and then encrypted with define.AES_Encrypt;
        // CallbackLoadComplete decrypts the reply with define.AES_Decrypt.
        string data = MiniJSON.Json.Serialize(mActivatedRequestInfo.dicParam);
        data = define.AES_Encrypt(data);
        WWWManager.Instance.WWWRequest.AddPostData(PacketKey.MSG, data);

        // The header and the MSG field have just been staged on the shared WWWRequest;
        // CallbackLoadComplete receives the result.
        WWWManager.Instance.LoadWWWAsync(GetUrl(mActivatedRequestInfo.type), true, CallbackLoadComplete);
    }

    //-------------------------------------------------------
    private string GetUrl(PacketType type)
    {
        // Paths that already carry a protocol are returned as they are; others are joined to
        // mBaseUrl, so SetBaseUrl must be called before sending such a path.
        KeyValuePair<string, bool> packet = dicRespondData[type];

        string path = packet.Key;
        // 프로토콜이 있다면 패스로
        if (WWWManager.IsProtocolPath(path))
        {
            return path;
        }

        // 프로토콜이 없다면 BASE url부터 붙여준다.
        StringBuilder full_path = new StringBuilder();
        // Trimming both sides keeps exactly one slash at the join: base "a/" with path "/b" gives
        // "a/b", and base "a" with path "b" also gives "a/b".
        full_path.Append(mBaseUrl.TrimEnd('/'));
        full_path.Append("/");
        full_path.Append(path.TrimStart('/'));
        return full_path.ToString();
    }

    //-------------------------------------------------------
    private void CallbackTimeOut(WWWManager.WWWObject wwwobject)
    {
        // A timeout that arrives after the queue was stopped has nothing to fail.
        if (mActivatedRequestInfo == null)
        {
            return;
        }

        bool is_success = false;
        string responseData = null;

        // With no success and no data, CheckErrorPopup always takes its failure branch, so every
        // pending request is answered as failed and the queue is stopped.
        bool is_req_on = CheckErrorPopup(is_success, responseData);
        if (is_req_on == false)
        {
            return;
        }

        mActivatedRequestInfo = null;
        // 다음꺼 실행해야 하는데 어짜피 게임 종료...
    }

    //-------------------------------------------------------
    private void CallbackLoadComplete(WWWManager.WWWObject wwwobject)
    {
        bool is_success = false;
        string responseData = null;

        // Only a successful load is decrypted; otherwise responseData stays null, which
        // CheckErrorPopup treats as a network error.
        if (WWWManager.IsSuccessWWWObject(wwwobject))
        {
            is_success = true;
            mTimeOutCount = 0;
            responseData = define.AES_Decrypt(wwwobject.www.text);
        }

        // False means the reply counts as usable and goes to Response; true means CheckErrorPopup
        // has already failed and cleared all requests.
        bool is_req_on = CheckErrorPopup(is_success, responseData);
        if (is_req_on == false)
        {
            Response(is_success, responseData);
        }
        else
        {
            // 어떤 데이터가 왔는지 어떤건지를 모른다.
            // 복잡해지니까 그냥 폐기한다.
            mActivatedRequestInfo = null;
        }
    }

    //-------------------------------------------------------
    private void Response(bool is_www_success, string response_data)
    {
        // The active request can be null if StopAll ran while this reply was in flight; the queue
        // still advances below.
        if (mActivatedRequestInfo != null)
        {
           
            int responseNumber = 0;
            if (is_www_success)
            {
                // The decrypted text must be a JSON object; its "result" value becomes the error
                // code passed to the callback.
                Dictionary<string,object> dicRecv = (Dictionary<string,object>)MiniJSON.Json.Deserialize(response_data);
                if(dicRecv.ContainsKey(PacketKey.Result))
                    responseNumber = Convert.ToInt32(dicRecv[PacketKey.Result]);
            }
            if (mActivatedRequestInfo.responseCallback != null)
            {
                // Success means the result code equals 1. A reply without a result key keeps code
                // 0 and is reported as a failure, for example (false, 0, text).
                mActivatedRequestInfo.responseCallback(responseNumber == 1, responseNumber, response_data);
            }
        }
        // Clearing the active request before ExecuteRequest is what lets the next queued request
        // be sent.
        mActivatedRequestInfo = null;

        ExecuteRequest();
    }

    //-------------------------------------------------------
    // 네트워크 에러면 모든 전송을 중지시킨다
    private bool CheckErrorPopup(bool is_www_success, string response_data)
    {
        bool is_fail = false;
        // Always true here, so every network error takes the failure branch below.
        bool more_action_on = true;

        // 네트워크에러가 아니면
        if (is_www_success || !String.IsNullOrEmpty(response_data))
        {
            // A successful load, or any non-empty data, is not a network error, so the caller
            // keeps its normal path.
            return false;
        }

        if (more_action_on)
        {
            is_fail = true;
        }

        if (is_fail)
        {
            // The active and queued requests are answered as failed, so no caller waits on them.
            List<RequestData> dropped = new List<RequestData>(queueRequestInfos);
            // The active request goes first, so callbacks fire in send order: active request, then
            // the queue front to back.
            dropped.Insert(0, mActivatedRequestInfo);
            // Cancels outstanding loads before the bookkeeping is cleared, so no late completion
            // is paired with a request.
            WWWManager.Instance.StopAllLoadWWW();
            // The list was copied first because StopAll empties the queue and clears the active
            // request.
            StopAll();
            foreach (RequestData info in dropped)
                if (info != null && info.responseCallback != null) info.responseCallback(false, 0, response_data);
        }

        // True tells the caller that all requests were already answered and cleared.
        return true;
    }

    /// <summary>
    /// Coroutine that posts msg under the MSG field without the queue or encryption and reads a
    /// "Result" value from the reply.
    /// </summary>
    private IEnumerator RequestDirect(string url, string msg, ResponseCallback callback)
    {
        var form = new WWWForm();
        form.AddField("MSG", msg);

        WWW www = new WWW(url, form);
        yield return www;
        if (www.error == null)
        {
            Dictionary<string, object> dic = (Dictionary<string, object>)MiniJSON.Json.Deserialize(www.text);
            // The value is compared as text, so only a value whose string form is exactly "True"
            // counts as success.
            string saveResult = Convert.ToString(dic["Result"]);
            callback(saveResult == "True", 0, www.text);
        }
        else
        {
            // On a transport error the callback gets failure with code 0 and whatever text the WWW
            // object holds.
            callback(false, 0, www.text);
        }
    }


    /// <summary>
    /// Queued behind any active request; the callback receives the decrypted JSON reply and its
    /// result code.
    /// </summary>
    public void ReqSaveGameData(string gameid, string data, ResponseCallback callback)
    {
        Dictionary<string, object> dicParam = new Dictionary<string, object>();
        dicParam.Add(PacketKey.PlayerGameID, gameid);
        dicParam.Add(PacketKey.GameData, data);
        Request(PacketType.SaveGameData, dicParam, callback);
    }


    public void ReqLoadGameData(string gameid, ResponseCallback callback)
    {
        Dictionary<string, object> dicParam = new Dictionary<string, object>();
        dicParam.Add(PacketKey.PlayerGameID, gameid);
        Request(PacketType.LoadGameData, dicParam, callback);
    }
//-------------------------------------------------------
	private class RequestData
    {
        /// <summary>
        /// Chooses the URL in GetUrl; dicParam is serialized as the request body and
        /// responseCallback receives the answer.
        /// </summary>
        public PacketType type;
		public Dictionary<string, object> dicParam;
        public ResponseCallback responseCallback = null;

        //-------------------------------------------------------
        public RequestData(PacketType packet_type, Dictionary<string, object> dic_params, ResponseCallback callback)
        {
            type = packet_type;
            dicParam = dic_params;
            responseCallback = callback;
        }
    }
}
