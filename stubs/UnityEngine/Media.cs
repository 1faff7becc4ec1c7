// Stand-in for the Unity engine: textures, the web request (WWW over HttpClient), cameras, colliders, audio and GUI.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum TextureFormat { RGBA32 }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		Color[] m_pixels;
		byte[] m_png;
		public Texture2D(int width, int height) { Resize(width, height); }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		void Resize(int w, int h) { width = w; height = h; m_pixels = new Color[w * h]; }
		public void SetPixel(int x, int y, Color color) { m_pixels[y * width + x] = color; m_png = null; }
		public void Apply() { }
		public bool LoadImage(byte[] data)
		{
			// Only PNG data is accepted, and its size is read from the header without decoding
			// pixels; Unity's LoadImage also decodes JPG.
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			Resize(data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19], data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23]);
			m_png = data;
			return true;
		}
		/// <summary>
		/// Gives the bytes last loaded by LoadImage, or null after SetPixel or when none were
		/// loaded; Unity encodes the current pixels.
		/// </summary>
		public byte[] EncodeToPNG() { return m_png; }
	}

	public class WWWForm
	{
		List<string> m_fields = new List<string>();
		public void AddField(string fieldName, string value) { m_fields.Add(WWW.EscapeURL(fieldName) + "=" + WWW.EscapeURL(value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public byte[] data { get { return System.Text.Encoding.UTF8.GetBytes(string.Join("&", m_fields)); } }
		public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient s_client = new HttpClient();
		static readonly List<Task> s_pending = new List<Task>();
		Task m_task;
		public string url { get; private set; }
		public byte[] bytes { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return m_task.IsCompleted; } }
		public string text { get { return bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes); } }

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			m_task = Send(postData, headers);
			lock (s_pending) s_pending.Add(m_task);
		}

		async Task Send(byte[] postData, Dictionary<string, string> headers)
		{
			string server = Environment.GetEnvironmentVariable("GAME_SERVER");
			if (string.IsNullOrEmpty(server)) { error = "Cannot resolve destination host"; return; }
			try
			{
				// The host comes from GAME_SERVER over http, keeping only url's path and query;
				// Unity requests url itself.
				HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, "http://" + server + new Uri(url).PathAndQuery);
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					foreach (var h in headers ?? new Dictionary<string, string>())
						if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value)) request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
				HttpResponseMessage response = await s_client.SendAsync(request).ConfigureAwait(false);
				bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception ex) { error = ex.Message; }
		}

		internal static void WaitForPending(int milliseconds)
		{
			Task[] tasks;
			lock (s_pending) { s_pending.RemoveAll(t => t.IsCompleted); tasks = s_pending.ToArray(); }
			if (tasks.Length > 0) Task.WaitAll(tasks, milliseconds);
		}

		public void Dispose() { }
		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float orthographicSize = 1f;
		Vector3 Half { get { return new Vector3(Screen.width / 2f, Screen.height / 2f, 0); } }
		public Ray ScreenPointToRay(Vector3 position) { return new Ray(position - Half + transform.position); }
		public Vector3 WorldToScreenPoint(Vector3 position) { return position - transform.position + Half; }
	}

	public class Collider : Behaviour
	{
		/// <summary>
		/// Only a BoxCollider can be hit, when the ray origin's x and y lie within the box;
		/// direction and maxDistance are ignored, unlike Unity's physics raycast.
		/// </summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit { point = ray.origin, collider = this };
			if (!(this is BoxCollider box) || !enabled || !gameObject.activeInHierarchy) return false;
			Vector3 c = transform.position + box.center;
			return Math.Abs(ray.origin.x - c.x) <= box.size.x / 2 && Math.Abs(ray.origin.y - c.y) <= box.size.y / 2;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size;
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public float volume = 1f;
		public AudioClip clip;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip) { }
	}

	public class Animation : Behaviour
	{
		public bool isPlaying { get; private set; }
		public bool Play() { isPlaying = true; return true; }
		public void Stop() { isPlaying = false; }
	}

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Shader shader;
		public Material(Shader shader) { this.shader = shader; }
	}

	public class GUITexture : Behaviour
	{
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	}

	public static class GUI
	{
		public static Color color = Color.white;
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend) { }
	}

	public class TouchScreenKeyboard
	{
		public string text;
		public bool active;
		public static TouchScreenKeyboard Open(string text) { return new TouchScreenKeyboard { text = text, active = true }; }
	}
}
