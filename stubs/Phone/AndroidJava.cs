// Stand-in for the phone's Java side behind AndroidJavaClass.CallStatic: the app's Android plug-in
// (push registration, installed-app check) and the MyCard SDK's activity. The push service and the
// payment page are not rebuilt. Answers reach the object "MainControl" on a later frame, as
// UnitySendMessage does; the installed packages come from the setting InstalledPackages
// (comma-separated).
using System;

namespace UnityEngine
{
	internal static class AndroidJava
	{
		public static void CallStatic(string strClass, string strMethod, object[] args)
		{
			switch (strClass + "." + strMethod)
			{
			case "com.lorletix.mobileAPK.UnityMainFuntion.StartGCM":
				Engine.SendMessage("MainControl", "GCM_message", "push-" + args[0]);
				break;
			case "com.lorletix.mobileAPK.UnityMainFuntion.isAppInstalled":
				string strInstalled = Environment.GetEnvironmentVariable("InstalledPackages") ?? string.Empty;
				if (Array.IndexOf(strInstalled.Split(','), (string)args[0]) >= 0)
				{
					Engine.SendMessage("MainControl", "isAppInstalled", "yes");
				}
				else
				{
					Engine.SendMessage("MainControl", "GetAndroidAPP", (string)args[0]);
				}
				break;
			case "tw.com.mycard.mycardsdk_unity.MainActivity.StartWebView":
				// CP_TXid, Product_Desc, NTD, ..., Character_ID, Character_Name
				Engine.Print("MyCard order " + args[0] + ": NT$" + args[2] + " " + args[1] + " for " + args[7] + " (" + args[6] + "): not paid, nothing credited");
				break;
			default:
				throw new Exception("AndroidJavaException: java.lang.NoSuchMethodError: " + strClass + "." + strMethod);
			}
		}
	}
}
