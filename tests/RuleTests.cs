/*
 * Checks the game classes that the screen tests rely on by calling them directly: the save round
 * trip across an engine reset, the deferred save, ZIP_STRING packing, KINSOKU line breaking,
 * bundle data rows and the texture cache. Persistence is proved by writing values, calling
 * EngineHost.Reset(Save), then reading them back after LOAD.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules of the game's own classes that the jobs rest on.</summary>
public class RuleTests : GameTest
{
	/// <summary>
	/// Values set for one actor name stay with that name. 琴音 still reads capter 0 after 結衣 got 2,
	/// and 結衣 reads lucky step 0 after 琴音 got 1.
	/// </summary>
	[Fact]
	public void SaveRoundTripKeepsValuesPerActor()
	{
		_Global g = _Global.Instance;
		g.LOAD();
		Assert.True(g._firstPlay);
		g._firstPlay = false;
		g.CURRENT_ACTOR_NAME = "結衣";
		g.SET_CAPTER("結衣", 2);
		g.SET_SCRIPT_NUMBER("結衣", 1);
		g.SET_REACH_CAPTER("結衣", 2);
		g.SET_CLEAR1_LUCKY_STEP("琴音", 1);
		g.SET_NORMAL_DIAMOND(3);
		g.SET_PURCHASE_DIAMOND(25);
		g._heroineFamilyName = "山田";
		g.setBgmVolume(0f);
		g.ADD_PURCHASE_LOG("line1");
		g.SAVE(true);

		EngineHost.Reset(Save);
		// The instance is fetched again after the reset, so the checks read what LOAD restores
		// rather than the object that wrote the values.
		g = _Global.Instance;
		g.LOAD();
		Assert.False(g._firstPlay);
		Assert.Equal("結衣", g.CURRENT_ACTOR_NAME);
		Assert.Equal(2, g.GET_CAPTER("結衣"));
		Assert.Equal(1, g.GET_SCRIPT_NUMBER("結衣"));
		Assert.Equal(2, g.GET_REACH_CAPTER("結衣"));
		Assert.Equal(0, g.GET_CAPTER("琴音"));
		Assert.Equal(1, g.GET_CLEAR1_LUCKY_STEP("琴音"));
		Assert.Equal(0, g.GET_CLEAR1_LUCKY_STEP("結衣"));
		Assert.Equal(3, g.GET_NORMAL_DIAMOND());
		Assert.Equal(25, g.GET_PURCHASE_DIAMOND());
		Assert.Equal("山田", g._heroineFamilyName);
		Assert.Equal(0f, g.getBgmVolume());
		// A logged entry comes back with a trailing newline, so line1 reads as line1 followed by a
		// newline.
		Assert.Equal("line1\n", g.GET_PURCHASE_LOG());
	}

	/// <summary>
	/// SAVE(false) leaves playerprefs.json unwritten. The value 4 reaches the reloaded save only
	/// after EngineHost.Quit.
	/// </summary>
	[Fact]
	public void SaveWithoutForceIsNotWrittenUntilQuit()
	{
		_Global.Instance.SET_NORMAL_DIAMOND(4);
		_Global.Instance.SAVE(false);
		Assert.False(File.Exists(Path.Combine(Save, "playerprefs.json")));
		EngineHost.Quit();
		EngineHost.Reset(Save);
		_Global.Instance.LOAD();
		Assert.Equal(4, _Global.Instance.GET_NORMAL_DIAMOND());
	}

	[Fact]
	public void ZipStringIsGzipInBase64()
	{
		string text = "DATE:20261218\nstart-purcahse:ダイヤ";
		// ZIP_STRING returns the Base64 text of a gzip stream. Inflating it as UTF-8 must give
		// back the exact input, Japanese text included.
		byte[] zipped = Convert.FromBase64String(_Global.Instance.ZIP_STRING(text));
		using (GZipStream gz = new GZipStream(new MemoryStream(zipped), CompressionMode.Decompress))
		using (StreamReader r = new StreamReader(gz, Encoding.UTF8))
			Assert.Equal(text, r.ReadToEnd());
	}

	[Fact]
	public void KinsokuBreaksAtTheWidthAndKeepsClosingMarksOffTheLineHead()
	{
		GameObject g = new GameObject("text");
		Text t = g.AddComponent<Text>();
		t.fontSize = 20;
		g.GetComponent<RectTransform>().sizeDelta = new Vector2(100f, 50f);
		// With font size 20 in a box 100 wide, a line holds five full-width or ten half-width
		// characters, so the text breaks after five or ten. A closing 。 stays at the end of its
		// line as a sixth character, and an existing break is kept.
		Assert.Equal("あいうえお\nかきくけこ\nさ", KINSOKU.chk("あいうえおかきくけこさ", g));
		Assert.Equal("あいうえお。\nかき", KINSOKU.chk("あいうえお。かき", g));
		Assert.Equal("abcdefghij\nk", KINSOKU.chk("abcdefghijk", g));
		Assert.Equal("あい\nうえ", KINSOKU.chk("あい\nうえ", g));
	}

	[Fact]
	public void DataLinesAndItemsComeFromTheBundleFolder()
	{
		// Row 10 of the push file starts with 11, and its item 3 reads as empty. A row past the
		// end gives an empty array, -*-COMMA-*- turns back into a comma, and an unknown file loads
		// as empty.
		string[] line = Utility.LOAD_LINE(localizeText.FILENAME_xlsx_push, 10);
		Assert.Equal("11", Utility.LIST_ITEM(line, 0));
		Assert.Equal(string.Empty, Utility.LIST_ITEM(line, 3));
		Assert.Empty(Utility.LOAD_LINE(localizeText.FILENAME_xlsx_push, 99));
		Assert.Equal("a,b", Utility.LIST_ITEM(new[] { "a-*-COMMA-*-b" }, 0));
		Assert.Equal(string.Empty, Utility.LOAD("no_such_file"));
	}

	[Fact]
	public void CacheLoadsTexturesFromTheBundleUntilReset()
	{
		GameObject g = new GameObject("img");
		g.AddComponent<Image>();
		// Registration finishes only after 0.2 seconds of host time. setImageRange fits the
		// 300-wide texture into 150 by 150 at height 150, so a width of 112.5 implies a 300 by 400
		// texture. After resetRegistData the name no longer resolves.
		_MyCache.Instance.registTextureFromResourceBytesAsync("test");
		Assert.False(_MyCache.Instance.checkFinishAllRoutine());
		EngineHost.Run(0.2f);
		Assert.True(_MyCache.Instance.checkFinishAllRoutine());
		Assert.True(_MyCache.Instance.setImageRange(g, "test", 150f, 150f));
		Sprite s = g.GetComponent<Image>().sprite;
		Assert.Equal("test", s.name);
		Assert.Equal(300, s.texture.width);
		Assert.Equal(new Vector2(112.5f, 150f).ToString(), g.GetComponent<RectTransform>().sizeDelta.ToString());

		Assert.True(_MyCache.Instance.setImageImmediately(g, "cafe_bg002_01.jpg"));
		Assert.Equal(750, g.GetComponent<Image>().sprite.texture.height);

		_MyCache.Instance.resetRegistData();
		Assert.False(_MyCache.Instance.setImage(g, "test"));
	}
}
