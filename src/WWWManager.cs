/*
 * A lazily created singleton, kept across scene loads, runs WWW requests as coroutines. Callers
 * fill WWWRequest's headers and form, then LoadWWWAsync hands that request to a coroutine and
 * starts a fresh one. Load checks each frame until the request is done or timeout_time seconds of
 * real time pass; on timeout it disposes the request and calls CallbackTimeOut instead of the
 * callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class WWWManager : MonoBehaviour
{
	public class WWWObject
	{
		public WWW www;
	}

	// Headers and form fields of the next request.
	public class Request
	{
		public Dictionary<string, string> headers = new Dictionary<string, string>();
		public WWWForm form = new WWWForm();

		public void AddHeaderData(string key, string value)
		{
			headers[key] = value;
		}

		public void AddPostData(string key, string value)
		{
			form.AddField(key, value);
		}
	}

	private static WWWManager m_instance;

	public float timeout_time;
	public Action<WWWObject> CallbackTimeOut;
	public Request WWWRequest = new Request();

	public static WWWManager Instance
	{
		get
		{
			if (m_instance == null)
			{
				GameObject go = new GameObject("WWWManager");
				DontDestroyOnLoad(go);
				m_instance = go.AddComponent<WWWManager>();
			}
			return m_instance;
		}
	}

	public static bool IsProtocolPath(string path)
	{
		return System.Text.RegularExpressions.Regex.IsMatch(path, "^[A-Za-z][A-Za-z0-9+.-]*://");
	}

	public static bool IsSuccessWWWObject(WWWObject obj)
	{
		return obj.www.isDone && string.IsNullOrEmpty(obj.www.error);
	}

	public void LoadWWWAsync(string url, bool post, Action<WWWObject> callback)
	{
		StartCoroutine(Load(url, post, WWWRequest, callback));
		// The next request starts empty, so headers added after this call belong to the following
		// request.
		WWWRequest = new Request();
	}

	IEnumerator Load(string url, bool post, Request req, Action<WWWObject> callback)
	{
		// A POST starts from the form's own headers, and custom headers then overwrite any with
		// the same key.
		Dictionary<string, string> headers = post ? req.form.headers : new Dictionary<string, string>();
		foreach (KeyValuePair<string, string> pair in req.headers)
			headers[pair.Key] = pair.Value;
		WWWObject obj = new WWWObject();
		obj.www = new WWW(url, post ? req.form.data : null, headers);
		float limit = Time.realtimeSinceStartup + timeout_time;
		while (!obj.www.isDone)
		{
			if (Time.realtimeSinceStartup >= limit)
			{
				obj.www.Dispose();
				if (CallbackTimeOut != null)
					CallbackTimeOut(obj);
				yield break;
			}
			yield return null;
		}
		// The callback also runs when the request finished with an error; IsSuccessWWWObject tells
		// the two apart.
		callback(obj);
	}

	public void StopAllLoadWWW()
	{
		StopAllCoroutines();
	}
}
