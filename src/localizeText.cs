/// <summary>
/// 文言・ファイル名（日本語）
/// </summary>
public class localizeText
{
	public static int langID = 0;

	public const string assetBundleName = "data_ja";
	public const string BUNDLE_ID = "com.example.novelgame";

	// データファイル
	public const string FILENAME_xlsx_FAQ = "FAQ";
	public const string FILENAME_xlsx_KIYAKU = "KIYAKU";
	public const string FILENAME_xlsx_HOWTO = "HOWTO";
	public const string FILENAME_xlsx_TOKUSYO = "TOKUSYO";
	public const string FILENAME_xlsx_shop = "shop";
	public const string FILENAME_xlsx_top = "top";
	public const string FILENAME_xlsx_push = "push";
	public const string FILENAME_xlsx_xlsx_clear_share = "clear_share";
	public const string FILENAME_xlsx_lucky_share = "lucky_share";
	/// <summary>
	/// viewImageList.load reads this file and keeps only lines with at least four comma fields.
	/// </summary>
	public const string FILENAME_viewImageList = "viewImageList";
	/// <summary>
	/// _SenarioPlayer reads this file once and skips rows with fewer than six comma fields or a
	/// leading '#'.
	/// </summary>
	public const string FILENAME_senarioList = "senarioList";

	// 画像リストの種類
	public const string VIEWIMAGELIST_NO_SELECT = "";
	public const string VIEWIMAGELIST_DIAMOND_CURE = "DIAMOND_CURE";
	public const string VIEWIMAGELIST_PROLOGUE_START = "PROLOGUE_START";
	public const string VIEWIMAGELIST_SCENE_START = "SCENE_START";
	public const string VIEWIMAGELIST_SCENE_END = "SCENE_END";
	public const string VIEWIMAGELIST_LAST_SCENE = "LAST_SCENE";

	public const string KOTONE_NAME = "琴音";

	/// <summary>
	/// [0] 回復までの時間 H:M:S
	/// </summary>
	public static string[] text = { "{0:D2}:{1:D2}:{2:D2}" };

	public const string SUBTITLE = "「[サブタイトル]」";
	/// <summary>
	/// _SenarioPlayer.getSenarioInfo fills this in: actor X, chapter 2, episode 3 and subtitle T
	/// give "X 第2章 第3話", then a line break, then "T".
	/// </summary>
	public const string SENARIO_INFO = "[A] 第[C]章 第[S]話[R][T]";
	public const string RECOMMEND = "おすすめの恋愛ノベルゲーム";
	public const string SNS_CANCEL = "シェアをキャンセルしました。";
	public const string ERROR_SHARE = "[N]でシェアできませんでした。";
	/// <summary>
	/// Breaks the line with a literal \n, while the other messages use the [R] marker.
	/// </summary>
	public const string INCENTIVE_ERROR = "動画を再生できませんでした。\n時間をおいてお試しください。";
	/// <summary>
	/// [N] and [R] stay as literal text unless the caller replaces them.
	/// </summary>
	public const string PURCHASE_MESSAGE = "ダイヤを[N]個購入しました。[R]ありがとうございます。";
	public const string PURCHASE_CANCEL_MESSAGE = "購入をキャンセルしました。";
	public const string PURCHASE_ERROR_MESSAGE = "購入できませんでした。";
	public const string SUPPORT_MAIL = "support@example.com";
	public const string OTOIAWASE = "お問い合わせ";
	public const string TANMATUJOHO = "端末情報";
	public const string MAILBODY = "お問い合わせ内容をご記入ください。";
	public const string MAIL_SEND_SUCCESS = "メールを送信しました。[R]お問い合わせありがとうございます。";
	public const string MAIL_SEND_FAILED = "メールを送信できませんでした。";
	public const string QUALEREX_GAMELIST_URL = "https://example.com/games/";
}
