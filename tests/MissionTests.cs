/*
 * Checks how mission lists react to apps already on the device. InstalledPackages is set before
 * Start, and the host is disposed and restarted so the new value is used. A download mission for
 * an installed package is dropped from the list. Other missions either pay a reward once or, if
 * their app is missing, open a store link. The mission button sprite shows which of the two cases
 * a detail view is in.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class MissionTests : AppTest
{
	const string Cards = "MissionList/CenterInfo/MissionItem/Scroll View/Grid/";

	[Fact]
	public void TheMissionListKeepsTheAppsNotYetInstalled()
	{
		// The callback blanks OnTime on list 1's second mission, and the mission stays listed.
		Start(d => d["MissionLists"]["1"][1]["OnTime"] = "");
		Login();
		string strOut = Run("tap MainControl.BtnGameMeun 2");
		// With no installed packages, both download missions are listed, which makes four cards in
		// total.
		Assert.Contains(Cards + "0/Title: 下載龍之谷", strOut);
		Assert.Contains(Cards + "2/Title: 舊任務", strOut);
		Assert.Contains("_labTitle: 下載三國志", Run("tap " + Cards + "3"));
		Assert.Null(Host.Lookup(Cards + "4"));
		// list 1 again after list 2 checks the install again
		Run("tap MainControl.BtnBackHome", "tap MainControl.BtnGoMission 2", "tap MainControl.BtnBackHome", "tap MainControl.BtnGameMeun 2", "tap " + Cards + "0");
		// task_01 marks a mission whose app is missing, and its button opens the store link.
		Assert.Equal("task_01", App.btnMission.normalSprite);
		Assert.Contains("open https://play.example/dragon", Run("tap MainControl.btnMission"));
		host.Dispose();
		// With the dragon package installed, its download mission drops out and the remaining
		// cards move up.
		Environment.SetEnvironmentVariable("InstalledPackages", "com.example.dragon");
		Start();
		strOut = Run("tap MainControl.BtnGameMeun 2");
		Assert.Contains(Cards + "0/Title: 粉絲團按讚", strOut);
		Assert.Contains(Cards + "2/Title: 下載三國志", strOut);
		Assert.DoesNotContain("下載龍之谷", strOut);
		// List 2 holds the level mission and the share mission.
		strOut = Run("tap MainControl.BtnGoMission 2");
		Assert.Contains(Cards + "0/Title: 龍之谷等級任務", strOut);
		Assert.Contains(Cards + "1/Title: 分享好友", strOut);
	}

	[Fact]
	public void AMissionRewardIsGivenOnceAndAnAppNotInstalledOpensItsLink()
	{
		// Set before Start, so the first start already treats the dragon app as installed.
		Environment.SetEnvironmentVariable("InstalledPackages", "com.example.dragon");
		// a mission with no BundleID comes first
		Start(d =>
		{
			JToken fans = d["MissionLists"]["1"][1];
			fans.Remove();
			((JArray)d["MissionLists"]["1"]).AddFirst(fans);
		});
		Login();
		Run("tap MainControl.BtnGameMeun 2");
		// With the dragon mission gone, three cards remain.
		Assert.Equal(3, Host.Lookup(Cards.TrimEnd('/')).transform.Cast<Transform>().Count());
		Run("tap " + Cards + "0");
		// The 10-diamond reward is given once. A second tap reports that it was already claimed.
		Assert.Contains("message: 恭喜你獲得龍鑽，內容為：龍鑽10顆", Run("tap MainControl.btnMission"));
		Run("tap MainControl.BtnCloseMessageBox");
		Assert.Contains("message: 你已領取過此龍鑽，內容為：龍鑽10顆", Run("tap MainControl.btnMission"));
		Run("tap MainControl.BtnCloseMessageBox", "tap MainControl.BtnBackHome");
		// Card 1's gift has run out.
		Assert.Contains("message: 禮包已發送完畢，謝謝您的支持。", Run("tap " + Cards + "1", "tap MainControl.btnMission"));
		Run("tap MainControl.BtnCloseMessageBox", "tap MainControl.BtnBackHome");
		Assert.Contains("_labTitle: 下載三國志", Run("tap " + Cards + "2"));
		Assert.Equal("task_01", App.btnMission.normalSprite);
		Assert.Contains("open https://play.example/sango", Run("tap MainControl.btnMission"));
		Run("tap MainControl.BtnBackHome", "tap MainControl.BtnGoMission 2", "tap " + Cards + "0");
		// task_02 marks a claimable mission. The gift code is given once, and the same code is
		// shown again on a repeat tap.
		Assert.Equal("task_02", App.btnMission.normalSprite);
		Assert.Contains("message: 恭喜你獲得禮包，內容為：等級禮包，請點選序號並複製使用！ [code LEVEL-0001]", Run("tap MainControl.btnMission"));
		Run("tap MainControl.BtnCloseMessageBox");
		Assert.Contains("message: 你已領取過此禮包，內容為：等級禮包，請點選序號並複製使用！ [code LEVEL-0001]", Run("tap MainControl.btnMission"));
		Run("tap MainControl.BtnCloseMessageBox", "tap MainControl.BtnLogout");
		// After logout the mission button asks for login.
		Assert.Contains("message: 請先登入會員", Run("tap MainControl.btnMission"));
	}
}
