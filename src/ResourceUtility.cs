/*
 * Loads assets by name from one asset bundle in the streaming assets folder, through a singleton
 * component that is created on first use and persists across scene loads. Both load methods cut a
 * slash path down to its last segment and ask the cached bundle for that name. getAssets unwraps
 * the asset from a finished request of either kind.
 */
using UnityEngine;

public class ResourceUtility : MonoBehaviour
{
	static private ResourceUtility _instance ;
	
	AssetBundle _assetBundle;

	static public ResourceUtility Instance {
		
		get {
			if (null == ResourceUtility._instance) {
				GameObject gameObject = Utility.GameobjectFindOrNew ("ResourceUtility");
				ResourceUtility instance = Utility.ComponentFindOrNew<ResourceUtility> (gameObject);
				ResourceUtility._instance = instance;
				GameObject.DontDestroyOnLoad (gameObject);
			}
			return ResourceUtility._instance;
		}
	}
	
	void Awake()
	{
		DontDestroyOnLoad(this);
	}

	/// <summary>
	/// Returns null when the operation is neither request type or the asset is not a T, since each
	/// as cast yields null on a mismatch.
	/// </summary>
	public T getAssets<T> (AsyncOperation operation) where T : Object
	{
		ResourceRequest resourceRequest = operation as ResourceRequest;
		if (resourceRequest != null) {
			return resourceRequest.asset as T;
		}
		AssetBundleRequest assetBundleRequest = operation as AssetBundleRequest;
		if (assetBundleRequest != null) {
			return assetBundleRequest.asset as T;
		}
		return default(T);
	}
	
	private AssetBundle assetBundleInstance()
	{
		// The bundle is loaded on the first call and reused after that; the path always uses the
		// Android folder.
		if(null == _assetBundle)
		{
			string platform = "Android";
			
			string assetbundleRoot = Application.streamingAssetsPath + "/AssetBundles/" + platform + "/" + localizeText.assetBundleName;
			Utility.LOG(assetbundleRoot);

			_assetBundle = AssetBundle.LoadFromFile(assetbundleRoot);
		}
		return _assetBundle;
	}
	

	
	public UnityEngine.Object LoadResource (string path)
	{
		Utility.LOG ("LoadResource:" + path);
		
		string[] pathParts =  path.Split ('/');
		// Only the last segment names the asset: "ui/icons/star" looks up "star", and a path
		// ending in "/" gives an empty name and returns null.
		string tgtPath = pathParts [pathParts.Length - 1];
		
		if (0 < tgtPath.Length) {
			return assetBundleInstance().LoadAsset (tgtPath);
		} else {
			return null;		
		}
	}

	
	public AssetBundleRequest LoadResourceAsync<T> (string path) where T : UnityEngine.Object
	{
		Utility.LOG ("LoadResourceAsync:" + path);

		string[] pathParts =  path.Split ('/');
		string tgtPath = pathParts [pathParts.Length - 1];
		
		if (0 < tgtPath.Length) {
			return assetBundleInstance().LoadAssetAsync<T> (tgtPath);
		} else {
			return null;		
		}
	}
}
