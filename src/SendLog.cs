/*
 * Uploads the log text from _Global.GET_PURCHASE_LOG to a server and puts it back when the upload
 * does not succeed. Upload clears the stored log and starts the _Upload coroutine. That coroutine
 * compresses the text, posts it with a timestamp and a hash-derived key, and passes a result
 * string to a callback. Instance creates a persistent host object on first use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;


public class SendLog : MonoBehaviour {

	// 操作ログ送信処理
	// 送信状態によってローカルに保存しておいて、再起動時に送信するようにするか判定する

	private const uint HASH1 = 3878913441;
	private const uint HASH2 = 34246181;

	private uint hash(string data)
	{
		uint hash = HASH1;
		byte[] data_bytes = System.Text.Encoding.UTF8.GetBytes(data);
		foreach (var x in data_bytes)
		{
			// The product is taken in ulong, where a 32-bit hash times HASH2 cannot overflow, then
			// masked to 32 bits before each UTF-8 byte is XORed in.
			hash = (uint)((hash * (ulong)HASH2 & 0xFFFFFFFF) ^ x) & 0xFFFFFFFF;
		}
		return hash;
	}
	
	/// <summary>
	/// Default target; uploadUrl uses SENDLOG_URL instead when that variable is set and non-empty.
	/// </summary>
	const string upload_url = "http://203.0.113.10:8123"; // upload file url
	// 送信先（SENDLOG_URLの設定があればそちら）
	static string uploadUrl { get { string url = System.Environment.GetEnvironmentVariable( "SENDLOG_URL" ); return string.IsNullOrEmpty( url ) ? upload_url : url; } }

	// start with getInstance
	static private SendLog _instance = null;
	static public SendLog Instance {
		get {
			if(null == _instance)
			{
				// Gameobject is DontDestroy.
				GameObject gameobject = Utility.GameobjectFindOrNew ("SendLog");
				SendLog instance = Utility.ComponentFindOrNew<SendLog> (gameobject);
				_instance = instance;
				DontDestroyOnLoad(gameobject);
			}
			return _instance;
		}
	}

	private IEnumerator _Upload(string data, int timeout, System.Action<string> callback)
	{
		Debug.Log ("start-Upload  " + data.Length);
		UnityWebRequest www = null;
		string result = string.Empty;
		// The request is built inside try/catch and sent after it, since C# forbids yield return
		// in a try block that has a catch clause.
		try
		{
			if(data.Length < 1)
			{
				result = "SendLog:no data";
			}
			else
			{
				var data_zip = _Global.Instance.ZIP_STRING(data);

				var now = System.DateTime.Now;
				string time_now = now.ToString("yyyyMMddHHmmss");
				var now_hash = hash(time_now);
				// Index comes from the time hash: with a 40-character compressed string it is
				// now_hash % 40, somewhere in 0–39.
				int insert_index = (int)(now_hash % data_zip.Length);
				string callerId  = "CALLER_ID_PLACEHOLDER";
				string sending_data = data_zip.Insert(insert_index, callerId);
				string key_string = hash(sending_data).ToString();

				
				// コネクト
				List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
				formData.Add(new MultipartFormDataSection("time=" + time_now + "&data=" + data_zip + "&key=" + key_string));
				www = UnityWebRequest.Post(uploadUrl, formData);
				www.timeout = timeout;
			}
		}
		catch(System.Exception e)
		{
			result = "SendLog:[error] exception " + e.ToString();
		}
			
		if(null != www)
		{
			yield return www.Send();

			// 終了を待つ
			if (www.isError)
			{
				result = "SendLog:[error] " + www.error;
			}
			else
			{
				result = "SendLog:[success]";
			}
			www.Dispose();
		}
		
		Debug.Log ("end-Upload");
		// Reached once on every path, including empty data and a caught exception.
		callback(result);
	}
	
	public void Upload(int timeout)
	{
		var data = _Global.Instance.GET_PURCHASE_LOG();
		// The log is cleared before sending. Any result without [success], including "SendLog:no
		// data" for an empty log, adds the same text back.
		_Global.Instance.CLEAR_PURCHASE_LOG();
		StartCoroutine(_Upload(data, timeout, (r)=>{
			Debug.Log(r);
			// チェック
			if(r.Contains("[success]"))
			{

			}
			else
			{
				// 送信に失敗したのでログを戻す
				_Global.Instance.ADD_PURCHASE_LOG(data);
			}
		}));
	}
}
