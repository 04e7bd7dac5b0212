/*
 * Checks the game list screen. The downloads tab and the date tab show the cards in different
 * orders, and a third tab is not open yet. A card opens a detail view, where the download button
 * opens the APK link and the back button returns to the list.
 */
using Xunit;

public class GameTests : AppTest
{
	const string Cards = "GameList/CenterInfo/GameItem/Scroll View/Grid/";

	[Fact]
	public void GamesAreListedByDownloadsOrDateAndOpenTheirDetail()
	{
		Start();
		string strOut = Run("tap MainControl.BtnGameMeun 4");
		Assert.Contains(Cards + "0/LittleTitle: 下載次數： 1200", strOut);
		Assert.Contains(Cards + "2/LittleTitle: 近期開放，敬請期待。", strOut);
		Assert.DoesNotContain("行動龍", strOut);
		strOut = Run("tap MainControl.BtnGameListMeun 2");
		Assert.Contains(Cards + "0/Title: 三國志", strOut);
		Assert.Contains(Cards + "0/LittleTitle: 上架時間： 2030-01-01 00:00:00", strOut);
		// The first card on the date tab carries the new tag.
		Assert.Equal("new", Host.Lookup(Cards + "0/Tag").GetComponent<UISprite>().spriteName);
		Assert.Contains("message: 尚未開放", Run("tap MainControl.BtnGameListMeun 3"));
		Run("tap MainControl.BtnCloseMessageBox");
		strOut = Run("tap " + Cards + "1");
		Assert.Contains("_labActivityInfo: 動作冒險遊戲。", strOut);
		Assert.False(Shown(App._ObjHomeChildLabUrl) || Shown(App._ObjGameList));
		Assert.Contains("open https://games.example/dragon.apk", Run("tap MainControl.BtnDownAPK"));
		// Back from a game detail returns to the list rather than home, and restores the list's
		// title.
		Run("tap MainControl.BtnBackHome");
		Assert.True(Shown(App._ObjGameList) && !Shown(App._ObjHomeChild));
		Assert.Equal("遊戲資訊", App._labTitle.text);
	}
}
