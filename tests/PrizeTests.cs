/*
 * Covers the prize screens: the tab listings, detail views, and the claim answers the server
 * returns. Claim taps a card's inner button and confirms, so each claim goes through the
 * confirmation box first. Claims run as the logged-in member, whose diamonds and dumplings decide
 * which answers appear.
 */
using UnityEngine;
using Xunit;

public class PrizeTests : AppTest
{
	const string Cards = "Prizes/CenterInfo/GameItem/Scroll View/Grid/";

	string Claim(int iCard)
	{
		// The inner claim button is named by the same index as its card. The output of the tap and
		// the confirmation is returned together.
		return Run("tap " + Cards + iCard + "/" + iCard, "tap MainControl._btnMessageOK");
	}

	[Fact]
	public void ThePrizeListsShowTheirCards()
	{
		Start();
		string strOut = Run("tap MainControl.BtnGameMeun 3");
		Assert.Contains("_labTitle: 獎品專區", strOut);
		Assert.Contains(Cards + "1/LastCount: 剩餘數量：3", strOut);
		Assert.Contains(Cards + "2/NeedPoint: 龍鑽需求：150", strOut);
		// Card 0 has no cost and no button.
		Assert.Equal(string.Empty, Host.Lookup(Cards + "0/NeedPoint").GetComponent<UILabel>().text);
		Assert.False(Host.Lookup(Cards + "0/Btn").activeSelf);
		// Card 3 opens the exchange view instead, so its button and cost are hidden.
		Assert.False(Host.Lookup(Cards + "3/3").activeSelf || Host.Lookup(Cards + "3/NeedPoint").activeSelf);
		strOut = Run("tap MainControl.BtnPrizesMeun 2");
		Assert.Contains(Cards + "0/Title: 月卡禮包", strOut);
		// Tab 2 has fewer than three cards.
		Assert.Null(Host.Lookup(Cards + "2"));
		Login();
		Assert.Contains(Cards + "0/Title: 月卡禮包", Run("tap MainControl.BtnPrizesMeun 3"));
	}

	[Fact]
	public void APrizeDetailShowsItsOptions()
	{
		Start();
		// After visiting tab 3, reopening the screen shows the first tab's cards again, as the
		// taps below show.
		Run("tap MainControl.BtnGameMeun 3", "tap MainControl.BtnPrizesMeun 3", "tap MainControl.BtnBackHome", "tap MainControl.BtnGameMeun 3");
		Assert.Contains("message: 敬請期待", Run("tap " + Cards + "0"));
		Run("tap MainControl.BtnCloseMessageBox");
		Assert.Contains("_labTitle: 金粽兌換", Run("tap " + Cards + "3"));
		Assert.True(Shown(App._ObjHomeChildBtnExchange) && Shown(App._ObjHomeChildLabDumpling) && !Shown(App._ObjPrizes));
		// The first option is selected by default. Picking the 20 option sets strDumplingType to
		// 2.
		Assert.Equal(new[] { "福袋 需要金粽：5", "大福袋 需要金粽：20" }, App._PopDumpling.items.ToArray());
		Assert.Equal("福袋 需要金粽：5", App._PopDumpling.value);
		Run("pick MainControl._PopDumpling 大福袋 需要金粽：20");
		Assert.Equal("2", App.strDumplingType);
		Assert.Contains("_labTitle: 獎品專區", Run("tap MainControl.BtnBackHome"));
		// Card 4 opens a mission-style detail, hides the exchange button and uses the exchange_01
		// sprite.
		Assert.Contains("_labActivityMissionInfo: 新手專用禮包。", Run("tap " + Cards + "4"));
		Assert.True(Shown(App._ObjHomeChildScrollViewMission) && !Shown(App._ObjHomeChildBtnExchange));
		Assert.Equal("exchange_01", App.btnMission.normalSprite);
	}

	[Fact]
	public void APrizeIsClaimedAfterTheConfirmation()
	{
		Start();
		Login();
		Run("tap MainControl.BtnGameMeun 3");
		// The confirmation shows the name and the 10-diamond cost. The claim gives a code and one
		// extra dumpling.
		Assert.Contains("message: 確認兌換此品項 / 『限量禮包』 / 龍鑽需求：10 [yes / no]", Run("tap " + Cards + "1/1"));
		string strOut = Run("tap MainControl._btnMessageOK");
		Assert.Contains("message: 恭喜你獲得禮包，內容為：限量禮包，請點選序號並複製使用！ /  / 額外獲得金粽1顆 [code LIMIT-0001]", strOut);
		Run("tap MainControl.BtnCloseMessageBox");
		// A repeated claim, or reopening from tab 3, shows the same code again.
		Assert.Contains("message: 你已領取過此禮包，內容為：限量禮包，請點選序號並複製使用！ [code LIMIT-0001]", Claim(1));
		Run("tap MainControl.BtnCloseMessageBox", "tap MainControl.BtnPrizesMeun 3");
		Assert.Contains("[code LIMIT-0001]", Run("tap " + Cards + "1/1"));
	}

	[Fact]
	public void EachClaimAnswerIsShown()
	{
		Start();
		// Claiming needs login.
		Assert.Contains("message: 請先登入會員", Run("tap MainControl.BtnGameMeun 3", "tap " + Cards + "4/4"));
		Run("tap MainControl.BtnCloseMessageBox");
		Login();
		// Card 5 has run out, card 7 costs more diamonds than the member has, and card 6 has not
		// started yet.
		Assert.Contains("message: 禮包已發送完畢，謝謝您的支持。", Claim(5));
		Assert.Contains("message: 龍鑽不足，天天登入可以領龍鑽哦！", Claim(7));
		Assert.Contains("message: 活動尚未開始哦！", Claim(6));
		// When diamonds are short for the 150 cost, the confirmation warns that points cover the
		// rest. A second claim reports it was already exchanged.
		Assert.Contains("message: 確認兌換此品項 / 『提額卡』 / 龍鑽需求：150 /  / 龍鑽不足的部分，會以行動龍點數扣點。 [yes / no]", Run("tap " + Cards + "2/2"));
		Assert.Contains("message: 兌換成功，獲得提額卡1000點", Run("tap MainControl._btnMessageOK"));
		Assert.Contains("message: 已兌換過，內容為提額卡1000點", Claim(2));
		Run("tap MainControl.BtnCloseMessageBox", "tap " + Cards + "3", "pick MainControl._PopDumpling 大福袋 需要金粽：20");
		// The member holds 10 dumplings, so the 20 option is refused and the 5 option succeeds.
		Assert.Contains("message: 確認兌換此品項 / 『金粽兌換』 / 金粽需求：20 [yes / no]", Run("tap MainControl._ObjHomeChildBtnExchange"));
		Assert.Contains("message: 金粽不足！ / 趕快換福袋抽金粽！！", Run("tap MainControl._btnMessageOK"));
		Run("tap MainControl.BtnCloseMessageBox", "pick MainControl._PopDumpling 福袋 需要金粽：5", "tap MainControl._ObjHomeChildBtnExchange");
		Assert.Contains("message: 恭喜你獲得禮包，內容為：福袋", Run("tap MainControl._btnMessageOK"));
	}
}
