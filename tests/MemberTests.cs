/*
 * Covers the member flows: registration with SMS verification, login and logout, password reset
 * and change, the terms panel, point history, problem reports and the daily check-in. Code reads
 * the code from the last text message the test server sent, and Register fills the whole sign-up
 * form. PlayerPrefs keys (SMScode, ID, Phone, APIConnect) are checked to see what each flow
 * stores.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class MemberTests : AppTest
{
	string Code()
	{
		// Takes the last six digits of the most recent text. If the text does not end in six
		// digits, the result is empty.
		return Regex.Match(host.Server.LastSms, @"\d{6}$").Value;
	}

	string Register(string strPhone)
	{
		// Fills a valid name and matching six-digit passwords, ticks the terms box and submits.
		// The output of the whole sequence is returned.
		return Run("tap MainControl.BtnMember", "tap MainControl.BtnRegister", "type Register._inputName 阿明", "type Register._inputRegisterPhone " + strPhone,
			"type Register._inputRegisterPassword 111111", "type Register._inputRegisterPassword2 111111", "tap MainControl.BtnRegisterCheck", "tap MainControl.BtnGoRegister");
	}

	[Fact]
	public void RegisteringSendsACodeAndOpensTheSmsScreen()
	{
		Start();
		Register("0933333333");
		Assert.True(Shown(App._ObjMemberSMS) && !Shown(App._ObjMemberRegister));
		Assert.Equal(6, Code().Length);
		// SMScode stays 0 until the code is verified, and the phone field is cleared once the code
		// is sent.
		Assert.Equal("0", PlayerPrefs.GetString("SMScode"));
		Assert.Equal(string.Empty, App._Register._inputRegisterPhone.value);
	}

	[Fact]
	public void RegisteringChecksTheFormAndRefusesATakenPhone()
	{
		Start();
		Run("tap MainControl.BtnMember");
		Assert.Contains("_labMemberTitle: 會員註冊", Run("tap MainControl.BtnRegister"));
		// The form checks run in this order: nickname, password match, length of at least six,
		// terms, phone format, then taken phone. Every refusal comes before a text is sent, so
		// LastSms stays null.
		Assert.Contains("message: 未輸入暱稱", Run("tap MainControl.BtnGoRegister"));
		Run("type Register._inputName 阿明", "type Register._inputRegisterPassword 11111", "type Register._inputRegisterPassword2 22222");
		Assert.Contains("message: 密碼與確認密碼不相符", Run("tap MainControl.BtnGoRegister"));
		Run("type Register._inputRegisterPassword2 11111");
		Assert.Contains("message: 密碼不到六碼", Run("tap MainControl.BtnGoRegister"));
		Run("type Register._inputRegisterPassword 111111", "type Register._inputRegisterPassword2 111111");
		Assert.Contains("message: 未同意行動龍會員條款", Run("tap MainControl.BtnGoRegister"));
		Run("tap MainControl.BtnRegisterCheck", "type Register._inputRegisterPhone 12345");
		Assert.Contains("message: 帳號錯誤，請重新確認", Run("tap MainControl.BtnGoRegister"));
		Run("type Register._inputRegisterPhone 0912345678");
		Assert.Contains("message: 帳號已存在", Run("tap MainControl.BtnGoRegister"));
		Assert.Null(host.Server.LastSms);
	}

	[Fact]
	public void TheSmsCodeVerifiesTheNewMember()
	{
		Start();
		Register("0933333333");
		Run("type Register._inputSMS 12345");
		Assert.Contains("message: 請確認認證碼是否正確", Run("tap MainControl.BtnGoSMS"));
		// Picks a six-digit code that always differs from the real one: 111111 if the real code is
		// 000000, otherwise 000000.
		Run("tap MainControl.BtnCloseMessageBox", "type Register._inputSMS " + (Code() == "000000" ? "111111" : "000000"));
		Assert.Contains("message: 請確認認證碼是否正確", Run("tap MainControl.BtnGoSMS"));
		Run("tap MainControl.BtnCloseMessageBox", "type Register._inputSMS " + Code());
		Assert.Contains("_labMemberInfo: 會員名稱：阿明", Run("tap MainControl.BtnGoSMS"));
		// A new member's info line ends with a count of 0.
		Assert.EndsWith("金粽：0", App._labMemberInfo.text);
		Assert.True(Shown(App._ObjMemberInLogin) && !Shown(App._ObjMemberSMS));
		// Verification sets SMScode to 1 and shows the logged-in member panel.
		Assert.Equal("1", PlayerPrefs.GetString("SMScode"));
	}

	[Fact]
	public void ResendingTheCodeIsLockedForFiveMinutes()
	{
		Start();
		Register("0933333333");
		string strFirst = host.Server.LastSms;
		// The first resend sends a new text. A second resend within five minutes is refused.
		Assert.Contains("message: 驗證碼已發送", Run("tap ReSMS.BtnReSMS"));
		Assert.NotEqual(strFirst, host.Server.LastSms);
		Run("tap MainControl.BtnCloseMessageBox");
		Assert.Contains("message: 簡訊發送後，五分鐘內不得再次發送。", Run("tap ReSMS.BtnReSMS"));
		Run("tap MainControl.BtnSMSback");
		Assert.True(Shown(App._ObjMemberLogin) && !Shown(App._ObjMemberSMS));
	}

	[Fact]
	public void LoginShowsTheMemberAndLogoutForgetsIt()
	{
		Start();
		Assert.Contains("_labTopBarLabMember: 你好， / 小龍", Login());
		Assert.True(Shown(App._ObjMemberInLogin) && !Shown(App._ObjMemberInLogout));
		// Login stores the member ID. Logout clears the stored phone but keeps the API address.
		Assert.Equal("1", PlayerPrefs.GetString("ID"));
		Run("tap MainControl.BtnLogout");
		Assert.True(Shown(App._ObjMemberInLogout) && Shown(App._ObjTopBarMember));
		Assert.Equal(string.Empty, PlayerPrefs.GetString("Phone"));
		Assert.Equal(host.Server.BaseUrl, PlayerPrefs.GetString("APIConnect"));
	}

	[Fact]
	public void LoginChecksTheFormAndTheServerRefusals()
	{
		Start();
		// Each bad input gets its own message: an empty password, a nine-digit phone, a wrong
		// password and an unknown phone.
		Assert.Contains("message: 未輸入密碼", Login("0912345678", ""));
		Assert.Contains("message: 帳號錯誤", Login("912345678"));
		Assert.Contains("message: 請確認密碼是否正確", Login("0912345678", "999999"));
		Assert.Contains("message: 請確認帳號是否正確", Login("0955555555"));
		// This account is sent to the SMS screen instead of being logged in, and no ID is stored.
		Login("0922222222", "654321");
		Assert.True(Shown(App._ObjMemberSMS));
		Assert.Equal(string.Empty, PlayerPrefs.GetString("ID"));
	}

	[Fact]
	public void AForgottenPasswordIsSentByTextOnceInFiveMinutes()
	{
		Start();
		Assert.Contains("_labMemberTitle: 忘記密碼", Run("tap MainControl.BtnForget"));
		Run("type ForgetPwd._inputForgetPhone 12345");
		// A five-digit number fails the phone check before anything is sent.
		Assert.Contains("message: 手機號碼輸入錯誤，請重新檢查。", Run("tap ForgetPwd.BtnForget"));
		Run("tap MainControl.BtnCloseMessageBox", "type ForgetPwd._inputForgetPhone 0912345678");
		Assert.Contains("message: 新密碼已發送", Run("tap ForgetPwd.BtnForget"));
		Assert.True(Shown(App._ObjMemberLogin) && !Shown(App._ObjMemberForget));
		// The new password is the last six digits of the text, and the final login uses it.
		string strPassword = Code();
		Run("tap MainControl.BtnCloseMessageBox", "tap MainControl.BtnForget", "type ForgetPwd._inputForgetPhone 0912345678");
		Assert.Contains("message: 簡訊發送後，五分鐘內不得再次發送。", Run("tap ForgetPwd.BtnForget"));
		Run("tap MainControl.BtnCloseMessageBox", "tap MainControl.BtnForget");
		Assert.Contains("小龍", Login("0912345678", strPassword));
	}

	[Fact]
	public void ThePasswordIsChangedWithTheOldOne()
	{
		Start();
		Login();
		Run("tap MainControl.BtnMember", "tap MainControl.BtnFixPwd", "type FixPwd._inputOldPwd 123456", "type FixPwd._inputNewPwd 222222");
		Assert.True(Shown(App._ObjMemberFixPwd) && !Shown(App._ObjMemberInfo));
		// With the confirm field empty the form is incomplete. Mismatched new passwords and then a
		// wrong old password are refused next.
		Assert.Contains("message: 資料未完整", Run("tap FixPwd.BtnFix"));
		Run("tap MainControl.BtnCloseMessageBox", "type FixPwd._inputNewPwd2 333333");
		Assert.Contains("message: 兩次密碼不相符", Run("tap FixPwd.BtnFix"));
		Run("tap MainControl.BtnCloseMessageBox", "type FixPwd._inputOldPwd 999999", "type FixPwd._inputNewPwd2 222222");
		Assert.Contains("message: 密碼有誤，請重新確認", Run("tap FixPwd.BtnFix"));
		Run("tap MainControl.BtnCloseMessageBox", "type FixPwd._inputOldPwd 123456");
		Assert.Contains("message: 密碼修改完成", Run("tap FixPwd.BtnFix"));
		Assert.True(Shown(App._ObjMemberInfo) && !Shown(App._ObjMemberFixPwd));
		Run("tap MainControl.BtnCloseMessageBox", "tap MainControl.BtnLogout");
		// After the change the old password fails and 222222 works. The outputs are joined, so the
		// name may appear in either part.
		Assert.Contains("message: 請確認密碼是否正確", Login());
		Assert.Contains("小龍", Run("tap MainControl.BtnCloseMessageBox") + Login("0912345678", "222222"));
	}

	[Fact]
	public void TheMemberTermsOpenAndClose()
	{
		Start();
		Run("tap MainControl.BtnMember", "tap MainControl.BtnRegister", "tap MainControl.BtnOpenMemberCheckInfo");
		Assert.True(Shown(App._ObjMemberCheckInfo));
		Run("tap MainControl.BtnCloseMessageBox");
		// Closing the terms panel goes back to the register screen, not home.
		Assert.False(Shown(App._ObjMemberCheckInfo));
		Assert.True(Shown(App._ObjMemberRegister));
	}

	[Fact]
	public void ThePointHistoryListsTheTransfers()
	{
		Start();
		Login();
		// The history line shows the game, points and time of the seeded transfer. Leaving clears
		// the label and returns to member info.
		Assert.Contains("labInfo: 轉入遊戲：龍之谷 / 轉入點數：100 / 轉入時間：2026/01/05    12點00分", Run("tap MainControl.BtnMember", "tap MainControl.BtnQueryPoint"));
		Assert.True(Shown(App._ObjMemberQueryPoint) && Shown(App._ObjBack));
		Run("tap MainControl.BtnBackHome");
		Assert.Equal(string.Empty, App._QueryPoint.labInfo.text);
		Assert.True(Shown(App._ObjMemberInfo));
	}

	[Fact]
	public void AProblemIsReportedAndListedWithItsAnswer()
	{
		Start();
		Login();
		string strOut = Run("tap MainControl.BtnMember", "tap MainControl.BtnProblemReturn");
		Assert.Contains("回報問題描述：點數沒有到帳 / 客服回答：已補發", strOut);
		Run("pick ProblemService._popGameClass 三國志");
		// Picking a game fills the server popup with that game's first server.
		Assert.Equal("三國志一服", App._ProblemService._popGameServer.value);
		Run("pick ProblemService._popProblemClass 儲值問題");
		// The typed value is blank, which counts as empty.
		Assert.Contains("message: 回報問題不得空白", Run("type ProblemService._inputProblemInfo  ", "tap MainControl.BtnSendProblem"));
		Run("tap MainControl.BtnCloseMessageBox", "type ProblemService._inputProblemInfo 點數沒到");
		strOut = Run("tap MainControl.BtnSendProblem");
		Assert.Contains("message: 回報成功，會盡快幫您解決問題。", strOut);
		Assert.Contains("回報遊戲：三國志 / 回報伺服器：三國志一服 / 回報問題類別：儲值問題 / 回報問題描述：點數沒到", strOut);
		// A sent report is added to the list with its fields, and the description box is cleared.
		Assert.Equal(string.Empty, App._ProblemService._inputProblemInfo.value);
		// With the stored API address pointing where nothing answers, the next pick's request
		// fails. The loading overlay must still end hidden.
		PlayerPrefs.SetString("APIConnect", "http://127.0.0.1:9/lorletix/");
		Run("pick ProblemService._popGameClass 龍之谷");
		Assert.False(Shown(App._ObjLoading));
	}

	[Fact]
	public void TheDailyCheckInGivesDiamondsOnceADay()
	{
		Start();
		Assert.Contains("message: 請先登入會員", Run("tap MainControl.GoEveryDay"));
		Run("tap MainControl.BtnCloseMessageBox");
		Login();
		// Check-in needs login, gives 5 diamonds once, and is refused on a second tap the same
		// day.
		Assert.Contains("message: 恭喜你獲得5顆龍鑽，好好的利用它吧！！", Run("tap MainControl.GoEveryDay"));
		Run("tap MainControl.BtnCloseMessageBox");
		Assert.Contains("message: 今日已經簽到囉！趕快去看看遊戲消息吧。", Run("tap MainControl.GoEveryDay"));
	}
}
