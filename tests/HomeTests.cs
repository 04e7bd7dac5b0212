/*
 * Exercises the home screen: start-up loading, event tags, feature switches, the update prompt,
 * remembered login, the banner timer, tabs, detail views, the menu, the loading overlay and server
 * failure. A lambda passed to Start edits the data the app loads, so a single test can change one
 * field. PlayerPrefs survive host.Dispose, so a second Start sees what the first one stored.
 * Environment variables set here stay in force for the rest of the process.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class HomeTests : AppTest
{
	const string Events = "Home/CenterInfo/Events/Scroll View/Grid/";

	[Fact]
	public void StartUpLoadsBannersThenEventsAndRegistersPush()
	{
		// an event with no start time is listed with the rest and loses its tag
		string strOut = Start(d => d["Events"][3]["OnTime"] = "");
		Assert.Contains("no ad shown", strOut);
		Assert.Contains(Events + "0/Title: 置頂公告", strOut);
		Assert.Contains(Events + "1/LittleTitle: 出價最高者得", strOut);
		GameObject banners = Host.Lookup("Home/Banner/Scroll View/Grid");
		// Banner children are named by their index, 0 to 2, and the first one loads its image from
		// the server's image path.
		Assert.Equal(new[] { "0", "1", "2" }, banners.transform.Cast<Transform>().Select(t => t.gameObject.name));
		Assert.EndsWith("/lorletix/img/wide.png", banners.transform.Cast<Transform>().First().GetComponent<UITexture>().mainTexture.name);
		// All six events get cards, including the one whose start time was blanked.
		Assert.Equal(6, Host.Lookup(Events.TrimEnd('/')).transform.Cast<Transform>().Count());
		// 999 is on top, 996 and up are hot, an event over a week old loses its tag, cards past the third wait for the scroll
		Assert.Equal("top", Host.Lookup(Events + "0/Tag").GetComponent<UISprite>().spriteName);
		Assert.Equal("hot", Host.Lookup(Events + "2/Tag").GetComponent<UISprite>().spriteName);
		Assert.False(Host.Lookup(Events + "5/Tag").activeSelf || Host.Lookup(Events + "3/Tag").activeSelf);
		Assert.False(Host.Lookup(Events + "3").activeSelf);
		// Push registration stores an id built from the device's unique identifier under
		// PushRegister.
		Assert.Equal("push-" + SystemInfo.deviceUniqueIdentifier, PlayerPrefs.GetString("PushRegister"));
	}

	[Fact]
	public void HomeSwitchesTurnButtonsOffAndShowTheAnnouncement()
	{
		// Every open switch set to 0 hides all six home buttons, and the announcement text appears
		// as a message at start-up.
		string strOut = Start(d =>
		{
			foreach (string strKey in new[] { "Open", "TurnPointOpen", "TodayOpen", "MissionOpen", "GiftOpen", "GameOpen" })
			{
				d["Home"][strKey] = "0";
			}
			d["Home"]["Announcement"] = "維修公告";
		});
		Assert.Contains("message: 維修公告", strOut);
		ControlHome control = App.GetComponent<ControlHome>();
		Assert.All(new[] { control._ObjBtn1, control._ObjBtn2, control._ObjBtn3, control._ObjBtn4, control._ObjBtn5, control._ObjBtn6 }, b => Assert.False(Shown(b)));
		Login();
		// Even when logged in, the transfer item only reports maintenance and the points panel
		// stays hidden.
		Assert.Contains("message: 轉點功能維護中！ / 敬請見諒！", Run("tap MainControl.BtnGameMeun 6"));
		Assert.False(Shown(App._ObjStoragePoint));
	}

	[Fact]
	public void AnOldVersionIsAskedToUpdateAndOkOpensTheDownload()
	{
		// A stored version of 1.8 triggers the update prompt. Closing the prompt opens the
		// download link, but the message box stays shown.
		Assert.Contains("message: 請更新最新版本的行動龍，體驗最佳服務。", Start(d => d["Home"]["APKVersion"] = "1.8"));
		Assert.Contains("open https://downloads.example/apk/MobileAPK.apk", Run("tap MainControl.BtnCloseMessageBox"));
		Assert.True(Shown(App._ObjMessageBox));
	}

	[Fact]
	public void ASecondStartLogsInWithTheStoredPhone()
	{
		Start();
		Login();
		// After disposing and restarting, the stored phone logs the member in without calling
		// Login, and the top-bar login prompt is hidden.
		host.Dispose();
		string strOut = Start();
		Assert.Contains("_labMemberInfo: 會員名稱：小龍 /  / 會員ID：1 /  / 行動龍點數：5000 /  / 龍鑽：100 /  / 金粽：10", strOut);
		Assert.Contains("_labTopBarLabMember: 你好， / 小龍", strOut);
		Assert.False(Shown(App._ObjTopBarMember));
	}

	[Fact]
	public void TheBannerMovesEveryFourSecondsAndTurnsAtTheEnd()
	{
		Start();
		// After 1.2 s the banner has moved from 0 to 1. Each later 4 s step moves one card,
		// reaching 2 and then turning back to 1 instead of wrapping to 0.
		Run("wait 1.2");
		Assert.Equal("1", App._centerHomeBanner.centeredObject.name);
		Run("wait 4");
		Assert.Equal("2", App._centerHomeBanner.centeredObject.name);
		Run("wait 4");
		Assert.Equal("1", App._centerHomeBanner.centeredObject.name);
	}

	[Fact]
	public void HomeTabsSwitchTheLists()
	{
		Start();
		Run("tap MainControl.BtnHomeMeun Item3");
		Assert.True(Shown(App._ObjHomeMission));
		Assert.False(Shown(App._ObjHomeEvent));
		// Item2 hides both the event list and the mission list.
		Run("tap MainControl.BtnHomeMeun Item2");
		Assert.False(Shown(App._ObjHomeMission) || Shown(App._ObjHomeEvent));
		Run("tap MainControl.BtnHomeMeun Item1");
		Assert.True(Shown(App._ObjHomeEvent));
	}

	[Fact]
	public void AnEventOrBannerOpensItsDetailWithImagesAndLinks()
	{
		Start();
		string strOut = Run("tap " + Events + "0");
		Assert.Contains("_labTitle: 置頂公告", strOut);
		Assert.Contains("_labActivityInfo: 歡迎來到行動龍。", strOut);
		Assert.True(Shown(App._ObjHomeChild) && !Shown(App._ObjHome) && Shown(App._ObjBack));
		Assert.True(App._ImageHomeChild1.bol_End);
		// Cell width depends on the detail kind: 325 for this event and 185 for the banner below.
		Assert.Equal(325, App._GridHomeChild.cellWidth);
		// This event has no store link, so the store button only reports that the game is not
		// listed yet.
		Assert.Contains("message: 尚未上架，敬請期待。", Run("tap MainControl.BtnDownGoogle"));
		Run("tap MainControl.BtnCloseMessageBox", "tap MainControl.BtnBackHome");
		Assert.True(Shown(App._ObjHome) && !Shown(App._ObjHomeChild));
		strOut = Run("tap Home/Banner/Scroll View/Grid/1");
		Assert.Contains("_labTitle: 三國志開服", strOut);
		Assert.Contains("_labActivitySizeVersion: 版本：2.0 / 檔案大小：80M", strOut);
		Assert.Equal(185, App._GridHomeChild.cellWidth);
		// The argument chooses which link field the button opens.
		Assert.Contains("open https://fb.example/sango", Run("tap MainControl.BtnHomeUrl FBUrl"));
		Assert.Contains("open https://games.example/sango", Run("tap MainControl.BtnHomeUrl Url"));
		Assert.Contains("open https://play.example/sango", Run("tap MainControl.BtnDownGoogle"));
		Assert.Contains("open https://games.example/sango.apk", Run("tap MainControl.BtnDownAPK"));
	}

	[Fact]
	public void AnEventWithoutInfoOpensItsLink()
	{
		Start();
		// Event 4 has no info text, so tapping it opens its link directly and home stays shown.
		Assert.Contains("open https://games.example/event", Run("tap " + Events + "4"));
		Assert.True(Shown(App._ObjHome));
	}

	[Fact]
	public void BidAndLottoEventsAndTheBidBannerOpenTheirOwnViews()
	{
		Start();
		Assert.Contains("_labActivityBidInfo: 用龍鑽競標大獎。", Run("tap " + Events + "1"));
		Assert.True(Shown(App._ObjHomeChildScrollViewBid) && !Shown(App._ObjHomeChildScrollView1));
		Run("tap MainControl.BtnBackHome");
		Assert.Contains("_labActivityLottoInfo: 每注一顆龍鑽。", Run("tap " + Events + "2"));
		Assert.True(Shown(App._ObjHomeChildScrollViewLotto) && !Shown(App._ObjHomeChildScrollViewBid));
		Run("tap MainControl.BtnBackHome");
		// Banner 2 leads to the same bid view as event 1.
		Assert.Contains("_labTitle: 龍鑽競標", Run("tap Home/Banner/Scroll View/Grid/2"));
		Assert.True(Shown(App._ObjHomeChildScrollViewBid));
	}

	[Fact]
	public void TheMenuOpensEachScreenAndTheLogoGoesHome()
	{
		Start();
		Assert.Contains("_labTitle: 遊戲資訊", Run("tap MainControl.BtnGameMeun 4"));
		Assert.True(Shown(App._ObjGameList) && Shown(App._ObjBack) && !Shown(App._ObjHome));
		Assert.Contains("_labTitle: 任務在手", Run("tap MainControl.BtnGameMeun 2"));
		Assert.True(Shown(App._ObjMission) && !Shown(App._ObjGameList));
		Run("tap MainControl.BtnGameMeun Logo");
		Assert.True(Shown(App._ObjHome) && Shown(App._ObjLogo) && !Shown(App._ObjMission));
		// Menu item 5 needs login, and the member title panel is shown together with the prompt.
		Assert.Contains("message: 請先登入會員", Run("tap MainControl.BtnGameMeun 5"));
		Assert.True(Shown(App._ObjMemberTitle));
	}

	[Fact]
	public void TheMemberPanelRefreshesAfterPointsChange()
	{
		Start();
		Login();
		// Check-in adds 5 diamonds: 100 + 5 = 105. The next member tap shows the refreshed value,
		// and the tap after that closes the panel.
		Run("tap MainControl.GoEveryDay", "tap MainControl.BtnCloseMessageBox");
		Assert.Contains("龍鑽：105", Run("tap MainControl.BtnMember"));
		Run("tap MainControl.BtnMember");
		Assert.True(Shown(App._ObjTitle) && !Shown(App._ObjMemberTitle));
	}

	[Fact]
	public void TheLoadingOverlayAndInputLockFollowTheScreen()
	{
		Start();
		Assert.False(Shown(App._ObjLoading));
		// eventReceiverMask is a layer bitmask. -1 lets every layer take input, 256 (1 << 8)
		// allows only layer 8 while the terms panel is open, and 0 blocks all input while loading.
		Assert.Equal(-1, App._Camera.eventReceiverMask.value);
		Run("tap MainControl.BtnOpenMemberCheckInfo");
		Assert.Equal(256, App._Camera.eventReceiverMask.value);
		Run("tap MainControl.BtnCloseMessageBox");
		Assert.False(Shown(App._ObjMemberCheckInfo));
		// Setting _BolLoading and then waiting zero seconds is enough for the overlay and the
		// input block to follow.
		App._BolLoading = true;
		Run("wait 0");
		Assert.True(Shown(App._ObjLoading));
		Assert.Equal(0, App._Camera.eventReceiverMask.value);
	}

	[Fact]
	public void ADownServerIsReportedAndLoadingStops()
	{
		// Nothing answers at this API address, so start-up reports the network message, and the
		// loading overlay must still end hidden.
		Environment.SetEnvironmentVariable("APIConnect", "http://127.0.0.1:9/lorletix/");
		Assert.Contains("message: 請確認網路是否順暢", Start());
		Assert.False(Shown(App._ObjLoading));
	}
}
