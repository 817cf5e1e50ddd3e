// Stand-in for Unity's UI (UnityEngine.UI), events (UnityEngine.Events), video player (UnityEngine.Video),
// web requests (UnityEngine.Networking), analytics (UnityEngine.Analytics), EventSystems and Security.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 a);
	public delegate void UnityAction<T0, T1>(T0 a, T1 b);

	public abstract class UnityEventBase
	{
		internal abstract UnityEventBase Copy();
	}
	public class UnityEvent : UnityEventBase
	{
		List<UnityAction> _l = new List<UnityAction>();
		public void AddListener(UnityAction a) { _l.Add(a); }
		public void RemoveAllListeners() { _l.Clear(); }
		public void Invoke() { foreach (UnityAction a in _l.ToArray()) a(); }
		internal override UnityEventBase Copy() { UnityEvent e = (UnityEvent)MemberwiseClone(); e._l = new List<UnityAction>(_l); return e; }
	}
	public class UnityEvent<T0> : UnityEventBase
	{
		List<UnityAction<T0>> _l = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> a) { _l.Add(a); }
		public void RemoveAllListeners() { _l.Clear(); }
		public void Invoke(T0 v) { foreach (UnityAction<T0> a in _l.ToArray()) a(v); }
		internal override UnityEventBase Copy() { UnityEvent<T0> e = (UnityEvent<T0>)MemberwiseClone(); e._l = new List<UnityAction<T0>>(_l); return e; }
	}
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		List<UnityAction<T0, T1>> _l = new List<UnityAction<T0, T1>>();
		public void AddListener(UnityAction<T0, T1> a) { _l.Add(a); }
		public void RemoveAllListeners() { _l.Clear(); }
		public void Invoke(T0 v, T1 w) { foreach (UnityAction<T0, T1> a in _l.ToArray()) a(v, w); }
		internal override UnityEventBase Copy() { UnityEvent<T0, T1> e = (UnityEvent<T0, T1>)MemberwiseClone(); e._l = new List<UnityAction<T0, T1>>(_l); return e; }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class RawImage : Graphic
	{
		public Texture texture;
		public void SetNativeSize() { if (texture != null) rectTransform.sizeDelta = new Vector2(texture.width, texture.height); }
	}

	/// <summary>
	/// Unity measures preferredHeight from the font with word wrapping, but this stub only counts
	/// the newline-separated lines and multiplies by fontSize, lineSpacing and 1.2, so wrapped
	/// lines add no height.
	/// </summary>
	public class Text : Graphic
	{
		public string text = string.Empty;
		public int fontSize = 28;
		public float lineSpacing = 1f;
		/// <summary>Height of the text's lines at its font size.</summary>
		public float preferredHeight { get { return text.Split('\n').Length * fontSize * lineSpacing * 1.2f; } }
	}

	public class Button : MonoBehaviour
	{
		public class ButtonClickedEvent : Events.UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public bool interactable = true;
	}

	public class InputField : MonoBehaviour
	{
		public string text = string.Empty;
	}

	public class ScrollRect : MonoBehaviour
	{
		public float verticalNormalizedPosition;
	}

	public class GridLayoutGroup : MonoBehaviour
	{
		public Vector2 cellSize;
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour { }
}

namespace UnityEngine.Security
{
	public static class PlatformSecurity { }
}

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }
	public static class Analytics
	{
		/// <summary>
		/// Unity sends this transaction to its analytics service, but this stub only prints it and
		/// always returns Ok.
		/// </summary>
		public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
		{
			Console.WriteLine("[Analytics] Transaction " + productId + " " + amount + " " + currency);
			return AnalyticsResult.Ok;
		}
	}
}

namespace UnityEngine.Video
{
	public enum VideoRenderMode { APIOnly, RenderTexture }
	public enum VideoAudioOutputMode { None, Direct }
	public enum VideoAspectRatio { NoScaling, FitInside }

	/// <summary>A player with no decoder: Prepare fetches the URL over HTTP and takes the frame size from
	/// the file (an MP4 track header, or a PNG/JPEG header); Play prints.</summary>
	public class VideoPlayer : Behaviour
	{
		public delegate void EventHandler(VideoPlayer source);
		public delegate void ErrorEventHandler(VideoPlayer source, string message);
		public event EventHandler prepareCompleted;
		public event ErrorEventHandler errorReceived;
		public VideoRenderMode renderMode;
		public VideoAudioOutputMode audioOutputMode;
		public VideoAspectRatio aspectRatio;
		public string url;
		public bool isLooping;
		public RenderTexture targetTexture;
		public Texture texture { get; private set; }
		public bool isPrepared { get { return texture != null; } }
		public bool isPlaying { get; private set; }

