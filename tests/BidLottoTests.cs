/*
 * Drives the bid and lotto event screens with scripted taps and typing, and checks the message
 * text or label each step prints. Both tests log in as the same member, who starts with 100
 * diamonds. Each accepted entry takes diamonds from that balance, so the member panel at the end
 * shows what is left.
 */
using Xunit;

public class BidLottoTests : AppTest
{
	[Fact]
	public void ABidTakesDiamondsAndLeadsTheRanking()
	{
		Start();
		Run("tap Home/CenterInfo/Events/Scroll View/Grid/1", "type Bid._inputDiamond 30");
		// A bid is refused before login, even with an amount typed. The same card and amount are
		// reused once logged in.
		Assert.Contains("message: 請先登入會員", Run("tap Bid.GoBid"));
		Run("tap MainControl.BtnCloseMessageBox");
		Login();
		Run("type Bid._inputDiamond 0");
		// Zero is not a positive integer. The next assertion checks that the rejected amount is
		// also cleared from the field.
		Assert.Contains("message: 非正整數，請重新輸入", Run("tap Bid.GoBid"));
		Assert.Equal(string.Empty, App.GetComponent<Bid>()._inputDiamond.value);
		Run("tap MainControl.BtnCloseMessageBox", "type Bid._inputDiamond 500");
		// 500 is more than the member's 100 diamonds, so it is refused and nothing is taken.
		Assert.Contains("message: 龍鑽不足", Run("tap Bid.GoBid"));
		Run("tap MainControl.BtnCloseMessageBox", "type Bid._inputDiamond 30");
		Assert.Contains("message: 投標成功", Run("tap Bid.GoBid"));
		string strOut = Run("tap MainControl.BtnCloseMessageBox", "tap MainControl.OpenCloseQueryBid");
		// The member label and the diamond label list their entries in the same order, here 1 with
		// 30 and 2 with 5.
		Assert.Contains("_labBidMember: ---------- / 1 / ---------- / 2 / ", strOut);
		Assert.Contains("_labBidDiamond: ---------- / 30 / ---------- / 5 / ", strOut);
		Assert.True(Shown(App._ObjQueryBid));
		// The same button toggles the query panel: the earlier tap opened it and this one closes
		// it.
		Run("tap MainControl.OpenCloseQueryBid");
		Assert.False(Shown(App._ObjQueryBid));
		// 100 - 30 = 70. The member button is tapped twice, and the combined output holds the
		// refreshed balance.
		Assert.Contains("龍鑽：70", Run("tap MainControl.BtnMember", "tap MainControl.BtnMember"));
	}

	[Fact]
	public void ALottoTicketNeedsSixDifferentNumbersAndIsListed()
	{
		Start();
		Login();
		Run("tap Home/CenterInfo/Events/Scroll View/Grid/2");
		// With no tickets yet, opening the list shows a message instead of the panel.
		Assert.Contains("message: 尚無投注記錄", Run("tap MainControl.OpenCloseQueryLotto"));
		Assert.False(Shown(App._ObjQueryLotto));
		Run("tap MainControl.BtnCloseMessageBox", "type Lotto._inputNumber[0] 5", "type Lotto._inputNumber[1] 60", "type Lotto._inputNumber[2] 0");
		// Entries are clamped and zero-padded: 5 becomes 05, 60 is capped at 49 and 0 is raised to
		// 01.
		Assert.Equal(new[] { "05", "49", "01" }, new[] { App._Lotto._inputNumber[0].value, App._Lotto._inputNumber[1].value, App._Lotto._inputNumber[2].value });
		// With only three of the six numbers filled, the confirmed purchase is refused.
		Assert.Contains("message: 請選滿六個號碼", Run("tap MainControl.BtnGetLotto", "tap MainControl._btnMessageOK"));
		Run("tap MainControl.BtnCloseMessageBox", "type Lotto._inputNumber[3] 12", "type Lotto._inputNumber[4] 13", "type Lotto._inputNumber[5] 05");
		Assert.Contains("message: 確認扣除一點龍鑽購買樂透? /  / 注意：龍鑽不足時，會扣除行動龍點數1點 [yes / no]", Run("tap MainControl.BtnGetLotto"));
		// The sixth entry, 05, repeats the first, so the confirmed ticket is refused as a
		// duplicate.
		Assert.Contains("message: 號碼有重複！請重新檢查。", Run("tap MainControl._btnMessageOK"));
		Run("tap MainControl.BtnCloseMessageBox", "type Lotto._inputNumber[5] 14");
		Assert.Contains("message: 投注成功", Run("tap MainControl.BtnGetLotto", "tap MainControl._btnMessageOK"));
		// A successful ticket clears the inputs.
		Assert.Equal(string.Empty, App._Lotto._inputNumber[0].value);
		Assert.Contains("labNumber: 05 , 49 , 01 , 12 , 13 , 14", Run("tap MainControl.BtnCloseMessageBox", "tap MainControl.OpenCloseQueryLotto"));
		// One diamond per ticket: 100 - 1 = 99.
		Assert.Contains("龍鑽：99", Run("tap MainControl.BtnMember"));
	}
}
