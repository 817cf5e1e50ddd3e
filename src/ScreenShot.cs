/*
 * Captures a screen rectangle as a PNG in the persistent data folder, then asks the Android media
 * scanner to index the file. _takeScreenShot is a coroutine and must be started with
 * StartCoroutine; it ends by calling _WriteImageToAlbum.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class ScreenShot : MonoBehaviour {

	void _WriteImageToAlbum( string path )
	{
		// Each Java handle is disposed by its using block, and these AndroidJavaClass calls work
		// only on Android.
		using ( var cls_UnityPlayer = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" ) ) {
			using( var objActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject>( "currentActivity" ) ) {
				using(var objApplication = objActivity.Call<AndroidJavaObject>("getApplicationContext")){
					using ( var cls_Conn = new AndroidJavaClass( "android.media.MediaScannerConnection" ) ) {
						cls_Conn.CallStatic("scanFile", objApplication, new string[]{path}, null, null);
						DidImageWriteToAlbum(path);
					}
				}
			}
		}
	}

	IEnumerator _takeScreenShot(Rect rect , string filename)
	{
		CommonSoundPlayer.Instance.playSE("button", string.Empty);

		// wait that end of frame;
		yield return new WaitForEndOfFrame ();
		// read viewport pixels;
		var tex = new Texture2D  (
			(int)rect.width,
			(int)rect.height,
			TextureFormat.RGB24,
			false);

		// ReadPixels copies from the rendered frame, which is why the coroutine waits for end of
		// frame first; rect width and height are truncated to ints.
		tex.ReadPixels (rect, 0, 0);
		tex.Apply ();
		
		yield return new WaitForEndOfFrame ();

		string screenShotPath = Utility.persistentDataPath ();
		Directory.CreateDirectory (screenShotPath); // create directory
		DirectoryInfo DI = new DirectoryInfo (screenShotPath);
		DI.Attributes = FileAttributes.Directory;
		// filename is appended with no separator added, so it must carry any leading slash it
		// needs.
		screenShotPath += filename;
		Utility.LOG (screenShotPath);
		
		// save as PNG image;
		File.WriteAllBytes (screenShotPath, tex.EncodeToPNG());
		
		// destroy image data;
		DestroyImmediate (tex);
		tex = null;
		yield return new WaitForEndOfFrame ();

		_WriteImageToAlbum(screenShotPath);
	}
	
	void DidImageWriteToAlbum(string path)
	{
	}
}