		public void SetDirectAudioMute(ushort track, bool mute) { Console.WriteLine("[Video] audio track " + track + (mute ? " muted" : " on")); }
		public void Prepare()
		{
			Poll(new WWW(url));
		}
		void Poll(WWW www)
		{
			if (www.keepWaiting) { EngineHost.Later(() => Poll(www)); return; }
			int[] size = www.error == null ? FrameSize(www.bytes) : null;
			if (size == null) { if (errorReceived != null) errorReceived(this, www.error ?? "not a video"); return; }
			texture = new RenderTexture(size[0], size[1], 0);
			if (prepareCompleted != null) prepareCompleted(this);
		}
		static int[] FrameSize(byte[] d)
		{
			Texture2D t = new Texture2D(0, 0);
			if (t.LoadImage(d)) return new[] { t.width, t.height };
			for (int i = 4; i + 88 <= d.Length; i++)
				if (d[i] == 't' && d[i + 1] == 'k' && d[i + 2] == 'h' && d[i + 3] == 'd')
				{
					int end = i + BE(d, i - 4) - 4;
					int w = BE(d, end - 8) >> 16, h = BE(d, end - 4) >> 16;
					if (w > 0 && h > 0) return new[] { w, h };
				}
			return null;
		}
		static int BE(byte[] d, int at) { return (d[at] << 24) | (d[at + 1] << 16) | (d[at + 2] << 8) | d[at + 3]; }
		/// <summary>Frames are drawn into targetTexture only in RenderTexture mode (APIOnly draws nowhere).</summary>
		public void Play() { isPlaying = true; Console.WriteLine("[Video] play " + url + (isLooping ? " loop" : "") + (renderMode == VideoRenderMode.RenderTexture && targetTexture != null ? " into " + targetTexture.width + "x" + targetTexture.height : "")); }
		public void Stop() { isPlaying = false; }
	}
}

namespace UnityEngine.Networking
{
	public interface IMultipartFormSection { string sectionName { get; } byte[] sectionData { get; } }

	public class MultipartFormDataSection : IMultipartFormSection
	{
		public string sectionName { get; private set; }
		public byte[] sectionData { get; private set; }
		public MultipartFormDataSection(string data) { sectionData = System.Text.Encoding.UTF8.GetBytes(data); }
	}

	/// <summary>Frames run faster than the network: asking isDone holds the frame until the answer.</summary>
	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal Task task;
		public override bool isDone { get { try { task.Wait(TimeSpan.FromSeconds(60)); } catch (Exception) { } return task.IsCompleted; } }
	}

	/// <summary>Real HTTP with HttpClient. isError is set on a network error or an HTTP status of 400 or more.</summary>
	public class UnityWebRequest : IDisposable
	{
		public string url { get; private set; }
		public int timeout;
		public bool isError { get; private set; }
		public string error { get; private set; }
		public long responseCode { get; private set; }
		HttpContent _content;

		public static UnityWebRequest Post(string url, List<IMultipartFormSection> form)
		{
			MultipartFormDataContent c = new MultipartFormDataContent();
			foreach (IMultipartFormSection s in form)
			{
				ByteArrayContent part = new ByteArrayContent(s.sectionData);
				if (s.sectionName == null) c.Add(part); else c.Add(part, s.sectionName);
			}
			return new UnityWebRequest { url = url, _content = c };
		}

		public UnityWebRequestAsyncOperation Send()
		{
			UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation();
			Console.WriteLine("[UnityWebRequest] POST " + url);
			op.task = Task.Run(async () =>
			{
				try
				{
					// Unity treats a timeout of 0 as no timeout at all, but this stub turns 0 or
					// less into a 30-second limit.
					using (HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(timeout <= 0 ? 30 : timeout) })
					{
						HttpResponseMessage r = await http.PostAsync(url, _content);
						responseCode = (long)r.StatusCode;
						if (!r.IsSuccessStatusCode) { isError = true; error = "HTTP/1.1 " + responseCode; }
					}
				}
				catch (Exception e) { isError = true; error = e.GetBaseException().Message; }
			});
			return op;
		}
		/// <summary>
		/// Unity's Dispose releases the request's native resources, but this stub's Dispose has an
		/// empty body.
		/// </summary>
		public void Dispose() { }
	}
}
