using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 広告の選択（インタースティシャル・動画リワード・終了ポップアップのバナー）
/// </summary>
public class _AdSelectManager : MonoBehaviour
{
	/// <summary>
	/// The singleton lives on the "GameController" object and is kept across scene loads.
	/// </summary>
	private static _AdSelectManager _instance = null;

	public static _AdSelectManager Instance
	{
		get
		{
			if( null == _instance )
			{
				// AppLovinのイベントはGameControllerに届く
				GameObject g = Utility.GameobjectFindOrNew( "GameController" );
				_instance = Utility.ComponentFindOrNew<_AdSelectManager>( g );
				DontDestroyOnLoad( g );
			}
			return _instance;
		}
	}

	/// <summary>
	/// True from the start of an interstitial or reward until its result callback runs; while true,
	/// new interstitials are ignored and rewards fail at once.
	/// </summary>
	private bool _isPlay = false;
	private _Ad_Interface _banner = null;
	private _Ad_Interface _interstitial = null;
	private int _nativeType = 0;

	void Awake()
	{
		AppLovinWrapper.init( _ADspotID.AppLovinSdkKey );
		AppLovinNative.init();
	}

	public bool isPlay()
	{
		return _isPlay;
	}

	/// <summary>
	/// インタースティシャル：ADMOB → FIVE → AppLovin の順にエラーなら次へ
	/// </summary>
	public void openInterstitial( GameObject parent )
	{
		if( _isPlay ) return;
		// The previously shown interstitial stays alive until the next request and is destroyed
		// here.
		if( null != _interstitial ) _interstitial.destroyAd();
		_interstitial = null;
		_isPlay = true;
		// 表示した広告は次のインタースティシャルまで残す（FIVEは表示した時点で成功を返す）
		UnityAction<_Ad_Interface> finish = ( _Ad_Interface ad ) => {
			_interstitial = ad;
			_isPlay = false;
		};
		new AdInterstitialADMOB( parent, _ADspotID.ADMOBunitIDInterstitial, finish, ( _Ad_Interface admob ) => {
			admob.destroyAd();
			new AdInterstitialFIVE( parent, _ADspotID.FIVEslotIDInterstitial, finish, ( _Ad_Interface five ) => {
				five.destroyAd();
				// AppLovin is handed finish for both success and error, so it ends the chain:
				// either result stores the ad and clears _isPlay.
				new AppLovinWrapper( false, parent, finish, finish );
			} );
		} );
	}

	/// <summary>
	/// 動画リワード（結果は一度だけ返す）
	/// </summary>
	public void openReward( GameObject parent, UnityAction success, UnityAction error )
	{
		if( _isPlay )
		{
			error();
			return;
		}
		_isPlay = true;
		// Both callbacks capture the same flag, so only the first result is reported and any later
		// one is ignored.
		bool reported = false;
		new AppLovinWrapper( true, parent, ( _Ad_Interface ad ) => {
			if( reported ) return;
			reported = true;
			_isPlay = false;
			success();
		}, ( _Ad_Interface ad ) => {
			if( reported ) return;
			reported = true;
			_isPlay = false;
			error();
		} );
	}

	/// <summary>
	/// バナー：AppLovinネイティブ → ADMOB → FIVE
	/// </summary>
	public void openBanner( GameObject panel )
	{
		closeBanner();
		int type = _nativeType;
		// Types alternate 0, 1, 0, …: the first banner uses type 0 and the next one type 1.
		_nativeType = ( _nativeType + 1 ) % 2;
		_banner = new AppLovinNative( panel, bannerShown, ( _Ad_Interface native ) => {
			// Each error handler first checks that its ad is still the current banner, so a late
			// error from a banner already closed or replaced cannot destroy or replace the new
			// one; for example, after closeBanner sets _banner to null, a late native error
			// returns here.
			if( native != _banner ) return;
			native.destroyAd();
			_banner = new AdBannerADMOB( panel, _ADspotID.ADMOBunitIDBanner, bannerShown, ( _Ad_Interface admob ) => {
				if( admob != _banner ) return;
				admob.destroyAd();
				_banner = new AdBannerFIVE( panel, _ADspotID.FIVEslotIDBanner, bannerShown, ( _Ad_Interface five ) => {
					if( five != _banner ) return;
					five.destroyAd();
					// Once all three have failed, _banner is null and closeBanner does nothing.
					_banner = null;
				} );
			} );
		}, type );
	}

	private void bannerShown( _Ad_Interface ad )
	{
		Utility.LOG( "banner:" + ad.GetType().Name + " " + ad.getWidth() + "x" + ad.getHeight() );
	}

	public void closeBanner()
	{
		if( null == _banner ) return;
		_banner.destroyAd();
		_banner = null;
	}
}
