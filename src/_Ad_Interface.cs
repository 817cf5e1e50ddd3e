/// <summary>
/// 広告の共通インターフェース
/// </summary>
public abstract class _Ad_Interface {
	// 破棄
	public abstract void destroyAd();
	public abstract int getWidth();
	public abstract int getHeight();
}
