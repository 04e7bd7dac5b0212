/*
 * Covers the points screens: top-up orders, phone change with SMS authentication, and transfers to
 * a game account. The member starts with 5000 points, and the balance and history shown after each
 * step follow from the earlier steps. The input layer mask on the camera changes while the server
 * chooser and the point chooser are open.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class PointTests : AppTest
{
	[Fact]
	public void ATopUpOrderLeftUnpaidCreditsNothing()
	{
		Start();
		Login();
		Assert.Contains("_labTitle: 儲值", Run("tap MainControl.BtnGameMeun 5"));
		Assert.True(Shown(App._ObjStoragePointStore) && !Shown(App._ObjStoragePointTurn));
		// The 150 tier creates an order for member 1 that is marked not paid. The order id is 150,
		// then fourteen digits, AM or PM, then 1.
		string strOut = Run("tap MainControl.BtnStoragePoint 150");
		Assert.Matches(@"MyCard order 150\d{14}[AP]M1: NT\$150 行動龍150點 for 小龍 \(1\): not paid", strOut);
		Run("tap MainControl.BtnMember");
		// Because the order is unpaid, the balance stays at 5000 and _BolStoragePoint remains set.
		Assert.True(App._BolStoragePoint);
		Assert.Contains("行動龍點數：5000", App._labMemberInfo.text);
	}

	[Fact]
	public void AChangedPhoneIsAuthenticatedByTextBeforeATransfer()
	{
		Start();
		Login();
		Run("tap MainControl.BtnMember");
		Assert.Contains("_labTitle: 轉點", Run("tap MainControl.BtnGameMeun 6"));
		Assert.True(Shown(App._ObjStoragePointTurn) && !Shown(App._ObjStoragePointAuthenticate));
		// The game popup lists both games in this order.
		Assert.Equal(new[] { "龍之谷", "三國志" }, App._TurnPoint._popGameClass.items.ToArray());
		Run("tap MainControl.BtnOpenModify", "type Authenticate._inputOldPhone 0912345678", "type Authenticate._inputNewPhone 0911111111",
			"type Authenticate._inputNewPhone2 0911111111", "type Authenticate._inputPwd 123456", "tap Authenticate.BtnFixPhoen");
		// A successful change stores the new phone, and loading ends.
		Assert.Equal("0911111111", PlayerPrefs.GetString("Phone"));
		Assert.False(Shown(App._ObjLoading));
		Run("tap MainControl.BtnCloseAuthenticate", "tap MainControl.BtnBackHome", "tap MainControl.BtnGameMeun 6");
		// After the phone change, returning to transfer shows the authentication step instead of
		// the transfer form.
		Assert.True(Shown(App._ObjStoragePointAuthenticate1) && !Shown(App._ObjStoragePointTurn));
		Assert.Contains("message: 驗證碼已發送", Run("tap Authenticate.SendSMS"));
		Assert.True(Shown(App._ObjStoragePointAuthenticateSendSMS) && !Shown(App._ObjStoragePointAuthenticate1));
		string strCode = Regex.Match(host.Server.LastSms, @"\d{6}$").Value;
		// Picks a code that always differs from the real one, so the first check fails.
		Run("tap MainControl.BtnCloseMessageBox", "type Authenticate._inputSMS " + (strCode == "000000" ? "111111" : "000000"));
		Assert.Contains("message: 請確認認證碼是否正確", Run("tap Authenticate.OKSMS"));
		Run("tap MainControl.BtnCloseMessageBox", "type Authenticate._inputSMS " + strCode);
		// The correct code opens the transfer form.
		Assert.Contains("_labTitle: 轉點", Run("tap Authenticate.OKSMS"));
		Assert.True(Shown(App._ObjStoragePointTurn) && !Shown(App._ObjStoragePointAuthenticate));
	}

	[Fact]
	public void APhoneChangeChecksTheFormAndThePassword()
	{
		Start();
		Login();
		Run("tap MainControl.BtnMember", "tap MainControl.BtnGameMeun 6", "tap MainControl.BtnOpenModify", "type Authenticate._inputOldPhone 0912345678",
			"type Authenticate._inputNewPhone 0911111111", "type Authenticate._inputPwd 123456");
		// The checks run in this order: incomplete form, mismatched phones, nine-digit format, a
		// phone already in use, then a wrong password.
		Assert.Contains("message: 資料未完整", Run("tap Authenticate.BtnFixPhoen"));
		Run("tap MainControl.BtnCloseMessageBox", "type Authenticate._inputNewPhone2 0911111112");
		Assert.Contains("message: 兩次電話號碼不相符", Run("tap Authenticate.BtnFixPhoen"));
		Run("tap MainControl.BtnCloseMessageBox", "type Authenticate._inputNewPhone 911111112", "type Authenticate._inputNewPhone2 911111112");
		Assert.Contains("message: 電話號碼格式錯誤", Run("tap Authenticate.BtnFixPhoen"));
		Run("tap MainControl.BtnCloseMessageBox", "type Authenticate._inputNewPhone 0922222222", "type Authenticate._inputNewPhone2 0922222222");
		Assert.Contains("message: 新手機號碼已被使用", Run("tap Authenticate.BtnFixPhoen"));
		Run("tap MainControl.BtnCloseMessageBox", "type Authenticate._inputNewPhone 0911111111", "type Authenticate._inputNewPhone2 0911111111", "type Authenticate._inputPwd 999999");
		Assert.Contains("message: 密碼錯誤", Run("tap Authenticate.BtnFixPhoen"));
		// Every refusal leaves the stored phone unchanged.
		Assert.Equal("0912345678", PlayerPrefs.GetString("Phone"));
	}

	[Fact]
	public void PointsAreTransferredToAGameAccountAtTheServersRatio()
	{
		// The callback edits one ratio entry of one server in the loaded data.
		Start(d => d["GameClasses"][1]["Servers"][1]["Ratio"][1]["Ratio"] = "2");
		Login();
		Run("tap MainControl.BtnGameMeun 6");
		Assert.Contains("of {龍之谷 | 三國志}", Run("show TurnPoint._popGameClass"));
		// A game must be chosen before the point chooser opens.
		Assert.Contains("message: 未選擇遊戲", Run("tap MainControl.BtnOpenCloseChoosePoint"));
		Run("tap MainControl.BtnCloseMessageBox");
		// Picking a game lists its servers in the chooser, and only layer 8 (mask 256) takes input
		// while it is open.
		Assert.Contains("ChooseGameServer/Scroll View/Grid/1/Label: 龍之谷二服", Run("pick TurnPoint._popGameClass 龍之谷"));
		Assert.Equal(256, App._Camera.eventReceiverMask.value);
		// Choosing a server closes the chooser and fills the account popup.
		Assert.Contains("_labShowServerName: 龍之谷一服", Run("tap ChooseGameServer/Scroll View/Grid/0"));
		Assert.False(Shown(App._TurnPoint._objChooseGameServer));
		Assert.Equal(new[] { "龍騎士", "小法師" }, App._TurnPoint._popGameAccount.items.ToArray());
		// No account is chosen yet, so the form is incomplete.
		Assert.Contains("message: 資料未完整", Run("tap TurnPoint.BtnCheck"));
		Run("tap MainControl.BtnCloseMessageBox", "pick TurnPoint._popGameAccount 小法師", "tap MainControl.BtnOpenCloseChoosePoint");
		// While the point chooser is open, only layer 9 (mask 512) takes input.
		Assert.Equal(512, App._Camera.eventReceiverMask.value);
		// The label shows the amount the game receives for each tier: 500 gives 500 and 1000 gives
		// 1200.
		Assert.Contains("_labPointRatio: 轉入該遊戲中的點數為 / 500", Run("tap MainControl.BtnChoosePoint 500"));
		Assert.Contains("_labPointRatio: 轉入該遊戲中的點數為 / 1200", Run("tap MainControl.BtnOpenCloseChoosePoint", "tap MainControl.BtnChoosePoint 1000"));
		Assert.Contains("message: 轉點成功", Run("tap TurnPoint.BtnCheck"));
		// 5000 - 1000 = 4000 remain, so a 5000 transfer is refused. The panel and the history show
		// the single 1000 transfer.
		Run("tap MainControl.BtnCloseMessageBox", "tap MainControl.BtnOpenCloseChoosePoint", "tap MainControl.BtnChoosePoint 5000");
		Assert.Contains("message: 點數不足", Run("tap TurnPoint.BtnCheck"));
		Run("tap MainControl.BtnCloseMessageBox");
		Assert.Contains("行動龍點數：4000", Run("tap MainControl.BtnMember"));
		Assert.Contains("轉入遊戲：龍之谷 / 轉入點數：1000", Run("tap MainControl.BtnQueryPoint"));
	}
}
