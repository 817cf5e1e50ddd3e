/// <summary>
/// 案内人の発言データ
/// </summary>
public class flowData {
	/// <summary>
	/// Every string field starts as an empty string, not null.
	/// </summary>
	public bool isResult = false;
	public string actorName = string.Empty;
	public string bodyText = string.Empty;
	public string image1 = string.Empty;
	public string image2 = string.Empty;
	public string faceIcon = string.Empty;
}
