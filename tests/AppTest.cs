using System;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the app in the host, with the web API stand-in on a free port and PlayerPrefs
/// in a file of its own.
/// </summary>
public abstract class AppTest : IDisposable
{
	protected Host host;
	protected readonly string strPrefs = Path.GetTempFileName();

	protected AppTest()
	{
		File.Delete(strPrefs);
		Environment.SetEnvironmentVariable("PlayerPrefsFile", strPrefs);
		Environment.SetEnvironmentVariable("InstalledPackages", null);
		Environment.SetEnvironmentVariable("APIConnect", null);
		Engine.Out = TextWriter.Null;
	}

	/// <summary>
	/// Starts the app; edit changes the web API stand-in's seed first.
	/// </summary>
	protected string Start(Action<JObject> edit = null)
	{
		string strData = null;
		if (edit != null)
		{
			JObject data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
			edit(data);
			strData = strPrefs + ".data.json";
			File.WriteAllText(strData, data.ToString());
		}
		host = new Host(strData);
		return host.Start();
	}

	protected string Run(params string[] lines)
	{
		string strOut = string.Empty;
		foreach (string strLine in lines)
		{
			strOut += host.Run(strLine);
		}
		return strOut;
	}

	protected string Login(string strPhone = "0912345678", string strPassword = "123456")
	{
		return Run("type Register._inputLoginPhone " + strPhone, "type Register._inputLoginPassword " + strPassword, "tap MainControl.BtnGoLogin");
	}

	protected MainControl App
	{
		get { return host.Control; }
	}

	protected static bool Shown(GameObject go)
	{
		return NGUITools.GetActive(go);
	}

	public void Dispose()
	{
		if (host != null)
		{
			host.Dispose();
		}
		Environment.SetEnvironmentVariable("APIConnect", null);
		File.Delete(strPrefs);
		File.Delete(strPrefs + ".data.json");
	}
}
