/// <summary>
/// 画像リストの1行
/// </summary>
public class viewImageListUnit {
	/// <summary>
	/// Every field starts empty, not null, and viewImageList.load sets all four.
	/// </summary>
	public string actorName = string.Empty;
	public string sceneText = string.Empty;
	public string backImage = string.Empty;
	public string frontImage = string.Empty;
}
